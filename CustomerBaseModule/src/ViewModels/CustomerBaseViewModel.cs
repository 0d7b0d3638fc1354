/*
 * A WPF view model for a customer record screen. It loads, searches, creates, saves and deletes
 * customers through the customer repository, and assigns cards to them. Most flows end by
 * replacing CurrentState and then CardList, in that order. The CardList setter starts the turnover
 * lookup and rebuilds the Doors text from the first card, so setting the state before the cards
 * keeps those figures tied to the right customer. Searching reloads all customers, filters them on
 * a BackgroundWorker and applies the result on completion. Save and Cancel switch the main content
 * region to a cash view when the screen was opened from there.
 */
using Microsoft.Win32;
using ClosedXML.Excel;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.ObjectModel;

using Prism.Commands;
using Prism.Ioc;

using CustomerBaseModule.Views;
using CustomerBaseModule.Views.Interfaces;
using CustomerBaseModule.Strings;
using CustomerBaseModule.Classes;

using Contracts.Enums;
using Contracts.Contents;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Services;
using Contracts.Controllers;
using Contracts.Repositories;
using Contracts.ContentServices.Cash;
using Contracts.ContentServices.CustomerBase;

using DomainClasses.Models;

using Prism.Navigation.Regions;
using Application = System.Windows.Application;


using Customer = DomainClasses.Models.Customer;
using System.Windows;
using System.Windows.Input;
using Card = DomainClasses.Models.Card;

namespace CustomerBaseModule.ViewModels;

/// <summary>
/// Holds the screen state in CurrentState, CardList and CustomerList; the commands and the public
/// Set* methods only ever change those three plus the derived display properties.
/// </summary>
public class CustomerBaseViewModel : ExtendedViewModelBase, ICustomerBaseViewModel, IViewModelFirst
{
    /// <summary>
    /// Each command is created on its first read through ??= and the same instance is returned on
    /// every later read.
    /// </summary>
    public ICommand CancelCommand => cancelCommand ??= new DelegateCommand(ExecuteCancelCommand);
    public ICommand ExportCommand => exportCommand ??= new DelegateCommand(ExecuteExportCommand);
    public ICommand AssignCardCommand => assignCardCommand ??= new DelegateCommand(ExecuteAssignCardCommand);
    public ICommand NewCommand => newCommand ??= new DelegateCommand(ExecuteNewCommand);
    public ICommand DeleteCommand => deleteCommand ??= new DelegateCommand(ExecuteDeleteCommand);
    public ICommand SaveCommand => saveCommand ??= new DelegateCommand(ExecuteSaveCommand);
    public ICommand LoadCommand => loadCommand ??= new DelegateCommand(ExecuteLoadCommand);
    public ICommand MouseLeaveCommand => mouseLeaveCommand ??= new DelegateCommand(ExecuteMouseLeaveCommand);
    public ICommand CmbKundenKeyUpCommand => cmbKundenKeyUpCommand ??= new DelegateCommand(CmbKundenKeyUpExecute);

    private readonly IRegionManager parentRegionManager;
    private readonly ICustomerRepository customerRepository;
    private readonly IDataRepository dataRepository;
    private readonly IController appController;
    private readonly IContainerProvider containerProvider;
    private readonly ISettingRepository settingRepository;
    private readonly IDebugServices debugServices;

    private ICommand assignCardCommand;
    private ICommand newCommand;
    private ICommand cancelCommand;
    private ICommand loadCommand;
    private ICommand deleteCommand;
    private ICommand saveCommand;
    private ICommand cmbKundenKeyUpCommand;
    private ICommand exportCommand;
    private ICommand mouseLeaveCommand;

    /// <summary>
    /// currentState is null until ExecuteLoadCommand or one of the Set* methods assigns it, so
    /// members that read CurrentState.CurrentCustomer expect one of those to have run first.
    /// </summary>
    private CustomerViewState currentState;
    private string umsatz;
    private string umsatzVorjahr;
    private int anzahlBuchungen;
    private int anzahlBuchungenVorjahr;

    private string searchText;

    /// <summary>
    /// Both lists start empty rather than null, so the CurrentState setter can call AddRange on
    /// CardList before anything has been loaded.
    /// </summary>
    private ObservableCollection<Card> cardList = [];
    private ObservableCollection<Customer> customerList = [];
    private Customer selectedItem;

