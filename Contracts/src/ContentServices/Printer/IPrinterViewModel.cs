/*
 * View model contract whose only addition is a scoped region manager.
 */
using Contracts.Contents;
using Prism.Navigation.Regions;

namespace Contracts.ContentServices.Printer;
public interface IPrinterViewModel : IViewModelFirst
{
    IRegionManager ScopedRegionManager { get; set; }

}
