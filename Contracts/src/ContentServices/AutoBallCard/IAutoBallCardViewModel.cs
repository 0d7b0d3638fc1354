/*
 * View model contract that adds a scoped region manager and a focus flag to IViewModelFirst.
 */
using Contracts.Contents;
using Prism.Navigation.Regions;

namespace Contracts.ContentServices.AutoBallCard;

public interface IAutoBallCardViewModel : IViewModelFirst
{
    IRegionManager ScopedRegionManager { get; set; }
    bool IsFocus { get; set; }

}
