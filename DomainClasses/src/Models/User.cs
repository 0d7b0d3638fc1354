/*
 * Stores a login user with a name, a password and an array of role names. The Mongo _id is an
 * ObjectId string, created when ID is null or empty.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Entities;
using Prism.Mvvm;

namespace DomainClasses.Models
{
    public class User : IEntity
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string[] Roles { get; set; }

        [BsonId]
        public string ID { get; set; }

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
