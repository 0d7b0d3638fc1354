/*
 * Prism module that registers the translation service with the container when modules load;
 * initialization does no further work.
 */
using Prism.Ioc;
using Prism.Modularity;
using Contracts.Services;
using TranslationService.Services;

namespace TranslationService
{
    public class TranslationModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // With a singleton registration, every resolve of ITranslationService gets the same
            // instance.
            containerRegistry.RegisterSingleton<ITranslationService, Services.TranslationService>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
