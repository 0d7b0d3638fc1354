using CustomerBaseModule.Strings;
using Contracts.events;
using CustomerBaseModule.Events;
using CustomerBaseModule.ViewModels;
using Contracts.ContentServices.CustomerBase;
using CustomerBaseModule.Views;
using Contracts.Login;
using CustomerBaseModule.Views.Interfaces;
using Prism.Ioc;
using Prism.Modularity;

namespace CustomerBaseModule
{
    public class CustomerBaseModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ICustomerBaseViewModel, CustomerBaseViewModel>();
            containerRegistry.Register<ICustomerBaseView, CustomerBaseView>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
    }
}
