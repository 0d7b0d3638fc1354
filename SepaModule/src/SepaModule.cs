/*
 * Prism module that maps ISepa to SepaDirectDebit in the container; its initialization step does
 * nothing.
 */
using Contracts.ContentServices;
using Prism.Ioc;
using Prism.Modularity;

namespace SepaModule;
/// <inheritdoc />
public class SepaModule:IModule
{
    /// <inheritdoc />
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Transient registration, so each resolve builds a new instance and reloads the sender
        // address from settings.
        containerRegistry.Register<ISepa,SepaDirectDebit>();
    }

    /// <inheritdoc />
    public void OnInitialized(IContainerProvider containerProvider)
    {
       
    }

 
}
