/*
 * Supplies translations: LoadTranslations builds a new dictionary holding one fixed entry and
 * returns it, whatever language code is passed.
 */
using Contracts.Controllers;
using Contracts.Services;
using System.Collections.Generic;

namespace TranslationService.Services
{
    public class TranslationService : ITranslationService
    {
        private readonly IController appController;

        public TranslationService(IController appController)
        {
            this.appController = appController;
        }


        /// <summary>
        /// Each call returns a fresh dictionary, so a caller can change its copy without affecting
        /// later calls.
        /// </summary>
        public Dictionary<string, string> LoadTranslations(string languageCode)
        {
            var result = new Dictionary<string, string>();
            result.Add("Anmelden", "Anmelden1");
            return result; 
        }


    }
}
