/*
 * Lets the user pick the interface language. Setting RequestTypeItem switches TranslationSource,
 * stores a culture-style value under "Language" in the settings repository, refreshes the header
 * text and asks for a restart in a message box. The constructor sets a header message and binds
 * the view to this instance. ScopedRegionManager must be set afterwards so the shared header view
 * can be placed in the scoped Header region. BackCommand returns to the settings menu through the
 * injected parent region manager.
 */
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Extensions;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using SettingsModule.Enums;
using SettingsModule.Interfaces;
using System.Windows;
using System.Windows.Input;
using Prism.Ioc;

namespace SettingsModule.ViewModels
{
    using SettingsModule = global::SettingsModule;
    public class LanguageViewModel : ExtendedViewModelBase, ILanguageViewModel
    {
        private ICommand backCommand;
        private readonly IHeaderViewModel headerViewModel;
        private IRegionManager scopedRegionManager;
        /// <summary>
        /// Region manager injected by the container; BackCommand navigates in its main content
        /// region, while scopedRegionManager only hosts the header.
        /// </summary>
        private readonly IRegionManager parentRegionManager;
        private readonly ISettingRepository settingRepository;
        private readonly IDebugServices debugServices;

        public ICommand BackCommand
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command
                // instance.
                return backCommand ?? (backCommand = new DelegateCommand(ExecuteBackCommand));
            }
        } 
        public ICommand LoadedCommand
        {
            get
            {
                return loadedCommand ?? (loadedCommand = new DelegateCommand(ExecuteLoadedCommand));
            }
        }
       public ICommand SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new DelegateCommand(ExecuteSaveCommand));
            }
        }

      
        private ICommand loadedCommand;
        
       
        
        private ICommand saveCommand;

        

        private void ExecuteLoadedCommand()
        {
        }

        private void ExecuteSaveCommand()
        {
        }


        public LanguageViewModel(
            IHeaderViewModel headerViewModel,
            IRegionManager regionManager,
            ILanguageView view,
            ISettingRepository settingRepository,
            IDebugServices debugServices) 
        {
            this.headerViewModel = headerViewModel;
            // The header text is set from the resource here, and read again in RequestTypeItem
            // after the language switch.
            this.headerViewModel.Message = SettingsModule.Strings.SR.Sprache;
            parentRegionManager = regionManager;
            this.settingRepository = settingRepository;
            this.debugServices = debugServices;
            View = view;
            View.ViewModel = this;

            // Every change of IsActive, on or off, calls OnActivated.
            IsActiveChanged += (s, o) => { OnActivated(); };

        }

        private void OnActivated()
        {
            if (IsActive)
            {
            }
        }

        public IView View { get; set; }

        public IRegionManager ScopedRegionManager
        {
            get { return scopedRegionManager; }
            // Precondition: value is non-null and has a region named "Header"; otherwise the
            // indexer lookup fails after the field is already set. Each assignment adds the shared
            // header view to that region and makes it the active view.
            set
            {
                SetProperty(ref scopedRegionManager, value);

                var region = scopedRegionManager.Regions["Header"];
                region.Add(headerViewModel.View);
                region.Activate(headerViewModel.View);
            }
        }

        private void ExecuteBackCommand()
        {
            // The region comes from the parent manager, not the scoped one, so the settings menu
            // replaces this page in the main content area.
            IRegion region = parentRegionManager.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.TryActivateViewModel<ISettingsMenuViewModel>(region);
        }

        private RequestTypeValue requestTypeItem;
        public RequestTypeValue RequestTypeItem
        {
            get
            {
                return requestTypeItem;
            }
            set
            {

                // The value is stored and change-notified first; the language switch below runs
                // only when the chosen item has a non-blank description.
                SetProperty(ref requestTypeItem, value);

                if (string.IsNullOrWhiteSpace(requestTypeItem.GetDescription())) return;
                TranslationSource.Instance.Language = requestTypeItem.GetDescription();
                // The stored value is the item's name with a hyphen inserted after the second
                // character, e.g. a name deDE is stored as de-DE; a name shorter than two
                // characters makes Insert throw.
                settingRepository.SetKey("Language", requestTypeItem.ToString().Insert(2, "-"));
                headerViewModel.Message = SettingsModule.Strings.SR.Sprache;
                // The message box blocks the setter until the user confirms it.
                MessageBox.Show(SettingsModule.Strings.SR.Bitte_starten_Sie_SC_Cash_erneut__damit_die_Änderung_wirksam_wird,"", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
