/*
 * A WPF control whose view model lives in its DataContext; its export handler passes the grid
 * DgGrid to that view model and turns any failure into a localized message box.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using Contracts.Contents;
using Contracts.ContentServices.Statistics;

using StatisticModule.Views.Interfaces;
using StatisticModule.Strings;


namespace StatisticModule.Views;

public partial class StatisticView : UserControl, IStatisticView
{
    public StatisticView()
    {
        InitializeComponent();
    }

    public IViewModelFirst ViewModel
    {
        // Throws InvalidCastException if DataContext holds a non-IStatisticViewModel, even one the
        // setter accepted.
        get { return (IStatisticViewModel)DataContext; }
        set { DataContext = value; }
    }

    private void ExportExcelClick(object sender, RoutedEventArgs e)
    {
        var viewModel = (IStatisticViewModel)DataContext;
        try
        {
            viewModel.Export(DgGrid);
        }
        catch (Exception)
        {
            // Text comes from SR for the current UI culture; the box has an empty title and omits
            // exception details.
            MessageBox.Show(
                SR.ResourceManager.GetString(
                    "Excel Export war nicht erfolgreich. Inkompatible Excel Version",
                    Thread.CurrentThread.CurrentUICulture),
                "",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
    }
}
