/*
 * Code-behind of the import menu view: setting ViewModel sets DataContext for binding, and reading
 * it casts DataContext to IDataImportMenuViewModel, throwing InvalidCastException for any other
 * non-null context.
 */
using Contracts.ContentServices.Import;
using Contracts.Contents;
using DatenImportModule.Views.Interfaces;
using System.Windows.Controls;

namespace DatenImportModule.Views
{
    /// <summary>
    /// Interaction logic for DataImportMenuView
    /// </summary>
    public partial class DataImportMenuView : UserControl, IDataImportMenuView
    {
        public DataImportMenuView()
        {
            InitializeComponent();
        }

        public IViewModelFirst ViewModel
        {
            get { return (IDataImportMenuViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
