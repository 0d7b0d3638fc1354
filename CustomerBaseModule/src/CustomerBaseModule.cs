/*
 * Registers the customer-base view and view model with the Prism container, so each can be
 * resolved through its interface; module initialization does no further work.
 */
using CustomerBaseModule.Strings;
using CustomerBaseModule.ViewModels;
using Contracts.ContentServices.CustomerBase;
using CustomerBaseModule.Views;
using CustomerBaseModule.Views.Interfaces;
using Prism.Ioc;
using Prism.Modularity;

namespace CustomerBaseModule
{
    public class CustomerBaseModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register (not RegisterSingleton) makes each resolve create a new view model
            // instance.
            containerRegistry.Register<ICustomerBaseViewModel, CustomerBaseViewModel>();
            containerRegistry.Register<ICustomerBaseView, CustomerBaseView>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
    }
}
