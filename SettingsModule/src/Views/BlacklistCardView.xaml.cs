/*
 * Code-behind that loads the blacklist card markup and exposes its DataContext as the view model,
 * cast back to IBlacklistCardViewModel on read.
 */
#nullable enable
using System.Windows.Controls;
using SettingsModule.Interfaces;
using Contracts.Contents;


namespace SettingsModule.Views;

public partial class BlacklistCardView : UserControl, IBlacklistCardView
{
    public BlacklistCardView()
    {
        InitializeComponent();
    }

    public IViewModelFirst ViewModel
    {
        get => (IBlacklistCardViewModel)DataContext;
        set => DataContext = value;
    }
}
