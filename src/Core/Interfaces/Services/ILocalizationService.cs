/*
 * Contract for looking up localized strings by key or as a whole dictionary, reloading the current
 * language and clearing a cache.
 */
using System.Collections.Generic;

namespace NewsletterStudio.Core.Interfaces.Services
{
    public interface ILocalizationService
    {        
        string Get(string key);

        Dictionary<string, string> GetAll();

        Dictionary<string, string> LoadCurrentLanguageFromServer();

        void ClearCache();
    }   
}
