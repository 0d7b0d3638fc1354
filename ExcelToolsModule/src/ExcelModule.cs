/*
 * Registers DataGridExcelTools as the implementation of IDataGridExcelTools in the Prism
 * container; initialization does nothing.
 */
using Contracts.ContentServices.ExcelTools;
using ExcelToolsModule.Tools;
using Prism.Ioc;
using Prism.Modularity;

namespace ExcelToolsModule;

public class ExcelModule:IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.Register<IDataGridExcelTools, DataGridExcelTools>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        
    }
}
