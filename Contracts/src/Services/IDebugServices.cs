/*
 * Debug sink: SetDebug takes a message with details, LogEntry an exception with an ErrorLevel.
 */
namespace Contracts.Services
{
    public interface IDebugServices
    {
        void SetDebug(string debugMessage, object messageDetails);
        void LogEntry(System.Exception exception, Contracts.Enums.ErrorLevel level);
    }
}
