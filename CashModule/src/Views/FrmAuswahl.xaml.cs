/*
 * Modal choice dialog with four radio buttons. Checking any of them stores a code from 1 to 4 in
 * Status, sets DialogResult to true and closes the window, so a caller reads Status after
 * ShowDialog returns true. The constructor fills the title and labels from localized strings.
 */
using System.Windows;
using CashModule.Strings;

namespace CashModule.Views;

public partial class FrmAuswahl : Window
{
    public int Status { get; set; }
    public FrmAuswahl()
    {
        InitializeComponent();
        Title = SR.Aktion;
        LblTitle.Content =  SR.Bitte_wählen_;
        LblMitglied.Content = SR.Mitglied;
        LblPro.Content = SR.Pro;
        LblNurAnzeigen.Content = SR.Nur_anzeigen;
    }
    private void Gast_OnChecked(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult only works on a window opened with ShowDialog.
        Status = 1;
        DialogResult = true;
        Close();
    }

    private void Mitglied_OnChecked(object sender, RoutedEventArgs e)
    {
        Status = 2;
        DialogResult = true;
        Close();
    }

    private void Pro_OnChecked(object sender, RoutedEventArgs e)
    {
        Status = 3;
        DialogResult = true;
        Close();
    }

    private void NurLesen_OnChecked(object sender, RoutedEventArgs e)
    {
        Status = 4;
        DialogResult = true;
        Close();
    }
}
