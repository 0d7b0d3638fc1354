/*
 * View model contract with card events and a scoped region manager.
 */
using Contracts.Contents;
using Prism.Navigation.Regions;

namespace Contracts.ContentServices.Cash;
public interface ICashViewModel : IViewModelFirst, ICardEvents
{
    IRegionManager ScopedRegionManager { get; set; }

}
