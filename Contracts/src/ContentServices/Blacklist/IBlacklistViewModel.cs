/*
 * View model contract whose only addition is a scoped region manager.
 */
using Contracts.Contents;
using Prism.Navigation.Regions;

namespace Contracts.ContentServices.Blacklist;
public interface IBlacklistViewModel : IViewModelFirst
{
    IRegionManager ScopedRegionManager { get; set; }

}
