/*
 * Cash view that exposes its DataContext as the view model and keeps a 16-byte pattern on that
 * view model in step with the card-type combo box. When built with an event aggregator, it closes
 * the combo box's drop-down whenever the aggregator publishes that event.
 */
using System.Windows;
using System.Windows.Controls;
using CashModule.ViewModels;
using Contracts.Events;
using Contracts.ContentServices.Cash;
using Contracts.Contents;
using CashModule.Views.Interfaces;
using Prism.Events;

namespace CashModule.Views;

public partial class CashView : UserControl, ICashView
{
    private readonly IEventAggregator eventAggregator;

    /// <summary>
    /// This constructor keeps no event aggregator and subscribes to nothing, so the drop-down is
    /// never closed by the event.
    /// </summary>
    public CashView()
    {
        InitializeComponent();
    }

    public CashView(IEventAggregator eventAggregator)
    {
        this.eventAggregator = eventAggregator;
        InitializeComponent();
        this.eventAggregator.GetEvent<CloseKartenartComboBoxEvent>()
            .Subscribe(CloseKartenartComboBox);
    }

    private void CloseKartenartComboBox()
    {
        CmbKartenart.IsDropDownOpen = false;
    }

    public IViewModelFirst ViewModel
    {
        // A null DataContext yields null; a DataContext of another type makes the cast throw.
        get => (ICashViewModel)DataContext;
        set => DataContext = value;
    }

    private void DtValidity_OnCalendarClosed(object sender, RoutedEventArgs e)
    {
    }

    private void CmbKartenart_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Changes made while the combo box has focus leave the byte pattern as it is.
        if (CmbKartenart.IsFocused) return;
        if (DataContext is not CashViewModel viewModel) return;

        // Card-type indexes 1 and 2 get one fixed pattern, and every other index gets all 255.
        if (viewModel.SelectedIndexCardType == 1 || viewModel.SelectedIndexCardType == 2)
        {
            viewModel.DoorLeserBytes = [255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 6, 5, 4, 3, 2, 1];
        }
        else
        {
            viewModel.DoorLeserBytes =
                [255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255];
        }
    }
}
