/*
 * User repository covering password changes, async save and delete, lookup by id or by user name
 * and pin, lists of all or active users, a fresh User object, a standard password string, and a
 * special "none" user that can be read or created. List and lookup calls are synchronous except
 * GetActiveUsers, which is awaitable.
 */
using DomainClasses.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Contracts.Repositories
{
    public interface IUserRepository : IRepositoryBase<User>
    {
        bool SaveNewPasswordFromUser(User user, string password);
        Task DeleteUserAsync(User currentUser);
        List<User> GetAllUsers();
        Task SaveUserAsync(User currentUser);
        User GetNewUserObject();
        User GetUserPerId(long id);
        User GetUserNone();
        Task<List<User>> GetActiveUsers();
        User CreateUserNone();
        User GetUserPerPin(string userName, string pin);
        string GetStandardUserPassword();
    }
}
