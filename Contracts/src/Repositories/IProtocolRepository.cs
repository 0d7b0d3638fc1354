/*
 * Protocol repository that yields the next data-card number, as a long, for a license key.
 */
using DomainClasses.Models;
using System.Threading.Tasks;

namespace Contracts.Repositories
{
    public interface IProtocolRepository : IRepositoryBase<Protocol>
    {
        Task<long> GetNextDataCardNumber(string licenseKey);
    }
}
