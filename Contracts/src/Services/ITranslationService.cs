/*
 * Loads a string-to-string translation dictionary for one language code.
 */
using System.Collections.Generic;

namespace Contracts.Services
{
    public interface ITranslationService
    {
        Dictionary<string, string> LoadTranslations(string languageCode);
    }
}
