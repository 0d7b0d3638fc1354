/*
 * Stores the receipt printer port and baud rate under the settings keys "BonPrinter" and
 * "Baudrate". SelectedPrinterMode and SelectedBaudrate hold selection indices, and the two
 * selection-changed commands turn those indices into stored strings when executed. On each
 * activation the stored strings are read back into BonPrinter and Baudrate for display. The
 * selected indices are not set from them. ScopedRegionManager places the shared header view in the
 * scoped Header region.
 */
using Contracts.ContentServices.Authentication;
using Contracts.ContentServices.Printer;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Extensions;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using SettingsModule.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SettingsModule.ViewModels
{
    public class PrinterViewModel: ExtendedViewModelBase, IPrinterViewModel
    {
        private readonly IRegionManager regionManager;
        private readonly IHeaderViewModel headerViewModel;
        private readonly ISettingRepository settingRepository;
        private readonly IController appController;
        private readonly IContainerProvider containerProvider;
        private readonly IAuthenticationService authenticationService;
        private readonly IDebugServices debugServices;

        private DelegateCommand selectionChangedCommand;
        public DelegateCommand SelectionChangedCommand
        {
            get
            {
                // Created on first read and cached, so the view always binds to one command
                // instance.
                return selectionChangedCommand ?? (selectionChangedCommand = new DelegateCommand(SelectionChangedExecute));
            }
        }

        private DelegateCommand selectionBaudrateChangedCommand;
        public DelegateCommand SelectionBaudrateChangedCommand
        {
            get
            {
                return selectionBaudrateChangedCommand ?? (selectionBaudrateChangedCommand = new DelegateCommand(SelectionBaudrateChangedExecute));
            }
        }

        /// <summary>
        /// Reads SelectedBaudrate at execution time, so the property must already hold the new
        /// index when the command fires.
        /// </summary>
        private void SelectionBaudrateChangedExecute()
        {
            settingRepository.SetKey("Baudrate", GetBaudrate(SelectedBaudrate) ?? "");
        }

        /// <summary>
        /// Maps a list index to a baud-rate string: 0 gives 9600, 2 gives 19200, 5 gives 115200.
        /// Any other index, including -1, falls back to 9600.
        /// </summary>
        private string GetBaudrate(int index)
        {
            switch (index)
            {
                case 0:
                    return "9600";
                case 1:
                    return "14400";
                case 2:
                    return "19200";
                case 3:
                    return "38400";
                case 4:
                    return "57600";
                case 5:
                    return "115200";
                default:
                    return "9600";

            }
        }

        /// <summary>
        /// Index 0 and -1 (what a WPF selector reports with nothing selected) both store "Kein
        /// Drucker", the same text OnActivated uses as its default. Any other index n stores the
        /// port name COMn, e.g. 3 stores COM3.
        /// </summary>
        private void SelectionChangedExecute()
        {
            if (SelectedPrinterMode == 0 || SelectedPrinterMode == -1)
            {
                settingRepository.SetKey("BonPrinter", "Kein Drucker");  
            }
            else
                settingRepository.SetKey("BonPrinter", $"COM{SelectedPrinterMode}");
        }
        public PrinterViewModel(IPrinterView view,
                                 IRegionManager regionManager,
                                 IHeaderViewModel headerViewModel,
                                 ISettingRepository settingRepository,
                                 IController appController,
                                 IContainerProvider containerProvider,
                                 IAuthenticationService authenticationService,
                                 IDebugServices debugServices)
        {
            this.regionManager = regionManager;
            this.headerViewModel = headerViewModel;
            this.settingRepository = settingRepository;
            this.appController = appController;
            this.containerProvider = containerProvider;
            this.authenticationService = authenticationService;
            this.debugServices = debugServices;
            View = view;
            View.ViewModel = this;
            // Each IsActive change calls OnActivated, which only loads while the page is active.
            IsActiveChanged += (s, o) => { OnActivated(); };

        }

        /// <summary>
        /// async void because it is called from the event handler: the two reads run one after the
        /// other, and each property updates when its read completes. Exceptions go to the
        /// synchronization context instead of back to the handler.
        /// </summary>
        private async void OnActivated()
        {
            if (IsActive)
            {
                // The defaults match what the selection commands write for no printer and for the
                // fallback baud rate.
                BonPrinter = await settingRepository.GetKey<string>("BonPrinter", "Kein Drucker");
                Baudrate = await settingRepository.GetKey<string>("Baudrate", "9600");

            }
        }

        /// <summary>
        /// Holds a selection index, not a port; SelectionChangedExecute turns it into the stored
        /// COMn name.
        /// </summary>
        private int selectedPrinterMode;

        public int SelectedPrinterMode
        {
            get { return selectedPrinterMode; }
            set { SetProperty(ref selectedPrinterMode, value); }
        }

        private int selectedBaudrate;

        public int SelectedBaudrate
        {
            get { return selectedBaudrate; }
            set { SetProperty(ref selectedBaudrate, value); }
        }


        /// <summary>
        /// Display value loaded from settings on activation; the selection commands write the
        /// setting but do not update this property.
        /// </summary>
        private string bonPrinter;
        public string BonPrinter
        {
            get { return bonPrinter; }
            set { SetProperty(ref bonPrinter, value); }
        }

        private string baudrate;
        public string Baudrate
        {
            get { return baudrate; }
            set { SetProperty(ref baudrate, value); }
        }

        public IView View { get; set; }

        private IRegionManager scopedRegionManager;
        public IRegionManager ScopedRegionManager { get => scopedRegionManager;
           
            // Precondition: value is non-null and has a "Header" region; each assignment adds the
            // shared header view to it and activates it.
            set
            {
                SetProperty(ref scopedRegionManager, value);

                var region = scopedRegionManager.Regions["Header"];
                region.Add(headerViewModel.View);
                region.Activate(headerViewModel.View);

            }
        }
    }
}
