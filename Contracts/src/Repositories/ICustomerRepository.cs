/*
 * Customer repository adding lookups by id and by card number, card assignment with validity and
 * category, and a full customer list. Update hides the base void Update, so only callers typed to
 * this interface get the awaitable version.
 */
using DomainClasses.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Contracts.Repositories
{
    public interface ICustomerRepository : IRepositoryBase<Customer>
    {
        Task<Customer> FindById(int customerId);
        /// <summary>
        /// Awaitable, so a new customer's CustomerId is known once it ends.
        /// </summary>
        new Task Update(Customer entity);
        Task<Customer> GetCustomerByCard(string cardNumber, bool store = false);
        /// <summary>
        /// The result type is nullable, so callers must handle a card with no match.
        /// </summary>
        Task<Customer ?> GetCustomerObjByCard(string cardNumber);
        Task<bool> AssignCardToCustomer(string card, System.DateTime validity, string category, Customer customer);
        List<Customer> GetCustomers();

    }
}
