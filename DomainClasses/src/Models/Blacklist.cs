/*
 * Two blacklist shapes: Blacklist gets its ID handling from Entity, while BlacklistCard implements
 * IEntity itself and also records the blocked card number.
 */
using MongoDB.Bson;
using MongoDB.Entities;
using System;
using DomainClasses.Models;

namespace DomainClasses.Models
{
    public class Blacklist : Entity
    {
        public DateTime Date { get; set; }
        public User ByUser { get; set; }
        public string Reason { get; set; }
        public string Publisher { get; set; }
    }

    public class BlacklistCard : IEntity
    {
        public string ID { get; set; }

        public DateTime Date { get; set; }
        public User ByUser { get; set; }
        public string Reason { get; set; }
        public string Publisher { get; set; }
        public string CardNumber { get; set; }

        /// <summary>
        /// New IDs are ObjectId strings; a null or empty ID counts as unset.
        /// </summary>
        public object GenerateNewID() => ObjectId.GenerateNewId().ToString();
        public bool HasDefaultID() => string.IsNullOrEmpty(ID);
    }
}
