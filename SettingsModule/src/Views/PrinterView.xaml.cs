using Contracts.ContentServices.Printer;
using Contracts.Contents;
using SettingsModule.Interfaces;
using System.Windows.Controls;

namespace SettingsModule.Views
{
    /// <summary>
    /// Interaction logic for PrinterView.xaml
    /// </summary>
    public partial class PrinterView : UserControl, IPrinterView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterView"/> class.
        /// </summary>
        public PrinterView()
        {
            // InitializeComponent creates the printer and baud-rate fields. The ViewModel getter
            // casts DataContext to IPrinterViewModel, so reading it with any other data context
            // type throws.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public IViewModelFirst ViewModel { get => (IPrinterViewModel)DataContext; set => DataContext = value; }

        void CmbPrinter_SelectionChanged(object sender, SelectionChangedEventArgs e) => ((ViewModels.PrinterViewModel)DataContext).SelectionChangedCommand.Execute(null);
        void CmbBaudrate_SelectionChanged(object sender, SelectionChangedEventArgs e) => ((ViewModels.PrinterViewModel)DataContext).SelectionBaudrateChangedCommand.Execute(null);
    }
}
