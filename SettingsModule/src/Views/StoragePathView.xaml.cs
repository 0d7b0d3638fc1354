using System.Windows.Controls;
using Contracts.Contents;
using SettingsModule.Interfaces;

namespace SettingsModule.Views
{
    /// <summary>
    /// Interaction logic for StoragePathView.xaml
    /// </summary>
    public partial class StoragePathView : UserControl, IStoragePathView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StoragePathView"/> class.
        /// </summary>
        public StoragePathView()
        {
            // InitializeComponent creates the path box and buttons. The ViewModel getter casts
            // DataContext to IStoragePathViewModel, so reading it with another context type
            // throws.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public IViewModelFirst ViewModel { get => (IStoragePathViewModel)DataContext; set => DataContext = value; }
    }
}
