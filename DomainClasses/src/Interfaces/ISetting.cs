/*
 * Describes a MongoDB.Entities key/value setting with a string ID and an untyped value.
 */
using MongoDB.Entities;

namespace DomainClasses.Interfaces
{
    public interface ISetting : IEntity
    {
        string ID { get; set; }
        string Key { get; set; }
        object Value { get; set; }
    }
}
