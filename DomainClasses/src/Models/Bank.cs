/*
 * Stores one bank connection (institute, IBAN and BIC) as a MongoDB.Entities document.
 */
using MongoDB.Entities;

namespace DomainClasses.Models
{
    public class Bank : Entity
    {
        public string Institute { get; set; }
        public string Iban { get; set; }
        public string Bic { get; set; }
    }
}
