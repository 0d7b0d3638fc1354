/*
 * Dialog asking for a statistic name, prefilled with "Statistik". OK stores the text in
 * Statistikname and returns true; Cancel returns false.
 */
using System.Windows;
using System.Windows.Input;

namespace StatisticModule.Windows;

/// <summary>
/// Interaktionslogik für StatisticName.xaml
/// </summary>
public partial class StatisticName : Window
{
    public string Statistikname { get; set; }
    public StatisticName()
    {
        InitializeComponent();
        TextBox1.Text = "Statistik";
        FocusManager.SetFocusedElement(TextBox1, TextBox1);

    }

    /// <summary>
    /// Load repeats the constructor's prefill and focus, so both hold once the window is shown.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        TextBox1.Text = "Statistik";
        FocusManager.SetFocusedElement(TextBox1, TextBox1);
    }

    private void BttnOk_Click(object sender, RoutedEventArgs e)
    {
        Statistikname = TextBox1.Text;
        DialogResult = true;
        Close();
    }

    private void BttnCancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult=false;
        Close();
    }
}
