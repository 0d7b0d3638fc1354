// Replacement for the MongoDB.Entities library (not served here): the members the program calls, over the real MongoDB.Driver.
using System.Linq.Expressions;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.Conventions;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Driver;

namespace MongoDB.Entities;

public interface IEntity
{
    object GenerateNewID();
    bool HasDefaultID();
}

public abstract class Entity : IEntity
{
    [BsonId]
    public string ID { get; set; }

    public virtual object GenerateNewID() => ObjectId.GenerateNewId().ToString();

    public virtual bool HasDefaultID() => string.IsNullOrEmpty(ID);
}

/// <summary>The database the static DB members and DB.Default work on; collection name = class name.</summary>
public static class DB
{
    private static IMongoDatabase database;
    private static bool serializersRegistered;

    public static DBContext Default { get; } = new();

    public static async Task InitAsync(string databaseName, string host = "127.0.0.1", int port = 27017)
    {
        RegisterSerializers();
        var client = new MongoClient(new MongoClientSettings { Server = new MongoServerAddress(host, port) });
        database = client.GetDatabase(databaseName);
        await database.RunCommandAsync((Command<BsonDocument>)"{ ping: 1 }");
    }

    // Decimals as Decimal128 (sums run on the server); object members may hold any of the program's entities; an entity's ID is its id even without [BsonId].
    private static void RegisterSerializers()
    {
        if (serializersRegistered) return;
        serializersRegistered = true;
        BsonSerializer.TryRegisterSerializer(new DecimalSerializer(BsonType.Decimal128));
        BsonSerializer.TryRegisterSerializer(new NullableSerializer<decimal>(new DecimalSerializer(BsonType.Decimal128)));
        BsonSerializer.TryRegisterSerializer(new ObjectSerializer(_ => true));
        ConventionRegistry.Register("ID", new ConventionPack { new NamedIdMemberConvention("ID") }, t => typeof(IEntity).IsAssignableFrom(t));
        AppDomain.CurrentDomain.AssemblyLoad += (_, e) => RegisterEntityClassMaps(e.LoadedAssembly);
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) RegisterEntityClassMaps(assembly);
    }

    private static void RegisterEntityClassMaps(Assembly assembly)
    {
        Type[] types;
        try { types = assembly.GetTypes(); }
        catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
        catch { return; }
        foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(IEntity).IsAssignableFrom(t)))
        {
            try { BsonClassMap.LookupClassMap(type); } catch { }
        }
    }

    /// <summary>
    /// This stub always uses the class name, whereas MongoDB.Entities also honours a [Collection]
    /// attribute on the entity class.
    /// </summary>
    public static IMongoCollection<T> Collection<T>() => Collection<T>(typeof(T).Name);

    internal static IMongoCollection<T> Collection<T>(string name) => database.GetCollection<T>(name);

    public static Find<T> Find<T>() where T : IEntity => new();
}

public class DBContext
{
    public Find<T> Find<T>() where T : IEntity => new();

    public Task SaveAsync<T>(T entity) where T : IEntity => entity.SaveAsync();
}

public class Find<T> where T : IEntity
{
    private FilterDefinition<T> filter = Builders<T>.Filter.Empty;
    private SortDefinition<T> sort;

    public Find<T> Match(Expression<Func<T, bool>> expression)
    {
        filter &= Builders<T>.Filter.Where(expression);
        return this;
    }

    public Find<T> MatchID(string id)
    {
        filter &= new BsonDocument("_id", BsonValue.Create(id));
        return this;
    }

    /// <summary>
    /// A later call replaces the earlier sort in this stub, whereas MongoDB.Entities adds each Sort
    /// call to the order it applies.
    /// </summary>
    public Find<T> Sort(Func<SortDefinitionBuilder<T>, SortDefinition<T>> sortBuilder)
    {
        sort = sortBuilder(Builders<T>.Sort);
        return this;
    }

    private IFindFluent<T, T> Fluent() => DB.Collection<T>().Find(filter).Sort(sort);

    public Task<List<T>> ExecuteAsync() => Fluent().ToListAsync();

    public Task<T> ExecuteSingleAsync() => Fluent().SingleOrDefaultAsync();

    public Task<T> ExecuteFirstAsync() => Fluent().FirstOrDefaultAsync();

    public Task<bool> ExecuteAnyAsync() => Fluent().AnyAsync();
}

public static class Extensions
{
    private static BsonDocument IdFilter(object entity, bool newIdWhenDefault)
    {
        var idMap = BsonClassMap.LookupClassMap(entity.GetType()).IdMemberMap;
        if (newIdWhenDefault && ((IEntity)entity).HasDefaultID()) idMap.Setter(entity, ((IEntity)entity).GenerateNewID());
        return new BsonDocument("_id", BsonValue.Create(idMap.Getter(entity)));
    }

    /// <summary>Inserts or replaces the entity by its id; an entity without id gets a new one first.</summary>
    public static Task SaveAsync<T>(this T entity) where T : IEntity =>
        DB.Collection<T>().ReplaceOneAsync(IdFilter(entity, true), entity, new ReplaceOptions { IsUpsert = true });

    /// <summary>
    /// This stub saves the entities one after another, one round trip each, where MongoDB.Entities
    /// sends them in a single bulk write.
    /// </summary>
    public static async Task SaveAsync<T>(this IEnumerable<T> entities) where T : IEntity
    {
        foreach (var entity in entities) await entity.SaveAsync();
    }

    public static Task DeleteAsync<T>(this T entity) where T : IEntity =>
        DB.Collection<T>().DeleteOneAsync(IdFilter(entity, false));

    /// <summary>Next number of a counter kept per entity type.</summary>
    public static async Task<ulong> NextSequentialNumberAsync<T>(this T entity) where T : IEntity
    {
        var counters = DB.Collection<BsonDocument>("[SequenceCounter]");
        var counter = await counters.FindOneAndUpdateAsync<BsonDocument>(new BsonDocument("_id", typeof(T).Name),
            new BsonDocument("$inc", new BsonDocument("Count", 1L)),
            new FindOneAndUpdateOptions<BsonDocument> { IsUpsert = true, ReturnDocument = ReturnDocument.After });
        return (ulong)counter["Count"].ToInt64();
    }

    /// <summary>A copy of the entity, for storing inside another document.</summary>
    public static T ToDocument<T>(this T entity) where T : IEntity =>
        BsonSerializer.Deserialize<T>(entity.ToBsonDocument());
}

public static class Run
{
    /// <summary>Runs an asynchronous call to its end on the calling thread.</summary>
    public static void Sync(Func<Task> action) => Task.Run(action).GetAwaiter().GetResult();
}
