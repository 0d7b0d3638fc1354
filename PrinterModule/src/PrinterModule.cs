/*
 * Prism module whose registration and initialization hooks are both empty, so loading it adds
 * nothing.
 */
using Prism.Ioc;
using Prism.Modularity;
using System.Windows;

namespace PrinterModule
{
    public class PrinterModule : IModule
    {
        /// <summary>
        /// Prism calls this before OnInitialized; it registers no services.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {

        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
