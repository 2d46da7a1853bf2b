/*
 * Stores and fetches values in the ASP.NET application cache, reached through HttpContext.Current,
 * so every method needs a current request. Entries are shared across requests, not kept per
 * request.
 */
using System.Web;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Infrastucture
{
    public class HttpContextCache : ICache
    {
        public virtual object Get(string cacheKey)
        {
            // Returns null when the key is absent.
            return HttpContext.Current.Cache[cacheKey];
        }

        public virtual void Set(string cacheKey, object value)
        {
            // Setting through the indexer overwrites any existing entry under the same key.
            HttpContext.Current.Cache[cacheKey] = value;
        }

        public virtual void Remove(string cacheKey)
        {
            HttpContext.Current.Cache.Remove(cacheKey);
        }
    }
}
