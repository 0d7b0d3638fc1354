/*
 * A ResourceManager that reads its strings from the Translations collection through
 * MongoDB.Entities instead of embedded resources. Results are kept in an in-memory cache per name
 * and culture.
 */
using DomainClasses.Models;
using MongoDB.Entities;
using System.Collections.Concurrent;
using System.Globalization;
using System.Resources;

namespace Contracts.Extensions;

public class DatabaseResourceManager : ResourceManager
{
    private readonly ConcurrentDictionary<string, string> _cache = new ConcurrentDictionary<string, string>();

    public DatabaseResourceManager(string baseName) : base(baseName, typeof(DatabaseResourceManager).Assembly)
    {
    }

    public override string GetString(string name, CultureInfo culture)
    {
        // Example: the name "Save" in culture de-DE gives the key "Save_de-DE".
        string cacheKey = $"{name}_{culture.Name}";

        // Check cache first
        if (_cache.TryGetValue(cacheKey, out string cachedValue))
        {
            return cachedValue;
        }

        // Fetch from database
        string value = FetchTranslationFromDatabase(name, culture.Name);

        // Cache the result
        if (!string.IsNullOrEmpty(value))
        {
            // A missing row or a failed query returns the key itself. That key is non-empty, so it
            // is cached like a real translation and the pair is not queried again for this
            // instance's lifetime.
            _cache.TryAdd(cacheKey, value);
        }

        return value;
    }

    private string FetchTranslationFromDatabase(string key, string cultureName)
    {
        try
        {
            var task = DB.Default.Find<Translations>()
                .Match(t => t.Key == key && t.LanguageCode == cultureName)
                .ExecuteSingleAsync();

            // Blocks the calling thread until the query completes.
            var translation = task.GetAwaiter().GetResult();
            return translation?.Value ?? key; // Return key if translation not found
        }
        catch
        {
            return key; // Fallback to key if error occurs
        }
    }
}
