/*
 * Card-data import screen. The start command subscribes to ReadDataEvent and asks the terminal to
 * read a card. Each message the event delivers is split on spaces, reversed and turned into one or
 * two Data rows, which are duplicate-checked, stored through the card-data service and listed in
 * CurrentResult. Messages with more than five tokens follow a token layout fixed by the first such
 * message after a start; shorter ones are parsed as a fixed-width string. Ballautomat and idx
 * reset on each start, while leser and ausgelesen persist.
 */
using Contracts.Contents;
using Contracts.Services;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Threading;
using DatenImportModule.Views.Interfaces;
using DomainClasses.Models;
using System.Diagnostics;
using System.Linq;
using static System.Net.Mime.MediaTypeNames;
using Contracts.Controllers;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.ContentServices.Import;
using Contracts.ContentServices.Authentication;
using Prism.Events;
using Contracts.Events;
using MongoDB.Bson;

namespace DatenImportModule.ViewModels
{
    public class DatenkarteViewModel : ExtendedViewModelBase, IDatenkarteViewModel
    {
        private readonly IDebugServices debugServices;
        private readonly IRegionManager parentRegionManager;
        private readonly IHeaderViewModel headerViewModel;
        private readonly ITerminalService terminalService;
        private readonly ICardDataService cardService;
        private readonly IController appcontroller;
        private readonly IAuthenticationService authenticationService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Static, so duplicate checks from all instances are serialised against one another.
        /// </summary>
        private static object duplicateCheckLock = new object();

        public DatenkarteViewModel(IDatenkarteView view, IRegionManager regionManager, IHeaderViewModel headerViewModel,
            ICardDataService cardService, IController appcontroller, IAuthenticationService authenticationService,
            IEventAggregator eventAggregator)
        {
            View = view;
            View.ViewModel = this;
            parentRegionManager = regionManager;
            this.headerViewModel = headerViewModel;
            terminalService = appcontroller.TerminalService;
            this.cardService = cardService;
            this.appcontroller = appcontroller;
            this.authenticationService = authenticationService;
            this.eventAggregator = eventAggregator;
        }

        private bool isEnabled;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        private ObservableCollection<Data> currentResult;
        public ObservableCollection<Data> CurrentResult
        {
            get { return currentResult; }
            set { SetProperty(ref currentResult, value); }
        }

        private ICommand startCommand;
        public ICommand StartCommand => startCommand ?? (startCommand = new DelegateCommand(ExecuteStartCommand));

        private ICommand cancelCommand;
        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new DelegateCommand(ExecuteCancelCommand));

        private IRegionManager scopedRegionManager;
        /// <summary>
        /// Layout flag. It is null until the first long message after a start decides it, true for
        /// single booking records and false for two-record history messages.
        /// </summary>
        private Boolean? Ballautomat = null;

        public DatenkarteViewModel(IDebugServices debugServices)
        {
            this.debugServices = debugServices;
        }

