/*
 * Registers the blacklist view model and view with the Prism container so each can be resolved by
 * its interface; module initialization does nothing.
 */
using BlacklistModule.Views;
using BlacklistModule.Views.Interfaces;
using BlacklistModule.ViewModels;
using Contracts.ContentServices.Blacklist;
using Prism.Ioc;
using Prism.Modularity;

namespace BlacklistModule;

public class BlacklistModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.Register<IBlacklistViewModel, BlacklistViewModel>();
        containerRegistry.Register<IBlacklistView, BlacklistView>();
    }

    public void OnInitialized(IContainerProvider containerProvider){}    }
