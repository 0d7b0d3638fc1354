/*
 * Prism module that maps the statistic view and view-model interfaces to their concrete classes;
 * initialization adds nothing further.
 */
using StatisticModule.ViewModels;
using Contracts.ContentServices.Statistics;
using StatisticModule.Views;
using StatisticModule.Views.Interfaces;
using Prism.Ioc;
using Prism.Modularity;

namespace StatisticModule;

public class StatisticModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Register is transient, so each resolve creates a fresh instance.
        containerRegistry.Register<IStatisticViewModel, StatisticViewModel>();
        containerRegistry.Register<IStatisticView, StatisticView>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {

    }
}
