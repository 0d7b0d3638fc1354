/*
 * ViewModel stores and reads the DataContext, cast to IViewModelFirst.
 */
using System.Windows.Controls;
using Contracts.Contents;

namespace SC_Cash.Views;

public partial class HeaderView : UserControl, IView
{
    public HeaderView() => InitializeComponent();

    public IViewModelFirst ViewModel { get => (IViewModelFirst)DataContext; set => DataContext = value; }
}
