/*
 * Drives a PC/SC card reader. Every read and write goes through Apdu, which serialises access with
 * a lock, connects lazily to CurrentTerminal and strips the status word. Block 1 holds a header
 * stored reversed, which Header and WriteHeader flip, and the data blocks after it are addressed
 * only through D, so trailer blocks are never written. Each card kind has its own Write method
 * laying out its fields, and ReadDatenkarte keeps its hex lines for Elemente.
 */
using Contracts.Enums;
using Contracts.Events;
using Contracts.Services;
using DomainClasses.Models;
using PCSC;
using Prism.Events;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace ConnectionCenter
{
    /// <summary>
    /// Card terminal over a PC/SC reader (ACR122 pseudo-APDUs, blocks of 16 bytes, sector trailers 3, 7, .. skipped).
    /// Block 1 of every card = reversed text of tag(4) + country code(4) + licence key(8); tags K000 customer (issued with the card, never written here),
    /// IP00/IT00 init (ball machine/door reader), DA00 data, UD00 date, OZ00 opening times. Blocks after it (D):
    /// K: 2 number(8) category(2) validity ddMMyy, 4 purse (cents, int32 + its complement), 5 lock byte (position 80).
    /// IP/IT: 2 reader, "FF FF", price1, min, price2-4 (hex), door/delete/data-store flags, SMS index; 4 pulse+pause+clock; 5 mobile number.
    /// Blacklist (on K/IP cards): 6 part(2) count(4), from 8 two numbers of 8 digits per block.
    /// DA: 2 number, from 4 one record per block (written by the machines). UD: 2 dd.MM.yy + time. OZ: 2 time1, 4 time2.
    /// </summary>
    public class TerminalService : ITerminalService
    {
        /// <summary>
        /// Blocks 2 to 63 without each fourth: D[0]=2, D[1]=4, D[2]=5, D[3]=6, D[4]=8, D[5]=9; 46
        /// entries in all.
        /// </summary>
        static readonly int[] D = Enumerable.Range(2, 62).Where(b => b % 4 != 3).ToArray();
        readonly IContextFactory contextFactory;
        readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Lock for Apdu, so transmissions and the lazy reconnect from worker and UI threads do not
        /// interleave.
        /// </summary>
        readonly object sync = new();
        ISCardContext context;
        ICardReader reader;
        /// <summary>
        /// Last result of ReadDatenkarte, copied by Elemente.
        /// </summary>
        List<string> lines = new();

        public TerminalService(IContextFactory contextFactory, IEventAggregator eventAggregator)
        {
            this.contextFactory = contextFactory;
            this.eventAggregator = eventAggregator;
            // A short-lived context only lists the readers; the first one, or an empty string,
            // becomes CurrentTerminal.
            using var ctx = contextFactory.Establish(SCardScope.System);
            Readers = ctx.GetReaders();
            CurrentTerminal = Readers.FirstOrDefault() ?? string.Empty;
        }

        public string[] Readers { get; set; }
        public EnumCardType CardTypes { get; set; }
        public string CurrentTerminal { get; set; }
        public bool IsValidReaderAttached => reader != null;
        public byte[] EmptyBlockBytes => new byte[16];

        /// <summary>
        /// Runs the blocking connect on a worker thread.
        /// </summary>
        public Task<bool> IntializeReader() => Task.Run(() => IntializeReader(CurrentTerminal));

        public bool IntializeReader(string portName)
        {
            // Closing first means a failed attempt leaves reader null, so Apdu tries again next
            // time; CurrentTerminal changes only on success.
            ClosePort();
            try
            {
                context = contextFactory.Establish(SCardScope.System);
                reader = context.ConnectReader(portName, SCardShareMode.Shared, SCardProtocol.Any);
                CurrentTerminal = portName;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool InitializeReader(string portName) => IntializeReader(portName);

        public void ClosePort()
        {
            reader?.Dispose();
            context?.Dispose();
            reader = null;
            context = null;
        }

        public void Dispose() => ClosePort();

        public void Sleep() => Thread.Sleep(100);

        byte[] Apdu(params byte[] cmd)
        {
            lock (sync)
            {
                // Connects lazily on the first command, or after a failed connect.
                if (reader == null && !IntializeReader(CurrentTerminal)) throw new InvalidOperationException("Kein Kartenleser: " + CurrentTerminal);
                // 256 data bytes plus the two status bytes.
                var r = new byte[258];
                int n = reader.Transmit(cmd, r);
                // Only status 90 00 counts as success; the returned array holds the data without
                // those two bytes.
                if (n < 2 || r[n - 2] != 0x90 || r[n - 1] != 0) throw new InvalidOperationException($"Kartenfehler {r[n - 2]:X2} {r[n - 1]:X2}");
                return r[..(n - 2)];
            }
        }

        public byte[] ReadBlockBytes(int block) => Apdu(0xFF, 0xB0, 0, (byte)block, 16);

        public bool WriteBlock(int block, byte[] bytes)
        {
            Apdu([0xFF, 0xD6, 0, (byte)block, 16, .. bytes]);
            return true;
        }

        public bool WriteBlockDatenkarte(int block, byte[] bytes) => WriteBlock(block, bytes);

        /// <summary>
        /// Asks the reader for the card's identifier; a non-empty answer counts as a card being
        /// present.
        /// </summary>
        public bool HasAccess() => Apdu(0xFF, 0xCA, 0, 0, 0).Length > 0;

        /// <summary>Text of the block; hex bytes ("41 44") on contactless "-RF" terminals.</summary>
        public string ReadBlock(int block) =>
            CurrentTerminal.Contains("-RF") ? BitConverter.ToString(ReadBlockBytes(block)).Replace("-", " ") : ReadText(block);

        /// <summary>
        /// Trailing NULs are trimmed on read, matching WriteText's NUL padding.
        /// </summary>
        string ReadText(int block) => Encoding.ASCII.GetString(ReadBlockBytes(block)).TrimEnd('\0');
        /// <summary>
        /// Text is padded with NULs and cut to 16 characters, so longer input loses its tail.
        /// </summary>
        void WriteText(int block, string s) => WriteBlock(block, Encoding.ASCII.GetBytes(s.PadRight(16, '\0')[..16]));
        static string Rev(string s) => new(s.Reverse().ToArray());
        /// <summary>
        /// Padding to 16 keeps the Substring calls below from throwing on a short header.
        /// </summary>
        string Header() => Rev(ReadText(1)).PadRight(16);
        /// <summary>
        /// tag, country code and licence key are padded with '0' to 16 and cut there; with empty
        /// codes "UD00" becomes "UD00" followed by twelve '0'.
        /// </summary>
        void WriteHeader(string tag, string cc, string lk, int block = 1) => WriteText(block, Rev((tag + cc + lk).PadRight(16, '0')[..16]));

        public bool GetCustomerIdentification(string appControllerCountryCode, string appControllerLicenseKey)
        {
            var h = Header();
            return h.Substring(4, 4) == appControllerCountryCode && h.Substring(8, 8) == appControllerLicenseKey;
        }

        /// <summary>
        /// The parameter order is swapped when forwarding, since GetCustomerIdentification takes
        /// the country code first.
        /// </summary>
        public bool IsKundenkarte(string licenseKey, string countryCode) => Header().StartsWith("K") && GetCustomerIdentification(countryCode, licenseKey);

        /// <summary>
        /// Compares all twelve characters after the tag, so ccacc must be the country code followed
        /// by the licence key.
        /// </summary>
        public bool IdentifyCardTypeLadekarte(string ccacc) => Header().Substring(4) == ccacc;

        /// <summary>Clears the customer data (number, category, validity, purse); block 1, the card's kind and licence, stays as issued.</summary>
        public bool WriteKundenkarte(string appControllerCountryCode, string appControllerLicenseKey, string cardNumber)
        {
            // New cards get category 31 and the default validity; CashViewModel then asks for the
            // customer type, because 31 is not a card type index.
            WriteText(D[0], cardNumber.PadLeft(8, '0') + "31" + "311299");
            WriteBoerse(D[1], 0);
            // D[2] is block 5, which also holds the lock byte cleared by ResetPosition80.
            return WriteBlock(D[2], EmptyBlockBytes);
        }

        /// <summary>
        /// false with error true for any card that is not a customer card; true means the blocks
        /// were read and error tells whether the purse checks out.
        /// </summary>
        public bool GetCardData(out string cardNumber, out string category, out bool error, out string gueltigkeit, out int cent)
        {
            cardNumber = category = gueltigkeit = string.Empty;
            error = true;
            cent = 0;
            if (!Header().StartsWith("K")) return false;
            // Padding keeps the slices from throwing when trailing NULs were trimmed.
            var t = ReadText(D[0]).PadRight(16);
            cardNumber = t[..8];
            category = t[8..10];
            gueltigkeit = $"{t[10..12]} {t[12..14]} {t[14..16]}";
            var b = ReadBlockBytes(D[1]);
            cent = BitConverter.ToInt32(b, 0);
            // A value is stored with its bitwise complement: 1500 next to ~1500 = -1501 passes,
            // and any other pair sets cent to -1.
            error = cent != ~BitConverter.ToInt32(b, 4);
            if (error) cent = -1;
            return true;
        }

        /// <summary>Writes the purse value (cents) into the block, followed by its complement.</summary>
        public bool WriteBoerse(int block, in int cents) =>
            WriteBlock(block, [.. BitConverter.GetBytes(cents), .. BitConverter.GetBytes(~cents), .. new byte[8]]);

        public bool WriteCategoryValidity(int category, DateTime dateTime)
        {
            var t = ReadText(D[0]).PadRight(16);
            // The first eight characters, the card number, are kept; category is two digits and
            // validity six.
            WriteText(D[0], t[..8] + category.ToString("00") + dateTime.ToString("ddMMyy"));
            return true;
        }

        public bool ResetSperrung(string cardNumber)
        {
            // Only a card whose stored number starts with the zero-padded number is unlocked;
            // otherwise nothing is written.
            if (!ReadText(D[0]).StartsWith(cardNumber.PadLeft(8, '0'))) return false;
            ResetPosition80();
            return true;
        }

        public void ResetPosition80()
        {
            // 80/16 is block 5 and 80%16 is byte 0, so the lock byte is the first byte of D[2].
            var b = ReadBlockBytes(80 / 16);
            b[80 % 16] = 0;
            WriteBlock(80 / 16, b);
        }

        public void WriteInitKarteTuerleser(in bool isOnDataStore, string padLeft, string currentDgv, string appControllerCountryCode, string appControllerLicenseKey, string substring, string p6, string p7, string p8, string p9, in bool isTuerleser, string p11, bool isladeDelete) =>
            WriteInit("IT00", isOnDataStore, padLeft, currentDgv, appControllerCountryCode, appControllerLicenseKey, substring, p6, p7, p8, p9, isTuerleser, p11, isladeDelete, string.Empty, 0);

        public Task WriteInitKarte(bool isOnDataStore, string leserNr, string currentDgv, string appControllerCountryCode, string appControllerLicenseKey, string preis1, string min, string preis2, string preis3, string preis4, bool isTuerleser, string pulspausetakt, bool isLadedatenDelete, string mobilfunknummer, int smsIndex)
        {
            WriteInit("IP00", isOnDataStore, leserNr, currentDgv, appControllerCountryCode, appControllerLicenseKey, preis1, min, preis2, preis3, preis4, isTuerleser, pulspausetakt, isLadedatenDelete, mobilfunknummer, smsIndex);
            return Task.CompletedTask;
        }

        void WriteInit(string tag, bool dataStore, string leser, string dgv, string cc, string lk, string preis1, string min, string preis2, string preis3, string preis4, bool tuer, string ppt, bool delete, string mobil, int sms)
        {
            // The hex fields give 12 bytes, which with the four flag bytes fill the 16-byte block:
            // reader 0, code 1-2, price1 3-4, min 5, prices 2-4 at 6, 8 and 10.
            var hex = Convert.FromHexString((leser + dgv + preis1 + min + preis2 + preis3 + preis4).Replace(" ", ""));
            WriteHeader(tag, cc, lk);
            WriteBlock(D[0], [.. hex, (byte)(tuer ? 1 : 0), (byte)(delete ? 1 : 0), (byte)(dataStore ? 1 : 0), (byte)sms]);
            WriteText(D[1], ppt);
            WriteText(D[2], mobil);
        }

        /// <summary>Prices come back in ten-thousandths ("015000" = 1.50) into the slots the init card screen reads them from.</summary>
        public void ReadInitKarte(ref bool isOnDataStore, ref string padLeft, ref string currentDgv, ref string appControllerCountryCode, ref string appControllerLicenseKey, ref string substring, ref string p6, ref string p7, ref string p8, ref string p9, ref bool isTuerleser, ref string p11, ref bool ladedaten, ref string mobilfunknummer)
        {
            // The header supplies licence key and country code; everything else comes from D[0]
            // and the two text blocks.
            var h = Header();
            var b = ReadBlockBytes(D[0]);
            // Price1 goes back in p8, min in p6, price2 in p7, price3 in appControllerCountryCode
            // and price4 in p9, matching the byte positions WriteInit used.
            string Price(int at) => Convert.ToHexString(b, at, 2) + "00";
            isOnDataStore = b[14] == 1;
            padLeft = Convert.ToHexString(b, 0, 1);
            currentDgv = $"{b[1]:X2} {b[2]:X2}";
            appControllerCountryCode = Price(8);
            appControllerLicenseKey = h.Substring(8, 8);
            substring = h.Substring(4, 4);
            p6 = $"{b[5]:X2}";
            p7 = Price(6);
            p8 = Price(3);
            p9 = Price(10);
            isTuerleser = b[12] == 1;
            p11 = ReadText(D[1]);
            ladedaten = b[13] == 1;
            mobilfunknummer = ReadText(D[2]);
        }

        public void WriteDatumKarte(in DateTime datum, string zeit)
        {
            WriteHeader("UD00", string.Empty, string.Empty);
            // The date takes eight characters, so only the first eight characters of zeit fit in
            // the block.
            WriteText(D[0], datum.ToString("dd.MM.yy", CultureInfo.InvariantCulture) + zeit);
        }

        public void WriteOpendoorCard(string time1, string time2, string lc, string acc)
        {
            WriteHeader("OZ00", lc, acc);
            WriteText(D[0], time1);
            WriteText(D[1], time2);
        }

        /// <summary>The list goes from block 8 on; part is its part number when it is split over cards.</summary>
        public bool WriteBlacklist(IEnumerable<BlacklistCard> cards, int part)
        {
            var numbers = cards.Select(c => c.CardNumber.PadLeft(8, '0')).ToList();
            // The part and count header goes into D[3], block 6.
            WriteText(D[3], $"{part:00}{numbers.Count:0000}");
            for (int i = 0; i < numbers.Count; i += 2)
                WriteText(D[4 + i / 2], string.Concat(numbers.Skip(i).Take(2)));
            return true;
        }

        /// <summary>Formats a data card: header, number, empty record blocks. Releases the caller's semaphore when done.</summary>
        public async Task<bool> WriteDatenkarte(int block, string cc, string acc, string dataCardNumber, SemaphoreSlim semaphore)
        {
            // block moves only the header; the semaphore is released in finally even on failure,
            // so the caller must hold it before calling.
            try
            {
                await Task.Run(() =>
                {
                    WriteHeader("DA00", cc, acc, block);
                    WriteText(D[0], dataCardNumber);
                    // Every data block after the number is zeroed, from block 5 on.
                    foreach (var b in D.Skip(1)) WriteBlock(b, EmptyBlockBytes);
                });
                return true;
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>Publishes each record block of a data card as hex bytes (ReadDataEvent) and returns them.</summary>
        public List<string> ReadDatenkarte()
        {
            // Reading starts at D[1], block 4; all-zero blocks are left out, so cleared records do
            // not show up.
            lines = D.Skip(1).Select(ReadBlockBytes).Where(b => b.Any(x => x != 0))
                .Select(b => BitConverter.ToString(b).Replace("-", " ")).ToList();
            foreach (var l in lines) eventAggregator.GetEvent<ReadDataEvent>().Publish(l);
            return lines;
        }

        public ObservableCollection<string> Elemente() => new(lines);

        /// <summary>A top-up card: one record per block from block 4, card number(8) and value in cents(8).</summary>
        public bool WriteLadekarte(ObservableCollection<Record> records)
        {
            // Records start at D[1]: 12.50 becomes 1250 cents, written "00001250" after the padded
            // number; more than 45 records run past D.
            for (int i = 0; i < records.Count; i++)
                WriteText(D[1 + i], records[i].CardNumber.PadLeft(8, '0') + ((int)(records[i].BookingValue * 100)).ToString("00000000"));
            return true;
        }
    }
}
