// Stand-in for Subsembly.Sepa: the direct-debit message's parts as plain objects (no XML is written), IBAN/BIC checks, the Bundesbank BLZ table.
using System.IO;
using System.Numerics;
using System.Text;

namespace Subsembly.Sepa;

public enum SepaWellKnownMessageInfos { Pain_008_001_02 }

public enum SepaTriState { Enabled }

public class SepaMessageInfo
{
    public static SepaMessageInfo Create(SepaWellKnownMessageInfos info) => new();

    public SepaDirectDebitPaymentInitiation NewMessage() => new();
}

public class SepaParty { public string Name { get; set; } }

public class SepaIBAN
{
    /// <summary>Throws unless the IBAN's check digits are right (ISO 13616, mod 97).</summary>
    public SepaIBAN(string iban)
    {
        if (iban?.Length is not (>= 15 and <= 34) || BigInteger.Parse(string.Concat((iban[4..] + iban[..4]).Select(c => char.IsDigit(c) ? c - '0' + "" : c - 'A' + 10 + ""))) % 97 != 1)
            throw new ArgumentException("IBAN " + iban);
    }
}

public class SepaBIC
{
    public SepaBIC(string bic)
    {
        if (bic?.Length is not (8 or 11)) throw new ArgumentException("BIC " + bic);
    }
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
    public List<SepaDirectDebitTransactionInformation> TransactionInformations { get; } = [];
    public SepaDirectDebitTransactionInformation NewTransactionInformation() => new();
}

public class SepaDirectDebitTransactionInformation { }

/// <summary>The message as a document; SepaDirectDebit keeps none, so none is written.</summary>
public class SepaDocument
{
    public SepaDocument(SepaMessageInfo info, SepaDirectDebitPaymentInitiation pain) { }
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
