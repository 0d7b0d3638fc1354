using System.Windows.Controls;
using Contracts.Contents;

namespace SettingsModule.Views
{
    /// <summary>
    /// Interaction logic for SettingsMenuView.xaml
    /// </summary>
    public partial class SettingsMenuView : UserControl, ISettingsMenuView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsMenuView"/> class.
        /// </summary>
        public SettingsMenuView()
        {
            // InitializeComponent creates the ten menu buttons. The ViewModel getter casts
            // DataContext to ISettingsMenuViewModel, so reading it with another context type
            // throws.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public IViewModelFirst ViewModel { get => (ISettingsMenuViewModel)DataContext; set => DataContext = value; }
    }
}
