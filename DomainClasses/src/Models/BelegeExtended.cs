/*
 * Flat receipt record with cash and transfer amounts, old, current and optional bonus figures, and
 * an embedded Data booking, persisted through MongoDB.Entities.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Entities;

namespace DomainClasses.Models
{
    public class BelegeExtended : IEntity
    {
        /// <summary>
        /// The string ID is the Mongo _id; HasDefaultID treats null or empty as unset, and
        /// GenerateNewID returns a fresh ObjectId string for it.
        /// </summary>
        [BsonId]
        public string ID { get; set; }
        public string Beleg { get; set; }
        public long Nummer { get; set; }
        public long? Bar { get; set; }
        public long? Ueberweisung { get; set; }
        public string Datum { get; set; }
        public long Wert { get; set; }
        public bool? Zutritt { get; set; }
        public Data Data { get; set; }
        public decimal? Bonus { get; set; }
        public decimal OldBonus { get; set; }
        public decimal CurrentBonus { get; set; }

        public object GenerateNewID() => ObjectId.GenerateNewId().ToString();
        public bool HasDefaultID() => string.IsNullOrEmpty(ID);
    }
}
