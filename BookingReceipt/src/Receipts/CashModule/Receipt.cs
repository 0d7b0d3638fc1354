/*
 * Produces a cash booking receipt in two forms: an A4 PDF saved under the user's Documents folder
 * and, when a receipt printer is configured, an ESC/POS printout sent over a serial port. Create
 * loads the club address from settings into the shared controller, keeps the booking and fonts in
 * fields, and hands over to CreatePage. CreatePage draws one page from top to bottom through the
 * Draw methods. Each of those adds a fixed step to a running baseline and returns it, so their
 * call order is the layout order. After ClosePage releases the graphics, the page is saved, the
 * booking and file path are stored on the BelegeExtended record, and the printout is sent.
 */
using BookingReceipt.Strings;
using Contracts.ContentServices.Receipts;
using Contracts.Controllers;
using Contracts.Repositories;
using Contracts.Services;
using DomainClasses;
using DomainClasses.Models;
using ESCPOS_NET;
using ESCPOS_NET.Emitters;
using ESCPOS_NET.Utilities;
using MongoDB.Entities;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using System.Diagnostics;
using System.Text;

namespace BookingReceipt.Receipts.CashModule
{
    /// <summary>
    /// Drawing state lives in fields. The constructor creates pdf once per instance, so every
    /// Create call on the same instance adds a page to the same document, and each save writes all
    /// pages added so far. gfx is usable only between XGraphics.FromPdfPage and ClosePage.
    /// </summary>
    public class Receipt : IReceipt
    {
        private readonly IController appController;
        private readonly IDebugServices debugServices;
        private readonly ISettingRepository settingRepository;

        private PdfDocument pdf;
        private XGraphics gfx;
        private XFont font;
        private XFont fontNormal;
        /// <summary>
        /// The booking being drawn. Create sets it before any Draw method reads it, and it stays
        /// set after the call returns.
        /// </summary>
        private Data booking;
        private XFont fontHeader;

        /// <summary>
        /// The negative indent is used in two ways: Math.Abs turns it into the 75-point left margin
        /// for labels, and adding it to the page width leaves a 75-point right margin. With
        /// secondColumn at 125, values start at x = 75 + 125 = 200.
        /// </summary>
        private float einrueckung = -75f;
        private int secondColumn = 125;
        private int thirdColum = 100;
        private double offsetRight = 100;

