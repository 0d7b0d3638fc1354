/*
 * Edits the card reader network endpoint, the local endpoint, an active flag and four guest and
 * member prices, all kept as string or bool properties bound to the view. Each time the card
 * becomes active, the Loaded command reads every key from the setting repository and formats the
 * prices with two decimals. Save parses the prices, writes all keys on a pool thread, and shows a
 * success or failure message in the shared header. After a success it pauses and returns to the
 * settings menu in the parent region manager's main content region.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Contracts.Contents;
using Contracts.Extensions;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.Services;
using Prism.Commands;
using Prism.Navigation.Regions;
using SettingsModule.Enums;
using SettingsModule.Interfaces;

namespace SettingsModule.ViewModels;

public class WLanViewModel : ExtendedViewModelBase, IWLanViewModel
{
  #region IViewModelFirst
  public IView View { get; set; }

  public IRegionManager ScopedRegionManager
  {
    get => scopedRegionManager;
    // Each assignment adds the shared header view to the new scope's Header region and activates
    // it there.
    set
    {
      this.SetProperty(ref scopedRegionManager, value);

      // Add HeaderView 
      var region = scopedRegionManager.Regions["Header"];
      if (region != null)
      {
        region.Add(headerViewModel.View);
        region.Activate(headerViewModel.View);
      }
    }
  }
  #endregion // IViewModelFirst

  #region Fields
  private readonly IHeaderViewModel headerViewModel;
  private IRegionManager scopedRegionManager;

  /// <summary>
  /// Back looks up the main content region through this manager rather than through the scoped one.
  /// </summary>
  private readonly IRegionManager parentRegionManager;
  private readonly ISettingRepository settingRepository;

  private readonly IDebugServices debugServices;
  private string ipAddressLocal;
  private string portLocal;

  private string portReader;
  private string ipAddressReader;

  /// <summary>
  /// Prices are held as text so the view can bind them; they become decimals only in
  /// SaveCommandAsync.
  /// </summary>
  private string clubMemberValue;
  private string proValue;
  private string fullGuestValue;
  private string reducedGuestValue;

  private bool lanServerActive;
  private RequestTypeValue requestTypeItem;
  #endregion // Fields

  #region Commands

  private ICommand? backCommand;
  private ICommand? loadedCommand;

  public ICommand BackCommand => backCommand ??= new DelegateCommand(ExecuteBackCommand);
  public ICommand LoadedCommand => loadedCommand ??= new DelegateCommand(ExecuteLoadedCommand);

  private ICommand? saveCommand;

  private async void ExecuteLoadedCommand()
  {
    // Each await finishes before the next key is read, so the properties fill one at a time in
    // this order.
    this.LanServerActive = await settingRepository.GetKey<bool>("WLan aktiv", false);

    // The 0.00 format always shows two decimals in the current culture: a stored 12.5 becomes
    // 12.50, or 12,50 where the comma is the decimal separator.
    this.FullGuestValue = $"{await settingRepository.GetKey<decimal>("Gastbetrag Voll", 0.00m):0.00}";
    this.ReducedGuestValue = $"{await settingRepository.GetKey<decimal>("Gastbetrag Reduziert", 0.00m):0.00}";
    this.ProValue = $"{await settingRepository.GetKey<decimal>("Profispieler Betrag", 0.00m):0.00}";
    this.ClubMemberValue = $"{await settingRepository.GetKey<decimal>("Clubmitglied Betrag", 0.00m):0.00}";

    var ipAdrReader = await settingRepository.GetKey<string>("IP-Adresse Leser", "192.168.1.21");
    // The ?? keeps the bound strings non-null if the repository returns null despite the default.
    this.IpAddressReader = ipAdrReader ?? "";
    var portReader = await settingRepository.GetKey<string>("Port Leser", "7146");
    this.PortReader = portReader ?? "";

    var ipAdrLocal = await settingRepository.GetKey<string>("IP-Adresse Lokal", "0.0.0.0");
    this.IpAddressLocal = ipAdrLocal ?? "";
    var portLocal = await settingRepository.GetKey<string>("Port Lokal", "8234");
    this.PortLocal = portLocal ?? "";
  }

  public ICommand SaveCommand => saveCommand ??=
    new DelegateCommand(ExecuteSaveCommand);

  /// <summary>
  /// The order is save, then the success message, then a 1.5 second pause, then back to the
  /// settings menu. A price that does not parse shows the failure message and stays on the screen.
  /// </summary>
  private async void ExecuteSaveCommand()
  {
    try
    {
      // The FormatException thrown inside the pool task surfaces at this await, and
      // ConfigureAwait(true) keeps the message code on the UI context.
      await SaveCommandAsync().ConfigureAwait(true);
    }
    catch (FormatException)
    {
      this.headerViewModel.Message = global::SettingsModule.Strings.SR.Schreibvorgang_fehlgeschlagen;
      return;
    }
    this.headerViewModel.Message = "Erfolgreich gespeichert";
    await Task.Delay(1500);
    // Runs the same command as the Back button, returning to the settings menu.
    this.BackCommand.Execute(default);
  }

  /// <summary>
  /// Runs on a pool thread. The four prices are parsed before the first write, so a price that
  /// fails decimal.Parse writes no key at all. decimal.Parse uses the current culture, so "12,50"
  /// and "12.50" may read differently depending on the machine.
  /// </summary>
  private Task SaveCommandAsync() => Task.Factory.StartNew(() =>
  {
    // The array order is fixed as full guest, reduced guest, pro, club member, and the indexed
    // writes below rely on it.
    var prices = new[] { this.FullGuestValue, this.ReducedGuestValue, this.ProValue, this.ClubMemberValue }.Select(t => decimal.Parse(t)).ToArray();
    settingRepository.SetKey("WLan aktiv", this.LanServerActive);
    settingRepository.SetKey("Gastbetrag Voll", prices[0]);
    settingRepository.SetKey("Gastbetrag Reduziert", prices[1]);
    settingRepository.SetKey("Profispieler Betrag", prices[2]);
    settingRepository.SetKey("Clubmitglied Betrag", prices[3]);

    // Address and port strings are written as typed; only the prices are parsed.
    settingRepository.SetKey("IP-Adresse Leser", this.IpAddressReader);
    settingRepository.SetKey("Port Leser", this.PortReader);
    settingRepository.SetKey("IP-Adresse Lokal", this.IpAddressLocal);
    settingRepository.SetKey("Port Lokal", this.PortLocal);
  });
  #endregion // Commands

  #region Properties
  public string IpAddressLocal
  {
    get => ipAddressLocal;
    set => this.SetProperty(ref ipAddressLocal, value);
  }

  public string PortLocal
  {
    get => portLocal;
    set => this.SetProperty(ref portLocal, value);
  }

  public string PortReader
  {
    get => portReader;
    set => this.SetProperty(ref portReader, value);
  }

  public string IpAddressReader
  {
    get => ipAddressReader;
    set => this.SetProperty(ref ipAddressReader, value);
  }

  public string ClubMemberValue
  {
    get => clubMemberValue;
    set => this.SetProperty(ref clubMemberValue, value);
  }

  public string ProValue
  {
    get => proValue;
    set => this.SetProperty(ref proValue, value);
  }

  public string FullGuestValue
  {
    get => fullGuestValue;
    set => this.SetProperty(ref fullGuestValue, value);
  }

  public string ReducedGuestValue
  {
    get => reducedGuestValue;
    set => this.SetProperty(ref reducedGuestValue, value);
  }

  public bool LanServerActive
  {
    get => lanServerActive;
    set => this.SetProperty(ref lanServerActive, value);
  }
  #endregion // Properties

  #region Constructors
  public WLanViewModel(
    IHeaderViewModel headerViewModel,
    IRegionManager regionManager,
    IWLanView view,
    ISettingRepository settingRepository,
    IDebugServices debugServices)
  {
    this.headerViewModel = headerViewModel;

    // Initial header text, set again whenever RequestTypeItem changes to a value with a non-blank
    // description.
    this.headerViewModel.Message = global::SettingsModule.Strings.SR.Online_Leser;

    this.parentRegionManager = regionManager;
    this.settingRepository = settingRepository;

    this.debugServices = debugServices;

    this.View = view;
    this.View.ViewModel = this;

    // Only a change to active runs LoadedCommand, so every return to the card reloads all values
    // from the repository and drops unsaved edits.
    this.IsActiveChanged += (s, o) => OnActivated();
  }
  #endregion // Constructors
  #region Callbacks
  private void OnActivated()
  {
    if (IsActive)
    {
      LoadedCommand.Execute(null);
    }
  }
  #endregion // Callbacks
  #region Methods
  private void ExecuteBackCommand()
  {
    var mainContentRegion = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
    // Activates the settings menu view model in that region; unlike the storage card, no new
    // region scope is created here.
    ViewsHelper.TryActivateViewModel<Contracts.Contents.ISettingsMenuViewModel>(mainContentRegion);
  }
  #endregion // Methods

  public RequestTypeValue RequestTypeItem
  {
    get => requestTypeItem;
    set
    {
      this.SetProperty(ref requestTypeItem, value);
      // SetProperty runs first, so the new value is stored either way; a blank description leaves
      // the header message unchanged, and any other value resets it to the reader text.
      if (string.IsNullOrWhiteSpace(EnumHelper.GetDescription(requestTypeItem)))
        return;

      this.headerViewModel.Message = global::SettingsModule.Strings.SR.Online_Leser;
    }
  }
}
