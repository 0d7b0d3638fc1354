/*
 * Concrete role whose constructor sets the role name to "Bediener".
 */
namespace DomainClasses.Models
{
    public sealed class UserRole : Role
    {
        public UserRole()
        {
            RoleName = "Bediener";
        }

        public override string RoleName { get; set; }
    }
}