    /// <summary>
    /// Both start collapsed; IsSepaEnabled later sets SingleTransfer to Visible and keeps
    /// SepaVisibility collapsed.
    /// </summary>
    private Visibility sepaVisibility = Visibility.Collapsed;
    private Visibility singleTransfer = Visibility.Collapsed;

    private Visibility customerListVisible = Visibility.Collapsed;
    /// <summary>
    /// Bound as the selection in the customer list; SetCustomer reads the backing field to switch
    /// customers, and a new search resets it to null.
    /// </summary>
    public Customer SelectedItem
    {
        get => selectedItem;
        set
        {
            SetProperty(ref selectedItem, value);
        }
    }

    public string SearchText
    {
        get => searchText;
        set => SetProperty(ref searchText, value);
    }

    public Visibility CustomerListVisible
    {
        get => customerListVisible;
        set => SetProperty(ref customerListVisible, value);
    }

    public ObservableCollection<Customer> CustomerList
    {
        get => customerList;
        set => SetProperty(ref customerList, value);
    }


    public string Umsatz
    {
        get => umsatz;
        set => SetProperty(ref umsatz, value);
    }


    public string UmsatzVorjahr
    {
        get => umsatzVorjahr;
        set => SetProperty(ref umsatzVorjahr, value);
    }


    public int AnzahlBuchungen
    {
        get => anzahlBuchungen;
        set => SetProperty(ref anzahlBuchungen, value);
    }


    public int AnzahlBuchungenVorjahr
    {
        get => anzahlBuchungenVorjahr;
        set => SetProperty(ref anzahlBuchungenVorjahr, value);
    }

    public ObservableCollection<Card> CardList
    {
        get => cardList;
        set
        {
            SetProperty(ref cardList, value);
            // GetUmsatz is started but not awaited, so the rest of this setter runs before the
            // figures are fetched.
            GetUmsatz();

            // Doors shows the enabled door numbers of the first card only. For example, Door1 and
            // Door3 set gives "1,3," and then "1,3" after the trailing comma is trimmed; an empty
            // or null list gives an empty string.
            if (cardList is { Count: > 0 })
            {
                if (CardList is { Count: > 0 })
                {
                    var doors = string.Empty;
                    if (CardList[0].Door1)
                    {
                        doors += "1,";
                    }

                    if (CardList[0].Door2)
                    {
                        doors += "2,";
                    }
                    if (CardList[0].Door3)
                    {
                        doors += "3,";
                    }
                    if (CardList[0].Door4)
                    {
                        doors += "4,";
                    }
                    if (CardList[0].Door5)
                    {
                        doors += "5,";
                    }
                    if (CardList[0].Door6)
                    {
                        doors += "6,";
                    }

                    doors = doors.TrimEnd(',');
                    Doors = doors;
                }
                else
                {
                    Doors = string.Empty;
                }

            }
            else
            {
                Doors = string.Empty;
            }
        }
    }

    /// <summary>
    /// Fire-and-forget from the CardList setter: the figures arrive after the setter returns, so
    /// Umsatz and the booking counts can briefly show the previous customer's values. Clears them
    /// while no current customer or its ID is null.
    /// </summary>
    private async Task GetUmsatz()
    {
        if (CurrentState.CurrentCustomer == null || CurrentState.CurrentCustomer.ID == null)
        {
            Umsatz = UmsatzVorjahr = string.Empty;
            AnzahlBuchungen = AnzahlBuchungenVorjahr = 0;
            return;
        }

        // Both lookups get the card numbers of the list captured at this point and return a pair:
        // Item1 is formatted as the amount and Item2 is the booking count.
        var aktuell = await dataRepository.GetUmsatz(cardList.Select(t => t.CardNumber).ToList());
        // C2 formats with the current culture's currency symbol and two decimals, e.g. 1234.5
        // becomes "$1,234.50" under en-US.
        Umsatz = $"{aktuell.Item1:C2}";

        var vorjahr = await dataRepository.GetUmsatzVorjahr(cardList.Select(t => t.CardNumber).ToList());
        UmsatzVorjahr = $"{vorjahr.Item1:C2}";

        AnzahlBuchungen = aktuell.Item2;
        AnzahlBuchungenVorjahr = vorjahr.Item2;
    }

    public Visibility SepaVisibility
    {
        get => sepaVisibility;
        set => SetProperty(ref sepaVisibility, value);
    }

