/*
 * Menu view model of the import module. Its command replaces whatever is active in the main
 * content region with a newly resolved card-data screen, which gets its own scoped region manager.
 * Setting ScopedRegionManager on either view model puts the header view into that manager's
 * "Header" region. The constructor links view and view model both ways.
 */
using Contracts.Contents;
using Contracts.ContentServices.Import;
using DatenImportModule.Views.Interfaces;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation.Regions;
using System.Windows.Input;
using Contracts.Services;
using Contracts.Helpers;
using Contracts.Regions;

namespace DatenImportModule.ViewModels
{
    public class DataImportMenuViewModel : ExtendedViewModelBase, IDataImportMenuViewModel
    {
        private readonly IHeaderViewModel headerViewModel;
        private readonly IContainerProvider containerProvider;
        private readonly IDebugServices debugServices;
        private readonly IRegionManager parentRegionManager;
        private IRegionManager scopedRegionManager;

        private ICommand datenkarteCommand;
        public ICommand DatenkarteCommand => datenkarteCommand ?? (datenkarteCommand = new DelegateCommand(ExecuteDatenkarteCommand));

        /// <summary>
        /// Order matters: the view must be added with createRegionManagerScope to obtain the scoped
        /// manager, and handing it over last lets the new screen's setter fill its own Header
        /// region. Deactivating first leaves only the new screen active.
        /// </summary>
        private void ExecuteDatenkarteCommand()
        {
            var region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.DeactivateActiveViews(region);
            // The registration is transient, so each open gets a fresh view model and view with no
            // rows from an earlier visit.
            IDatenkarteViewModel viewModel = containerProvider.Resolve<IDatenkarteViewModel>();
            var regionManager = region.Add(viewModel.View, null, createRegionManagerScope: true);
            region.Activate(viewModel.View);
            viewModel.ScopedRegionManager = regionManager;
        }

        public DataImportMenuViewModel(IDataImportMenuView view, IRegionManager regionManager, IHeaderViewModel headerViewModel, IContainerProvider containerProvider, IDebugServices debugServices)
        {
            parentRegionManager = regionManager;
            this.headerViewModel = headerViewModel;
            this.containerProvider = containerProvider;
            this.debugServices = debugServices;
            View = view;
            View.ViewModel = this;
            IsActiveChanged += (s, o) => { OnActivated(); };
        }

        private void OnActivated()
        {
            if (IsActive)
            {
            }
        }

        public IRegionManager ScopedRegionManager
        {
            get { return scopedRegionManager; }
            // The value must be non-null, because its "Header" region is read right after the
            // assignment.
            set
            {
                SetProperty(ref scopedRegionManager, value);
                var region = scopedRegionManager.Regions["Header"];
                region.Add(headerViewModel.View);
                region.Activate(headerViewModel.View);
            }
        }

        public IView View { get; set; }
    }
}
