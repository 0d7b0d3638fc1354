/*
 * Card-reader terminal contract: finding and opening a reader on a port, reading and writing
 * single card blocks as strings or bytes, and writing whole card layouts such as Kundenkarte,
 * Datenkarte, init, date, Boerse, blacklist and open-door cards. Results come back as bool, Task,
 * lists or out/ref parameters rather than one result type. The interface declares Dispose,
 * ClosePort and Sleep itself without deriving from IDisposable, so a using block cannot wrap it.
 */
using Contracts.Enums;
using DomainClasses.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Contracts.Services
{
    public interface ITerminalService
    {
         string[] Readers { get; set; }
         EnumCardType CardTypes { get; set; }
        void Dispose();
        bool WriteLadekarte(ObservableCollection<Record>  records);
        Task<bool> IntializeReader();
        bool IntializeReader(string portName);
        bool IdentifyCardTypeLadekarte(string ccacc);
        bool IsValidReaderAttached { get; }
        string CurrentTerminal { get; set; }
        byte[] EmptyBlockBytes { get; }
        bool IsKundenkarte(string licenseKey, string countryCode);
        string ReadBlock(int block);
        bool GetCustomerIdentification(string appControllerCountryCode, string appControllerLicenseKey);
        /// <summary>
        /// The in modifiers pass the two bools by read-only reference; callers may still pass plain
        /// values or constants.
        /// </summary>
        void WriteInitKarteTuerleser(in bool isOnDataStore, string padLeft, string currentDgv, string appControllerCountryCode, string appControllerLicenseKey, string substring, string p6, string p7, string p8, string p9, in bool isTuerleser, string p11, bool isladeDelete);
        /// <summary>
        /// Every parameter is ref, so callers must pass initialized variables, and the method may
        /// overwrite any of them.
        /// </summary>
        void ReadInitKarte(ref bool isOnDataStore, ref string padLeft, ref string currentDgv, ref string appControllerCountryCode, ref string appControllerLicenseKey, ref string substring, ref string p6, ref string p7, ref string p8, ref string p9, ref bool isTuerleser, ref string p11, ref bool ladedaten, ref string mobilfunknummer);
        Task WriteInitKarte(bool isOnDataStore, string leserNr, string currentDgv, string appControllerCountryCode, string appControllerLicenseKey, string preis1, string min, string preis2, string preis3, string preis4, bool isTuerleser, string pulspausetakt, bool isLadedatenDelete, string mobilfunknummer, int smsIndex);
        /// <summary>
        /// Here datum is passed by read-only reference via in; the method cannot reassign the
        /// caller's DateTime.
        /// </summary>
        void WriteDatumKarte(in System.DateTime datum, string zeit);
        /// <summary>
        /// The caller supplies the SemaphoreSlim; the interface holds none, so concurrent writes
        /// are coordinated only through the instance the callers pass.
        /// </summary>
        Task<bool> WriteDatenkarte(int block, string cc, string acc, string dataCardNumber, System.Threading.SemaphoreSlim semaphore);
        bool HasAccess();
        bool WriteBlock(int block, byte[] bytes);
        byte[] ReadBlockBytes(int block);
        /// <summary>
        /// Out parameters must be assigned on every normal return, so all five are readable
        /// whatever the bool result; error is reported apart from the return value.
        /// </summary>
        bool GetCardData(out string cardNumber, out string category, out bool error, out string gueltigkeit, out int cent);
        bool WriteCategoryValidity(int category, System.DateTime dateTime);
        bool ResetSperrung(string cardNumber);
        void ResetPosition80();
        /// <summary>
        /// Here cents is passed by read-only reference, so the caller's value stays unchanged.
        /// </summary>
        bool WriteBoerse(int block, in int cents);
        bool WriteKundenkarte(string appControllerCountryCode, string appControllerLicenseKey, string cardNumber);
        bool WriteBlacklist(IEnumerable<BlacklistCard> cards, int part);
        void WriteOpendoorCard(string time1, string time2, string lc, string acc);
        bool WriteBlockDatenkarte(int block, byte[] bytes);
        ObservableCollection<string> Elemente();
        List<string> ReadDatenkarte();
        void ClosePort();
        void Sleep();
        bool InitializeReader(string portName);
    }
}
