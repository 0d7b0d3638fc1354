/*
 * Statistics view-model contract: exports a WPF DataGrid and holds a scoped Prism region manager.
 */
using System.Windows.Controls;
using Prism.Navigation.Regions;

namespace Contracts.ContentServices.Statistics
{
    public interface IStatisticViewModel : Contents.IViewModelFirst
    {
        IRegionManager ScopedRegionManager { set; get; }
        void Export(DataGrid dgGrid);
    }
}
