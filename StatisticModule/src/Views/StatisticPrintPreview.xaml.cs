using DomainClasses.Models;
using System.Windows;
using System.Windows.Controls;

namespace StatisticModule.Views;

/// <summary>
/// Interaktionslogik für StatisticPrintPreview.xaml
/// </summary>
public partial class StatisticPrintPreview : UserControl
{
    public StatisticPrintPreview()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Totals are shown only when lastPage is true; their defaults of 0 apply to pages that hide
    /// them.
    /// </summary>
    public StatisticPrintPreview(List<Data> daten, int pageNumber, string statistikName,decimal saldo,bool lastPage,int maxpage,decimal ec=0, decimal bar=0, decimal cr=0, decimal m=0, decimal r=0)
    {
        InitializeComponent();
        Create(daten,pageNumber,statistikName,saldo,lastPage,maxpage, ec,bar, cr, m, r);
    }

    /// <summary>
    /// Fills the header, the page footer and the rows for one page. The header date is the day of
    /// printing, not a booking date; maxPage is the total page count.
    /// </summary>
    private void Create(List<Data> daten, int pageNumber,string statistikName,decimal saldo,bool lastPage,int maxPage, decimal ec, decimal bar, decimal cr, decimal m, decimal r)
    {


        //Tragen Sie den Statistik Namen ein
        txtStatistikName.Text = statistikName;

        //Tragen Sie das heutige Datum ein
        txtDatum.Text = $"{DateTime.Now:dd.MM.yyyy}";

        //Tragen Sie die aktuelle Seitenzahl ein
        txtSeite.Text = $"Seite {pageNumber} von {maxPage}";

        //ist es ein normaler Seitendruck
        if (!lastPage)
        {
            //Saldo unsichtbar setzen
            SetControlsHidden();

        }
        else
        {
            //Saldo sichtbar setzen
            SetControlsVisible(saldo, ec, bar,cr, m,r); 
            
            
        }

        // Each entry adds one cell to every column stack, in column order.
        foreach(Data data in daten)
        {
            FillColumns(data);
        }


    }