        public Receipt(IController appController, IDebugServices debugServices, ISettingRepository settingRepository)
        {
            this.appController = appController;
            this.debugServices = debugServices;
            this.settingRepository = settingRepository;

            pdf = new PdfDocument();
            // Registers the code-page encodings that .NET does not include by default, so
            // Encoding.GetEncoding can resolve them later in the process.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// The returned task completes after the save and the printout, and carries any exception
        /// from the settings reads, the save or the printer. Fields booking and gfx are shared per
        /// instance, so overlapping calls on one instance would draw into each other's state.
        /// </summary>
        public async Task Create(Data data, BelegeExtended belegeExtended, bool extended = false)
        {
            // The address goes onto the shared controller because DrawStrClubname reads Company1
            // from there. These awaits finish before CreatePage starts drawing.
            appController.Address.Company1 = await settingRepository.GetKey<string>("Clubname");
            appController.Address.City = await settingRepository.GetKey<string>("City");
            appController.Address.Email = await settingRepository.GetKey<string>("Email");
            appController.Address.Street = await settingRepository.GetKey<string>("Street");

            booking = data;

            // CreatePage overwrites offsetY and the three rectangles as soon as it starts, so the
            // values set here have no effect on the layout.
            double offsetY = 0;
            XRect rc, rcFirma, rcLogo;
            rc = new XRect();
            rcFirma = new XRect();
            rcLogo = new XRect();

            // Unicode font encoding lets labels with umlauts, such as Tür and Gültig bis, render
            // in the PDF.
            XPdfFontOptions options = new(PdfFontEncoding.Unicode);

            fontHeader = new XFont("Arial", 20, XFontStyle.Bold, options);
            font = new XFont("Arial", 12, XFontStyle.Regular, options);
            fontNormal = new XFont("Arial", 14, XFontStyle.Regular, options);

            await CreatePage(offsetY, rcFirma, rcLogo, rc, belegeExtended, extended);
        }

        async Task CreatePage(double offsetY, XRect rcFirma, XRect rcLogo, XRect rc, BelegeExtended belegeExtended, bool extended)
        {
            offsetY = 0;

            rcFirma = new XRect();
            rcLogo = new XRect();

            PdfPage page = pdf.AddPage();
            page.Size = PdfSharpCore.PageSize.A4;

            pdf.PageLayout = PdfPageLayout.OneColumn;
            pdf.PageMode = PdfPageMode.UseNone;

            // gfx must exist before any Draw call. rc then spans the whole page from (0, 0), so
            // rc.Width is the A4 width of about 595 points.
            gfx = XGraphics.FromPdfPage(page);
            rc = new XRect(gfx.PageSize);

            rcFirma = new XRect(new XPoint(rc.X + einrueckung, rc.Y + 140), new XSize(rc.Width, 150));

            DrawLogo(rc);

            // The header baseline is rc.Y + 150. The club-name row's return value is discarded, so
            // the card-number row is placed 100 below the header rather than below the club name.
            // With rc.Y = 0, the header sits at 150, the club name at 170, the card number at 250
            // and Beleg-Nr. at 280.
            offsetY = DrawStrBuchungsbeleg(rc);
            DrawStrClubname(offsetY, rc);
            offsetY = DrawCardNumber(offsetY, rc);
            offsetY = DrawStrBelegNr(offsetY, rc);
            offsetY = DrawPartnerLicenseKey(offsetY, rc);
            offsetY = DrawStrGueltigBis(offsetY, rc);
            offsetY = DrawStrTuer(offsetY, rc);
            // The extended layout adds three bonus rows between the opening balance and the
            // top-up. Both branches end with the same three rows, so an extended receipt is three
            // rows longer.
            if (!extended)
            {
                offsetY = DrawStrAnfangsguthaben(offsetY, rc);
                offsetY = DrawStrAufbuchung(offsetY, rc);
                offsetY = DrawStrZahlbetrag(offsetY, rc);
                offsetY = DrawStrEndguthaben(offsetY, rc);
            }
            else
            {
                offsetY = DrawStrAnfangsguthaben(offsetY, rc);
                offsetY = DrawStrAnfangsbonus(offsetY, rc);
                offsetY = DrawStrGewaehrterbonus(offsetY, rc);
                offsetY = DrawStrEndbonus(offsetY, rc);
                offsetY = DrawStrAufbuchung(offsetY, rc);
                offsetY = DrawStrZahlbetrag(offsetY, rc);
                offsetY = DrawStrEndguthaben(offsetY, rc);
            }

            // The street, postcode and ID rows draw only their labels, with nothing after them.
            offsetY = DrawStrName1(offsetY, rc);
            offsetY = DrawStrName2(offsetY, rc);
            offsetY = DrawStrStrasse(offsetY, rc);
            offsetY = DrawStrPlzOrt(offsetY, rc);
            offsetY = DrawStrAusweis(offsetY, rc);
            offsetY = DrawStrUnterschrift(offsetY, rc);

            // This must come after the last Draw call: ClosePage sets gfx to null, so any drawing
            // afterwards would throw a NullReferenceException.
            ClosePage(page);

            // The target folder is the Documents folder plus the localized "Belege" resource name.
            // CreateDirectory runs only when that folder is missing.
            string belegeTarget = @"" + Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\" + SR.ResourceManager.GetString("Belege", Thread.CurrentThread.CurrentUICulture) + "\\";
            if (!Directory.Exists(belegeTarget))
            {
                Directory.CreateDirectory(belegeTarget);
            }

            // The name has second resolution. Card 123 saved at 14:05:09 gives
            // 123-<date>_14-05-09.pdf, so two saves for one card within the same second produce
            // the same path.
            var path = $"{belegeTarget}{booking.CardNumber}-{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.pdf";
            pdf.Save(path);

            // The record is saved only after pdf.Save has returned, so Beleg refers to a file that
            // was written. If the save above throws, no record is stored.
            belegeExtended.Data = booking;
            belegeExtended.Beleg = path;
            await belegeExtended.SaveAsync();

            // "Kein Drucker" is passed as the fallback for a missing BonPrinter key and is also
            // the value that turns the printout off. The baud rate falls back to "9600".
            var com = await settingRepository.GetKey<string>("BonPrinter", "Kein Drucker");
            var baudrate = await settingRepository.GetKey<string>("Baudrate", "9600");

            if (com != "Kein Drucker")
            {
                // int.Parse throws on a non-numeric "Baudrate" setting, and the exception goes to
                // the caller through the returned task. The port is released when the printout is
                // sent.
                using SerialPrinter printer = new SerialPrinter(com, int.Parse(baudrate));
                // The printout reads the address settings again, with empty-string fallbacks, and
                // includes the bonus lines whatever the value of extended. Numbers are padded:
                // card 123 prints as 00000123, Beleg-Nr. 42 as 00042, and a null Beleg-Nr. prints
                // as nothing.
                EPSON e = new EPSON();
                byte[] buffer = ByteSplicer.Combine(
                  e.CenterAlign(),
                  e.PrintLine(""),
                  e.SetStyles(PrintStyle.None), // Reset all styles.
                  e.PrintLine("Buchungsbeleg"),
                  e.PrintLine(await settingRepository.GetKey<string>("Clubname", "")),
                  e.PrintLine(await settingRepository.GetKey<string>("Street", "")),
                  e.PrintLine(await settingRepository.GetKey<string>("City", "")),
                  e.SetStyles(PrintStyle.Italics),
                  e.PrintLine(""),
                  e.LeftAlign(),
                  e.PrintLine("Karten-Nr.:                 " + booking.CardNumber.ToString().PadLeft(8, '0')),
                  e.PrintLine($"Beleg-Nr.: {booking.BelegNummer?.PadLeft(5, '0')} Datum: {DateTime.Now:dd.MM.yyyy HH:mm}"),
                  e.PrintLine($"Partnernummer: {appController.LicenseKey}"),
                  e.PrintLine($"Gültig bis:                   {booking.ValidTill:dd.MM.yyyy}"),
                  e.PrintLine($"Anfangsguthaben:      {booking.OldValue.GetValueOrDefault(0.00M):0.00 €}"),
                  e.PrintLine($"Anfangsbonus:         {booking.OldBonus.GetValueOrDefault(0.00M):0.00 €}"),
                  e.PrintLine($"Gewährter Bonus:      {booking.BonusAmount.GetValueOrDefault(0.00M):0.00 €}"),
                  e.PrintLine($"Neuer Bonus:          {booking.CurrentBonus.GetValueOrDefault(0.00M):0.00 €}"),
                  e.PrintLine($"Aufbuchung:           {booking.PaymentValue + booking.BonusAmount.GetValueOrDefault(0.00M):0.00 €}"),
                  e.PrintLine(""),
                  e.PrintLine("----------------------------------------------------------------"),
                  e.PrintLine($"Zahlbetrag:           {booking.PaymentValue.GetValueOrDefault(0.00M):0.00 €}"),
                  e.PrintLine("----------------------------------------------------------------"),
                  e.PrintLine(""),
                  e.PrintLine($"Endguthaben:          {booking.NewCardValue.GetValueOrDefault(0.00M):0.00 €}"),
                  e.PrintLine(""),
                  e.PrintLine(""),

                  e.SetStyles(PrintStyle.None), // Reset all styles.
                  e.LeftAlign(),
                  e.SetStyles(PrintStyle.FontB | PrintStyle.Italics),
                  e.PrintLine("Name 1: " + booking.LastName),
                  e.PrintLine("Name 2: " + booking.FirstName),
                  e.PrintLine("Strasse / Haus-Nr.:"),
                  e.PrintLine("PLZ / Ort:"),
                  e.PrintLine("Ausweis:"),
                  e.SetStyles(PrintStyle.Italics),
                  e.PrintLine(""),

                  e.FeedLines(2),
                  e.FullCut()

                );

                // The whole buffer, ending with two feed lines and a full cut, is assembled first
                // and then sent to the port in a single Write.
                printer.Write(buffer);
            }
        }


        /// <summary>
        /// Opens the file with whatever program the shell associates with it. Any exception from
        /// Process.Start is swallowed, so a failure to open produces no error.
        /// </summary>
        void ShowPdf(string path)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo
                {
                    FileName = path,
                    UseShellExecute = true
                };
                Process.Start(info);
            }
            catch { }
        }

