/*
 * Registers the email service implementation with the Prism container so IEmailService resolves to
 * it; initialization does nothing.
 */
using Contracts.Services;
using EmailService.Services;
using Prism.Ioc;
using Prism.Modularity;
namespace EmailService;
public class EmailServiceModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.Register<IEmailService, Services.EmailService>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
