/*
 * A single shared translation lookup for bindings. The indexer takes keys of the form
 * "BaseName.Name" and asks the manager registered under that base name for the name in the current
 * UI culture, falling back to the whole key. Setting Language switches the thread cultures and
 * refreshes all bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Text;

namespace Contracts.Extensions;

public class TranslationSource : INotifyPropertyChanged
{
    public string this[string key]
    {
        get
        {
            var tuple = SplitName(key);
            string result = null;

            if (resourceManagerDictionary.ContainsKey(tuple.Item1))
                result = resourceManagerDictionary[tuple.Item1].GetString(tuple.Item2, System.Threading.Thread.CurrentThread.CurrentUICulture);

            return result != null ? result : key;
        }
    }

    public static TranslationSource Instance { get; } = new TranslationSource();

    public void AddResourceManager(ResourceManager resourceManager)
    {
        // The first manager registered for a base name is kept; later ones with the same base name
        // are ignored.
        if (!resourceManagerDictionary.ContainsKey(resourceManager.BaseName))
        {
            resourceManagerDictionary.Add(resourceManager.BaseName, resourceManager);
        }
    }

    public static Tuple<string, string> SplitName(string local)
    {
        int lastDot = local.LastIndexOf(".", StringComparison.Ordinal);
        // Example: "App.Strings.Save" splits into "App.Strings" and "Save". A key without a dot
        // gives index -1, and the range then throws.
        return new Tuple<string, string>(local[..lastDot], local[(lastDot + 1)..]);
    }

    private readonly Dictionary<string, ResourceManager> resourceManagerDictionary = new();

    private string language = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;

    public string Language
    {
        get => language;
        set
        {
            if (value != null)
            {
                language = value;
                var cultureInfo = new System.Globalization.CultureInfo(value);
                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                // An empty property name tells WPF that all properties changed, so every indexer
                // binding reads its value again.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