        /// <summary>
        /// Every row method follows one pattern: add a fixed step to offsetY, draw the label at x =
        /// 75 and the value at the second column, and return the new baseline for the next row.
        /// This first row steps 100; most later rows step 30, and the signature row steps 50.
        /// </summary>
        private double DrawCardNumber(double offsetY, XRect rc)
        {
            offsetY += 100;
            gfx.DrawString("Karten-Nr.:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            gfx.DrawString($"{booking?.CardNumber}", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung) + secondColumn, offsetY);
            return offsetY;
        }

        private double DrawStrBelegNr(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString("Beleg-Nr.:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            gfx.DrawString($"{booking?.BelegNummer?.PadLeft(5, '0') ?? ""}", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung) + secondColumn, offsetY);
            // The date is right-aligned to x = rc.Width - 75 by subtracting its measured width. On
            // a 595-point page, a date 100 points wide starts at 420.
            gfx.DrawString($"{DateTime.Now:dd.MM.yyyy HH:mm}", fontNormal, XBrushes.Black, rc.Width + einrueckung - gfx.MeasureString($"{DateTime.Now:dd.MM.yyyy HH:mm}", fontNormal).Width, offsetY);
            return offsetY;
        }

        private double DrawPartnerLicenseKey(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString("Partner-Nr.:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            gfx.DrawString($"{appController.LicenseKey}", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung) + secondColumn, offsetY);
            return offsetY;
        }

        private double DrawStrTuer(double offsetY, XRect rc)
        {
            offsetY += 30;

            // Each set flag adds its number and a comma, and TrimEnd removes the trailing comma.
            // Door1 and Door3 set give "1,3"; with no flags set the value is empty.
            var door = $"{(booking.Door1 ? "1," : string.Empty)}{(booking.Door2 ? "2," : string.Empty)}{(booking.Door3 ? "3," : string.Empty)}{(booking.Door4 ? "4," : string.Empty)}{(booking.Door5 ? "5," : string.Empty)}{(booking.Door6 ? "6," : string.Empty)}{(booking.Door7 ? "7," : string.Empty)}{(booking.Door8 ? "8," : string.Empty)}{(booking.Door9 ? "9," : string.Empty)}{(booking.Door10 ? "10," : string.Empty)}{(booking.Door11 ? "11," : string.Empty)}{(booking.Door12 ? "12," : string.Empty)}{(booking.Door13 ? "13," : string.Empty)}{(booking.Door14 ? "14," : string.Empty)}{(booking.Door15 ? "15," : string.Empty)}{(booking.Door16 ? "16," : string.Empty)}".TrimEnd(',');

            gfx.DrawString("Tür:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            gfx.DrawString($"{door}", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung) + secondColumn, offsetY);
            return offsetY;
        }

        private double DrawStrGueltigBis(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString("Gültig bis:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            gfx.DrawString($"{booking.ValidTill:dd.MM.yyyy}", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung) + secondColumn, offsetY);
            return offsetY;
        }

        private double DrawStrClubname(double offsetY, XRect rc)
        {
            offsetY += 20;
            // With Company1 null, nothing is drawn. Otherwise the name is centred by starting at
            // half the page width minus half its measured width.
            if (appController.Address?.Company1 != null)
            {
                gfx.DrawString(appController.Address.Company1, font, XBrushes.Black, rc.Width / 2 - gfx.MeasureString(appController.Address.Company1, font).Width / 2, offsetY);
            }
            return offsetY;
        }

        double Offset(XRect rc, string text)
        {
            // Right-aligns amounts so they end at x = 75 + 125 + 80 = 280; an amount 50 points
            // wide starts at 230. Drawing every amount through this helper lines up their right
            // edges.
            return rc.X + Math.Abs(einrueckung) + secondColumn - gfx.MeasureString(text, fontNormal).Width + 80;
        }

        private double DrawStrAufbuchung(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString("Aufbuchung:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);

            // A null PaymentValue makes the sum null, which formats as an empty string. Otherwise
            // a payment of 50 plus a bonus of 5 shows 55 with two decimals and the current
            // culture's decimal separator, followed by €.
            var text = $"{booking.PaymentValue + booking.BonusAmount.GetValueOrDefault(0.00M):0.00 €}";
            gfx.DrawString(text, fontNormal, XBrushes.Black, Offset(rc, text), offsetY);
            return offsetY;
        }

        private double DrawStrZahlbetrag(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString("Zahlbetrag:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);

            var text = $"{booking.PaymentValue:0.00 €}";
            gfx.DrawString(text, fontNormal, XBrushes.Black, Offset(rc, text), offsetY);
            // The box starts at x = 65 and runs from 17 above the baseline to 8 below it. It is
            // rc.Width - 140 wide, so on 595 points it ends at 520, the same right margin as the
            // date.
            gfx.DrawRectangle(new XPen(XColors.Black, 1), rc.X + Math.Abs(einrueckung) - 10, offsetY - 17, rc.Width - 140, 25);
            return offsetY;
        }

        private double DrawStrAnfangsguthaben(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString("Anfangsguthaben:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);

            var text = $"{booking.OldValue.GetValueOrDefault(0.00M):0.00 €}";
            gfx.DrawString(text, fontNormal, XBrushes.Black, Offset(rc, text), offsetY);
            return offsetY;
        }

        private double DrawStrAnfangsbonus(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString("Anfangsbonus:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);

            var text = $"{booking.OldBonus.GetValueOrDefault(0.00M):0.00 €}";
            gfx.DrawString(text, fontNormal, XBrushes.Black, Offset(rc, text), offsetY);
            return offsetY;
        }

        private double DrawStrGewaehrterbonus(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString("Gewährter Bonus:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);

            var text = $"{booking.BonusAmount.GetValueOrDefault(0.00M):0.00 €}";
            gfx.DrawString(text, fontNormal, XBrushes.Black, Offset(rc, text), offsetY);
            return offsetY;
        }

        private double DrawStrEndbonus(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString("Neuer Bonus:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            // CurrentBonus is formatted without GetValueOrDefault, and so is NewCardValue in
            // DrawStrEndguthaben. A null value therefore draws an empty amount in the PDF, while
            // the printout shows 0.00 for it.
            var text = $"{booking.CurrentBonus:0.00 €}";
            gfx.DrawString(text, fontNormal, XBrushes.Black, Offset(rc, text), offsetY);
            return offsetY;
        }

        private double DrawStrEndguthaben(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString("Endguthaben:", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            var text = $"{booking.NewCardValue:0.00 €}";
            gfx.DrawString(text, fontNormal, XBrushes.Black, Offset(rc, text), offsetY);
            return offsetY;
        }

        private double DrawStrName1(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString($"Name1: {booking.LastName}", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            return offsetY;
        }
        private double DrawStrName2(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString($"Name2: {booking.FirstName}", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            return offsetY;
        }

        private double DrawStrStrasse(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString($"Strasse / Haus-Nr.: {string.Empty}", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            return offsetY;
        }

        private double DrawStrPlzOrt(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString($"PLZ / Ort:         {string.Empty}", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            return offsetY;
        }

        private double DrawStrAusweis(double offsetY, XRect rc)
        {
            offsetY += 30;
            gfx.DrawString($"Ausweis-Nr.:         {string.Empty}", fontNormal, XBrushes.Black, rc.X + Math.Abs(einrueckung), offsetY);
            return offsetY;
        }

        private double DrawStrUnterschrift(double offsetY, XRect rc)
        {
            offsetY += 50;
            gfx.DrawString($"Unterschrift", fontNormal, XBrushes.Black, rc.Width - 200 - gfx.MeasureString($"Unterschrift", fontNormal).Width, offsetY);
            gfx.DrawLine(new XPen(XColors.Black, 1), rc.Width - 230 - gfx.MeasureString($"Unterschrift", fontNormal).Width, offsetY - 15, rc.Width - 250 + gfx.MeasureString($"Unterschrift", fontNormal).Width, offsetY - 15);
            return offsetY;
        }

        private double DrawStrBuchungsbeleg(XRect rc)
        {
            // The header baseline sits 150 below the page top and is where the running offset for
            // all later rows starts. The title comes from the localized resources for the current
            // UI culture, and the same lookup is measured to centre it.
            double offsetY = rc.Y + 70 + 80;
            gfx.DrawString(SR.ResourceManager.GetString("Buchungsbeleg", Thread.CurrentThread.CurrentUICulture), fontHeader, XBrushes.Black, rc.Width / 2 - gfx.MeasureString(SR.ResourceManager.GetString("Buchungsbeleg", Thread.CurrentThread.CurrentUICulture), fontHeader).Width / 2, offsetY);
            return offsetY;
        }

        void DrawLogo(XRect rc)
        {
            // The logo box is 130 by 65 at y = 70, with its right edge at rc.Width - 75, the same
            // right margin as the date. On a 595-point page it spans x = 390 to 520.
            XRect rcLogo = new XRect(new XPoint(rc.Width + einrueckung - 130, rc.Y + 70), new XSize(130, 65));

            // The image is loaded from the Images folder under the application base directory on
            // every call and disposed once it has been drawn.
            var path = $"{System.AppDomain.CurrentDomain.BaseDirectory}\\Images\\Logo-SystemCard.png";
            using XImage image = XImage.FromFile(path);

            gfx.DrawImage(image, rcLogo);
        }

        void ClosePage(PdfPage page)
        {
            // Closing the page and clearing gfx ends drawing on this page. The next CreatePage
            // creates a new gfx for its own page.
            page.Close();
            gfx = null;
        }
    }
}
