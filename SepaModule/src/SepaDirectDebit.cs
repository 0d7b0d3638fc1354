using System;
using System.IO;
using System.Windows;
using Contracts.ContentServices;
using Contracts.Controllers;
using Contracts.Repositories;
using DomainClasses.Models;
using Prism.Logging;
using Subsembly.Sepa;
using Address = DomainClasses.Models.Address;
using System.Text;
namespace SepaModule;

/// <summary>
/// Builds a recurring CORE SEPA direct-debit message and a fixed-width C-record line for one
/// invoice record.
/// </summary>
public class SepaDirectDebit : ISepa
{

    private  SepaGermanIBAN _aConverter;

    private readonly ISettingRepository settingRepository;
    private readonly ILoggerFacade loggerFacade;
    private readonly Address address;

    public SepaDirectDebit(ISettingRepository settingRepository, ILoggerFacade loggerFacade,IController appController)
    {
        this.settingRepository = settingRepository;
        this.loggerFacade = loggerFacade;
             // The sender address is read once at construction, so a later settings change only
             // reaches new instances.
             address =Task.Run(() => settingRepository.GetKey<Address>("Address",appController.Address)).Result;
    }

    public void Create(DomainClasses.Models.Record record)
    {
            // Records without bank details or with a zero amount are logged and skipped before any
            // file or message work.
            if (( record.Customer.Bank == null))
            {
                loggerFacade.Log($"Kunde {@record.Customer.FirstName} {@record.Customer.LastName} hat keine Bankverbindung", Category.Info, Priority.None);
                return;
            }

        // Only exactly zero is skipped; negative amounts pass and become positive through Math.Abs
        // below.
        if ((record.PaymentValue == 0.00m))
        {
            loggerFacade.Log($"Rechnungswert des Kunden {@record.Customer.FirstName} {@record.Customer.LastName} ist 0", Category.Info, Priority.None);
            return;
        }


        // Collection date is four days out, moved to Monday when it lands on a weekend: Thursday
        // plus four is Monday, Tuesday plus four is Saturday and becomes Monday.
        DateTime execDate = System.DateTime.Now.AddDays(4);
        if (execDate.DayOfWeek == DayOfWeek.Saturday) execDate = execDate.AddDays(2);
        if (execDate.DayOfWeek == DayOfWeek.Sunday) execDate = execDate.AddDays(1);
            // else do nothing!

        Bank bankIn = new Bank();
        bankIn.Iban = string.Empty;
        bankIn.Bic = string.Empty;

        if ((@record.Customer.Bank != null))
        {
            // This assigns the customer's own Bank object, so the null replacements and the space
            // and slash stripping below change the record's data too.
            bankIn = @record.Customer.Bank;
            if (bankIn.Iban == null) bankIn.Iban = string.Empty;
            if (bankIn.Bic == null) bankIn.Bic = string.Empty;
        }

        // Spaces and slashes are removed, so "DE12 3456/78" becomes "DE12345678".
        bankIn.Iban = bankIn.Iban.Replace(" ", "").Replace("/", "");
        bankIn.Bic = bankIn.Bic.Replace(" ", "").Replace("/", "");

        // Convert.ToInt32 rounds to the nearest integer, half to even, and throws
        // OverflowException when the product is out of Int32 range. Example: 123.45 times 100
        // gives 12345 cents.
        long n_amountInCents = Math.Abs(Convert.ToInt32((@record.PaymentValue * 100.00m)));
        var PaymentString = n_amountInCents.ToString();
        string RefNum =@record.InvoiceNumber.Number; // must be unique for a data collect block
            // The batch id has one-second resolution, so two calls within the same second get the
            // same id.
            string myID = $"{DateTime.Now:yyyy-MM-dd-HH-mm-ss}";
        SepaDirectDebitPaymentInformation aPaymentInformation;
            SepaDocument aDocument = WriteHeaderALastschriftRCur(out aPaymentInformation, myID, address.Iban,address.Bic);
            _aConverter = new SepaGermanIBAN();

            // Load Germanys Bundesbank IBAN/BIC Conversion Database
            try
            {
               // If the table file is missing or unreadable, a message box is shown and the record
               // is left without a C-line.
               _aConverter.LoadBundesbankTableFile(AppDomain.CurrentDomain.BaseDirectory + "\\" + "Templates" + "\\" + "blz_2013_09_09_txt.txt");   // file is named blz_2013_09_09_txt.txt
            }
            catch
            {
                // Through a delegate, so WPF is loaded only when the message is shown.
                new Action(() => MessageBox.Show("Bundesbank Datendatei konnte nicht geladen werden!"))();
                return;
            }

            SepaDirectDebitTransactionInformation transactionInformation
                = (SepaDirectDebitTransactionInformation)aPaymentInformation.NewTransactionInformation();

            // Add Transaction to Payment Information
            aPaymentInformation.TransactionInformations.Add(transactionInformation);

            // Writing of Records C-lines
            StringBuilder newDTAUSFile3 = new StringBuilder();

            // The C-line is only written when the customer has both an IBAN and a BIC after
            // cleanup. Its bank code and account number are the ones a German IBAN holds in
            // characters 5-12 and 13-22.
            if (bankIn.Iban.Length > 0 && bankIn.Bic.Length > 0)
            {
                newDTAUSFile3 = WriteHeaderC(ref newDTAUSFile3, @record.Customer.Name, bankIn.Iban.Substring(4, 8), bankIn.Iban.Substring(12), PaymentString, RefNum, "Rg. " + @record.InvoiceNumber.Number);
            }
    }

    
    /// <summary>
    /// Returns the same builder it was given after appending one C-line. Text fields are cut to 27
    /// characters and padded to 27, and number fields are padded with zeros on the left.
    /// </summary>
    private StringBuilder WriteHeaderC(ref StringBuilder sb, string firma, string blz, string konto , string wert, string lieferscheinnr, string verwendungsZweck)
    {
        firma = firma.Replace("ß", "ss").Replace("+", " ");
        firma = firma.Replace("*", "");
        // Upper-casing runs first, so only the upper-case umlaut replacements apply to the name.
        firma = firma.ToUpper().Replace("Ü", "UE").Replace("Ö", "OE").Replace("Ä", "AE").Replace("Á", "A").Replace("É", "E").Replace("È", "E").Replace("?", "SS").Replace("'","").Replace("\"","");
        if (firma.Length > 27)
        {
            firma = firma.Substring(0, 27);
        }
        verwendungsZweck = verwendungsZweck.Replace("*", "");
        verwendungsZweck = verwendungsZweck.Replace("ü", "ue");
        verwendungsZweck = verwendungsZweck.Replace("ö", "oe");
        verwendungsZweck = verwendungsZweck.Replace("ä", "ae");
        // Umlauts are replaced before upper-casing, so "ü" becomes "UE", while an upper-case "Ü"
        // stays as it is.
        verwendungsZweck = verwendungsZweck.ToUpper();
        if (verwendungsZweck.Length > 27)
        {
            verwendungsZweck = verwendungsZweck.Substring(0, 27);
        }

        var lieferschein = lieferscheinnr;
        lieferschein = lieferschein.ToUpper();
        if (lieferschein.Length > 27)
        {
            lieferschein = lieferschein.Substring(0, 27);
        }
        // The sender's bank code and account number are taken from its IBAN like the customer's.
        var senderIban = address.Iban.Replace(" ", "").Trim();
        sb.Append("0216");
        sb.Append("C");
        sb.Append(senderIban.Substring(4, 8));
        sb.Append(blz.Trim().PadLeft(8, '0'));
        sb.Append(konto.Trim().PadLeft(10, '0'));
        sb.Append("0000000000000");
        sb.Append("05000");
        sb.Append(" "); // template row was wrong with two spaces! correct would be only one. after "05000"
        sb.Append("00000000000");
        sb.Append(senderIban.Substring(4, 8));
        sb.Append(senderIban.Substring(12).PadLeft(10, '0'));
        // The amount is right-aligned in 11 digits, so "123" becomes "00000000123".
        sb.Append(wert.Trim().PadLeft(11, '0'));
        sb.Append("   ");
        sb.Append(firma.Trim().PadRight(27, ' '));
        sb.Append("        ");
        sb.Append(address.Name.Trim().ToUpper().PadRight(27, ' '));   // currently sender name
        sb.Append(verwendungsZweck.PadRight(27, ' '));
        sb.Append("1");
        sb.Append("  ");
        sb.Append("01");
        sb.Append("02");
        sb.Append(lieferschein.Trim().PadRight(27, ' '));
        sb.Append("  ");
        sb.Append("                           ");
        sb.Append("           ");

        return sb;
    }

