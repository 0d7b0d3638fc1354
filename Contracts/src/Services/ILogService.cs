/*
 * Logging contract with a read-only SessionId and four levels: information, warning, error and
 * debug; each level takes a message plus params format arguments.
 */
using System;

namespace Contracts.Services
{
    public interface ILogService
    {
        string SessionId { get; }
        
        void LogInformation(string message, params object[] args);
        void LogWarning(string message, params object[] args);
        /// <summary>
        /// Format arguments can only follow an explicit exception argument, which may be null,
        /// because exception sits before args.
        /// </summary>
        void LogError(string message, Exception exception = null, params object[] args);
        void LogDebug(string message, params object[] args);
    }
}
