/*
 * Payment method whose DisplayName joins name and symbol, e.g. "Cash (C)".
 */
using MongoDB.Entities;

namespace DomainClasses.Models
{
    public class Payment : Entity
    {
        public string Name { get; set; }
        public string ShorthandSymbol { get; set; }
        public string DisplayName => Name + " (" + ShorthandSymbol + ")";
    }
}
