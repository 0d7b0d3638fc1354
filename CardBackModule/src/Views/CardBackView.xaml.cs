/*
 * Code-behind for the card-return user control, whose ViewModel property is simply its
 * DataContext.
 */
using CardBackModule.Views.Interfaces;
using Contracts.ContentServices.CardBack;
using Contracts.Contents;
using System.Windows.Controls;

namespace CardBackModule.Views
{
    /// <summary>
    /// Interaktionslogik für CardBackView.xaml
    /// </summary>
    public partial class CardBackView : UserControl, ICardBackView
    {
        public CardBackView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting ViewModel rebinds the XAML; reading it casts DataContext to ICardBackViewModel.
        /// </summary>
        public IViewModelFirst ViewModel { get => (ICardBackViewModel)DataContext; set { DataContext = value; } }
    }
}