    /// <summary>
    /// The value must not be null, because the setter reads CurrentCustomer right away; it raises
    /// PropertyChanged on every assignment, even when the same instance is assigned again.
    /// </summary>
    public CustomerViewState CurrentState
    {
        get => currentState;
        set
        {
            currentState = value;
            if (currentState.CurrentCustomer != null)
            {
                // This appends the customer's cards to the existing CardList instead of replacing
                // it. Callers that need an exact list assign a new CardList right after setting
                // the state.
                CardList.AddRange(currentState.CurrentCustomer.Cards);
                SepaVisibility = IsSepaEnabled() ? Visibility.Visible : Visibility.Collapsed;
            }
            RaisePropertyChanged(nameof(CurrentState));
        }
    }

    public Visibility SingleTransfer
    {
        get => singleTransfer;
        set => SetProperty(ref singleTransfer, value);
    }

    /// <summary>
    /// Links the view and the view model in both directions before subscribing to activation, so
    /// the view can reach this instance from its first use.
    /// </summary>
    public CustomerBaseViewModel(ICustomerBaseView view,
        IRegionManager parentRegionManager,
        ICustomerRepository customerRepository,
        IDataRepository dataRepository,
        IController appController,
        IContainerProvider containerProvider,
        ISettingRepository settingRepository,
        IDebugServices debugServices)
    {
        this.parentRegionManager = parentRegionManager;
        this.customerRepository = customerRepository;
        this.dataRepository = dataRepository;
        this.appController = appController;
        this.containerProvider = containerProvider;
        this.settingRepository = settingRepository;
        this.debugServices = debugServices;

        View = view;
        View.ViewModel = this;

        // Each activation change goes to OnActivated, which publishes only when the view has
        // become active.
        IsActiveChanged += (s, o) => { OnActivated(); };
    }

    /// <summary>
    /// Has a side effect: it always makes SingleTransfer visible, and it returns false, so callers
    /// collapse SepaVisibility.
    /// </summary>
    private bool IsSepaEnabled()
    {
        SingleTransfer = Visibility.Visible;
        return false;
    }

    /// <summary>
    /// The record is saved and confirmed in every case. Only a customer opened from the cash screen
    /// then goes back there, through a new cash view model added to the main content region.
    /// </summary>
    private void ExecuteSaveCommand()
    {
        customerRepository.Update(currentState.CurrentCustomer);
        MessageBox.Show(SR.Eintrag_gespeichert, "", MessageBoxButton.OK, MessageBoxImage.Information);
        if (currentState.ComeFromView != ComeFrom.Kasse) return;
        var region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
        ViewsHelper.DeactivateActiveViews(region);

        var vm = containerProvider.Resolve<ICashViewModel>();
        // Passing true as the third argument makes Prism create a scoped region manager for the
        // added view; it is handed to the cash view model so its nested regions resolve in that
        // scope.
        var mgr = region.Add(vm.View, null, true);
        region.Activate(vm.View);
        vm.ScopedRegionManager = mgr;
    }

    private void ExecuteDeleteCommand()
    {
        var result = MessageBox.Show(SR.Wollen_Sie_wirklich_diesen_Kundeneintrag_löschen, "", MessageBoxButton.YesNo, MessageBoxImage.Warning);
        // Only an explicit No aborts; any other result of the Yes/No box goes on to delete.
        if (result == MessageBoxResult.No) return;

        customerRepository.Delete(currentState.CurrentCustomer);
        MessageBox.Show(SR.Eintrag_gelöscht, "", MessageBoxButton.OK, MessageBoxImage.Information);

        // The list is reloaded from the repository after the delete, so it reflects what is
        // stored, not a local removal.
        CustomerList.Clear();
        CustomerList = null;
        var lstCustomers = customerRepository.GetCustomers();

        CustomerList = new ObservableCollection<Customer>(lstCustomers);

        if (CustomerList.Count == 0)
        {
            CurrentState.CurrentCustomer = new Customer();
        }
        else
        {
            CurrentState.CurrentCustomer = CustomerList[0];
            RaisePropertyChanged(nameof(CurrentState));
        }

        // ExecuteNewCommand runs last on every path, so after a delete the screen always ends on a
        // blank new customer, whatever was selected just above.
        ExecuteNewCommand();

    }

