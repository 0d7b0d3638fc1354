/*
 * Stores one settings record of flags and string values. Numbers such as Min, Seconds and the four
 * Betrag fields are held as strings, not numeric types.
 */
using MongoDB.Entities;

namespace DomainClasses.Models
{
    public class Parameter : Entity
    {
        public bool IsOnDataStore { get; set; }
        public string LeserNr { get; set; }
        public string CurrentDgv { get; set; }
        public string Cc { get; set; }
        public string Acc { get; set; }
        public string FirstBetrag { get; set; }
        public string Min { get; set; }
        public string SecondBetrag { get; set; }
        public string ThirdBetrag { get; set; }
        public string FourthBetrag { get; set; }
        public bool IsTuerleser { get; set; }
        public string Seconds { get; set; }
        public bool IsLadeDelete { get; set; }
    }
}
