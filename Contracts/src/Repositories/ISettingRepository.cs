/*
 * Typed key/value settings: SetKey stores a value, GetKey reads one asynchronously with an
 * optional defaultValue.
 */
using System.Threading.Tasks;
using Contracts.Services;

namespace Contracts.Repositories
{
    public interface ISettingRepository : IRepositoryBase<Setting>
    {
        void SetKey<T>(string key, T value);
        Task<T> GetKey<T>(string key, object defaultValue = null);
    }
}
