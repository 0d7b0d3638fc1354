using Prism.Ioc;
using Prism.Modularity;
using Contracts;
using Contracts.Repositories;

namespace WLanServerModule
{

    public class WLanModule : IModule
    {
        /// <summary>
        /// This module registers no services; it only resolves existing ones at startup.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {

        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            ISettingRepository settingRepository = containerProvider.Resolve<ISettingRepository>();
            Contracts.Controllers.IController controller = containerProvider.Resolve<Contracts.Controllers.IController>();
            // The (bool) cast throws if the stored value for "WLan aktiv" is not a boolean; false
            // is passed as the default.
            if ((bool)settingRepository.GetKey("WLan aktiv", false))
            {
            }
        }
    }
}
