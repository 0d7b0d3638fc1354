/*
 * Declares one contract per settings card view model, each adding only a settable
 * ScopedRegionManager to IViewModelFirst. A parent adds the card's view with a new region scope
 * and assigns that scope here, and the view models below use it to place their own header view.
 */
using Contracts.Contents;
using Prism.Navigation.Regions;

namespace SettingsModule.Interfaces;

public interface IBlacklistCardViewModel : IViewModelFirst
{
  IRegionManager ScopedRegionManager { get; set; }
}
public interface ICommonOptionsViewModel : IViewModelFirst
{
  IRegionManager ScopedRegionManager { get; set; }
}

public interface IDataCardViewModel : IViewModelFirst
{
  IRegionManager ScopedRegionManager { get; set; }
}

public interface IDateTimeCardViewModel : IViewModelFirst
{
  IRegionManager ScopedRegionManager { get; set; }
}

public interface IInitCardViewModel : IViewModelFirst
{
  IRegionManager ScopedRegionManager { get; set; }
}
public interface ILanguageViewModel : IViewModelFirst
{
  IRegionManager ScopedRegionManager { get; set; }
}
public interface IStoragePathViewModel : IViewModelFirst
{
  IRegionManager ScopedRegionManager { get; set; }
}
public interface IWLanViewModel : IViewModelFirst
{
  IRegionManager ScopedRegionManager { get; set; }
}
