/*
 * Window that shows a statistic as a fixed document and prints it. The main constructor has
 * StatisticSchein build the document from the result list with one copy per page. The print
 * handler offers every page by default and wraps the paginator in PageRangeDocumentPaginator when
 * the user picks a page range.
 */
using Contracts.Controllers;
using DomainClasses.Models;
using StatisticModule.Converters;
using StatisticModule.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace StatisticModule.Windows;

/// <summary>
/// Interaktionslogik für PrintStatisticViewer.xaml
/// </summary>
public partial class PrintStatisticViewer : Window
{
    private string statistikName;
    private readonly IController appController;

    public PrintStatisticViewer()
    {
        InitializeComponent();
    }
    public PrintStatisticViewer(string name, IController appController, List<Data> results)
    {
        statistikName = name;
        this.appController = appController;
        InitializeComponent();

        // The document is built after InitializeComponent because documentViewer1 exists only once
        // the XAML is loaded.
        var schein = new StatisticSchein(appController);

        documentViewer1.Document = schein.CreateDocument(results, 1, statistikName);
    }


    private void OnPrint(object sender, ExecutedRoutedEventArgs e)
    {
        var dlg = new PrintDialog
        {
            PageRangeSelection = PageRangeSelection.UserPages,
            UserPageRangeEnabled = true,
            PageRange = new PageRange(1, documentViewer1.Document.DocumentPaginator.PageCount),
        };

        if (dlg.ShowDialog().Value)
        {
            DocumentPaginator paginator = documentViewer1.Document.DocumentPaginator;
            if (dlg.PageRangeSelection == PageRangeSelection.UserPages)
            {
                // Only user-chosen page ranges are wrapped; any other selection prints the full
                // paginator.
                paginator = new PageRangeDocumentPaginator(documentViewer1.Document.DocumentPaginator, dlg.PageRange);
            }
            dlg.PrintDocument(paginator, "Statistikdruck");
        }
    }
}
