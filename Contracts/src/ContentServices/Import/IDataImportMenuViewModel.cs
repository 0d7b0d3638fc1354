/*
 * View model contract whose only addition is a scoped region manager.
 */
using Contracts.Contents;
using Prism.Navigation.Regions;

namespace Contracts.ContentServices.Import;
public interface IDataImportMenuViewModel : IViewModelFirst
{
    IRegionManager ScopedRegionManager { get; set; }

}
