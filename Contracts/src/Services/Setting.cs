using Contracts.Controllers;
using DomainClasses.Interfaces;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Entities;

namespace Contracts.Services;
/// <summary>
/// A key-and-value setting stored through MongoDB.Entities. It implements IEntity by hand, using a
/// string ObjectId as its ID.
/// </summary>
public class Setting : ISetting, IEntity
{
    /// <summary>
    /// Defaults to 1, which the parameterless constructor keeps; the other constructor takes the
    /// controller's Kasse.
    /// </summary>
    private int? cashNumber = 1;

    public Setting()
    {
    }

    public Setting(IController appController)
    {
        cashNumber = appController.Kasse;
    }

    [BsonId]
    public string ID { get; set; }
    public string Key { get; set; }
    public object Value { get; set; }
    public int? CashNumber { get => cashNumber; set => cashNumber = value; }

    public object GenerateNewID()
    {
        return ObjectId.GenerateNewId().ToString();
    }

    public bool HasDefaultID()
    {
        return string.IsNullOrEmpty(ID);
    }
}
