/*
 * Two values, Kasse (0) and None (1), with default numbering.
 */
namespace Contracts.Enums
{
    public enum ComeFrom
    {
        Kasse,
        None
    }
}
