// Replaces Prism's IActiveAware, BindableBase, DelegateCommand, ILoggerFacade and the ObservableCollection AddRange extension
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Prism
{
    public interface IActiveAware { bool IsActive { get; set; } event EventHandler IsActiveChanged; }
}

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }
}

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        readonly Action execute;
        Func<bool> canExecute;

        public DelegateCommand(Action execute) : this(execute, null) { }
        /// <summary>
        /// This stub has no null check, unlike Prism's DelegateCommand, which throws
        /// ArgumentNullException for a null execute or canExecute delegate.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute) { this.execute = execute; this.canExecute = canExecute; }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;
        public void Execute(object parameter) => execute();
        /// <summary>
        /// This stub raises the event directly on the calling thread, whereas Prism posts it
        /// through the SynchronizationContext captured when the command was made.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        // Reads the property through the expression and raises CanExecuteChanged when its owner reports it changed
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            canExecute = canExecuteExpression.Compile();
            // This stub handles one member access and reads its owner once, whereas Prism observes
            // each step of a property path.
            var member = (MemberExpression)canExecuteExpression.Body;
            var owner = Expression.Lambda<Func<object>>(Expression.Convert(member.Expression, typeof(object))).Compile()();
            if (owner is INotifyPropertyChanged npc)
                npc.PropertyChanged += (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member.Member.Name) RaiseCanExecuteChanged(); };
            return this;
        }
    }
}

namespace Prism.Logging
{
    public enum Category { Debug, Exception, Info, Warn }
    public enum Priority { None, High, Medium, Low }
    public interface ILoggerFacade { void Log(string message, Category category, Priority priority); }

    public class DebugLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority) =>
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {category.ToString().ToUpper()} ({priority}): {message}");
    }
}

namespace System.Collections.ObjectModel
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }
    }
}
