using System.Windows.Controls;
using System.Windows.Input;
using Contracts.Contents;
using SettingsModule.Interfaces;

namespace SettingsModule.Views
{
    /// <summary>
    /// Interaction logic for WlanView.xaml
    /// </summary>
    public partial class WLanView : UserControl, IWLanView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WLanView"/> class.
        /// </summary>
        public WLanView()
        {
            // The XAML attaches all eight text boxes' PreviewKeyDown to TextBox_PreviewKeyDown, so
            // that method must keep its name and signature. The ViewModel getter casts DataContext
            // to IWLanViewModel.
            InitializeComponent();
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the TextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public IViewModelFirst ViewModel { get => (IWLanViewModel)DataContext; set => DataContext = value; }
    }
}
