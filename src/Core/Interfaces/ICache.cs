/*
 * Key-value cache contract; values are plain objects, so callers cast.
 */
namespace NewsletterStudio.Core.Interfaces
{
    public interface ICache
    {
        object Get(string cacheKey);

        void Set(string cacheKey, object value);

        void Remove(string cacheKey);
    }
}
