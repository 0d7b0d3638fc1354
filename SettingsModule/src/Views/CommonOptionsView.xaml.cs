/*
 * Code-behind that loads the common options markup and stores the assigned view model in
 * DataContext, reading it back as ICommonOptionsViewModel.
 */
#nullable enable
using System.Windows.Controls;
using SettingsModule.Interfaces;
using Contracts.Contents;


namespace SettingsModule.Views;

public partial class CommonOptionsView : UserControl, ICommonOptionsView
{
    public CommonOptionsView()
    {
        InitializeComponent();
    }

    public IViewModelFirst ViewModel
    {
        get => (ICommonOptionsViewModel)DataContext;
        set => DataContext = value;
    }
}
