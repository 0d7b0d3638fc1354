/*
 * Receipt view that exposes its DataContext as the receipt view model through the ViewModel
 * property.
 */
using System.Windows;
using System.Windows.Controls;
using CashModule.Interfaces;
using Contracts.Contents;

namespace CashModule.Views;

public partial class ShowReceiptView : UserControl, IShowReceiptView
{
    public ShowReceiptView()
    {
        InitializeComponent();
    }

    public IViewModelFirst ViewModel
    {
        get => (IShowReceiptViewModel)DataContext;
        set => DataContext = value;
    }
}
