/*
 * View model contract for the login screen. It holds the password input and the list of users,
 * sets message and screen visibility with WPF Visibility values, and offers automatic login.
 */
using Contracts.Contents;
using DomainClasses.Models;
using Prism.Navigation.Regions;
using System.Collections.ObjectModel;
using System.Windows;

namespace Contracts.ContentServices.Authentication;

public interface ILoginViewModel : IViewModelFirst, ICardEvents
{
    string Password { get; set; }
    ObservableCollection<User> UserList { get; set; }
    Visibility MessageVisibility { get; set; }
    Visibility IsVisible { get; set; }
    IRegionManager ScopedRegionManager { get; set; }
    IView SourceView { get; set; } // to differ which dialog is currently actually active
    void LogInAutomatically();
}