    /// <summary>
    /// Goes back to the cash screen. An active cash view in the main region is reused; a new one is
    /// created only when none is found.
    /// </summary>
    private void ExecuteCancelCommand()
    {
        var region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
        foreach (IView view in region.ActiveViews)
        {
            if (view.ViewModel is not ICashViewModel) continue;
            region.Activate(view);

            // Only the first active customer view is deactivated, which is enough to hide this
            // screen behind the cash view activated just before.
            foreach (IView viewLocal in region.ActiveViews)
            {
                if (viewLocal.ViewModel is not ICustomerBaseViewModel) continue;
                region.Deactivate(viewLocal);
                break;
            }
            return;
        }

        // Reached only when no active view in the region has a cash view model.
        var cashVm = containerProvider.Resolve<ICashViewModel>();
        var mng = region.Add(cashVm.View, null, true);
        cashVm.ScopedRegionManager = mng;
        region.Activate(cashVm.View);
    }

    /// <summary>
    /// Builds a workbook in memory with a styled header row in A to Q and one row per customer.
    /// Only after that does it ask for a file name, so cancelling the dialog discards the finished
    /// workbook.
    /// </summary>
    private void ExecuteExportCommand()
    {
        // Customers with an ID of zero or less are left out, and rows follow ascending customer
        // ID.
        var lstCustomers = customerRepository.FindAll().Where(t => t.CustomerId > 0).OrderBy(t => t.CustomerId).ToList();
        using var wb = new XLWorkbook();
        var sheet = wb.Worksheets.Add("SC-Cash Kunden Export");
        sheet.Cell("A1").Value = SR.KundenNr;
        sheet.Cell("B1").Value = SR.Name;
        sheet.Cell("C1").Value = SR.Vorname;
        sheet.Cell("D1").Value = SR.Strasse;
        sheet.Cell("E1").Value = SR.Plz;
        sheet.Cell("F1").Value = SR.Ort;
        sheet.Cell("G1").Value = SR.Telefon;
        sheet.Cell("H1").Value = SR.Email;
        sheet.Cell("I1").Value = SR.Bank;
        sheet.Cell("J1").Value = "BIC";
        sheet.Cell("K1").Value = "IBAN";
        sheet.Cell("L1").Value = SR.Karte_1;
        sheet.Cell("M1").Value = SR.Karte_1_Gültigkeit;
        sheet.Cell("N1").Value = SR.Karte_2;
        sheet.Cell("O1").Value = SR.Karte_2_Gültigkeit;
        sheet.Cell("P1").Value = SR.Karte_3;
        sheet.Cell("Q1").Value = SR.Karte_3_Gültigkeit;

        IXLRange range = sheet.Range("A1:Q1");
        range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
        range.Style.Font.Bold = true;
        range.Style.Fill.BackgroundColor = XLColor.CornflowerBlue;
        range.Style.Border.TopBorder = XLBorderStyleValues.Thick;
        range.Style.Border.BottomBorder = XLBorderStyleValues.Thick;
        range.Style.Border.RightBorder = XLBorderStyleValues.Thick;
        range.Style.Border.LeftBorder = XLBorderStyleValues.Thick;

        // Data starts on row 2 because row 1 holds the header range styled above.
        var currentRow = 2;
        foreach (var customer in lstCustomers)
        {
            sheet.Cell("A" + currentRow).Value = customer.CustomerId;
            sheet.Cell("B" + currentRow).Value = customer.LastName;
            sheet.Cell("C" + currentRow).Value = customer.FirstName;
            sheet.Cell("D" + currentRow).Value = customer.Street;
            sheet.Cell("E" + currentRow).Value = customer.PostalCode;
            sheet.Cell("F" + currentRow).Value = customer.City;
            sheet.Cell("G" + currentRow).Value = customer.Telephone;
            sheet.Cell("H" + currentRow).Value = customer.Email;
            sheet.Cell("I" + currentRow).Value = customer.Bank?.Institute;
            sheet.Cell("J" + currentRow).Value = customer.Bank?.Bic;
            sheet.Cell("K" + currentRow).Value = customer.Bank?.Iban;
            // Up to three cards are written, in columns L to Q as number and validity pairs;
            // further cards are not exported. A customer with two cards fills L to O and leaves P
            // and Q empty. A validity cell is written only when that card has a value.
            if (customer.Cards.Count > 0)
            {
                sheet.Cell("L" + currentRow).Value = customer.Cards[0].CardNumber;
                if (customer.Cards[0].Validity != null)
                    sheet.Cell("M" + currentRow).Value = customer.Cards[0].Validity.GetValueOrDefault();
            }
            if (customer.Cards.Count > 1)
            {
                sheet.Cell("N" + currentRow).Value = customer.Cards[1].CardNumber;
                if (customer.Cards[1].Validity != null)
                    sheet.Cell("O" + currentRow).Value = customer.Cards[1].Validity.GetValueOrDefault();
            }
            if (customer.Cards.Count > 2)
            {
                sheet.Cell("P" + currentRow).Value = customer.Cards[2].CardNumber;
                if (customer.Cards[2].Validity != null)
                    sheet.Cell("Q" + currentRow).Value = customer.Cards[2].Validity.GetValueOrDefault();
            }
            currentRow++;
        }
        // Runs after all rows are written so the column widths fit both headers and data.
        sheet.Columns().AdjustToContents();

        var sfd = new SaveFileDialog
        {
            AddExtension = true,
            CheckPathExists = true,
            Filter = "Excel xlsx|*.xlsx"
        };

        var result = sfd.ShowDialog();
        if (!result.GetValueOrDefault()) return;

        var fileName = sfd.FileName;
        // Adds the extension when the typed name lacks it, ignoring case, so "kunden" is saved as
        // "kunden.xlsx" and "Kunden.XLSX" is kept as it is.
        if (!fileName.EndsWith(".xlsx", StringComparison.CurrentCultureIgnoreCase)) fileName += ".xlsx";

        wb.SaveAs(fileName);

        var psi = new ProcessStartInfo
        {
            FileName = fileName,
            UseShellExecute = true
        };
        // UseShellExecute lets the shell open the saved file with whatever program is registered
        // for .xlsx.
        Process.Start(psi);
    }

