/*
 * Drives a statistics screen that filters booking records from the card data repository and shows
 * them with totals. Filter inputs are held in properties, and the load commands build a query over
 * Daten and run it into RecordList. The RecordList setter then derives the formatted sums and
 * clears the header's busy flag. Count figures such as SumVisitor and SumComes are computed
 * afterwards by running the query again. The constructor fills the year, month and user lists
 * before any command can run, and printing and Excel export both work from the current RecordList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;

using Contracts.ContentServices.ExcelTools;
using Contracts.ContentServices.Statistics;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Events;
using Contracts.Repositories;
using Contracts.Services;

using DomainClasses.Models;

using MongoDB.Driver;
using MongoDB.Driver.Linq;

using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation.Regions;

using StatisticModule.Views.Interfaces;
using StatisticModule.Windows;

namespace StatisticModule.ViewModels
{
    /// <summary>
    /// SetProperty, IsActive, IsActiveChanged and Aggregator are not declared here, so they come
    /// from ExtendedViewModelBase.
    /// </summary>
    public class StatisticViewModel : ExtendedViewModelBase, IStatisticViewModel
    {
        /// <summary>
        /// Shared header whose IsBusy flag is raised by the load commands and whose View is placed
        /// into the scoped Header region.
        /// </summary>
        readonly IHeaderViewModel _headerViewModel;
        /// <summary>
        /// Source of both the Daten records queried by the load commands and the user list shown in
        /// the user filter.
        /// </summary>
        readonly ICardDataService _dataRepository;
        readonly IContainerProvider _container;
        readonly IController _appController;
        readonly IDebugServices _debugServices;

        IRegionManager? _scopedRegionManager;
        ICommand? _clearSelectionCommand;
        ICommand? _closeListCommand;
        ICommand? _loadedCommand;
        ICommand? _unloadedCommand;
        ICommand? _loadSelectionCommand;
        ICommand? _loadAllCommand;
        ICommand? _printListCommand;
        List<int>? _listYears;
        string? _critTillDate, _critFromDate;
        List<Data>? _recordList;
        bool _isSelectedTab;
        string? _sumAufbuchungen, _sumBonus;
        int _anzahl;
        string? _saldo, _sumPayments, _sumSales;
        int _sumComes, _sumGoes, _sumInfo, _sumVisitor;
        string? _card1, _card2;
        int _selectedYear;
        string? _selectedMonth;
        List<string>? _listMonths;
        List<User> _availableUser;
        User _selectedUser;
        bool _billedIsChecked, _openIsChecked;
        string? _selectionName;
        bool _isYearMonthChecked, _isNameChecked, _isCardChecked, _isDataTypeChecked, _isCostTypeChecked, _isUserChecked;

        public bool IsUserChecked { get => _isUserChecked; set => SetProperty(ref _isUserChecked, value); }
        public bool IsCostTypeChecked { get => _isCostTypeChecked; set => SetProperty(ref _isCostTypeChecked, value); }
        public bool IsDataTypeChecked { get => _isDataTypeChecked; set => SetProperty(ref _isDataTypeChecked, value); }
        public bool IsCardChecked { get => _isCardChecked; set => SetProperty(ref _isCardChecked, value); }
        public bool IsNameChecked { get => _isNameChecked; set => SetProperty(ref _isNameChecked, value); }
        /// <summary>
        /// The date-range and year-month filters exclude each other: turning this on turns
        /// IsYearMonthChecked off, while turning it off leaves the other flag as it is.
        /// </summary>
        public bool IsDateChecked
        {
            get => _isDateChecked;
            set
            {
                SetProperty(ref _isDateChecked, value);
                if (_isDateChecked)
                    IsYearMonthChecked = false;
            }
        }
        /// <summary>
        /// Each of the two setters clears the other flag only when its own new value is true, so
        /// the chained assignment stops after one step instead of bouncing back.
        /// </summary>
        public bool IsYearMonthChecked
        {
            get => _isYearMonthChecked;
            set
            {
                SetProperty(ref _isYearMonthChecked, value);
                if (_isYearMonthChecked)
                    IsDateChecked = false;
            }
        }
        public string SelectionName { get => _selectionName; set => SetProperty(ref _selectionName, value); }
        public bool OpenIsChecked { get => _openIsChecked; set => SetProperty(ref _openIsChecked, value); }
        public bool BilledIsChecked { get => _billedIsChecked; set => SetProperty(ref _billedIsChecked, value); }

        public bool AllIsChecked { get => _allIsChecked; set => SetProperty(ref _allIsChecked , value); }
        public User SelectedUser { get => _selectedUser; set => SetProperty(ref _selectedUser, value); }
        public List<User> AvailableUser { get => _availableUser; set => SetProperty(ref _availableUser, value); }
        /// <summary>
        /// Choosing a start date also moves the end date to it, so the range is a single day until
        /// SelectedDate2 is changed afterwards; SelectedDate2 has to be set after this property,
        /// not before.
        /// </summary>
        public DateTime SelectedDate1
        {
            get => _selectedDate1;
            set
            {
                SetProperty(ref _selectedDate1, value);
                SelectedDate2 = _selectedDate1;
            }
        }
        public DateTime SelectedDate2 { get => _selectedDate2; set => SetProperty(ref _selectedDate2, value); }
        public string? SelectedMonth { get => _selectedMonth; set => SetProperty(ref _selectedMonth, value); }
        public int SelectedYear { get => _selectedYear; set => SetProperty(ref _selectedYear, value); }
        public string? Card2 { get => _card2; set => SetProperty(ref _card2, value); }
        /// <summary>
        /// Same pattern for the card range: entering 100 here also makes Card2 100, and only a
        /// later edit of Card2 to, say, 120 widens the search to cards 100 through 120.
        /// </summary>
        public string? Card1
        {
            get => _card1;
            set
            {
                SetProperty(ref _card1, value);
                Card2 = _card1;
            }
        }
        public string CostType { get => _costType; set => SetProperty(ref _costType, value); }
        public List<string> CostTypes { get => _costTypes; set => SetProperty(ref _costTypes, value); }

        public int SumVisitor { get => _sumVisitor; set => SetProperty(ref _sumVisitor, value); }
        public int SumInfo { get => _sumInfo; set => SetProperty(ref _sumInfo, value); }
        public int SumGoes { get => _sumGoes; set => SetProperty(ref _sumGoes, value); }
        public int SumComes { get => _sumComes; set => SetProperty(ref _sumComes, value); }
        public string? SumSales { get => _sumSales; set => SetProperty(ref _sumSales, value); }
        public string? SumPayments { get => _sumPayments; set => SetProperty(ref _sumPayments, value); }
        public string? Saldo { get => _saldo; set => SetProperty(ref _saldo, value); }
        public int Anzahl { get => _anzahl; set => SetProperty(ref _anzahl, value); }
        public string? SumBonus { get => _sumBonus; set => SetProperty(ref _sumBonus, value); }
        public string? SumAufbuchungen { get => _sumAufbuchungen; set => SetProperty(ref _sumAufbuchungen, value); }
        public string DataType { get => _dataType; set => SetProperty(ref _dataType, value); }
        public List<string> DataTypes { get => _dataTypes; set => SetProperty(ref _dataTypes, value); }
        public bool IsSelectedTab { get => _isSelectedTab; set => SetProperty(ref _isSelectedTab, value); }

        /// <summary>
        /// Every assignment recomputes the totals from the new list, formatted with C2 as currency
        /// in the current culture. Records with DataType C count as payments and all others as
        /// bookings, while Saldo adds both: values 10 (type L) and -3 (type C) give SumAufbuchungen
        /// 10, SumPayments -3 and Saldo 7.
        /// </summary>
        public List<Data>? RecordList
        {
            get => _recordList;
            set
            {
                SetProperty(ref _recordList, value);

                SumAufbuchungen = $"{_recordList.Where(t => t.DataType != "C").Sum(t => t.BookingValue):C2}";
                SumPayments = $"{_recordList.Where(t => t.DataType == "C").Sum(t => t.BookingValue):C2}";
                SumBonus = $"{_recordList.Sum(t => t.Bonus):C2}";

                // Pairs with the IsBusy = true that the load commands set just before assigning
                // this property.
                _headerViewModel.IsBusy = false;
                Anzahl = RecordList.Count;
                // Uses the same non-C filter as SumAufbuchungen, so both show the same figure.
                SumSales = $"{_recordList.Where(t => t.DataType != "C").Sum(t => t.BookingValue):C2}";
                Saldo = $"{_recordList.Sum(t => t.BookingValue):C2}";
            }
        }

        public string? CritFromDate { get => _critFromDate; set => SetProperty(ref _critFromDate, value); }
        public string? CritTillDate { get => _critTillDate; set => SetProperty(ref _critTillDate, value); }


        /// <summary>
        /// Each command is created on first access and cached in its backing field, so repeated
        /// reads return the same instance.
        /// </summary>
        public ICommand CloseListCommand => _closeListCommand ?? (_closeListCommand = new DelegateCommand(ExecuteCloseListCommand));
        public ICommand LoadedCommand => _loadedCommand ?? (_loadedCommand = new DelegateCommand(ExecuteLoadedCommand));
        public ICommand LoadAllCommand => _loadAllCommand ?? (_loadAllCommand = new DelegateCommand(ExecuteLoadAllCommand));
        public ICommand LoadSelectionCommand => _loadSelectionCommand ?? (_loadSelectionCommand = new DelegateCommand(ExecuteLoadSelectionCommand));
        public ICommand PrintListCommand => _printListCommand ?? (_printListCommand = new DelegateCommand(ExecutePrintListCommand));
        public ICommand UnloadedCommand => _unloadedCommand ?? (_unloadedCommand = new DelegateCommand(ExecuteUnloadedCommand));
        public ICommand ClearSelectionCommand => _clearSelectionCommand ?? (_clearSelectionCommand = new DelegateCommand(ExecuteClearSelectionCommand));
        public List<int>? ListYears { get => _listYears; set => SetProperty(ref _listYears, value); }
        public List<string>? ListMonths { get => _listMonths; set => SetProperty(ref _listMonths, value); }

        /// <summary>
        /// Resets only the check flags; card, name, cost type, data type and user values stay as
        /// entered. With both date flags off, a selection load applies no date filter at all.
        /// </summary>
        private void ExecuteClearSelectionCommand()
        {
            IsCardChecked = false;
            IsDateChecked = false;
            IsNameChecked = false;
            IsUserChecked = false;
            IsCostTypeChecked = false;
            IsDataTypeChecked = false;
            IsYearMonthChecked = false;
        }

        private void ExecuteCloseListCommand()
        {
        }


#pragma warning disable S3776 // Cognitive Complexity of methods should not be too high

        /// <summary>
        /// Builds the selection query step by step and loads it. Only IsDateChecked and
        /// IsYearMonthChecked gate their filters; the card, cost type, data type, name and user
        /// filters apply whenever their value is set, whatever their check flags say. The two date
        /// helpers return a fresh repository query instead of narrowing the one passed in, so they
        /// must stay ahead of every other filter or earlier filters would be lost.
        /// </summary>
        private void ExecuteLoadSelectionCommand()
        {
            var query = _dataRepository.Daten.FindAll();

            if (IsDateChecked)
            {
                query = GetSelectionDateQuery(query);

            }
            if (IsYearMonthChecked)
            {
                query = GetSelectionYearMonthQuery(query);
            }

            // Both bounds are inclusive. int.Parse throws if the first card text is not a whole
            // number. A second card text that is not one searches just the first card.
            if (!string.IsNullOrWhiteSpace(Card1))
            {
                var c1 = int.Parse(Card1);
                var c2 = int.TryParse(Card2, out var till) ? till : c1;
                query = query.Where(t => t.CardNumber >= c1 && t.CardNumber <= c2);
            }

            // Labels come from _costTypes and the code in parentheses is what is compared with
            // CostType. A label without a case here falls to default and, like Alle, leaves the
            // query unfiltered.
            if (!string.IsNullOrWhiteSpace(CostType) && CostType != "Alle")
            {
                switch (CostType)
                {
                    case "Bar (B)":
                        query = GetSelectionCostTypeQuerty(query, "B");
                        break;
                    case "EC-Zahlung (EC)":
                        query = GetSelectionCostTypeQuerty(query, "EC");
                        break;
                    case "Chipreturn (CR)":
                        query = GetSelectionCostTypeQuerty(query, "CR");
                        break;
                    case "Rechnung (Rg)":
                        query = GetSelectionCostTypeQuerty(query, "Rg");
                        break;
                    case "freie Chips für Mannschaft (M)":
                        query = GetSelectionCostTypeQuerty(query, "M");
                        break;
                    case "Überweisung (DT)":
                        query = GetSelectionCostTypeQuerty(query, "DT");
                        break;
                    default:
                        break;
                }
            }
            // Each single label maps to one stored DataType code, while the two group labels map
            // to several: Börsendaten to 2, D, E and Q, and Zutrittsdaten to G and H. Labels
            // without a case filter nothing.
            if (!string.IsNullOrEmpty(DataType) && DataType != "Alle")
            {
                switch (DataType)
                {
                    case "2 ... Börse2":
                        query = FilterByDataType(query, "2");
                        break;
                    case "A ... Bonus":
                        query = FilterByDataType(query, "A");
                        break;
                    case "B ... Bonus":
                        query = FilterByDataType(query, "B");
                        break;
                    case "Automaten (C)":
                        query = FilterByDataType(query, "C");
                        break;
                    case "D ... Börse1":
                        query = FilterByDataType(query, "D");
                        break;
                    case "Börsendaten (2,D,E,Q)":
                        query = FilterByDataType(query, ["2", "D", "E", "Q"]);
                        break;
                    case "G ... Geht":
                        query = FilterByDataType(query, "G");
                        break;
                    case "H ... Kommt":
                        query = FilterByDataType(query, "H");
                        break;
                    case "I ... Info":
                        query = FilterByDataType(query, "I");
                        break;
                    case "Zutrittsdaten (G,H)":
                        query = FilterByDataType(query, ["G", "H"]);
                        break;
                    case "Q ... Rückgabe Karte":
                        query = FilterByDataType(query, "Q");
                        break;
                    case "E ... Karte zuordnen":
                        query = FilterByDataType(query, "E");
                        break;
                    case "Z ... Ausserordentlicher Erlös":
                        query = FilterByDataType(query, "Z");
                        break;
                    case "L ... Ladekarte":
                        query = FilterByDataType(query, "L");
                        break;
                    case "R ... Auszahlung bzw. Verrechnung":
                        query = FilterByDataType(query, "R");
                        break;
                    case "5 ... Besucher":
                        query = FilterByDataType(query, "5");
                        break;
                    case "S ... Sendedatensatz":
                        query = FilterByDataType(query, "S");
                        break;
                    default:
                        break;
                }
            }
            if (!string.IsNullOrWhiteSpace(SelectionName))
            {
                // Substring match on Namen, so a part of a name is enough.
                query = query.Where(t => t.Namen.Contains(SelectionName));
            }
            // The Alle entry added in FillProperties has ID -1 and therefore skips this filter.
            // SelectedUser must be set, and int.Parse throws on an ID that is not a whole number.
            if (int.Parse(SelectedUser.ID) > 0)
            {
                query = query.Where(t => t.User.ID == SelectedUser.ID);
            }
            // Cleared again by the RecordList setter once the list is assigned.
            _headerViewModel.IsBusy = true;
            // The query runs here and the sort happens in memory: newest BookingDate first, with
            // ID descending ordering records that share a date.
            RecordList = [.. query
                .ToList()
                .OrderByDescending(t => t.BookingDate)
                .ThenByDescending(t => t.ID),];
            IsSelectedTab = true;

            // The query runs again for each count, and a failure sets that figure to 0 instead of
            // aborting the load.
            try
            {
                // Visitors are the number of distinct card numbers in the selection, so a card
                // with five records counts once.
                SumVisitor = query.ToList().Select(t => t.CardNumber).ToList().Distinct().Count();
            }
            catch
            {
                SumVisitor = 0;
            }

            try
            {
                // Counts records of type H, the code listed as Kommt in _dataTypes.
                SumComes = query.ToList().Where(t => t.DataType == "H").Count();
            }
            catch
            {
                SumComes = 0;
            }
        }
#pragma warning restore S3776 // Cognitive Complexity of methods should not be too high

        /// <summary>
        /// Keeps records whose DataType equals any of the given codes; used for the group labels.
        /// </summary>
        private IQueryable<Data> FilterByDataType(IQueryable<Data> query, string[] dTypes)
        {
            return query.Where(t => dTypes.Contains(t.DataType));
        }

        /// <summary>
        /// Keeps records whose DataType equals the one given code exactly.
        /// </summary>
        private static IQueryable<Data> FilterByDataType(IQueryable<Data> query, string dataType)
        {
            return query.Where(t => t.DataType == dataType);
        }

        /// <summary>
        /// Exact match on the short code, not on the display label.
        /// </summary>
        static IQueryable<Data> GetSelectionCostTypeQuerty(IQueryable<Data> query, string costType)
        {
            query = query.Where(t => t.CostType == costType);
            return query;
        }

        /// <summary>
        /// Covers one whole calendar month: year Y with month 12 gives from Y-12-01 up to, but not
        /// including, (Y+1)-01-01, because AddMonths rolls the year over. Rebuilding till on day 1
        /// leaves it unchanged since from is already day 1. int.Parse relies on a month from
        /// ListMonths, and the incoming query is not used.
        /// </summary>
        IQueryable<Data> GetSelectionYearMonthQuery(IQueryable<Data> query)
        {
            var from = new DateTime(SelectedYear, int.Parse(SelectedMonth), 1);
            var till = from.AddMonths(1);
            till = new DateTime(till.Year, till.Month, 1);
            query = _dataRepository.Daten.FindByCondition(t => t.BookingDate >= from && t.BookingDate < till);

            return query;
        }
        /// <summary>
        /// The end day is included whole: start on day 3 and end on day 5 selects from the start of
        /// day 3 until before day 6, provided both dates carry no time of day.
        /// </summary>
        IQueryable<Data> GetSelectionDateQuery(IQueryable<Data> query)
        {
            query = _dataRepository.Daten.FindByCondition(t => t.BookingDate >= SelectedDate1 && t.BookingDate < SelectedDate2.AddDays(1));

            return query;
        }

        /// <summary>
        /// Loads every record with no filters, sorted and counted like a selection load.
        /// </summary>
        private void ExecuteLoadAllCommand()
        {
            _headerViewModel.IsBusy = true;
            var query = _dataRepository.Daten.FindAll();
            RecordList = [.. query
                .ToList()
                .OrderByDescending(t => t.BookingDate)
                .ThenByDescending(t => t.ID),];
            try
            {
                // Here the card numbers are projected in the query before materialising, so only
                // that field is read for the visitor count.
                SumVisitor = query.Select(t => t.CardNumber).ToList().Distinct().Count();
            }
            catch
            {
                SumVisitor = 0;
            }
            try
            {
                SumComes = query.Where(t => t.DataType == "H").ToList().Where(t => t.DataType == "H").Count();
            }
            catch
            {
                SumComes = 0;
            }
            IsSelectedTab = true;
        }
        /// <summary>
        /// Asks for a statistic name in a modal dialog owned by the main window, then opens the
        /// print viewer. Only an explicit false result cancels; a null result still continues to
        /// printing.
        /// </summary>
        private void ExecutePrintListCommand()
        {
            // The German text serves as the resource key, looked up for the current UI culture.
            var dialog = new StatisticName { Title = Strings.SR.ResourceManager.GetString("Name der Statistik", Thread.CurrentThread.CurrentUICulture), Owner = _appController.MainContext, };
            var bResult = dialog.ShowDialog();
            if (bResult == false)
                return;

            var statistikname = dialog.Statistikname;

            var listData = new List<Data>();
            // Copies RecordList into a new list for the viewer; with no records loaded the viewer
            // gets an empty list.
            foreach (var item in RecordList ?? [])
            {
                listData.Add(item);
            }

            var printStatisticViewer = new PrintStatisticViewer(statistikname!, _appController, listData);
            printStatisticViewer.ShowDialog();
        }

        void ExecuteLoadedCommand()
        {
        }
        void ExecuteUnloadedCommand()
        {
        }

        /// <summary>
        /// Display labels for the data type filter. Each one must match a case label in
        /// ExecuteLoadSelectionCommand character for character, or choosing it filters nothing.
        /// </summary>
        List<string> _dataTypes = [        "Alle",
                                        "Automaten (C)",
                                        "Börsendaten (2,D,E,Q)",
                                        "Zutrittsdaten (G,H)",
                                        "L ... Ladekarte",
                                        "2 ... Börse2",
                                        "5 ... Besucher",
                                        "A ... Bonus",
                                        "B ... Bonus",
                                        "D ... Börse1",
                                        "G ... Geht",
                                        "H ... Kommt",
                                        "I ... Info",
                                        "Q ... Rückgabe Karte",
                                        "E ... Karte zuordnen",
                                        "Z ... Ausserordentlicher Erlös",
                                        "R ... Auszahlung bzw. Verrechnung",
                                        "S ... Sendedatensatz",
            ];
        /// <summary>
        /// Alle is the default and means no data type filter.
        /// </summary>
        string _dataType = "Alle";
        /// <summary>
        /// Display labels for the cost type filter, with the stored code in parentheses; they must
        /// match the switch in ExecuteLoadSelectionCommand exactly.
        /// </summary>
        private List<string> _costTypes = [        "Alle",
                                        "Bar (B)",
                                        "Chipreturn (CR)",
                                        "EC-Zahlung (EC)",
                                        "Rechnung (Rg)",
                                        "freie Chips für Mannschaft (M)",
                                        "Überweisung (DT)",
            ];
        /// <summary>
        /// Alle is the default and means no cost type filter.
        /// </summary>
        private string _costType = "Alle";
        /// <summary>
        /// Together with _isDateChecked starting true, an unchanged selection load returns only
        /// today's records.
        /// </summary>
        DateTime _selectedDate1 = DateTime.Today;
        DateTime _selectedDate2 = DateTime.Today;
        bool _allIsChecked = true;
        bool _isDateChecked = true;

        /// <summary>
        /// Wires the view to this instance in both directions, clears the header message and hooks
        /// activation. FillProperties already reads users from the repository, so the repository
        /// has to be usable at construction.
        /// </summary>
        public StatisticViewModel(IStatisticView view, IHeaderViewModel headerViewModel, ICardDataService dataRepository,
            IContainerProvider container, IController appController, IDebugServices debugServices)
        {
            _headerViewModel = headerViewModel;
            _dataRepository = dataRepository;
            _container = container;
            _appController = appController;
            _debugServices = debugServices;
            _headerViewModel.Message = "";

            View = view;
            View.ViewModel = this;

            // Activation changes are forwarded to OnActivated, which publishes only when the view
            // becomes active.
            IsActiveChanged += (object? s, EventArgs o) =>
            {
                OnActivated();
            };

            FillProperties();

        }

        private void FillProperties()
        {
            // One slot per year from 2010 through the current year inclusive, filled newest first;
            // if the current year were 2012, the list would be 2012, 2011, 2010.
            int[] years = new int[DateTime.Now.Year - 2010 + 1];
            int i = 0;

            for (int year = DateTime.Now.Year; year >= 2010; year--)
            {
                years[i] = year;
                i++;
            }
            ListYears = [];
            ListMonths = [
                "01",
                "02",
                "03",
                "04",
                "05",
                "06",
                "07",
                "08",
                "09",
                "10",
                "11",
                "12"
                ];
            ListYears.AddRange(years);
            SelectedYear = DateTime.Today.Year;
            // Padding turns month 3 into 03 so the value matches an entry of ListMonths.
            SelectedMonth = DateTime.Today.Month.ToString().PadLeft(2, '0');

            var users = _dataRepository.Users.GetAllUsers();

            // The Alle entry has ID -1, which ExecuteLoadSelectionCommand treats as no user filter
            // because it is not greater than 0; it is selected by default.
            users.Insert(0, new User() { UserName = "Alle", ID = "-1", });
            AvailableUser = users;
            SelectedUser = users[0];
        }

        /// <summary>
        /// Publishes StatisticActiveEvent on activation only, never on deactivation.
        /// </summary>
        void OnActivated()
        {
            if (IsActive)
                Aggregator.GetEvent<StatisticActiveEvent>().Publish();
        }

        /// <summary>
        /// Assigning this places the shared header view into this scope's region named Header and
        /// activates it, so the value must not be null.
        /// </summary>
        public IRegionManager? ScopedRegionManager
        {
            get => _scopedRegionManager;
            set
            {
                SetProperty(ref _scopedRegionManager, value);
                var headerRegion = _scopedRegionManager.Regions["Header"];
                headerRegion.Add(_headerViewModel.View);
                headerRegion.Activate(_headerViewModel.View);
            }
        }

        /// <summary>
        /// Resolves the Excel tool from the container at call time and exports the loaded
        /// RecordList rather than the grid passed in. Any exception is caught and discarded, so a
        /// failed export gives the user no message.
        /// </summary>
        public void Export(DataGrid dgGrid)
        {
            try
            {
                var excelTools = _container.Resolve<IDataGridExcelTools>();
                excelTools.ExportToExcel(RecordList!);
            }
            catch (Exception)
            {
            }
        }
        public IView? View { get; set; }
    }
}
