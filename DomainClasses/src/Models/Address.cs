/*
 * Holds a company's postal, bank, footer and contact details as a MongoDB.Entities document, with
 * Name derived from the two company lines.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Entities;

namespace DomainClasses.Models
{
    /// <summary>
    /// Stored fields not declared on this class are skipped when loading, so such documents still
    /// deserialize.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Address : Entity
    {
        public string Company1 { get; set; }
        public string Company2 { get; set; }
        public string Street { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string FootColumn1 { get; set; }
        public string FootColumn2 { get; set; }
        public string FootColumn3 { get; set; }
        public string Bic { get; set; }
        public string Iban { get; set; }

        /// <summary>
        /// Joins both company lines with a space and trims, so with Company1 "A" and Company2 null
        /// the result is "A", not "A ".
        /// </summary>
        public string Name => (Company1 + " " + Company2).Trim();

        public string Email { get; set; }
        public string Web { get; set; }
        public string Telefon { get; set; }
        public string Fax { get; set; }
        public string Mobil { get; set; }
    }
}
