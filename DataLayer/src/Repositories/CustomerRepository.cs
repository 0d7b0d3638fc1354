/*
 * Manages customers, and the cards embedded in them, in MongoDB. A customer with CustomerId -1 and
 * last name UNBEKANNT owns the cards not yet assigned to anyone. FindById(-1) creates it on
 * demand, GetCustomerByCard attaches unknown card numbers to it, AssignCardToCustomer moves a card
 * from it to a real customer, and GetCustomers excludes it. Update fills in a sequence number and
 * derived flags before saving.
 */
using Contracts.Repositories;
using DomainClasses.Models;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MongoDB.Entities;

namespace DataLayer.Repositories
{
    public class CustomerRepository : ICustomerRepository
    {
        
        private readonly IMongoCollection<Customer> customerCollection;
        private readonly IMongoCollection<Card> cardCollection;
        public CustomerRepository()
        {
            customerCollection = DB.Collection<Customer>();
            cardCollection = DB.Collection<Card>();
        }
        public IQueryable<Customer> FindAll()
        {
            return customerCollection.AsQueryable();
        }
        public IQueryable<Customer> FindByCondition(Expression<Func<Customer, bool>> expression)
        {
            return customerCollection.AsQueryable().Where(expression);
        }
        /// <summary>
        /// Saves the customer as given: unlike Update, it neither assigns a CustomerId nor
        /// refreshes IsEmail and IsSepa.
        /// </summary>
        public async void Insert(Customer entity) => await entity.SaveAsync();

        /// <summary>
        /// CustomerId 0 means a new customer, which receives the next sequence number, e.g. 42 if
        /// 41 was the last issued; it is set and saved when the returned task ends.
        /// </summary>
        void IRepositoryBase<Customer>.Update(Customer entity) => Update(entity);
        public async Task Update(Customer entity)
        {
            if (entity.CustomerId == 0)
            {
                entity.CustomerId = (long)await entity.NextSequentialNumberAsync();
            }
            // The flags are recomputed on every update: an Email of a@b gives IsEmail true, while
            // null or text without @ gives false; IsSepa needs a non-blank Bank.Iban, and Bank
            // must not be null.
            entity.IsEmail = entity.Email != null && entity.Email.Contains("@");
            entity.IsSepa = !string.IsNullOrWhiteSpace(entity.Bank.Iban);
            await entity.SaveAsync();
        }
        public async void Delete (Customer entity)
        {
            // Reloads by ID and deletes only a stored copy, so deleting a customer that was never
            // saved does nothing.
            var customer = await DB.Find<Customer>().MatchID(entity.ID).ExecuteSingleAsync();
            if (customer != null)
                await customer.DeleteAsync();
        }
        public async Task<Customer> FindById(int customerId)
        {
            // -1 is the placeholder customer, created here if missing so that the lookup below
            // finds it; any other CustomerId that is absent gives null.
            if (customerId == -1)
            {
                bool exist =  await DB.Find<Customer>().Match(t => t.CustomerId == -1).ExecuteAnyAsync();
                if(!exist)
                {
                    var customer = new Customer
                    {
                        LastName = "UNBEKANNT",
                        IsActive = true,
                        ID = ObjectId.GenerateNewId().ToString(),
                        CustomerId = -1,
                        Cards = new List<Card>()
                    };
                    await customer.SaveAsync();
                }
            }
            return await DB.Find<Customer>().Match(t => t.CustomerId == customerId).ExecuteSingleAsync();
        }
        public IMongoCollection<Customer> GetCollection() => customerCollection;

        public async Task<Customer> GetCustomerByCard(string cardNumber, bool store = false)
        {
            // Matches a customer whose Cards list holds the number. If none is found, the card is
            // appended to the placeholder as Kundenkarte and persisted only when store is true;
            // otherwise it exists only on the returned object.
            Customer c = FindByCondition(t => t.Cards.Select(z => z.CardNumber).Any(u => u == cardNumber)).FirstOrDefault();
            if (c == null)
            {
                c = await FindById(-1);
                if (c == null)
                {
                    c = new Customer
                    {
                        LastName = "UNBEKANNT",
                        FirstName = "",
                        CustomerId = -1,
                        IsActive = true
                    }; 
                    await c.SaveAsync();

                }
                c.Cards.Add(new Card { CardNumber = cardNumber, Type = "Kundenkarte" });
                if(store)
                    await c.SaveAsync();

            }
            return c;
        }
        public async Task<bool> AssignCardToCustomer(string card, DateTime validity, string category, Customer customer)
        {
            // There are three outcomes: a card owned by a real customer is refused, a card on the
            // placeholder is removed from it with that removal saved first, and an unknown card
            // goes straight on.
            Customer find = await GetCustomerObjByCard(card);
            if (find != null && find.CustomerId != -1)
            {
                return false;
            }
            else if (find != null && find.CustomerId == -1)
            {
                // Single expects the card number exactly once on the placeholder; a duplicate
                // entry would throw.
                Card cardObj = find.Cards.Single(t => t.CardNumber == card);
                find.Cards.Remove(cardObj);
                await find.SaveAsync();
            }

            // Checks the passed-in object rather than the database, and runs after any removal
            // from the placeholder has already been saved.
            if (customer.Cards.Any((t) => t.CardNumber == card))
                return false;
            // New cards go to index 0 with a zero RemoteChargeValue and the given validity and
            // category.
            customer.Cards.Insert(0, new Card { CardNumber = card, Type = category, RemoteChargeValue = 0.00m, Validity = validity });
            await customer.SaveAsync();
            return true;
        }

        public async Task<Customer> GetCustomerObjByCard(string cardNumber)
        {
            // ElemMatch filters on the server for any Cards element with that number; Limit(1)
            // keeps SingleOrDefault from failing when several customers share the card, so it
            // returns one match or null.
            var filter = Builders<Customer>.Filter.ElemMatch(p => p.Cards, c => c.CardNumber == cardNumber);
            return await DB.Collection<Customer>().Find(filter).Limit(1).SingleOrDefaultAsync();
        }

        public List<Customer> GetCustomers()
        {
            // Excludes the placeholder and orders by CustomerId ascending, so customers 3, 1 and 2
            // come back as 1, 2, 3.
            return FindByCondition(t => t.CustomerId!= -1).OrderBy(t => t.CustomerId).ToList();
        }
    }
}
