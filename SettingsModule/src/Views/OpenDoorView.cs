using Contracts.ContentServices.Opendoor;
using Contracts.Contents;
using SettingsModule.Interfaces;
using System.Windows.Controls;

namespace SettingsModule.Views
{
    /// <summary>
    /// Interaction logic for OpenDoorView.xaml
    /// </summary>
    public partial class OpenDoorView : UserControl, IOpenDoorView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenDoorView"/> class.
        /// </summary>
        public OpenDoorView()
        {
            // InitializeComponent must run before the named buttons exist. The ViewModel getter
            // casts DataContext to IOpenDoorViewModel, so reading it with any other data context
            // type throws.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public IViewModelFirst ViewModel { get => (IOpenDoorViewModel)DataContext; set => DataContext = value; }
    }
}
