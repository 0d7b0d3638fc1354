// Replaces Prism's dialog service (Prism.Dialogs): a registered view shown in a modal window
using System.Windows;
using System.Windows.Data;
using Unity;

namespace Prism.Dialogs
{
    public enum ButtonResult { None, OK, Cancel, Abort, Retry, Ignore, Yes, No }

    public interface IDialogParameters
    {
        void Add(string key, object value);
        T GetValue<T>(string key);
    }

    public class DialogParameters : IDialogParameters
    {
        readonly Dictionary<string, object> values = new();

        public DialogParameters() { }

        // Query form "key=value&key2=value2"
        public DialogParameters(string query)
        {
            foreach (var pair in (query ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                if (i > 0) Add(Uri.UnescapeDataString(pair[..i]), Uri.UnescapeDataString(pair[(i + 1)..]));
            }
        }

        /// <summary>
        /// A repeated key replaces the value in this stub, whereas Prism's parameters keep both and
        /// GetValue returns the first.
        /// </summary>
        public void Add(string key, object value) => values[key] = value;
        /// <summary>
        /// A stored value of another type throws InvalidCastException in this stub, whereas Prism
        /// tries to convert it.
        /// </summary>
        public T GetValue<T>(string key) => values.TryGetValue(key, out var v) ? (T)v : default;
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
        IDialogParameters Parameters { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result = ButtonResult.None) => Result = result;
        public ButtonResult Result { get; }
        public IDialogParameters Parameters { get; } = new DialogParameters();
    }

    public interface IDialogAware
    {
        string Title { get; }
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
        event Action<IDialogResult> RequestClose;
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public class DialogService : IDialogService
    {
        readonly IUnityContainer container;
        public DialogService(IUnityContainer container) => this.container = container;

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (FrameworkElement)container.Resolve(typeof(object), name);
            var vm = (IDialogAware)container.Resolve(typeof(IDialogAware), name);
            view.DataContext = vm;
            var window = new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize };
            window.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)) { Source = vm });
            if (Application.Current?.MainWindow is { IsVisible: true } owner && owner != window) window.Owner = owner;
            window.WindowStartupLocation = window.Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            IDialogResult result = null;
            Action<IDialogResult> close = r => { result = r; window.Close(); };
            vm.RequestClose += close;
            window.Closing += (s, e) => e.Cancel = !vm.CanCloseDialog();
            window.Closed += (s, e) => { vm.RequestClose -= close; vm.OnDialogClosed(); };
            vm.OnDialogOpened(parameters ?? new DialogParameters());
            window.ShowDialog();
            callback?.Invoke(result ?? new DialogResult());
        }
    }
}
