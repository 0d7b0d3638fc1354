using Contracts.Controllers;
using DomainClasses.Models;
using StatisticModule.Views;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace StatisticModule.Windows;

public class StatisticSchein
{
    private readonly IController appController;

    //Für DIN A5 sind 148x210mm
    //DIN A4 sind dann doppelt, da wir hier im Landscape also liegend drucken ist die Höhe der breite 420mm und die Höhe der Breite von A5
    // 210mm.
    //Wichtig: Die Papiergröße liegt nicht mittig im Papier:
    //210mm / 25.4 * 96 da in der xaml mit 96 gesvaced wurde 
    //arbeiten wir ausschließlich mit diesen Abmessungen.
    // A5 5.83 * 96 = 559,68
    // A4 11.69 * 96 = 1122,24

    //Breite und Höhe der ZettelPrintPreviewDisplay Control
    // Die ist nicht auf inch normiert daher rechnen wir die hier um auf die Tatsächlich inch.
    //inch Wert/96 =inches
    // inches * 25.4 = mm
    private const double PAPER_SIZE_WIDTH = 768;
    /// <summary>
    /// At 96 units per inch the page is 8 by 12 inches: 768 / 96 = 8 and 1152 / 96 = 12.
    /// </summary>
    private const double PAPER_SIZE_HEIGHT = 1152;
                                                   //Ein Label
    private const double LABEL_WIDTH = 700;
    /// <summary>
    /// Matches the 700 by 1104 size of StatisticPrintPreview; with SIDE_MARGIN 18.24 it ends at
    /// 718.24, inside the 768 width.
    /// </summary>
    private const double LABEL_HEIGHT = 1104;


    private const double SIDE_MARGIN = 18.24;
    private const double TOP_MARGIN = 0;
    private const double HORIZONTAL_GAP = 12.48;
    private const int DURCHSCHLAEGE = 2;
    private const int DURCHSCHLAEGE_ANLAGE = 2;
    /// <summary>
    /// Kept as double so the page count division below is not an integer division.
    /// </summary>
    private const double LABELS_PER_SHEET = 55;

    private int singleID;
    private Component component = new();
    public int SingleID
    {
        get => singleID;
        set => singleID = value;
    }

    public StatisticSchein(IController appController)
    {
        this.appController=appController;
    }

    private FixedPage CreatePage()
    {
        var page = new FixedPage();
        page.Background = Brushes.White;
        page.Width = PAPER_SIZE_WIDTH;
        page.Height = PAPER_SIZE_HEIGHT;
        return page;
    }

    /// <summary>
    /// Each page holds up to 55 entries and is added copies times in a row, so the document has
    /// pages times copies pages. An empty list returns a document without pages.
    /// </summary>
    public FixedDocument CreateDocument(List<Data> daten, int copies,string statistikName)
    {
        //Erstelle Statistikdokument
        var doc = new FixedDocument();
        doc.DocumentPaginator.PageSize = new Size(PAPER_SIZE_WIDTH, PAPER_SIZE_HEIGHT);


        //Zähle die Einträge in der Statistik
        var entryCount = daten.Count();

        //Rechne Gesamt Summe aller Beträge
        decimal saldo;

        // On any exception a total falls back to 0; entries without a value count as 0.
        try
        {
            saldo = daten.Sum(em => em.PaymentValue ?? 0.00m);
        }
        catch (Exception exc)
        {

            saldo = 0.00m;
        }


        //Rechne die Summe der EC-Beträge
        decimal ec;
        try
        {
            ec = daten.Where(em => em.CostType == "EC").Sum(em => em.PaymentValue ?? 0.00m);
        }
        catch (Exception exc)
        {
            ec = 0.00m;
        }

        //Rechne die Summe der Barbeträge
        decimal bar;
        try
        {
            bar = daten.Where(em => em.CostType == "B").Sum(em => em.PaymentValue ?? 0.00m);
        }
        catch (Exception exc)
        {
            bar = 0.00m;
        }
        //Rechne die Summe der CR-Beträge
        decimal cr;
        try
        {
            cr = daten.Where(em => em.CostType == "CR").Sum(em => em.PaymentValue ?? 0.00m);
        }
        catch (Exception exc)
        {
            cr = 0.00m;
        }
        //Rechne die Summe der M-Beträge
        decimal m;
        try
        {
            m = daten.Where(em => em.CostType == "M").Sum(em => em.PaymentValue ?? 0.00m);
        }
        catch (Exception exc)
        {
            m = 0.00m;
        }
        //Rechne die Summe der Rechnungsbeträge
        decimal r;
        try
        {
            // The invoice total covers data types Rg and L, whatever their cost type.
            r = daten.Where(em => (em.DataType == "Rg") || (em.DataType == "L")).Sum(em => em.PaymentValue ?? 0.00m);
        }
        catch (Exception exc)
        {
            r = 0.00m;
        }

        //ist die Anzahl größer 0 wird ein Bericht gedruckt
        if (entryCount > 0)
        {
            //Anzahl der Seiten
            double pageCount = Math.Ceiling(entryCount / LABELS_PER_SHEET);

            //Fülle den Artikel in den Eintrag ein
            int count = 0;
            for (int i = 0; i < pageCount; i++)
            {
                List<Data> tempList = new List<Data>();

                // Example: 120 entries give 3 pages with 55, 55 and 10 entries; the break stops at
                // the end of the list.
                for (int y = count; y < (i + 1) * LABELS_PER_SHEET; y++)
                {
                    if (y > daten.Count - 1) break;
                    tempList.Add(daten[y]);
                }
                count += (int)LABELS_PER_SHEET;

                // The totals cover the whole list, not this page; only the last page, where i ==
                // pageCount - 1, shows them.
                for (int y = 0; y < copies; y++)
                {
                    var pagecontent = new PageContent();
                    var fixedPage = CreatePage();

                    // Hier wird der Elternteil angelegt
                    var zettel = new StatisticPrintPreview(tempList,i+1, statistikName,saldo,i == pageCount-1,(int) pageCount,ec,bar,cr,m,r);
                    FixedPage.SetLeft(zettel, SIDE_MARGIN);
                    FixedPage.SetTop(zettel, TOP_MARGIN);

                    fixedPage.Children.Add(zettel);

                    // Das Layout aktualisieren, ohne das werden die etiketten nicht richtig angeordnet.
                    fixedPage.Measure(new Size(PAPER_SIZE_WIDTH, PAPER_SIZE_HEIGHT));
                    fixedPage.Arrange(new Rect(new Point(), new Size(PAPER_SIZE_WIDTH, PAPER_SIZE_HEIGHT)));
                    fixedPage.UpdateLayout();

                    ((IAddChild)pagecontent).AddChild(fixedPage);
                    doc.Pages.Add(pagecontent);
                }
            }
        }
        return doc;
    }



    public Point ScreenDpi
    {
        get
        {
            // Reads the desktop DPI through a screen graphics context, released right after.
            using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return new Point(g.DpiX, g.DpiY);
            }
        }
    }
}
