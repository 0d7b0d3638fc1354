/*
 * Single access point to the data layer: one settable property per repository, the underlying
 * LiteDB database as a read-only property, and two async queries returning payment methods and
 * BelegeExtended lists. Because the repository properties are settable, the holder decides which
 * instances every consumer of this service works with.
 */
using DomainClasses.Models;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Contracts.Repositories
{
    public interface ICardDataService
    {
        IRecordRepository Records { get; set; }
        IProtocolRepository Protocols { get; set; }
        ICustomerRepository Customers { get; set; }
        IDataRepository Daten { get; set; }
        IUserRepository Users { get; set; }
        ISettingRepository Settings { get; set; }
        IBelegeExtendedRepository BelegeExtended { get; set; }
        LiteDB.ILiteDatabase Database { get; }

        Task<List<Payment>> GetPaymentMethods();
        Task<List<BelegeExtended>> GetBelegeExtended();
    }
}
