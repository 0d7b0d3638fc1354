/*
 * Writes an opening-times card through the controller's terminal service, using two time ranges
 * entered in the view. Time1 and Time2 hold strings shaped like their default 00:00-00:00.
 * SaveCommand checks only their length, then calls WriteOpendoorCard with the controller's country
 * code and a fixed number string. It reports either success or the exception message in the shared
 * header view model. As on the other settings pages, ScopedRegionManager places the header view
 * and BackCommand returns to the settings menu in the parent main content region.
 */
using Contracts.Contents;
using Contracts.ContentServices.Authentication;
using Contracts.ContentServices.Opendoor;
using Contracts.Controllers;
using Contracts.Extensions;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using SettingsModule.Interfaces;
using System;
using System.Windows;
using System.Windows.Input;

namespace SettingsModule.ViewModels
{
    public class OpenDoorViewModel: ExtendedViewModelBase, IOpenDoorViewModel
    {
        public string Time1
        {
            get { return time1; }
            set
            {
                SetProperty(ref time1, value);
            }
        }

        public string Time2
        {
            get { return time2; }
            set
            {
                SetProperty(ref time2, value);
            }
        }

        private ICommand backCommand;
        private ICommand saveCommand;
        private IRegionManager scopedRegionManager;
        private readonly IHeaderViewModel headerViewModel;
        private readonly IRegionManager parentRegionManager;
        private readonly IController appController;
        private readonly IDebugServices debugServices;
        private readonly ITerminalService terminalService;
        /// <summary>
        /// The default is exactly 11 characters, the minimum length ExecuteSaveCommand accepts.
        /// </summary>
        private string time1 = "00:00-00:00";
        private string time2 = "00:00-00:00";

        public OpenDoorViewModel(
            IOpenDoorView view,
            IHeaderViewModel headerViewModel,
            IRegionManager manager,
            IController appController,
            IDebugServices debugServices)
        {
            parentRegionManager = manager;
            this.appController = appController;
            this.debugServices = debugServices;
            // The terminal service is taken from the controller once here and reused for every
            // save.
            this.terminalService = appController.TerminalService;
            this.headerViewModel = headerViewModel;
            this.headerViewModel.Message = "Öffnungszeitenkarte";
            View = view;
            View.ViewModel = this;

        }

        public ICommand SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new DelegateCommand(ExecuteSaveCommand));
            }
        }

        private void ExecuteSaveCommand()
        {
            // Only length is checked: e.g. "8:00-12:00" has 10 characters and is rejected, while
            // any string of 11 or more characters is passed on whether or not it is well formed.
            if (Time1.Length < 11 || Time2.Length < 11)
            {
                MessageBox.Show("Ungültige Zeitangabe! Bitte beachten Sie die Formatierung (SS:mm-SS:mm) der Zeitangabe!", "", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // IsBusy is cleared again on both the success path and the exception path below.
            headerViewModel.IsBusy = true;

            try
            {
                for (var i = 0; i < 1; i++)
                {
                    // The loop body runs once, with i equal to 0, passing both range strings
                    // unchanged together with the controller's country code.
                    terminalService.WriteOpendoorCard(Time1, Time2, appController.CountryCode, "22457002");
                   
                }
                headerViewModel.Message = "Schreibvorgang abgeschlossen.";
                headerViewModel.IsBusy = false;

            }
            catch (Exception ex)
            {
                // Any exception from the write is shown as the header message instead of being
                // rethrown.
                headerViewModel.Message = ex.Message;
                headerViewModel.IsBusy = false;

            }
        }



        public ICommand BackCommand
        {
            get
            {
                return backCommand ?? (backCommand = new DelegateCommand(ExecuteBackCommand));
            }
        }

        public IView View { get; set; }

        public IRegionManager ScopedRegionManager
        {
            get { return scopedRegionManager; }
            set
            {
                // Precondition: value is non-null and contains a "Header" region; each assignment
                // adds the shared header view there and activates it.
                SetProperty(ref scopedRegionManager, value);

                var region = scopedRegionManager.Regions["Header"];
                region.Add(headerViewModel.View);
                region.Activate(headerViewModel.View);
            }
        }

        
        private void ExecuteBackCommand()
        {
            // Uses the parent region manager so the settings menu replaces this page in the main
            // content region.
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.TryActivateViewModel<ISettingsMenuViewModel>(region);
        }
    }
}
