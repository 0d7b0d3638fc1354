/*
 * Declares an empty Sepa class with no members.
 */
namespace DomainClasses.Models
{
    public class Sepa
    {
    }
}
