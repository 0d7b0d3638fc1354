/*
 * BelegeExtended repository that also returns the last Beleg file name asynchronously.
 */
using DomainClasses.Models;
using System.Threading.Tasks;

namespace Contracts.Repositories
{
    public interface IBelegeExtendedRepository : IRepositoryBase<BelegeExtended>
    {
        Task<string> GetLastBelegFileName();
    }
}
