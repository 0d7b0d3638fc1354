/*
 * Three action kinds, NoSelling, Bar and Sepa, numbered 0, 1 and 2.
 */
namespace Contracts.Enums
{
    public enum ActionType
    {
        NoSelling,
        Bar,
        Sepa
    }
}
