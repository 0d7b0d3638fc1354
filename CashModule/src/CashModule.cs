/*
 * Registers the cash and receipt views and their view models with the Prism container, so they can
 * be resolved by interface; module initialization adds nothing further.
 */
using Contracts.ContentServices.Cash;
using Contracts.Contents;
using CashModule.Interfaces;
using CashModule.Views;
using CashModule.Views.Interfaces;
using Prism.Ioc;
using Prism.Modularity;
using CashModule.ViewModels;

namespace CashModule;

public class CashModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Register makes these transient, so each resolve creates a new instance.
        containerRegistry.Register<ICashView, CashView>();
        containerRegistry.Register<ICashViewModel, CashViewModel>();
        containerRegistry.Register<IShowReceiptViewModel, ShowReceiptViewModel>();
        containerRegistry.Register<IShowReceiptView, ShowReceiptView>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
