/*
 * Manages User documents in MongoDB with LINQ lookups by ID, name and password, direct saves and
 * deletes, and a fixed user with ID "-1". GetActiveUsers seeds three built-in accounts while the
 * collection holds fewer than three users, and the Service account takes its password from the
 * controller's configuration.
 */
using Contracts.Controllers;
using Contracts.Repositories;
using DomainClasses.Models;
using MongoDB.Driver;
using MongoDB.Entities;
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DataLayer.Repositories;

public class UserRepository : IUserRepository
{
    private readonly IMongoCollection<User> collection;
    private readonly IController appController;

    public UserRepository(IController appController)
    {
        this.appController = appController;
        collection = DB.Collection<User>();   
    }

    public IMongoCollection<User> GetCollection() => collection;

    public IQueryable<User> FindAll()
    {
        return collection.AsQueryable();
    }

    public IQueryable<User> FindByCondition(Expression<Func<User, bool>> expression)
    {
        return collection.AsQueryable().Where(expression);
    }

    public async void Insert(User entity)
    {
        await entity.SaveAsync();
    }

    public async void Update(User entity)
    {
        await entity.SaveAsync();
    }

    public async void Delete(User entity)
    {
        await entity.DeleteAsync();
    }

    public List<User> GetAllUsers()
    {
        return collection.AsQueryable().ToList();
    }

    /// <summary>
    /// When fewer than three users exist, seeds the Admin, Service and Standardnutzer accounts with
    /// fixed IDs "1", "2" and "3" (the Service password is the configuration's "ServicePassword"). Each
    /// one is created only if its lookup finds nothing. All users are then returned, ordered by ID.
    /// </summary>
    public async Task<List<User>> GetActiveUsers()
    {
        // Seeding is skipped once three or more users exist, even if one of the built-ins is
        // missing. With only Admin and Service stored, the count is 2, so only Standardnutzer is
        // added.
        if(await collection.CountDocumentsAsync(t=>true) < 3)
        {
            // Admin is looked up by ID, while Service and Standardnutzer are looked up by
            // UserName.
            var admin = await DB.Find<User>().MatchID("1").ExecuteSingleAsync();
            if(admin == null)
            {
                var ad = new User()
                {
                    Password = null,
                    Roles = ["AdminRole"],
                    UserName = "Admin",
                    ID = "1"
                };
                await ad.SaveAsync();
            }
            var service = await DB.Find<User>().Match(t=>t.UserName == "Service").ExecuteSingleAsync();
            if(service == null)
            {
                var ser = new User()
                {
                    Password = appController.ConfigurationRoot["ServicePassword"],
                    Roles = ["AdminRole"],
                    UserName = "Service",
                    ID = "2"
                };
                await ser.SaveAsync();
            }
            var standard = await DB.Find<User>().Match(t => t.UserName == "Standardnutzer").ExecuteSingleAsync();
            if(standard == null)
            {
                var ure = new User()
                {
                    Password = null,
                    Roles = ["UserRole"],
                    UserName = "Standardnutzer",
                    ID = "3"
                };
                await ure.SaveAsync();
            }
        }

        // IDs are strings, so the order is textual: "10" sorts before "2".
        return collection.AsQueryable().OrderBy(x => x.ID).ToList();
    }

    /// <summary>
    /// Builds a new object on every call, GetUserNone included, with ID "-1", an empty name and
    /// null Roles.
    /// </summary>
    public User CreateUserNone()
    {
        return new User() { ID = "-1", UserName = string.Empty, Roles = null };
    }

    public User GetUserNone() => CreateUserNone();
    public User GetNewUserObject() => new User();
    /// <summary>
    /// The long id is compared in its string form. SingleOrDefault returns null when nothing
    /// matches and throws if several users share the ID.
    /// </summary>
    public User GetUserPerId(long id) => FindByCondition(t => t.ID == id.ToString()).SingleOrDefault();
    /// <summary>
    /// Compares the stored Password field directly with the pin, and returns null when no user
    /// matches both.
    /// </summary>
    public User GetUserPerPin(string userName, string pin) => FindByCondition(t => t.UserName == userName && t.Password == pin).SingleOrDefault();
    public Task SaveUserAsync(User currentUser) => currentUser.SaveAsync();
    public Task DeleteUserAsync(User currentUser) => currentUser.DeleteAsync();

    /// <summary>
    /// The password is set on the object before saving. After a failed save the object still holds
    /// it, while the method returns false. Run.Sync blocks until the save finishes.
    /// </summary>
    public bool SaveNewPasswordFromUser(User user, string password)
    {
        user.Password = password;
        try { Run.Sync(() => user.SaveAsync()); return true; }
        catch (Exception) { return false; }
    }

    public string GetStandardUserPassword()
    {
        // Null when Standardnutzer is missing or has no password, as when it was seeded.
        return FindByCondition(t => t.UserName == "Standardnutzer").SingleOrDefault()?.Password;
    }
}
