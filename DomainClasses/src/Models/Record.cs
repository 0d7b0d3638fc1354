/*
 * Flat booking row that gets its ID from Entity, with names, amounts, billing and SEPA flags,
 * discount, and links to customer, user and invoice number.
 */
using System;
using MongoDB.Entities;

namespace DomainClasses.Models
{
    public class Record : Entity
    {
        public int Index { get; set; }
        public string CardNumber { get; set; }
        /// <summary>
        /// Joins the name parts with a space and trims, so a null FirstName leaves just the
        /// LastName.
        /// </summary>
        public string Namen => (FirstName + " " + LastName).Trim();
        public decimal PaymentValue { get; set; }
        public decimal BookingValue { get; set; }
        public DateTime BookingDate { get; set; }
        public bool Email { get; set; }
        public bool Invoice { get; set; }
        public bool IsSepa { get; set; }
        public bool IsAbo { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string DataType { get; set; }
        public string CardIdentifier { get; set; }
        public string CostType { get; set; }
        public string Terminal { get; set; }
        /// <summary>
        /// Flag for whether this booking was transferred onto the card.
        /// </summary>
        public bool TransferredOnCard { get; set; }
        public int DiscountIdx { get; set; }
        public decimal DiscountInPercent { get; set; }
        public Customer Customer { get; set; }
        public User User { get; set; }
        public InvoiceNumber InvoiceNumber { get; set; }
    }
}
