/*
 * Settings-menu view-model contract that adds a settable, scoped Prism region manager.
 */
using Prism.Navigation.Regions;

namespace Contracts.Contents
{
    public interface ISettingsMenuViewModel : IViewModelFirst
    {
         IRegionManager ScopedRegionManager { set; get; }
    }
}
