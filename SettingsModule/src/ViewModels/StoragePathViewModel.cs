/*
 * Lets the user edit the database storage path. The path is loaded from the setting repository
 * when the view becomes active and saved back to both the repository and the application
 * configuration. The constructor links the view to this view model and hooks activation, and
 * activation fills PreviewPath. Save runs its writes on a pool thread, shows a message, waits,
 * then runs Back, which swaps the common options card into the main content region.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.Services;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation.Regions;
using SettingsModule.Interfaces;

namespace SettingsModule.ViewModels;

/// <summary>
/// Store path settings.
/// </summary>
public class StoragePathViewModel : ExtendedViewModelBase, IStoragePathViewModel
{
  #region IViewModelFirst
  public IRegionManager ScopedRegionManager
  {
    get => scopedRegionManager;
    // Runs on every assignment: the shared header view is added to the new scope's Header region
    // and activated there, so the card shows its own header.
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

  public IView View { get; set; }
  #endregion  // IViewModelFirst

  #region Fields
  private readonly IHeaderViewModel headerViewModel;
  private readonly IContainerProvider containerProvider;
  private readonly ISettingRepository settingRepository;
  private readonly IController appController;
  private readonly IDebugServices debugServices;

  /// <summary>
  /// Shown until the activation load replaces it with the stored path.
  /// </summary>
  private string previewPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

  private IRegionManager scopedRegionManager;
  /// <summary>
  /// The manager passed to the constructor; Back navigates in its main content region, not in the
  /// scoped one.
  /// </summary>
  private readonly IRegionManager parentRegionManager;
  #endregion // Fields

  #region Commands
  private ICommand? backCommand;
  private ICommand? saveCommand;

  public ICommand BackCommand => backCommand ??= new DelegateCommand(ExecuteBackCommand);

  public ICommand SaveCommand => saveCommand ??=
    new DelegateCommand(ExecuteSaveCommand);

  public string PreviewPath
  {
    get => previewPath;
    set => this.SetProperty(ref previewPath, value);
  }
  #endregion // Commands

  #region Constructors
  public StoragePathViewModel(
    IStoragePathView view,
    IRegionManager regionManager,
    IHeaderViewModel headerViewModel,
    IContainerProvider containerProvider,
    ISettingRepository settingRepository,
    IController appController,
    IDebugServices debugServices
    )
  {
    this.parentRegionManager = regionManager;
    this.headerViewModel = headerViewModel;
    this.containerProvider = containerProvider;
    this.settingRepository = settingRepository;
    this.appController = appController;
    this.debugServices = debugServices;

    this.headerViewModel.Message = "";

    this.View = view;
    this.View.ViewModel = this;

    // Each change of IsActive calls OnActivated; only a change to active reloads, so unsaved edits
    // are replaced when the card is shown again.
    this.IsActiveChanged += (s, o) => OnActivated();
  }
  #endregion // Constructors
  #region Callbacks
  private async void OnActivated()
  {
    // The controller's current DbPath is only the fallback passed to GetKey; a stored DbPath value
    // is what the user sees.
    if (IsActive)
    {
      // Load outer settings
      this.PreviewPath = await this.settingRepository.GetKey<string>("DbPath", appController.DbPath);
    }
  }
  #endregion // Callbacks
  #region Methods

  private void ExecuteBackCommand()
  {
    IRegion region = this.parentRegionManager.Regions[KnownRegionNames.MainContentRegion];

    ICommonOptionsViewModel commonOptionsViewModel =
      containerProvider.Resolve<ICommonOptionsViewModel>();

    // Passing true creates a new region manager scope for the added view; that scope is given to
    // the card before activation, so its header is in place when it appears.
    IRegionManager rm = region.Add(commonOptionsViewModel.View, null, true);
    commonOptionsViewModel.ScopedRegionManager = rm;
    region.Activate(commonOptionsViewModel.View);
  }

  private async void ExecuteSaveCommand()
  {
    // ConfigureAwait(true) resumes on the UI context, where the header message and navigation
    // below are set.
    await SaveCommandAsync().ConfigureAwait(true);
    this.headerViewModel.Message = "Erfolgreich gespeichert";
    // Keeps the success message on screen for 1.5 seconds before leaving.
    await Task.Delay(1500);
    this.BackCommand.Execute(default);
  }

  private Task SaveCommandAsync() => Task.Factory.StartNew(() =>
  {
    settingRepository.SetKey("DbPath", PreviewPath);
    // Writes the same path into the in-memory configuration, so code reading
    // ConnectionStrings:Storage there sees the new value as well as the stored setting.
    appController.ConfigurationRoot["ConnectionStrings:Storage"] = previewPath;
  });
  #endregion // Methods
}
