/*
 * WPF control that keeps its view model as DataContext, focuses the card number box once loaded,
 * and runs the view model's text-changed command on each key release there.
 */
using BlacklistModule.Views.Interfaces;
using Contracts.ContentServices.Blacklist;
using Contracts.Contents;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BlacklistModule.Views;

/// <summary>
/// Interaction logic for BlacklistView.xaml
/// </summary>
public partial class BlacklistView : UserControl, IBlacklistView
{
    public BlacklistView()
    {
        InitializeComponent();
        Loaded += BlacklistView_OnLoaded;
    }

    public IViewModelFirst ViewModel
    {
        // Casts on read, so a DataContext of another type throws here.
        get => (IBlacklistViewModel)DataContext;
        set => DataContext = value;
    }

    private void BlacklistView_OnLoaded(object sender, RoutedEventArgs e)
    {
        Keyboard.Focus(TxtCardNumber);
    }

    /// <summary>
    /// Requires DataContext to be the concrete BlacklistViewModel, not just the interface.
    /// </summary>
    private void TxtCardNumber_OnKeyUp(object sender, KeyEventArgs e) => ((ViewModels.BlacklistViewModel)DataContext).TextChangedCommand.Execute(null);
}
