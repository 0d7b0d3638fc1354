/*
 * One booking on a card: values before and after, payment and discount, customer and user, sixteen
 * door flags and validity, stored via MongoDB.Entities with an ObjectId string key. Namen and
 * Bonus are derived from other fields rather than set.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Entities;
using System;
using System.Collections.Generic;

namespace DomainClasses.Models
{
    public class Data : IEntity
    {
        /// <summary>
        /// ValidTill defaults to the last day of 2099 unless a caller sets it.
        /// </summary>
        public Data()
        {
            ValidTill = new DateTime(2099, 12, 31);
        }

        [BsonId]
        public string ID { get; set; }

        /// <summary>
        /// BsonIgnore keeps Index out of the stored document, so it is 0 on every loaded instance.
        /// </summary>
        [BsonIgnore]
        public long Index { get; set; }

        public Record AutomaticCharging { get; set; }
        public decimal BookingValue { get; set; }
        public DateTime BookingDate { get; set; }
        public Customer Customer { get; set; }
        public string DataType { get; set; }
        public string CardIdentifier { get; set; }
        public int CardNumber { get; set; }
        public string CostType { get; set; }
        public decimal DiscountInPercent { get; set; }
        public int DiscountIdx { get; set; }
        public string FirstName { get; set; }
        public bool Invoice { get; set; }
        public long InvoiceNumber { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// BsonElement puts this computed, setter-less value into the stored document.
        /// </summary>
        [BsonElement]
        public string Namen => (FirstName + " " + LastName).Trim();
        public decimal? OldValue { get; set; }
        public decimal? NewCardValue { get; set; }
        public decimal? PaymentValue { get; set; }
        public string Terminal { get; set; }
        /// <summary>
        /// Bonus is BookingValue minus PaymentValue, but only when PaymentValue is set,
        /// non-negative and not above BookingValue; otherwise it is 0. For example, booking 60 and
        /// payment 50 gives 10, while a payment of null or 70 gives 0.
        /// </summary>
        public decimal Bonus => PaymentValue != null && BookingValue >= PaymentValue && PaymentValue >= 0
            ? BookingValue - (PaymentValue.GetValueOrDefault(0.00M))
            : 0.00M;
        public User User { get; set; }
        public long AutmatId { get; set; }
        public string RepId { get; set; }
        public string Ausgelesen { get; set; }
        public string BelegNummer { get; set; }

        public bool Door1 { get; set; }
        public bool Door2 { get; set; }
        public bool Door3 { get; set; }
        public bool Door4 { get; set; }
        public bool Door5 { get; set; }
        public bool Door6 { get; set; }
        public bool Door7 { get; set; }
        public bool Door8 { get; set; }
        public bool Door9 { get; set; }
        public bool Door10 { get; set; }
        public bool Door11 { get; set; }
        public bool Door12 { get; set; }
        public bool Door13 { get; set; }
        public bool Door14 { get; set; }
        public bool Door15 { get; set; }
        public bool Door16 { get; set; }
        public DateTime ValidTill { get; set; }

        /// <summary>
        /// CashNumber defaults to 1 through its field initializer, not the constructor.
        /// </summary>
        private int cashNumber = 1;
        public int CashNumber { get => cashNumber; set => cashNumber = value; }

        public decimal? BonusAmount { get; set; }
        public decimal? CurrentBonus { get; set; }
        public decimal? OldBonus { get; set; }

        /// <summary>
        /// Returns a new ObjectId as a string; HasDefaultID below treats a null or empty ID as
        /// unset.
        /// </summary>
        public object GenerateNewID()
        {
            return ObjectId.GenerateNewId().ToString();
        }

        public bool HasDefaultID()
        {
            return string.IsNullOrEmpty(ID);
        }
    }
}
