/*
 * Shows the text passed as "message" under the fixed title "Hinweis". CloseCommand raises
 * RequestClose with OK, and CanCloseDialog never vetoes closing.
 */
using System.Windows.Input;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;

namespace SC_Cash.ViewModels;

/// <summary>
/// The "NotificationDialogView" dialog: shows the "message" parameter until OK.
/// </summary>
public class NotificationDialogViewModel : BindableBase, IDialogAware
{
    private string message;

    public NotificationDialogViewModel() => CloseCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.OK)));

    public string Title => "Hinweis";
    public string Message { get => message; set => SetProperty(ref message, value); }
    public ICommand CloseCommand { get; }

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }
    /// <summary>
    /// Without a "message" parameter, Message becomes null.
    /// </summary>
    public void OnDialogOpened(IDialogParameters parameters) => Message = parameters.GetValue<string>("message");
}