        private async void ExecuteStartCommand()
        {
            // Clearing the flag and counter lets the next card choose its layout afresh.
            Ballautomat = null;
            idx = 0;
            // The token is static, so this also drops a subscription left by an earlier instance;
            // without it, each message would be handled once per start. The new subscription runs
            // on the UI thread and holds a strong reference to this instance.
            if (token != null)
                eventAggregator.GetEvent<ReadDataEvent>().Unsubscribe(token);
            token = eventAggregator.GetEvent<ReadDataEvent>().Subscribe(TestInsertDataset, ThreadOption.UIThread, true);
            IsEnabled = false;

            headerViewModel.Message = "Vorgang läuft";
            headerViewModel.IsBusy = true;
            // Assigning the backing field bypasses the setter, so the explicit
            // RaisePropertyChanged below is what rebinds the view to the new collection.
            currentResult = new ObservableCollection<Data>();
            try
            {
                CurrentResult.Clear();
                RaisePropertyChanged(nameof(CurrentResult));

                // Rows are built in TestInsertDataset from the ReadDataEvent messages, not from
                // this call.
                terminalService.ReadDatenkarte();
                headerViewModel.Message = "Vorgang abgeschlossen";
                headerViewModel.IsBusy = false;
            }
            catch (Exception ex)
            {
                // Any exception thrown by the read, whatever its cause, ends here and only updates
                // the header.
                headerViewModel.Message = "Karte konnte nicht gelesen werden. Karte nicht im Leser?";
                headerViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Tokens are reversed first, so arrRev[0] is the message's last token and every index
        /// below counts from the end.
        /// </summary>
        private async void TestInsertDataset(String message)
        {
            string[] arr = message.ToString().Split(' ');
            List<string> arrRev = arr.Reverse().ToList();
            if (arrRev.Count > 5)
            {
                if (Ballautomat == null)
                {
                    // Only the first long message after a start is inspected. Token 1 equal to
                    // "54" selects the two-record layout, anything else selects single bookings,
                    // and later messages keep that choice.
                    if (arrRev[1] == "54")
                        Ballautomat = false;
                }
                Ballautomat ??= true;

                if (Ballautomat == true)
                {
                    try
                    {
                        Data row = new Data();

                        row.CashNumber = appcontroller.Kasse;
                        // Tokens 0 and 1 are joined and read as hex: "1A" and "2B" give 0x1A2B =
                        // 6699.
                        row.AutmatId = Convert.ToInt64(arrRev[0] + arrRev[1], 16);
                        row.CardIdentifier = arrRev[2];
                        row.RepId = Guid.NewGuid().ToString();
                        // Tokens 3 to 6 are joined as decimal digits: "00" "12" "34" "56" gives
                        // 123456, which the customer lookup pads back to "00123456".
                        row.CardNumber = int.Parse(arrRev[3] + arrRev[4] + arrRev[5] + arrRev[6]);
                        // The year is the current one, and month, day, hour, minute and second
                        // come from tokens 7 to 11. A month later than the current one moves back
                        // a year, so month 11 read in month 2 is dated last year.
                        row.BookingDate = DateTime.Parse($"20{DateTime.Now.Year.ToString().Substring(2, 2)}-{arrRev[7]}-{arrRev[8]} {arrRev[9]}:{arrRev[10]}:{arrRev[11]}");
                        if (row.BookingDate.Month > DateTime.Now.Month)
                        {
                            row.BookingDate = row.BookingDate.AddYears(-1);
                        }
                        // Amounts are in cents. Tokens 14 and 15 "01" "50" give a booking of
                        // -1.50, tokens 11 to 13 "00" "12" "34" give a new balance of 12.34, and
                        // the old balance is then 12.34 + 1.50 = 13.84. Token 11 also supplies the
                        // booking's seconds.
                        row.BookingValue = (decimal)(-1) * Convert.ToDecimal(Int64.Parse(arrRev[14] + arrRev[15])) / 100;
                        row.NewCardValue = Convert.ToDecimal(Int64.Parse(arrRev[11] + arrRev[12] + arrRev[13])) / 100;
                        row.OldValue = row.NewCardValue + ((decimal)(-1) * row.BookingValue);
                        row.CostType = "B";
                        row.DataType = "C";
                        var customer = await cardService.Customers.GetCustomerByCard(row.CardNumber.ToString().PadLeft(8, '0'), true);
                        row.Customer = customer;
                        // A customer named "UNBEKANNT" gets empty names, while no customer at all
                        // leaves both names null.
                        row.FirstName = (customer != null && customer.Name == "UNBEKANNT") ? string.Empty : customer?.FirstName;
                        row.LastName = (customer != null && customer.Name == "UNBEKANNT") ? string.Empty : customer?.LastName;
                        row.Terminal = appcontroller.LicenseKey;
                        row.User = authenticationService.CurrentUser;
                        // A duplicate is not stored but is still listed, with its type marked "
                        // DOPPELT".
                        if (!ExecuteBatchDatenkarte(row))
                        {
                            row.DataType += " DOPPELT";
                        }
                        idx++;
                        row.Index = idx;
                        row.ID = MongoDB.Bson.ObjectId.GenerateNewId().ToString();
                        
                        // Single bookings go to the top of the list, so the newest read shows
                        // first; idx numbers them in arrival order.
                        CurrentResult.Insert(0,row);
                        Ballautomat = true;
                        DoEvents();
                        RaisePropertyChanged(nameof(CurrentResult));
                        DoEvents();
                        DoEvents();
                    }
                    catch (Exception ex)
                    {
                        // A malformed message only reaches debug output; rows from earlier
                        // messages stay.
                        Debug.WriteLine(ex);
                    }
                }
                else
                {
                    try
                    {
                        // Each message holds two records of eight tokens, the second starting at
                        // token 8, with zero amounts and type "H". If the second record fails, the
                        // first is already stored and listed.
                        for (int l = 0; l < 2; l++)
                        {
                            Data row = new Data();

                            row.CashNumber = appcontroller.Kasse;
                            // Record tokens 0 and 1 serve both as the hex automat id and as the
                            // start of the card number, and token 4 is both card identifier and
                            // month.
                            row.AutmatId = Convert.ToInt64(arrRev[l * 8] + arrRev[l * 8 + 1], 16);
                            row.CardIdentifier = arrRev[l * 8 + 4];
                            row.RepId = Guid.NewGuid().ToString();
                            row.CardNumber = int.Parse(arrRev[l * 8] + arrRev[l * 8 + 1] + arrRev[l * 8 + 2] + arrRev[l * 8 + 3]);
                            // Seconds are fixed at zero, and the same previous-year rule as for
                            // single bookings applies.
                            row.BookingDate = DateTime.Parse($"20{DateTime.Now.Year.ToString().Substring(2, 2)}-{arrRev[l * 8 + 4]}-{arrRev[l * 8 + 5]} {arrRev[l * 8 + 6]}:{arrRev[l * 8 + 7]}:00");
                            if (row.BookingDate.Month > DateTime.Now.Month)
                            {
                                row.BookingDate = row.BookingDate.AddYears(-1);
                            }
                            row.BookingValue = 0.00m;
                            row.NewCardValue = 0.00m;
                            row.OldValue = row.NewCardValue + row.BookingValue;
                            row.CostType = "B";
                            row.DataType = "H";
                            var customer = await cardService.Customers.GetCustomerByCard(row.CardNumber.ToString().PadLeft(8, '0'), true);
                            row.Customer = customer;
                            row.FirstName = (customer != null && customer.Name == "UNBEKANNT") ? string.Empty : customer?.FirstName;
                            row.LastName = (customer != null && customer.Name == "UNBEKANNT") ? string.Empty : customer?.LastName;
                            // Until a message updates them in the catch below, the reader is "01"
                            // and the read-out time is empty.
                            row.Terminal = leser;
                            row.User = authenticationService.CurrentUser;
                            row.Ausgelesen = ausgelesen;
                            if (!ExecuteBatchDatenkarte(row))
                            {
                                row.DataType += " DOPPELT";
                            }
                            idx++;
                            row.ID = MongoDB.Bson.ObjectId.GenerateNewId().ToString();

                            // History rows are appended, so they keep message order; they get no
                            // Index.
                            CurrentResult.Add(row);
                            DoEvents();
                            RaisePropertyChanged(nameof(CurrentResult));
                            DoEvents();
                            DoEvents();
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex);
                        // A message that does not parse as two records gives the reader from token
                        // 2 and the read-out time from tokens 4 to 9 for the records that follow;
                        // one with fewer than ten tokens changes neither.
                        if (arrRev.Count > 9)
                        {
                            leser = arrRev[2];
                            ausgelesen = $"{arrRev[4]}-{arrRev[5]}-{arrRev[6]} {arrRev[7]}:{arrRev[8]}:{arrRev[9]}";
                        }
                    }
                }
            }
            else
            {
                try
                {
                    // With five or fewer tokens, the record is the fixed-width hex string in
                    // arrRev[0], the message's last token.
                    Data row = new Data();

                    row.CashNumber = appcontroller.Kasse;
                    row.ID = arrRev[0] + arrRev[1];
                    try
                    {
                        // Characters 0 to 3 are read as hex; a string that is too short or not hex
                        // gives automat id 0 instead of failing the row.
                        row.AutmatId = Convert.ToInt64(arrRev[0].Substring(0,4)??"", 16);
                    }
                    catch
                    {
                        row.AutmatId = 0;
                    }
                    row.CardIdentifier = string.Empty;
                    row.RepId = Guid.NewGuid().ToString();
                    // Characters 8 to 23 hold the card number as ASCII codes in hex, two digits
                    // per character: "3030313233343536" decodes to "00123456" and parses to
                    // 123456.
                    row.CardNumber = int.Parse(ConvertHexString2Char(arrRev[0].Substring(8, 16))??"");
                    // Characters 24 to 29 are yymmdd, rewritten as "20yy-mm-dd". Characters 30 to
                    // 35 are hhmmss, rewritten as "hh:mm:ss" and added as time of day.
                    row.BookingDate = DateTime.Parse($"{arrRev[0].Substring(24, 6).Insert(0, "20").Insert(4, "-").Insert(7, "-")}");
                    var ts = DateTime.Parse($"{arrRev[0].Substring(30, 6).Insert(2, ":").Insert(5, ":")}").TimeOfDay.Ticks;
                    row.BookingDate = row.BookingDate.AddTicks(ts);
                    
                    // A booking field containing that fixed pattern zeroes both amounts. Otherwise
                    // characters 44 to 51 and 36 to 43 are decimal cents, so "00000150" books
                    // 1.50, positive here unlike the single layout.
                    if(arrRev[0].Substring(44, 8).IndexOf("78787878")>=0)
                    {
                        row.BookingValue = decimal.Zero;
                        row.NewCardValue = decimal.Zero;
                        row.DataType = "C";
                    }
                    else
                    {
                        row.BookingValue = (decimal)Int32.Parse(arrRev[0].Substring(44, 8)) / 100;
                        row.NewCardValue = (decimal)Int32.Parse(arrRev[0].Substring(36, 8)) / 100;
                        row.DataType = "C";
                    }
                    row.CostType = "B";
                    row.DataType = "C";
                    // Unlike the token layouts, first and last names are not copied from the
                    // customer here.
                    var customer = await cardService.Customers.GetCustomerByCard(row.CardNumber.ToString().PadLeft(8, '0'), true);
                    row.Customer = customer;
                    row.Terminal = appcontroller.LicenseKey;
                    row.User = authenticationService.CurrentUser;
                    if (!ExecuteBatchDatenkarte(row))
                    {
                        row.DataType += " DOPPELT";
                    }
                    idx++;
                    row.ID = MongoDB.Bson.ObjectId.GenerateNewId().ToString();

                    CurrentResult.Add(row);
                    DoEvents();
                    RaisePropertyChanged(nameof(CurrentResult));
                    DoEvents();
                    DoEvents();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }

            }

        }

        /// <summary>
        /// Decodes pairs of hex digits into one character each, high digit first, so "3132" gives
        /// "12". Only 0 to 9 and uppercase A to F are recognised: an unrecognised first digit
        /// counts as 0 and an unrecognised second digit repeats the first. An odd length throws
        /// IndexOutOfRangeException on the last pair.
        /// </summary>
        private string ConvertHexString2Char(string src)
        {
            var tmp = string.Empty;
            for(int i = 0; i < src.Length; i+=2)
            {
                int tmp_digit = 0;
                int tmp_work = 0;
                int tmp_i = 0;
                for (; tmp_i < 2; tmp_i++)
                {
                    switch(src[i + tmp_i])
                    {
                        case '0':
                            tmp_digit = 0;
                            break;
                        case '1':
                            tmp_digit = 1;
                            break;
                        case '2':
                            tmp_digit = 2;
                            break;
                        case '3':
                            tmp_digit = 3;
                            break;
                        case '4':
                            tmp_digit = 4;
                            break;
                        case '5':
                            tmp_digit = 5;
                            break;
                        case '6':
                            tmp_digit = 6;
                            break;
                        case '7':
                            tmp_digit = 7;
                            break;
                        case '8':
                            tmp_digit = 8;
                            break;
                        case '9':
                            tmp_digit = 9;
                            break;
                        case 'A':
                            tmp_digit = 10;
                            break;
                        case 'B':
                            tmp_digit = 11;
                            break;
                        case 'C':
                            tmp_digit = 12;
                            break;
                        case 'D':
                            tmp_digit = 13;
                            break;
                        case 'E':
                            tmp_digit = 14;
                            break;
                        case 'F':
                            tmp_digit = 15;
                            break;
                    }
                    if(tmp_i==1)
                        tmp_work+=tmp_digit;
                    else
                        tmp_work+=tmp_digit*16;
                }
                // The pair's value, 0 to 255, becomes one char code.
                tmp += (char)tmp_work;

            }
            return tmp;
        }

        public static void DoEvents()
        {
        }


        /// <summary>
        /// Verarbeitung der einzelnen Zeile mit Dublettenprüfung und Schreiben in die Datenbank
        /// </summary>
        private bool ExecuteBatchDatenkarte(Data d)
        {
            // Single Data Dubletten Prüfung
            if (CheckIfDataExist(d)) return false;
            // Speichern in der Datenbank
            StoreDatabaseExtended(d);
            // True means the row was new and inserted; false means nothing was written.
            return true;
        }

        /// <summary>
        /// Prüfung, ob der Datensatz bereits vorhanden ist (Dublettenprüfung)
        /// </summary>
        private bool CheckIfDataExist(Data data)
        {
            lock (duplicateCheckLock)
            {
                // A row is a duplicate when booking time, card number and new balance all equal a
                // stored row's; other fields such as automat id or booking amount are not
                // compared.
                return cardService.Daten.FindByCondition(t => t.BookingDate == data.BookingDate && t.CardNumber == data.CardNumber && t.NewCardValue == data.NewCardValue).Any();
            }
        }

        /// <summary>
        /// Einzelner Eintrag in der Datenbank
        /// </summary>
        private bool StoreDatabaseExtended(Data dr)
        {
            cardService.Daten.Insert(dr);
            return true;
        }

        private void ExecuteCancelCommand()
        {
            var region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            // Hands the main content region back to the import menu view model through
            // ViewsHelper.
            ViewsHelper.TryActivateViewModel<IDataImportMenuViewModel>(region);
        }

        public IRegionManager ScopedRegionManager
        {
            get { return scopedRegionManager; }
            set
            {
                // The value must be non-null; the header view is added to this screen's own
                // "Header" region and activated.
                SetProperty(ref scopedRegionManager, value);
                var region = scopedRegionManager.Regions["Header"];
                region.Add(headerViewModel.View);
                region.Activate(headerViewModel.View);
            }
        }

        public IView View { get; set; }

        private int idx;
        /// <summary>
        /// Static, so at most one ReadDataEvent subscription made here is kept across all
        /// instances.
        /// </summary>
        private static SubscriptionToken? token;
        /// <summary>
        /// Reader and read-out time keep their last values across restarts of the start command.
        /// </summary>
        private String leser = "01";
        private String ausgelesen = "";
    }
}
