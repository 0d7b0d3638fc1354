/*
 * Registers the authentication service and the login and change-password screens with the Prism
 * container.
 */
namespace AuthenticationService
{
    using Contracts.ContentServices.Authentication;
    using Prism.Ioc;
    using Prism.Modularity;
    using Services;
    using ViewModels;
    using Views;
    using AuthenticationService = global::AuthenticationService.Services.AuthenticationService;

    /// <summary>
    /// Prism initializes the module named DataLayerModule before this one.
    /// </summary>
    [ModuleDependency("DataLayerModule")]
    public class AuthenticationModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One shared instance, so every consumer sees the same CurrentUser and the same cached
            // user list.
            containerRegistry.RegisterSingleton<IAuthenticationService, AuthenticationService>();
            // Views and view models are transient: each resolve yields a new instance with fresh
            // state.
            containerRegistry.Register<ILoginView, LoginView>();
            containerRegistry.Register<ILoginViewModel, LoginViewModel>();
            containerRegistry.Register<IContentChangePasswordView, ChangePasswordView>();
            containerRegistry.Register<IChangePasswordViewModel, ChangePasswordViewModel>();
        }
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
