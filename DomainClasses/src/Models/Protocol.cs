/*
 * Stores a protocol entry: a data-card flag, an optional number, four optional prices and an
 * acceptance text.
 */
using MongoDB.Entities;

namespace DomainClasses.Models
{
    public class Protocol : Entity
    {
        public bool IsDataCard { get; set; }
        public long? Number { get; set; }
        public decimal? Price1 { get; set; }
        public decimal? Price2 { get; set; }
        public decimal? Price3 { get; set; }
        public decimal? Price4 { get; set; }
        public string Acceptance { get; set; }
    }
}
