/*
 * Code-behind for the card initialisation form. Its selection handlers cast DataContext to the
 * concrete InitCardViewModel and write values straight into it. It sets the seconds value, the
 * SmsIndex and the Ladedaten delete flag. It also switches the form between the Tuerleser and the
 * other mode, and presets the pulse, clock, pause and price text boxes for each. In Tuerleser mode
 * it fetches the LblTuer text from the view model asynchronously.
 */
#nullable enable
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SettingsModule.Interfaces;
using SettingsModule.ViewModels;
using SettingsModule.Strings;
using Contracts.Contents;

namespace SettingsModule.Views
{
    /// <summary>
    /// Interaction logic for InitCardView.xaml
    /// </summary>
    public partial class InitCardView : IInitCardView
    {
        public InitCardView()
        {
            InitializeComponent();

        }

        void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
        }

        void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }


        /// <summary>
        /// The seconds value is taken from the Tag of the chosen ComboBoxItem, parsed as decimal,
        /// and not from its displayed text.
        /// </summary>
        private void cmbSeconds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CmbSeconds.SelectedItem != null)
            {
                if (CmbSeconds.SelectedItem is ComboBoxItem cmbi)
                {
                    InitCardViewModel model = (InitCardViewModel)this.DataContext;
                    model.Seconds = decimal.Parse((cmbi.Tag).ToString());
                }
            }
            else
            {
                // A cleared selection stores -1 as the seconds value and sets the index to -1.
                InitCardViewModel model = (InitCardViewModel)this.DataContext;
                model.Seconds = -1;
                CmbSeconds.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Index 1 turns Tuerleser off. The pulse and clock are fixed at 01 and disabled, while the
        /// pause stays editable at 01. Any other index turns Tuerleser on, sets 09 / 01 / 07, and
        /// zeroes the four price fields.
        /// </summary>
        private async void CmbTuer_Selectionchanged(object sender, SelectionChangedEventArgs e)
        {
            if (CmbTuer.SelectedIndex == 1)
            {
                ((InitCardViewModel)DataContext).IsTuerleser = false;
                xPuls.Text = "01";
                yTakt.Text = "01";
                xPause.Text = "01";
                xPuls.IsEnabled = false;
                yTakt.IsEnabled = false;
                xPause.IsEnabled = true;
            }
            else
            {
                ((InitCardViewModel)DataContext).IsTuerleser = true;
                xPuls.Text = "09";
                xPause.Text = "07";
                yTakt.Text = "01";
                xPuls.IsEnabled = true;
                yTakt.IsEnabled = true;
                xStandardPreis.Text = 0.ToString();
                xPreisPro.Text = 0.ToString();
                xGastpreis0.Text = 0.ToString();
                xGastpreis1.Text = 0.ToString();
            }
            // LblTuer follows the mode just set, so it is enabled only in Tuerleser mode.
            LblTuer.IsEnabled = ((InitCardViewModel)DataContext).IsTuerleser;
            if (((InitCardViewModel)DataContext).IsTuerleser)
            {
                var model = (InitCardViewModel)this.DataContext;
                // Because the handler is async void, the label text is set after
                // GetTuerbezeichnung completes, and control returns to the UI before that.
                model.LblTuer = await model.GetTuerbezeichnung();
            }
        }
        public IViewModelFirst ViewModel
        {
            get => (IInitCardViewModel)DataContext;
            set => DataContext = value;
        }

        private void cmbLadedaten_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CmbLadedaten.SelectedItem != null)
            {
                // The item text is matched against the "Nein" resource for the current UI culture.
                // If the text contains it, IsLadedatenDelete is false; any other item sets it
                // true.
                if (CmbLadedaten.SelectedItem.ToString().Contains(SR.ResourceManager.GetString("Nein", Thread.CurrentThread.CurrentUICulture))) ((InitCardViewModel)DataContext).IsLadedatenDelete = false;
                else ((InitCardViewModel)DataContext).IsLadedatenDelete = true;
            }
            else
            {
                // With no selection, the flag is set false and index 1 is reselected, which raises
                // this handler again with an item.
                InitCardViewModel model = (InitCardViewModel)this.DataContext;
                model.IsLadedatenDelete = false;
                CmbLadedaten.SelectedIndex = 1;
            }

        }

        private void TxtSMS_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is InitCardViewModel model)
            {
                // Übersetze den ausgewählten Text zurück in den numerischen Index
                string selectedText = ((ComboBoxItem)txtSMS.SelectedItem).Content.ToString(); // Enthält den ausgewählten Text im Klartext
                // Maps the German item text to SmsIndex 0 to 3. Text that matches none of the four
                // cases leaves SmsIndex unchanged.
                switch (selectedText)
                {
                    case "nicht speichern - keine SMS":
                        model.SmsIndex = 0;
                        break;
                    case "speichern, keine SMS":
                        model.SmsIndex = 1;
                        break;
                    case "nicht speichern, SMS senden":
                        model.SmsIndex = 2;
                        break;
                    case "speichern, SMS senden":
                        model.SmsIndex = 3;
                        break;
                }
            }
        }
    }
}
