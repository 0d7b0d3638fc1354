/*
 * Code-behind of the card-data view: setting ViewModel sets DataContext, and reading it casts
 * DataContext to IDatenkarteViewModel, throwing InvalidCastException for any other non-null
 * context.
 */
using Contracts.ContentServices.Import;
using Contracts.Contents;
using DatenImportModule.Views.Interfaces;
using System.Windows.Controls;

namespace DatenImportModule.Views
{
    /// <summary>
    /// Interaction logic for DatenkartView
    /// </summary>
    public partial class DatenkartView : UserControl, IDatenkarteView
    {
        public DatenkartView()
        {
            InitializeComponent();
        }

        public IViewModelFirst ViewModel
        {
            get { return (IDatenkarteViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
