/*
 * A Prism module that registers nothing in the container; once initialized, it resolves the
 * setting repository and controller and synchronously reads the "WLan aktiv" flag.
 */
using Prism.Ioc;
using Prism.Modularity;
using Contracts;
using Contracts.Repositories;

namespace WLanServerModule
{

    public class WLanModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {

        }

        /// <summary>
        /// Module initialization blocks until the setting is read, because Result waits for the
        /// task that Task.Run starts.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
            ISettingRepository settingRepository = containerProvider.Resolve<ISettingRepository>();
            Contracts.Controllers.IController controller = containerProvider.Resolve<Contracts.Controllers.IController>();
            // GetKey gives the default false if "WLan aktiv" is missing or not a boolean.
            if (Task.Run(() => settingRepository.GetKey<bool>("WLan aktiv", false)).Result)
            {
            }
        }
    }
}
