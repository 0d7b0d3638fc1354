/*
 * Checks the authentication service against the database: logins with the right, a wrong and a
 * missing password, the automatic login of the standard user, and a password change that is saved.
 * Each test builds its own container the way the program does. The event aggregator in that
 * container copies every UserChangedEvent payload into a list, so a test can count the user
 * changes its logins raise.
 */
using Contracts.ContentServices.Authentication;
using Contracts.Controllers;
using Contracts.Events;
using Contracts.Repositories;
using DataLayer;
using DomainClasses.Models;
using Microsoft.Extensions.Configuration;
using MongoDB.Entities;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation.Regions;
using Xunit;

namespace SC_Cash.Tests;

/// <summary>
/// Being in the Database collection makes xUnit run these tests one after another with the other
/// database tests, not in parallel.
/// </summary>
[Collection("Database")]
public class AuthenticationTests
{
    /// <summary>
    /// Holds each UserChangedEvent payload. xUnit makes a new instance for each test, so the list
    /// starts empty every time.
    /// </summary>
    readonly List<string> changed = new();

    // The authentication service as the program's container builds it (data layer and authentication registrations)
    UnityContainerExtension Container()
    {
        var c = new UnityContainerExtension();
        var events = new EventAggregator();
        // The subscription uses the publisher thread, so a publish has added to the list before it
        // returns. The aggregator holds the list weakly, but the field keeps it alive.
        events.GetEvent<UserChangedEvent>().Subscribe(changed.Add);
        c.RegisterInstance<IContainerProvider>(c).RegisterInstance<IEventAggregator>(events).RegisterInstance<IRegionManager>(new RegionManager())
            .RegisterInstance<ILoggerFacade>(new DebugLogger()).RegisterInstance<IController>(new Controller(new ConfigurationBuilder().Build()));
        new DataLayerModule().RegisterTypes(c);
        c.RegisterSingleton<IAuthenticationService, AuthenticationService.Services.AuthenticationService>();
        return c;
    }

    [Theory]
    [InlineData("AuthTest1", "Geheim123", true)]
    [InlineData("AuthTest1", "Falsch123", false)]
    [InlineData("AuthTest2", "", true)] // no password: an empty entry counts as none
    public async Task LoginChecksNameAndPassword(string name, string password, bool valid)
    {
        // With fixed IDs, each run saves to the same user documents again.
        await new User { ID = "auth-1", UserName = "AuthTest1", Password = "Geheim123", Roles = ["AdminRole"] }.SaveAsync();
        await new User { ID = "auth-2", UserName = "AuthTest2", Roles = ["UserRole"] }.SaveAsync();
        var auth = Container().Resolve<IAuthenticationService>();

        // A failed login is expected to leave no user: not authenticated, an empty User and no
        // UserChangedEvent.
        Assert.Equal(valid, await auth.IsValidUser(name, password));
        Assert.Equal(valid, auth.IsUserAuthenticated());
        Assert.Equal(valid ? name : "", auth.User);
        Assert.Equal(valid ? 1 : 0, changed.Count);
    }

    [Fact]
    public async Task StandardUserLogsInAutomatically()
    {
        var c = Container();
        var auth = c.Resolve<IAuthenticationService>();
        // The test takes the standard user's password from the repository, so it does not depend
        // on the value.
        var password = c.Resolve<IUserRepository>().GetStandardUserPassword();

        Assert.True(await auth.IsValidUser(AuthenticationService.Strings.SR.Standardnutzer, password));
        Assert.Equal(["UserRole"], auth.CurrentUser.Roles);
        // Exactly one user change is expected, and its payload is the standard user's name.
        Assert.Equal(["Standardnutzer"], changed);
    }

    [Fact]
    public async Task ChangedPasswordIsSavedAndThenValid()
    {
        await new User { ID = "auth-3", UserName = "AuthTest3", Password = "Alt12345", Roles = ["UserRole"] }.SaveAsync();
        var c = Container();
        var auth = c.Resolve<IAuthenticationService>();
        Assert.True(await auth.IsValidUser("AuthTest3", "Alt12345"));

        Assert.True(c.Resolve<IUserRepository>().SaveNewPasswordFromUser(auth.CurrentUser, "Neu12345"));

        // Fresh containers make these logins read the stored password again, not anything the
        // first service kept.
        Assert.True(await Container().Resolve<IAuthenticationService>().IsValidUser("AuthTest3", "Neu12345"));
        Assert.False(await Container().Resolve<IAuthenticationService>().IsValidUser("AuthTest3", "Alt12345"));
    }
}
