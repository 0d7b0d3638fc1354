/*
 * Registers one shared debug service instance with the Prism container and, once the module is
 * initialized, sends a first debug message through it; the module depends on the module named
 * "AuthenticationModule".
 */
namespace DebugService
{
    using Contracts.Services;
    using Prism.Ioc;
    using Prism.Modularity;

    [ModuleDependency("AuthenticationModule")]
    public class DebugServiceModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // As a singleton, every later resolve of IDebugServices returns this same instance.
            containerRegistry.RegisterSingleton<IDebugServices, DebugServices>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            var debugServices = containerProvider.Resolve<IDebugServices>(); //DebugServices instance

            debugServices.SetDebug("DebugServiceModule geladen", true);
        }
    }
}
