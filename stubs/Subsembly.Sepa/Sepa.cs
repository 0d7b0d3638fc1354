// Stand-in for Subsembly.Sepa: the pain.008 direct-debit message written as XML, IBAN/BIC checks, the Bundesbank BLZ table.
using System.IO;
using System.Numerics;
using System.Text;
using System.Xml.Linq;

namespace Subsembly.Sepa;

public enum SepaWellKnownMessageInfos { Pain_008_001_02 = 1 }

public enum SepaTriState { Default, Disabled, Enabled }

public class SepaMessageInfo
{
    internal XNamespace Namespace;

    public static SepaMessageInfo Create(SepaWellKnownMessageInfos info) =>
        new() { Namespace = "urn:iso:std:iso:20022:tech:xsd:" + info.ToString().ToLower().Replace('_', '.') };

    public SepaDirectDebitPaymentInitiation NewMessage() => new();
}

public class SepaParty { public string Name { get; set; } }

public class SepaIBAN
{
    readonly string iban;

    /// <summary>Throws unless the IBAN's check digits are right (ISO 13616, mod 97).</summary>
    public SepaIBAN(string iban)
    {
        if (iban?.Length is not (>= 15 and <= 34) || BigInteger.Parse(string.Concat((iban[4..] + iban[..4]).Select(c => char.IsDigit(c) ? c - '0' + "" : c - 'A' + 10 + ""))) % 97 != 1)
            throw new ArgumentException("IBAN " + iban);
        this.iban = iban;
    }

    public override string ToString() => iban;
}

public class SepaBIC
{
    readonly string bic;

    public SepaBIC(string bic) => this.bic = bic?.Length is 8 or 11 ? bic : throw new ArgumentException("BIC " + bic);

    public override string ToString() => bic;
}

public class SepaDirectDebitPaymentInitiation
{
    public SepaParty InitiatingParty { get; } = new();
    public List<SepaDirectDebitPaymentInformation> PaymentInformations { get; } = [];
    public SepaDirectDebitPaymentInformation NewPaymentInformation() => new();
}

public class SepaDirectDebitPaymentInformation
{
    public SepaParty Creditor { get; } = new();
    public SepaIBAN CreditorAccountIBAN { get; set; }
    public SepaBIC CreditorAgentBIC { get; set; }
    public SepaTriState BatchBooking { get; set; }
    public string LocalInstrumentCode { get; set; }
    public string SequenceType { get; set; }
    public DateTime RequestedCollectionDate { get; set; }
}

public class SepaCreditTransferTransactionInformation { }

public class SepaCreditTransferPaymentInformation
{
    public List<SepaCreditTransferTransactionInformation> TransactionInformations { get; } = [];
    public SepaCreditTransferTransactionInformation NewTransactionInformation() => new();
}

/// <summary>The message as a pain.008 XML document.</summary>
public class SepaDocument(SepaMessageInfo info, SepaDirectDebitPaymentInitiation pain) : XDocument(Build(info, pain))
{
    static XElement Build(SepaMessageInfo info, SepaDirectDebitPaymentInitiation pain)
    {
        XElement E(string name, params object[] content) => new(info.Namespace + name, content);
        return E("Document", E("CstmrDrctDbtInitn",
            E("GrpHdr", E("CreDtTm", DateTime.Now.ToString("s")), E("NbOfTxs", 0), E("InitgPty", E("Nm", pain.InitiatingParty.Name))),
            pain.PaymentInformations.Select(p => E("PmtInf", E("PmtMtd", "DD"),
                p.BatchBooking == SepaTriState.Default ? null : E("BtchBookg", p.BatchBooking == SepaTriState.Enabled), E("NbOfTxs", 0),
                E("PmtTpInf", E("SvcLvl", E("Cd", "SEPA")), E("LclInstrm", E("Cd", p.LocalInstrumentCode)), E("SeqTp", p.SequenceType)),
                E("ReqdColltnDt", p.RequestedCollectionDate.ToString("yyyy-MM-dd")), E("Cdtr", E("Nm", p.Creditor.Name)),
                E("CdtrAcct", E("Id", E("IBAN", p.CreditorAccountIBAN))), E("CdtrAgt", E("FinInstnId", E("BIC", p.CreditorAgentBIC)))))));
    }
}

public class SepaGermanIBAN
{
    readonly Dictionary<string, string> bics = [];

    /// <summary>Reads the Bundesbank's fixed-width BLZ file: bank code in columns 1-8, BIC in 140-150.</summary>
    public void LoadBundesbankTableFile(string path)
    {
        foreach (var line in File.ReadLines(path, Encoding.Latin1))
            bics[line[..8]] = line.Substring(139, 11).Trim();
    }
}
