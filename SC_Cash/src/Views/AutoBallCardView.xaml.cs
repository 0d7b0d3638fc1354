/*
 * ViewModel just wraps DataContext, and reading it throws InvalidCastException if the DataContext
 * is not IViewModelFirst.
 */
using System.Windows.Controls;
using Contracts.Contents;

namespace SC_Cash.Views;

public partial class AutoBallCardView : UserControl, IView
{
    public AutoBallCardView() => InitializeComponent();

    public IViewModelFirst ViewModel { get => (IViewModelFirst)DataContext; set => DataContext = value; }
}
