/*
 * Named card layout tied to a card number and date, keeping the current text rows alongside the
 * original rows.
 */
using System;
using System.Collections.Generic;
using MongoDB.Entities;

namespace DomainClasses.Models
{
    public class CardDefinition : Entity
    {
        /// <summary>
        /// Both row lists start empty, so a new definition never has null lists.
        /// </summary>
        public CardDefinition()
        {
            Rows = new List<string>();
            OriginalRows = new List<string>();
        }

        public string Name { get; set; }
        public string CardNumber { get; set; }
        public List<string> Rows { get; set; }
        public List<string> OriginalRows { get; set; }
        public DateTime Date { get; set; }
    }
}
