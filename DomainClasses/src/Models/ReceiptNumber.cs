/*
 * Stores an issued receipt number as a string with its creation time. The Mongo _id is a separate
 * ObjectId string, generated when ID is null or empty.
 */
using MongoDB.Entities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace DomainClasses.Models
{
    public class ReceiptNumber : IEntity
    {
        [BsonId]
        public string ID { get; set; }
        public DateTime Created { get; set; }
        public string Number { get; set; }

        public object GenerateNewID()
        {
            return ObjectId.GenerateNewId().ToString();
        }

        public bool HasDefaultID()
        {
            return string.IsNullOrEmpty(ID);
        }
    }
}
