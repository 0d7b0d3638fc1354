/*
 * Data repository: GetUmsatz and GetUmsatzVorjahr return (decimal, int) pairs for a list of cards;
 * it also creates receipt numbers and reads a nullable per-card bonus.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DomainClasses.Models;

namespace Contracts.Repositories
{
    public interface IDataRepository : IRepositoryBase<Data>
    {
        Task<(decimal,int)> GetUmsatz(List<string> cards);
        Task<(decimal, int)> GetUmsatzVorjahr(List<string> cards);
        Task<ReceiptNumber> CreateReceiptNumber();
        Task<decimal?> GetCurrentBonus(string cardNumber);
    }
}
