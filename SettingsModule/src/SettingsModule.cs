/*
 * Registers this module's settings views and view models with the Prism container, so that each
 * interface resolves to its concrete class. Prism calls RegisterTypes before OnInitialized.
 * Because Register is a transient registration, each resolve creates a new instance, and a view
 * and its view model are not paired here. OnInitialized is empty, so loading the module resolves
 * and shows nothing by itself.
 */
#nullable enable
using Prism.Ioc;
using Prism.Modularity;
using SettingsModule.Views;
using SettingsModule.ViewModels;
using SettingsModule.Interfaces;
using Contracts.Contents;
using Contracts.ContentServices.Opendoor;
using Contracts.ContentServices.Self;
using Contracts.ContentServices.Printer;


namespace SettingsModule;

public class SettingsModule: IModule
{
    /// <summary>
    /// The interfaces come from two namespaces, SettingsModule.Interfaces and the
    /// Contracts.ContentServices ones. Whoever resolves them must use these exact interface types,
    /// because no concrete class is registered under its own type.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.Register<ILanguageView, LanguageView>();
        containerRegistry.Register<ILanguageViewModel, LanguageViewModel>();

        containerRegistry.Register<IBlacklistCardViewModel, BlacklistCardViewModel>();
        containerRegistry.Register<IBlacklistCardView, BlacklistCardView>();

        containerRegistry.Register<ISettingsMenuView, SettingsMenuView>();

        containerRegistry.Register<IInitCardViewModel, InitCardViewModel>();

        containerRegistry.Register<IDateTimeCardView, DateTimeCardView>();
        containerRegistry.Register<IDataCardView, DataCardView>();
        containerRegistry.Register<IDataCardViewModel, DataCardViewModel>();
        containerRegistry.Register<IDateTimeCardViewModel, DateTimeCardViewModel>();
        containerRegistry.Register<IInitCardView, InitCardView>();
        containerRegistry.Register<ISettingsMenuViewModel, SettingsMenuViewModel>();

        containerRegistry.Register<ICommonOptionsView, CommonOptionsView>();
        containerRegistry.Register<ICommonOptionsViewModel, CommonOptionsViewModel>();

        containerRegistry.Register<IStoragePathView, StoragePathView>();
        containerRegistry.Register<IStoragePathViewModel, StoragePathViewModel>();

        containerRegistry.Register<IWLanView, WLanView>();
        containerRegistry.Register<IWLanViewModel, WLanViewModel>();

        containerRegistry.Register<IOpenDoorView, OpenDoorView>();
        containerRegistry.Register<IOpenDoorViewModel, OpenDoorViewModel>();

        // The interface and class names differ here: IOpenSelfViewModel maps to SelfViewModel and
        // IOpenSelfView maps to SelfView.
        containerRegistry.Register<IOpenSelfViewModel, SelfViewModel>();
        containerRegistry.Register<IOpenSelfView, SelfView>();

        containerRegistry.Register<IPrinterViewModel, PrinterViewModel>();
        containerRegistry.Register<IPrinterView, PrinterView>();
    }

    /// <summary>
    /// No resolution, region navigation or event subscription happens at module start.
    /// </summary>
    public void OnInitialized(IContainerProvider containerProvider)
    {
        
    }
}
