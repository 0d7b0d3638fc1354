/*
 * Code-behind for the date and time card. The ViewModel property stores the view model in
 * DataContext. A Loaded handler for a DatePicker blanks its watermark through reflection and
 * presets today's date.
 */
#nullable enable
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SettingsModule.Interfaces;
using Contracts.Contents;

namespace SettingsModule.Views
{
    /// <summary>
    /// Interaction logic for DateTimeCardView.xaml
    /// </summary>
    public partial class DateTimeCardView : IDateTimeCardView
    {
        public DateTimeCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DatePicker-Control, default Date = DateTime.Now, Watermark="" ausblenden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns early when the handler is attached to anything other than a DatePicker.
            if (!(sender is DatePicker datePicker)) return;

            // Reads the private text box field of the DatePicker by reflection. If the field or
            // the Watermark property is not found, only the watermark step is skipped and the date
            // is still set.
            FieldInfo? field = datePicker.GetType().GetField("_textBox", BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null && field.GetValue(datePicker) is DatePickerTextBox textbox)
            {
                var textbox_type = textbox.GetType();
                var watermark_prop = textbox_type.GetProperty("Watermark", BindingFlags.NonPublic | BindingFlags.Instance);
                watermark_prop?.SetValue(textbox, "", null);
            }

            // Uses the Date part, which is today at midnight. It runs on every Loaded event, so
            // any earlier selection is replaced when the control loads again.
            datePicker.SelectedDate = DateTime.Now.Date;
        }

        public IViewModelFirst ViewModel
        {
            get => (IDateTimeCardViewModel)DataContext;
            set => DataContext = value;
        }
    }
}
