/*
 * Card kinds Contacted (0) and Contactless (1), used by ITerminalService.CardTypes.
 */
namespace Contracts.Enums
{
    public enum EnumCardType
    {
       Contacted,
       Contactless 
    }
}
