/*
 * Repository type for Translations that adds nothing beyond IRepositoryBase<Translations>.
 */
using DomainClasses.Models;

namespace Contracts.Repositories
{
    public interface ITranslationRepository : IRepositoryBase<Translations>
    {
    }
}
