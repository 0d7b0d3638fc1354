/*
 * Record repository adding GetAbos, the last record for a card number, direct insertion and async
 * invoice-number creation.
 */
using DomainClasses.Models;
using System.Threading.Tasks;


namespace Contracts.Repositories
{
    public interface IRecordRepository : IRepositoryBase<Record>
    {
        Record[] GetAbos();
        Record GetLastRecord(string cardNumber);

        void InsertRecord(Record r);
        Task<InvoiceNumber> CreateInvoiceNumber();
    }
}
