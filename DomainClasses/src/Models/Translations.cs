/*
 * Stores one translated string for each key and language code.
 */
using MongoDB.Entities;

namespace DomainClasses.Models
{
    public class Translations : Entity
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string LanguageCode { get; set; }
    }
}
