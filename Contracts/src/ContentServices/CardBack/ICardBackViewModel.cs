/*
 * View model contract with card events and a scoped region manager.
 */
using Contracts.Contents;
using Prism.Navigation.Regions;

namespace Contracts.ContentServices.CardBack;

public interface ICardBackViewModel : IViewModelFirst, ICardEvents
{
    IRegionManager ScopedRegionManager { get; set; }

}