    private void ExecuteMouseLeaveCommand()
    {
    }

    /// <summary>
    /// Prepares the screen on load. Without a state it builds a default searchable one; then it
    /// either fills the search list or, when search is off, only shows the given customer's cards.
    /// </summary>
    private void ExecuteLoadCommand()
    {
        if (CurrentState == null)
        {
            CurrentState = new CustomerViewState(null, ComeFrom.None, null)
            {
                SearchEnabled = true,
                ShowLegitimation = false
            };
        }

        if (CurrentState.SearchEnabled)
        {
            // With a customer already given, the list contains just that customer; otherwise it
            // contains every customer from GetCustomers.
            var lstCustomers = CurrentState.CurrentCustomer == null ? customerRepository.GetCustomers() : [CurrentState.CurrentCustomer];
            CustomerList = new ObservableCollection<Customer>(lstCustomers);
            if (CustomerList.Count > 0)
            {
                // When the screen is opened from another view without a customer, it starts on a
                // blank customer instead of the first one in the list. An empty list also leads to
                // a blank customer.
                if (CurrentState.CurrentCustomer == null && CurrentState.ComeFromView != ComeFrom.None)
                    ExecuteNewCommand();
                else
                {
                    CurrentState.CurrentCustomer = CustomerList[0];
                    CardList = new ObservableCollection<Card>(CurrentState.CurrentCustomer.Cards);
                }
            }
            else
                ExecuteNewCommand();

            // The state is changed in place above, so the change must be announced by hand for
            // bindings to pick up the new customer.
            RaisePropertyChanged(nameof(CurrentState));
        }
        else
        {
            if (CurrentState.CurrentCustomer != null)
                CardList = new ObservableCollection<Card>(CurrentState.CurrentCustomer.Cards);
        }

        SepaVisibility = IsSepaEnabled() ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Replaces the state with a blank customer whose origin is None, so Save and AssignCard no
    /// longer treat the screen as opened from the cash screen. The empty CardList clears Doors and,
    /// when the new customer's ID is null, the turnover figures.
    /// </summary>
    private async void ExecuteNewCommand()
    {
        CurrentState = new CustomerViewState(new Customer(), ComeFrom.None, null);
        CardList = [];
    }

    private async void ExecuteAssignCardCommand()
    {
        // Cards can't be assigned while the screen was opened from the cash screen; a message is
        // shown and nothing else happens.
        if (CurrentState.ComeFromView == ComeFrom.Kasse)
        {
            MessageBox.Show(SR.Kartenzuordnungen_können_nicht_aus_einer_laufenden_Auszahlung_getätigt_werden, "", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        // The card dialog gets the same repository and is centred over the main window as a modal
        // dialog.
        var window = new CardWindow
        {
            Repository = customerRepository,
            Owner = System.Windows.Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        // A false or null dialog result means the user cancelled, and no assignment is made.
        if (!window.ShowDialog().GetValueOrDefault()) return;

        var category = SR.Kundenkarte;

        // A false result means the repository refused the card, and the message reports it as
        // already assigned.
        var res = await customerRepository.AssignCardToCustomer(window.Karte, window.Date, category,
            CurrentState.CurrentCustomer);
        if (!res)
        {
            MessageBox.Show(SR.Karte_wurde_schon_zugeordnet, "", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        // The list is rebuilt from the customer's Cards collection, which also restarts the
        // turnover lookup and rebuilds Doors.
        CardList = new ObservableCollection<Card>(CurrentState.CurrentCustomer.Cards);

        MessageBox.Show(SR.Karte_wurde_erfolgreich_zugeordnet, "", MessageBoxButton.OK, MessageBoxImage.Information);
    }

    /// <summary>
    /// On every key-up it clears the selection, reloads all customers on the UI thread and then
    /// filters that list on a BackgroundWorker using the current SearchText.
    /// </summary>
    private void CmbKundenKeyUpExecute()
    {
        SelectedItem = null;
        var lstCustomers = customerRepository.GetCustomers();

        CustomerList = new ObservableCollection<Customer>(lstCustomers);
        using var bg = new BackgroundWorker();
        bg.DoWork += BgDoWork;
        bg.RunWorkerCompleted += BgRunWorkerCompleted;
        bg.RunWorkerAsync(SearchText);
    }

    /// <summary>
    /// Runs on a worker thread and reads only CustomerList and the passed text, so no bound
    /// property is changed here.
    /// </summary>
    private void BgDoWork(object sender, DoWorkEventArgs e)
    {
        // A blank or missing search text gives a null result, which the completion handler turns
        // into an empty list that hides the dropdown.
        if (e.Argument is not string searchString || string.IsNullOrWhiteSpace(searchString) || CustomerList == null)
        {
            e.Result = null;
            return;
        }

        var lstTemp = new List<Customer>();
        int intRes;
        if (string.IsNullOrWhiteSpace(searchString)) searchString = "-1";
        // Text that is not an integer matches last names by prefix, ignoring case and skipping
        // blank last names, and sorts by last name then first name. For example, "mü" matches
        // "Müller" but not "Amüller".
        if (!int.TryParse(searchString, out intRes))
        {
            var prefix = searchString.ToUpper();
            lstTemp = (from em in CustomerList.ToList()
                       where !string.IsNullOrWhiteSpace(em.LastName) && em.LastName.ToUpper().StartsWith(prefix)
                       orderby em.LastName, em.FirstName
                       select em).ToList();
            
        }
        else
        {
            if (searchString == "-1")
                lstTemp = (from em in CustomerList orderby em.LastName, em.FirstName select em).ToList();
            else
            {
                // A numeric entry is treated as a card number only when it has exactly eight
                // characters, e.g. "00012345" looks up the card owner. Other numbers such as
                // "1234" leave the result empty.
                if (searchString.Length == 8)
                {
                    var entry = customerRepository.GetCustomerByCard(searchString.PadLeft(8, '0'), false).GetAwaiter().GetResult();
                    if (entry != null)
                    {
                        lstTemp.Add(entry);
                    }
                }
            }
        }
        e.Result = lstTemp;
    }

    private void BgRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // A failed search is logged, not read (e.Result would rethrow it), and the list stays as loaded.
        if (e.Error != null)
        {
            debugServices.LogEntry(e.Error, ErrorLevel.Error);
            return;
        }
        var lstTemp = e.Result as List<Customer>;
        CustomerList = new ObservableCollection<Customer>(lstTemp ?? []);
        // Several matches open the dropdown for the user to pick from. A single match becomes the
        // current customer directly, and no match just hides the dropdown.
        if (CustomerList.Count > 1)
        {
            CustomerListVisible = Visibility.Visible;
        }
        else
        {
            if (CustomerList.Count == 1)
            {
                CurrentState.CurrentCustomer = CustomerList[0];
                CardList = new ObservableCollection<Card>(CurrentState.CurrentCustomer.Cards);
            }
            CustomerListVisible = Visibility.Collapsed;

            // The current customer was changed in place, so bindings are told explicitly; this
            // runs only when the result has at most one entry.
            RaisePropertyChanged(nameof(CurrentState));
        }
    }

    public IView View { get; set; }
    private string doors;

    public string Doors
    {
        get => doors;
        set => SetProperty(ref doors, value);
    }

    /// <summary>
    /// Switches to the customer picked in the list and keeps the state's origin view and view
    /// model. It expects SelectedItem to be set, because the new state's customer cards are read
    /// right after.
    /// </summary>
    public void SetCustomer()
    {
        CurrentState = new CustomerViewState(selectedItem, CurrentState.ComeFromView, CurrentState.ComeFromViewModel);
        CardList = new ObservableCollection<Card>(CurrentState.CurrentCustomer.Cards);
        // Repeats the Doors calculation of the CardList setter for the first card. An empty card
        // list leaves Doors as the setter already set it, which is the empty string.
        if (CardList is { Count: > 0 })
        {
            var doors = string.Empty;
            if (CardList[0].Door1)
            {
                doors += "1,";
            }

            if (CardList[0].Door2)
            {
                doors += "2,";
            }
            if (CardList[0].Door3)
            {
                doors += "3,";
            }
            if (CardList[0].Door4)
            {
                doors += "4,";
            }
            if (CardList[0].Door5)
            {
                doors += "5,";
            }
            if (CardList[0].Door6)
            {
                doors += "6,";
            }

            doors = doors.TrimEnd(',');
            Doors = doors;
        }
    }

    /// <summary>
    /// Called with a scanned card number from the cash flow. A known customer is shown, and
    /// anything else gets a new customer with that card assigned. Any exception is logged and the
    /// method returns normally.
    /// </summary>
    public async void SetCardNumber(string cardNumber)
    {
        try
        {
            var currentCustomer = await customerRepository.GetCustomerByCard(cardNumber, false);
            Card card = null;
            if (currentCustomer != null)
            {
                card = currentCustomer.Cards.SingleOrDefault(t => t.CardNumber == cardNumber);
            }
            
            // A customer whose name, upper-cased, equals this literal is treated like no customer
            // at all, so the card moves to a newly created customer.
            if (currentCustomer != null && currentCustomer.Name.ToUpper() != "UNBEKANNT")
            {
                CurrentState = new CustomerViewState(currentCustomer,
                    ComeFrom.Kasse, null);
                CardList = new ObservableCollection<Card>(currentCustomer.Cards);
                
            }
            else
            {
                // The state and an empty card list are set before the assignment so the screen
                // already shows a blank customer while the repository call runs.
                CurrentState = new CustomerViewState(new Customer(), ComeFrom.Kasse, null);
                CardList = new ObservableCollection<Card>();
                var category = SR.Kundenkarte;
                var validFeature =
                    await settingRepository.GetKey<int>("SetCardValidDate",
                        0);
                var valid = validFeature == 1;

                // The card gets a fixed validity date. The result is not checked, and the list is
                // rebuilt from whatever the customer's Cards contain afterwards.
                var res = await customerRepository.AssignCardToCustomer(cardNumber, new DateTime(2099, 12, 31), category,
                    CurrentState.CurrentCustomer);

                CardList = new ObservableCollection<Card>(CurrentState.CurrentCustomer.Cards);
            }
        }
        catch (Exception exception)
        {
            debugServices.LogEntry(exception, ErrorLevel.Error);
        }
    }

    /// <summary>
    /// The synchronous version of the new-customer path in SetCardNumber. It returns the
    /// repository's result so the caller can tell whether the card was assigned.
    /// </summary>
    public bool SetNewCustomerCard(string cardNumber)
    {
        CurrentState = new CustomerViewState(new Customer(), ComeFrom.Kasse, null);
        // Task.Run starts the call outside the UI thread's synchronization context. Blocking with
        // GetResult therefore doesn't wait on a continuation that needs the blocked thread.
        var res = Task.Run(() => customerRepository.AssignCardToCustomer(cardNumber, new DateTime(2099, 12, 31), SR.Kundenkarte, CurrentState.CurrentCustomer)).GetAwaiter().GetResult();
        CardList = new ObservableCollection<Card>(CurrentState.CurrentCustomer.Cards);
        return res;
    }
    /// <summary>
    /// Publishes the customer-base event each time this view becomes active, not when it is
    /// deactivated.
    /// </summary>
    private void OnActivated()
    {
        if (IsActive)
            Aggregator.GetEvent<Contracts.Events.CustomerBaseEvent>().Publish();
    }
}
