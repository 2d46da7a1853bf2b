/*
 * Translates UI keys of the form area_key using a dictionary loaded from the current user's
 * language file, held per instance and in a shared cache under CacheKey. Get looks a key up
 * through GetAll, which fills the dictionary from the cache or, on a miss, from
 * LoadCurrentLanguageFromServer. A key that is not found falls back to Umbraco's own text lookup
 * and then to the key itself.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml;
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.Interfaces.Services;
using Umbraco.Web;

#endregion

namespace NewsletterStudio.Infrastucture.Services
{
    public class LocalizationService : ILocalizationService
    {
        public const string CacheKey = "nsLangDic";

        private Dictionary<string, string> _dic;
        private ICache _cache;


        public LocalizationService()
        {
            _cache = GlobalFactory.Current.Cache;
        }


        public virtual string Get(string key)
        {
            try
            {

                // A missing key gives a default pair with a null Key, which is how the miss is
                // detected.
                var foundValue = GetAll().FirstOrDefault(x => x.Key == key);

                if (string.IsNullOrEmpty(foundValue.Key))
                {
                    // The key is split at underscores into area and key for Umbraco's lookup, so
                    // general_longDateFormat becomes general and longDateFormat. A key with no
                    // underscore makes arr[1] throw, and any exception returns the key unchanged.
                    var arr = key.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                    var umbValue = umbraco.ui.Text(arr[0], arr[1]);
                    return string.IsNullOrEmpty(umbValue) ? key : umbValue;
                }

                return foundValue.Value;
            }
            catch (Exception)
            {
                return key;
            }

        }
        public virtual Dictionary<string, string> GetAll()
        {
            // The instance dictionary is checked first, so ClearCache only affects instances that
            // have not loaded it yet.
            if (_dic == null)
            {
                if (_cache.Get(CacheKey) == null)
                {
                    _dic = LoadCurrentLanguageFromServer();
                    _cache.Set(CacheKey, _dic);
                }
                else
                {
                    _dic = (Dictionary<string, string>)_cache.Get(CacheKey);
                }
            }

            return _dic;
        }

        public virtual Dictionary<string, string> LoadCurrentLanguageFromServer()
        {
            var dic = new Dictionary<string, string>();

            var fileSys = GlobalFactory.Current.FileSystemHelper;
            var xmlDoc = new XmlDocument();
            // With no resolver set, the parser does not fetch external DTDs or entities referenced
            // by the file.
            xmlDoc.XmlResolver = null;
            var lan = GetCurrentLanguage();

            // The user's language file is used when it exists; otherwise en.xml is loaded.
            if (fileSys.FileExists(fileSys.ServerMapPath(FormatLanguageFileUrl(lan))))
                xmlDoc.Load(HttpContext.Current.Server.MapPath("/App_Plugins/NewsletterStudio/Langs/" + lan + ".xml"));
            else
                xmlDoc.Load(HttpContext.Current.Server.MapPath("/App_Plugins/NewsletterStudio/Langs/en.xml"));

            foreach (XmlNode areaNode in xmlDoc.SelectNodes("language/area"))
            {
                var areaName = areaNode.Attributes["alias"].InnerText;
                foreach (XmlNode keyNode in areaNode.SelectNodes("key"))
                {
                    // Entries are keyed by area alias, an underscore, then key alias. A repeated
                    // pair makes Dictionary.Add throw.
                    dic.Add(areaName + "_" + keyNode.Attributes["alias"].InnerText, keyNode.InnerText);
                }
            }

            return dic;
        }

        public virtual void ClearCache()
        {
            _cache.Remove(CacheKey);
        }

        public string GetCurrentLanguage()
        {
            try
            {
                // Any failure while reading the Umbraco user, such as having no current context,
                // falls back to the current culture name.
                return UmbracoContext.Current.UmbracoUser.Language;
            }
            catch (Exception)
            {
                
              return   CultureInfo.CurrentCulture.Name;
            }
           
        }

        public virtual string FormatLanguageFileUrl(string languageName)
        {
            return "/App_Plugins/NewsletterStudio/Langs/" + languageName + ".xml";
        }
    }
}
