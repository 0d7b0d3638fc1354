/*
 * Dialog that collects a card number and a validity date and reports them back through Karte, Date
 * and DialogResult. Confirming checks that the text parses as an int, then stores the trimmed
 * number and the picked date and closes with true. Cancelling closes with false. While typing, an
 * eight-character entry triggers a lookup through Repository, which must be assigned before then,
 * and a matching card's validity pre-fills the date picker.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls; 

// ReSharper disable InconsistentNaming

namespace CustomerBaseModule.Views
{
    /// <summary>
    /// Interaction logic for CardWindow.xaml
    /// </summary>
    public partial class CardWindow
    {
        public string Karte { get; set; }
        public CardWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Text must fit an int, so "12345678" passes while "1234-567" or anything above
            // 2147483647 is rejected before any value is stored.
            if (!int.TryParse(txtCard.Text, out _))
            {
                MessageBox.Show(Strings.SR.ResourceManager.GetString("Ungültige KartenNr", System.Threading.Thread.CurrentThread.CurrentUICulture), "", 
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (string.IsNullOrWhiteSpace(txtCard.Text))
            {
                MessageBox.Show(Strings.SR.ResourceManager.GetString("Ungültige KartenNr", System.Threading.Thread.CurrentThread.CurrentUICulture), "", 
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // Falls back to the fixed far-future date when the picker is empty.
                Date = DpDate.SelectedDate.HasValue ? DpDate.SelectedDate.Value : new DateTime(2099, 12, 31);
                Karte = txtCard.Text.Trim();
                // Setting DialogResult to true is what the caller sees as a confirmed entry.
                DialogResult = true;
                Close();
            }
        }

        public DateTime Date { get; set; }

        public Contracts.Repositories.ICustomerRepository Repository { get; set; }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private async void TxtCard_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox txt)
            {
                // The lookup runs only when the text is exactly eight characters long.
                if (txt.Text.Length == 8)
                {
                    var kunde = await Repository.GetCustomerByCard(txt.Text, false);
                    // Either null step yields a null card; SingleOrDefault throws if the customer
                    // holds two cards with this number.
                    var card = kunde?.Cards.SingleOrDefault(t=>t.CardNumber == txt.Text);

                    if (card is {Validity: not null})
                        DpDate.SelectedDate = card.Validity.Value;
                }
            }
        }
    }
}
