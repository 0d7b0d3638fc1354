/*
 * Models a customer for both a Prism MVVM view and MongoDB storage. Every settable property goes
 * through BindableBase.SetProperty, so bindings are notified only when a value actually changes.
 * The class implements IEntity with a string ObjectId key. It owns a Bank, a list of Cards,
 * billing flags and a FeederType.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Entities;
using Prism.Mvvm;

namespace DomainClasses.Models
{
    /// <summary>
    /// System.Text.Json writes this enum by name, e.g. "YearlyFeeder", instead of by number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum FeederType { NoFeeder, QuarterlyFeeder, HalflyFeeder, YearlyFeeder }

    public class Customer : BindableBase, IEntity
    {
        private long customerId;
        private string lastName;
        private string firstName;
        private string id;
        private string street;
        private string city;
        private string postalCode;
        private string telephone;
        private string email;
        private string remarks;
        private Bank bank;
        private bool isActive;
        private List<Card> cards;
        private string salutation;
        private bool hasAbo;
        private bool isBill;
        private bool isEmail;
        private bool isSepa;
        private FeederType feeder;

        /// <summary>
        /// Starts with an empty card list of capacity 1, an empty Bank and NoFeeder, so Cards and
        /// Bank are non-null on a freshly built customer.
        /// </summary>
        public Customer()
        {
            Cards = new List<Card>(1);
            Bank = new Bank();
            Feeder = FeederType.NoFeeder;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the defaults exist before the names are
        /// assigned.
        /// </summary>
        public Customer(string lastName, string firstname) : this()
        {
            LastName = lastName;
            FirstName = firstname;
        }

        /// <summary>
        /// The string ID is the Mongo _id; HasDefaultID treats null or empty as unset, and
        /// GenerateNewID supplies an ObjectId string.
        /// </summary>
        [BsonId]
        public string ID { get => id; set => SetProperty(ref id, value); }
        public long CustomerId { get => customerId; set => SetProperty(ref customerId, value); }
        public string LastName { get => lastName; set => SetProperty(ref lastName, value); }
        public string FirstName { get => firstName; set => SetProperty(ref firstName, value); }
        public string Street { get => street; set => SetProperty(ref street, value); }
        public string City { get => city; set => SetProperty(ref city, value); }
        public string PostalCode { get => postalCode; set => SetProperty(ref postalCode, value); }
        public string Telephone { get => telephone; set => SetProperty(ref telephone, value); }
        public string Email { get => email; set => SetProperty(ref email, value); }
        public string Remarks { get => remarks; set => SetProperty(ref remarks, value); }
        public Bank Bank { get => bank; set => SetProperty(ref bank, value); }
        public bool IsActive { get => isActive; set => SetProperty(ref isActive, value); }
        /// <summary>
        /// Replacing the list raises PropertyChanged, but adding to or removing from the existing
        /// List&lt;T&gt; does not.
        /// </summary>
        public List<Card> Cards { get => cards; set => SetProperty(ref cards, value); }
        public string Salutation { get => salutation; set => SetProperty(ref salutation, value); }
        public bool HasAbo { get => hasAbo; set => SetProperty(ref hasAbo, value); }
        public bool IsBill { get => isBill; set => SetProperty(ref isBill, value); }
        public bool IsEmail { get => isEmail; set => SetProperty(ref isEmail, value); }
        public bool IsSepa { get => isSepa; set => SetProperty(ref isSepa, value); }

        /// <summary>
        /// Computed without SetProperty, so no change notice is raised for Name when a name part
        /// changes; FirstName null and LastName "X" gives "X".
        /// </summary>
        public string Name => (FirstName + " " + LastName).Trim();

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public FeederType Feeder { get => feeder; set => SetProperty(ref feeder, value); }

        public object GenerateNewID() => ObjectId.GenerateNewId().ToString();
        public bool HasDefaultID() => string.IsNullOrEmpty(ID);
    }
}
