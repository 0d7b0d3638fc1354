/*
 * BlacklistCard repository with one extra method that stores a DebugMessage.
 */
using Contracts.Services;
using DomainClasses.Models;

namespace Contracts.Repositories
{
    public interface IBlacklistCardRepository : IRepositoryBase<BlacklistCard>
    {
        void SaveDebug(DebugMessage debugMessage);
    }
}
