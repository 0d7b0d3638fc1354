/*
 * Groups the customer, setting, data, receipt, user, record and protocol repositories behind one
 * service. It adds two MongoDB reads of its own: the payment method list, which is seeded on first
 * use, and all BelegeExtended documents ordered newest first. It also holds a lazily opened LiteDB
 * database, which needs Settings and the controller to be set before first access.
 */
using Contracts.Repositories;
using DomainClasses.Models;
using MongoDB.Entities;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using DataLayer.Strings;
using System.Threading;
using System.IO;
using Contracts.Controllers;
using LiteDB;

using System.Threading.Tasks;

namespace DataLayer.Repositories
{
    public class CardDataService : ICardDataService
    {

        public IRecordRepository Records { get; set; }
        public IProtocolRepository Protocols { get; set; }
        public ICustomerRepository Customers { get; set; }
        public IDataRepository Daten { get; set; }
        public IUserRepository Users { get; set; }
        public ISettingRepository Settings { get; set; }
        public IBelegeExtendedRepository BelegeExtended { get; set; }
        private readonly IController appController;
        /// <summary>
        /// Null until Database is first read; the same LiteDatabase instance is returned on every
        /// later access.
        /// </summary>
        private ILiteDatabase database;
        /// <summary>File storage of receipts: "Storage.db" in the storage folder (setting "DbPath", else IController.DbPath), opened shared on first use.</summary>
        public ILiteDatabase Database => database ??= new LiteDatabase($"Filename={Path.Combine(Directory.CreateDirectory(Task.Run(() => Settings.GetKey<string>("DbPath", appController.DbPath)).Result).FullName, "Storage.db")};Connection=shared");


        public async Task<List<Payment>> GetPaymentMethods()
        {
            var paymentsCollection = DB.Collection<Payment>();
            // Seeding happens only while the collection is empty, so the names are written once in
            // the UI culture of the thread that first calls this and are not re-translated later;
            // payments that were edited or added are left alone.
            if (await paymentsCollection.CountDocumentsAsync(t => true) == 0)
            {
                // The IDs 1 to 5 are fixed strings, and the names come straight from the resource
                // keys, bypassing SR.Culture.
                Payment[] payments = new Payment[]
                {
            new Payment { ID = "1", Name = SR.ResourceManager.GetString("Bar", Thread.CurrentThread.CurrentUICulture), ShorthandSymbol = "B" },
            new Payment { ID = "2", Name = SR.ResourceManager.GetString("EC-Zahlung", Thread.CurrentThread.CurrentUICulture), ShorthandSymbol = "EC" },
            new Payment { ID = "3", Name = SR.ResourceManager.GetString("Rechnung", Thread.CurrentThread.CurrentUICulture), ShorthandSymbol = "Rg" },
            new Payment { ID = "4", Name = SR.ResourceManager.GetString("Chipreturn", Thread.CurrentThread.CurrentUICulture), ShorthandSymbol = "CR" },
            new Payment { ID = "5", Name = SR.ResourceManager.GetString("freue Chips Mannschaft", Thread.CurrentThread.CurrentUICulture), ShorthandSymbol = "M" }
                };

                await payments.SaveAsync();
            }
               
            // Returns every stored payment, including any just seeded.
            return paymentsCollection.AsQueryable().ToList();
        }

        
        public async Task<List<BelegeExtended>> GetBelegeExtended()
        {
            // Sorted by Data.BookingDate descending, so a receipt booked later comes before an
            // earlier one; no filter or limit is applied.
            return await DB.Find<BelegeExtended>().Sort(t => t.Descending(u =>u.Data.BookingDate)).ExecuteAsync();
        }

        /// <summary>
        /// Leaves every repository property and the controller null; the repositories can be
        /// assigned later through the public setters.
        /// </summary>
        public CardDataService()
        {

        }

        public CardDataService(ICustomerRepository customerRepository, ISettingRepository settingRepository, IDataRepository dataRepository, IBelegeExtendedRepository belegeExtendedRepository, IUserRepository userRepository, IRecordRepository recordRepository, IProtocolRepository protocolRepository, IController appController)
        {
            Customers = customerRepository;
            Settings = settingRepository;
            Records = recordRepository;
            Protocols = protocolRepository;
            Daten = dataRepository;
            BelegeExtended = belegeExtendedRepository;
            Users= userRepository;
            this.appController = appController;
        }
    }
}