    /// <summary>
    /// The eight columns are separate StackPanels, so rows line up only while every cell has the
    /// same height; a taller cell would shift its column against the others.
    /// </summary>
    private void FillColumns(Data data)
    {
        for(int i = 0; i < 8; i++)
        {
            var txt = CreateTextBlockRow();
            switch(i)
            {
                case 0:
                    {
                        SetColumnId(txt, data);
                        break;
                    }
                case 1:
                    {
                        SetColumnBookingDate(txt, data);
                        break;
                    }
                case 2:
                    {
                        SetColumnCardNumber(txt, data);
                        break;
                    }
                case 3:
                    {
                        SetColumnPaymentValue(txt, data);
                        break;
                    }
                case 4:
                    {

                        SetColumnNamen(txt, data);
                        break;
                    }
                case 5:
                    {
                        SetColumnCostType(txt, data);
                        break;
                    }
                case 6:
                    {
                        SetColumnDataType(txt, data);
                        break;
                    }
                case 7:
                    {
                        SetColumnUser(txt, data);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Every cell uses FontSize 12 on one line, which keeps the column stacks in step.
    /// </summary>
    private static TextBlock CreateTextBlockRow()
    {
        return new TextBlock()
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            FontSize = 12,

        };
    }

    private void SetColumnUser(TextBlock txt, Data data)
    {
        txt.HorizontalAlignment = HorizontalAlignment.Center;
        txt.TextAlignment = TextAlignment.Center;
        // A missing user ID shows as an empty cell.
        txt.Text = data.User.ID is null ? "" : data.User.ID;
        stUSerID.Children.Add(txt);
    }

    private void SetColumnDataType(TextBlock txt, Data data)
    {
        txt.HorizontalAlignment = HorizontalAlignment.Center;
        txt.TextAlignment = TextAlignment.Center;
        txt.Text = data.DataType;
        stSA.Children.Add(txt);
    }

    private void SetColumnCostType(TextBlock txt, Data data)
    {
        txt.HorizontalAlignment = HorizontalAlignment.Center;
        txt.TextAlignment = TextAlignment.Center;
        txt.Text = data.CostType;
        stKA.Children.Add(txt);
    }

    private void SetColumnNamen(TextBlock txt, Data data)
    {
        txt.Text = data.Namen;
        stName.Children.Add(txt);
    }

    private void SetColumnPaymentValue(TextBlock txt, Data data)
    {
        txt.HorizontalAlignment = HorizontalAlignment.Right;
        txt.Margin = new Thickness(0, 0, 15, 0);
        txt.TextAlignment = TextAlignment.Right;
        // A null value prints as an empty cell; numbers follow the current culture.
        txt.Text = $"{data.PaymentValue}";
        stBetrag.Children.Add(txt);
    }

    private void SetColumnId(TextBlock txt, Data data)
    {
        txt.Text = data.ID.ToString();
        stID.Children.Add(txt);
    }

    private void SetColumnCardNumber(TextBlock txt, Data data)
    {

        txt.HorizontalAlignment = HorizontalAlignment.Center;
        txt.TextAlignment = TextAlignment.Center;
        // Pads to at least 8 digits: 1234 becomes 00001234; longer numbers are kept whole.
        txt.Text = data.CardNumber.ToString().PadLeft(8, '0');
        stKarte.Children.Add(txt);
    }

    private void SetColumnBookingDate(TextBlock txt, Data data)
    {

        txt.HorizontalAlignment = HorizontalAlignment.Center;
        txt.TextAlignment = TextAlignment.Center;
        // Shows date and time with seconds on a 24-hour clock.
        txt.Text = $"{data.BookingDate:dd.MM.yyyy HH:mm:ss}";
        stDatum.Children.Add(txt);
    }

    /// <summary>
    /// C2 uses the current culture's currency symbol and two decimals; under German culture 1234.5
    /// shows as 1.234,50 €.
    /// </summary>
    private void SetControlsVisible(decimal saldo, decimal ec, decimal bar, decimal cr, decimal m, decimal r)
    {
        //Set the saldo text visible
        lblSaldo.Visibility = Visibility.Visible;
        SaldoGesamt.Visibility = Visibility.Visible;

        //Set the saldo text  and value of the Total
        SaldoGesamt.Content = $"{saldo:C2}";

        //Set the saldo text  and value of the Bar
        lblSaldoB.Visibility = Visibility.Visible;
        SaldoB.Content = $"{bar:C2}";
        SaldoB.Visibility = Visibility.Visible;

        //Set the saldo text  and value of the CR
        lblSaldoCR.Visibility = Visibility.Visible;
        SaldoCR.Content = $"{cr:C2}";
        SaldoCR.Visibility = Visibility.Visible;

        //Set the saldo text  and value of the ECs
        lblSaldoEC.Visibility = Visibility.Visible;
        SaldoEC.Content = $"{ec:C2}";
        SaldoEC.Visibility = Visibility.Visible;

        //Set the saldo text  and value of the Menu
        lblSaldoM.Visibility = Visibility.Visible;
        SaldoM.Content = $"{m:C2}";
        SaldoM.Visibility = Visibility.Visible;

        //Set the saldo text  and value of the Invoice
        lblSaldoR.Visibility = Visibility.Visible;
        SaldoR.Content = $"{r:C2}";
        SaldoR.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Hidden, not Collapsed, so the totals block keeps its space and the entry area has the same
    /// height on every page.
    /// </summary>
    private void SetControlsHidden()
    {
        //Hide the saldo text and laue of the Total
        lblSaldo.Visibility = Visibility.Hidden;
        SaldoGesamt.Visibility = Visibility.Hidden;

        //Hide the saldo text and laue of the Bar
        lblSaldoB.Visibility = Visibility.Hidden;
        SaldoB.Visibility = Visibility.Hidden;

        //Hide the saldo text and laue of the CR
        lblSaldoCR.Visibility = Visibility.Hidden;
        SaldoCR.Visibility = Visibility.Hidden;

        //Hide the saldo text and laue of the EC
        lblSaldoEC.Visibility = Visibility.Hidden;
        SaldoEC.Visibility = Visibility.Hidden;

        //Hide the saldo text and laue of the Menu
        lblSaldoM.Visibility = Visibility.Hidden;
        SaldoM.Visibility = Visibility.Hidden;

        //Hide the saldo text and laue of the Invoice
        lblSaldoR.Visibility = Visibility.Hidden;
        SaldoR.Visibility = Visibility.Hidden;
    }
}
