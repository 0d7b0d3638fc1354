// Replaces Prism's container abstraction (Prism.Ioc, handed on to Unity) and module loading (Prism.Modularity)
using System.Reflection;
using Prism.Dialogs;
using Prism.Ioc;
using Unity;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;
        IContainerRegistry Register<T>();
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        IContainerRegistry RegisterSingleton<T>();
        IContainerRegistry RegisterInstance<T>(T instance);
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterDialog<TView, TViewModel>(string name = null) where TViewModel : IDialogAware;
    }

    public interface IContainerProvider
    {
        T Resolve<T>();
        object Resolve(Type type);
        bool IsRegistered<T>();
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider { }

    public static class ContainerLocator
    {
        public static IContainerExtension Current { get; private set; }
        public static void SetContainerExtension(IContainerExtension container) => Current = container;
    }

    public class UnityContainerExtension : IContainerExtension
    {
        public IUnityContainer Instance { get; } = new UnityContainer();

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom { Instance.RegisterType<TFrom, TTo>(); return this; }
        public IContainerRegistry Register<T>() { Instance.RegisterType<T>(); return this; }
        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom { Instance.RegisterSingleton<TFrom, TTo>(); return this; }
        public IContainerRegistry RegisterSingleton<T>() { Instance.RegisterSingleton<T>(); return this; }
        public IContainerRegistry RegisterInstance<T>(T instance) { Instance.RegisterInstance(instance); return this; }
        public IContainerRegistry RegisterInstance(Type type, object instance) { Instance.RegisterInstance(type, instance); return this; }

        // The dialog service resolves the view as object and the view model as IDialogAware under the dialog's name
        public IContainerRegistry RegisterDialog<TView, TViewModel>(string name = null) where TViewModel : IDialogAware
        {
            name ??= typeof(TView).Name;
            Instance.RegisterType(typeof(object), typeof(TView), name);
            Instance.RegisterType(typeof(IDialogAware), typeof(TViewModel), name);
            return this;
        }

        public T Resolve<T>() => Instance.Resolve<T>();
        public object Resolve(Type type) => Instance.Resolve(type);
        public bool IsRegistered<T>() => Instance.IsRegistered(typeof(T));
    }
}

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
        void OnInitialized(IContainerProvider containerProvider);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(string moduleName) => ModuleName = moduleName;
        public string ModuleName { get; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<Type> Modules { get; }
        IModuleCatalog AddModule<T>() where T : IModule;
        IModuleCatalog AddModule(Type moduleType);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        readonly List<Type> modules = new();
        public IEnumerable<Type> Modules => modules;
        public IModuleCatalog AddModule<T>() where T : IModule => AddModule(typeof(T));
        public IModuleCatalog AddModule(Type moduleType) { modules.Add(moduleType); return this; }
    }

    // Puts each module after the modules its ModuleDependency attributes name (by class name), then
    // resolves each in turn and calls RegisterTypes and OnInitialized
    public class ModuleManager
    {
        readonly IModuleCatalog catalog;
        readonly IContainerExtension container;

        public ModuleManager(IModuleCatalog catalog, IContainerExtension container) { this.catalog = catalog; this.container = container; }

        public IList<Type> Order()
        {
            var order = new List<Type>();
            var seen = new HashSet<Type>();
            void Visit(Type t)
            {
                // This stub does not report a dependency cycle. The module already seen is
                // skipped, so one module of the cycle comes before its dependency. Prism rejects a
                // cycle with CyclicDependencyFoundException.
                if (!seen.Add(t)) return;
                foreach (var d in t.GetCustomAttributes<ModuleDependencyAttribute>())
                    Visit(catalog.Modules.FirstOrDefault(m => m.Name == d.ModuleName)
                        ?? throw new InvalidOperationException($"Module {t.Name} depends on {d.ModuleName}, which is not in the catalog"));
                order.Add(t);
            }
            foreach (var t in catalog.Modules) Visit(t);
            return order;
        }

        public void Run()
        {
            foreach (var t in Order())
            {
                var module = (IModule)container.Resolve(t);
                module.RegisterTypes(container);
                module.OnInitialized(container);
            }
        }
    }
}
