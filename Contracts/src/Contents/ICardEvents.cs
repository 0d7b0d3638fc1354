/*
 * Two card notifications, inserted and removed; IController.ActiveViewModel is typed to this
 * contract.
 */
namespace Contracts.Contents
{
    public interface ICardEvents
    {
        void CardInserted();
        void CardRemoved();
    }
}
