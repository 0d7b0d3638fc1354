using System.Windows.Controls;
using Contracts.ContentServices.Self;
using Contracts.Contents;
using SettingsModule.Interfaces;

namespace SettingsModule.Views
{
    /// <summary>
    /// Interaction logic for SelfView.xaml
    /// </summary>
    public partial class SelfView : UserControl, IOpenSelfView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelfView"/> class.
        /// </summary>
        public SelfView()
        {
            // InitializeComponent must run before the named buttons exist. The ViewModel getter
            // casts DataContext to IOpenSelfViewModel, so reading it with another context type
            // throws.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public IViewModelFirst ViewModel { get => (IOpenSelfViewModel)DataContext; set => DataContext = value; }
    }
}
