/*
 * Prism module that maps the import menu and the card-data screen, each view and view model from
 * its interface, as transient registrations, so every resolve yields a new instance;
 * initialization adds nothing further.
 */
using Prism.Ioc;
using Prism.Modularity;
using DatenImportModule.Views;
using DatenImportModule.Views.Interfaces;
using DatenImportModule.ViewModels;
using Contracts.ContentServices.Import;

namespace DatenImportModule
{
    public class ImportModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IDataImportMenuViewModel, DataImportMenuViewModel>();
            containerRegistry.Register<IDataImportMenuView, DataImportMenuView>();
            containerRegistry.Register<IDatenkarteViewModel, DatenkarteViewModel>();
            containerRegistry.Register<IDatenkarteView, DatenkartView>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

    }
}
