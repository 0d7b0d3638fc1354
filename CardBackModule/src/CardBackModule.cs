/*
 * Registers CardBackView and CardBackViewModel with the Prism container under ICardBackView and
 * ICardBackViewModel; the module needs no further work once it is initialized.
 */
using CardBackModule.Strings;
using CardBackModule.Views;
using CardBackModule.Views.Interfaces;
using Contracts.ContentServices.CardBack;
using Prism.Ioc;
using Prism.Modularity;
using System.Windows;

namespace CardBackModule
{
    public class CardBackModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry) => containerRegistry.Register<ICardBackView, CardBackView>().Register<ICardBackViewModel, ViewModels.CardBackViewModel>();

        public void OnInitialized(IContainerProvider containerProvider)
        {
            return;
        }
    }
}