    /// <summary>
    /// Returns a pain.008.001.02 document holding one payment-information block, which is handed
    /// out through the out parameter.
    /// </summary>
    internal SepaDocument WriteHeaderALastschriftRCur(
        out SepaDirectDebitPaymentInformation sepaDirectDebitPaymentInformation, string idStapel, string IBAN, string BIC)
    {

        SepaMessageInfo myMessageInfo1 = SepaMessageInfo.Create(SepaWellKnownMessageInfos.Pain_008_001_02);

        // Create Message Root Item
        SepaDirectDebitPaymentInitiation aPain =
            (SepaDirectDebitPaymentInitiation)myMessageInfo1.NewMessage();

            // Set Message Values
        aPain.InitiatingParty.Name = address.Company1 + " " + address.Company2;
        loggerFacade.Log("Die BankPartyIdentification wird fallweise nur für österreichische SEPA-Formate benötigt. In Deutschland wird dieses Feld generell nicht benötigt.", Category.Debug, Priority.None);
        loggerFacade.Log("aPain.InitiatingParty.BankPartyIdentification = 'DE00ZZZ00000000000'", Category.Debug, Priority.None);
            // Add Debitory-Info to Message
            sepaDirectDebitPaymentInformation = (SepaDirectDebitPaymentInformation)aPain.NewPaymentInformation();
            // An invalid or empty creditor IBAN or BIC throws, so no document is returned without
            // the creditor's account.
            sepaDirectDebitPaymentInformation.Creditor.Name = (address.Company1 + " " + address.Company2).Trim();
            sepaDirectDebitPaymentInformation.CreditorAccountIBAN = new SepaIBAN(IBAN); ;
            sepaDirectDebitPaymentInformation.CreditorAgentBIC = new SepaBIC(BIC); //Adresse und Bankverbindung der Firma.




            // Set Additional Values
            sepaDirectDebitPaymentInformation.BatchBooking = SepaTriState.Enabled;
            sepaDirectDebitPaymentInformation.LocalInstrumentCode = "CORE"; // or "B2B"
            sepaDirectDebitPaymentInformation.SequenceType = "RCUR"; //  or "FRST" or "RCUR" or "OOFF" or "FNAL"
            DateTime execDate = System.DateTime.Now.AddDays(4);
            if (execDate.DayOfWeek == DayOfWeek.Saturday) execDate = execDate.AddDays(2);
            if (execDate.DayOfWeek == DayOfWeek.Sunday) execDate = execDate.AddDays(1);
            sepaDirectDebitPaymentInformation.RequestedCollectionDate = execDate;
            aPain.PaymentInformations.Add(sepaDirectDebitPaymentInformation);

            // Create Document with Message
            return new SepaDocument(myMessageInfo1, aPain);
    }
}
