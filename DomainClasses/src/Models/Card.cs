/*
 * Represents a customer card with stored value, remote charge value, validity, an optional
 * blacklist entry, six door flags and an optional bonus.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Entities;
using System;

namespace DomainClasses.Models
{
    public class Card : IEntity
    {
        /// <summary>
        /// CardNumber doubles as the Mongo _id, so two cards with the same number map to one
        /// document.
        /// </summary>
        [BsonId]
        public string CardNumber { get; set; }

        /// <summary>
        /// A new card starts as type "Kundenkarte" and customer type "Gast", with both money values
        /// at zero.
        /// </summary>
        public Card()
        {
            Type = "Kundenkarte";
            RemoteChargeValue = 0.00M;
            Value = 0.00M;
            CustomerType = "Gast";
        }

        public string Type { get; set; }
        public decimal RemoteChargeValue { get; set; }
        public DateTime? LastRecharge { get; set; }
        public Blacklist BlacklistEntry { get; set; }
        public DateTime? Validity { get; set; }
        public decimal Value { get; set; }
        public string CustomerType { get; set; }
        public bool Door1 { get; set; }
        public bool Door2 { get; set; }
        public bool Door3 { get; set; }
        public bool Door4 { get; set; }
        public bool Door5 { get; set; }
        public bool Door6 { get; set; }
        public decimal? Bonus { get; set; }

        /// <summary>
        /// HasDefaultID checks CardNumber, since this class has no separate ID property;
        /// GenerateNewID returns an ObjectId string.
        /// </summary>
        public object GenerateNewID() => ObjectId.GenerateNewId().ToString();
        public bool HasDefaultID() => string.IsNullOrEmpty(CardNumber);
    }
}
