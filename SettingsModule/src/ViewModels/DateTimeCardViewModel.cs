/*
 * Writes a date and a time of day to a card through the controller's terminal service. Datum and
 * Zeit start at the current moment, the user edits them, and WriteCommand checks the time's length
 * before writing. ReadyToWrite follows the card insert and remove callbacks of ICardEvents. On
 * activation this view model registers itself as the controller's active view model.
 */
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Enums;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Services;
using Prism.Commands;
using Prism.Navigation.Regions;
using SettingsModule.Interfaces;
using System;
using System.Windows;
using System.Windows.Input;

namespace SettingsModule.ViewModels
{
    public class DateTimeCardViewModel : ExtendedViewModelBase, IDateTimeCardViewModel, ICardEvents
    {
        private ICommand backCommand;
        private ICommand writeCommand;
        private DateTime datum;
        private string zeit;
        private readonly IRegionManager parentRegionManager;
        private readonly IHeaderViewModel headerViewModel;
        private readonly IController appController;
        private readonly IDebugServices debugServices;
        private readonly ITerminalService terminalService;
        private IRegionManager scopedRegionManager;

        public ICommand BackCommand => backCommand ?? (backCommand = new DelegateCommand(BackExecute));
        public ICommand WriteCommand => writeCommand ?? (writeCommand = new DelegateCommand(WriteExecute));

        /// <summary>
        /// Changed only by the CardInserted and CardRemoved callbacks.
        /// </summary>
        public bool ReadyToWrite
        {
            get => readyToWrite;
            set => SetProperty(ref readyToWrite, value);
        }

        public DateTime Datum
        {
            get => datum;
            set => SetProperty(ref datum, value);
        }

        public string Zeit
        {
            get => zeit;
            set => SetProperty(ref zeit, value);
        }

        /// <summary>
        /// The length check rejects anything shorter than 8 characters, as in "HH:mm:ss", counted
        /// without the spaces that are removed before the write.
        /// </summary>
        private void WriteExecute()
        {
            // For example, 12:30 has 5 characters and is rejected, while 12 : 30 : 00 becomes
            // 12:30:00 and passes. Only the length is checked, not the digits.
            if (Zeit.Replace(" ", "").Length < 8)
            {
                MessageBox.Show("Ungültige Zeitangabe! Bitte beachten Sie die Formatierung der Zeitangabe!", "");
                return;
            }

            headerViewModel.IsBusy = true;

            //dirty hack zum Schreiben der Karte zuerst "2-mal" schreiben. 
            //Problem: Tälerübergang beim Terminalcoder
            for (var i = 0; i < 2; i++)
            {
                // datum is passed by read-only reference, and both passes send the same date and
                // the same time without spaces.
                terminalService.WriteDatumKarte(in datum, Zeit.Replace(" ", ""));
            }

            // The completion message is set once, after both writes.
            headerViewModel.Message = "Schreibvorgang abgeschlossen.";
            headerViewModel.IsBusy = false;
        }  

        private void BackExecute()
        {
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];

            region.TryActivateViewModel<ISettingsMenuViewModel>();
        }

        public void CardInserted()
        {
            ReadyToWrite = true;
        }

        public void CardRemoved()
        {
            // Removing the card also clears the header message, including the completion text.
            ReadyToWrite = false;
            headerViewModel.Message = string.Empty;
        }

        bool readyToWrite = false;

        public DateTimeCardViewModel(IDateTimeCardView view, IRegionManager regionManager, IHeaderViewModel headerViewModel, IController appController, IDebugServices debugServices)
        {
            parentRegionManager = regionManager;
            this.headerViewModel = headerViewModel;
            this.appController = appController;
            this.debugServices = debugServices;

            terminalService = appController.TerminalService;

            this.headerViewModel.Message = "";

            View = view;
            View.ViewModel = this;
            this.IsActiveChanged += (s, o) => { OnActivated(); };

            Datum = System.DateTime.Now;
            // The initial time uses the 24-hour HH:mm:ss format, for example 14:05:09, so the
            // default already passes the length check.
            Zeit = $"{System.DateTime.Now:HH:mm:ss}";
        }

        private void OnActivated()
        {
            // Only activation changes the controller; deactivation leaves this view model
            // registered there.
            if (IsActive) appController.ActiveViewModel = this;
        }

        public IRegionManager ScopedRegionManager
        {
            get => scopedRegionManager;
            set
            {
                // Places the header the same way as the other settings views, so it requires a
                // manager with a Header region.
                SetProperty(ref scopedRegionManager, value);

                IRegion region = scopedRegionManager.Regions["Header"];
                region.Add(headerViewModel.View);
                region.Activate(headerViewModel.View);
            }
        }

        public IView View { get; set; }
    }

}
