/*
 * Holds the header's bindable state, and each setter raises PropertyChanged only on a real change.
 * The user name starts from the authentication service and then follows UserChangedEvent. The two
 * commands publish true or false through ActionEvent and keep no state of their own, so
 * ActionVisible and IsBusy are left for other code to set.
 */
using System.Windows;
using System.Windows.Input;
using Contracts.ContentServices.Authentication;
using Contracts.Contents;
using Contracts.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using SC_Cash.Views;

namespace SC_Cash.ViewModels;

/// <summary>
/// The header of one screen: message, busy flag, signed-in user (the one signed in when it is made, then each UserChangedEvent); its yes/no answer goes out as ActionEvent.
/// </summary>
public class HeaderViewModel : BindableBase, IHeaderViewModel
{
    private readonly IEventAggregator eventAggregator;
    private string message;
    private string currentUserName;
    private bool isBusy;
    private bool actionVisible;
    private Thickness padding;

    public HeaderViewModel(HeaderView view, IEventAggregator eventAggregator, IAuthenticationService authenticationService)
    {
        this.eventAggregator = eventAggregator;
        // This assigns the field, so no PropertyChanged fires; the view's DataContext is only set
        // at the end of the constructor.
        currentUserName = authenticationService.User;
        // Prism's default subscription runs SetUser on the publishing thread and keeps only a weak
        // reference to this object.
        eventAggregator.GetEvent<UserChangedEvent>().Subscribe(SetUser);
        YesCommand = new DelegateCommand(() => Answer(true));
        NoCommand = new DelegateCommand(() => Answer(false));
        View = view;
        View.ViewModel = this;
    }

    public IView View { get; set; }
    public ICommand YesCommand { get; }
    public ICommand NoCommand { get; }
    public string Message { get => message; set => SetProperty(ref message, value); }
    public string CurrentUserName { get => currentUserName; set => SetProperty(ref currentUserName, value); }
    public bool IsBusy { get => isBusy; set => SetProperty(ref isBusy, value); }
    public Thickness Padding { get => padding; set => SetProperty(ref padding, value); }
    public bool ActionVisible { get => actionVisible; set => SetProperty(ref actionVisible, value); }

    private void SetUser(string userName) => CurrentUserName = userName;

    private void Answer(bool answer) => eventAggregator.GetEvent<ActionEvent>().Publish(answer);
}
