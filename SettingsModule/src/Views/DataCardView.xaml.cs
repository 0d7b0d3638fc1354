/*
 * Code-behind for the data card. The ViewModel property is a typed view over DataContext, so
 * bindings in the markup and callers setting ViewModel share one object.
 */
#nullable enable
using System.Windows.Controls;
using SettingsModule.Interfaces;
using Contracts.Contents;

namespace SettingsModule.Views
{
    /// <summary>
    /// Interaction logic for DataCardView.xaml
    /// </summary>
    public partial class DataCardView : UserControl, IDataCardView
    {
        public DataCardView()
        {
            InitializeComponent();
        }

        public IViewModelFirst ViewModel
        {
            get => (IDataCardViewModel)DataContext;
            set => DataContext = value;
        }
    }
}
