/*
 * Describes a user with a numeric Id, credentials and a single role.
 */
namespace DomainClasses.Interfaces
{
    public interface IUser
    {
        long Id { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        IRole Role { get; set; }
    }
}
