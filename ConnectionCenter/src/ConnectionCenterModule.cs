/*
 * Prism module that registers the terminal service and does no work on initialization.
 */
using Contracts.Services;
using Prism.Ioc;
using Prism.Modularity;

namespace ConnectionCenter
{
    public class ConnectionCenterModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singleton, so every resolve of ITerminalService gets the same TerminalService
            // instance.
            containerRegistry.RegisterSingleton<ITerminalService, TerminalService>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
