/*
 * Puts a read cache in front of another ISkinRepository. GetAll answers from an instance field
 * when it is set. Otherwise it uses the shared cache from GlobalFactory.Current.Cache, and on a
 * miss it loads the list from the wrapped repository and stores it. Save and Remove clear both
 * levels before delegating, so the next read reloads.
 */
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Core;
using NewsletterStudio.Core.Interfaces;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Data
{
    public class CachedFolderSkinRepository : ISkinRepository
    {
        /// <summary>
        /// There are two keys because the wrapped repository returns different lists for
        /// includeContent true and false. ResetAllCaches removes both together.
        /// </summary>
        public static readonly string CachedWithCountentCacheKey = "ns_skinsCachedAListWithContent";
        public static readonly string CachedWithoutCountentCacheKey = "ns_skinsCachedAListWithoutContent";

		private ISkinRepository _repository;
        private IList<Skin> _cachedAllWithContent;
        private IList<Skin> _cachedAllWithoutContent;
		private ICache _cache;

		public CachedFolderSkinRepository(ISkinRepository repository)
        {
            _repository = repository;
			_cache = GlobalFactory.Current.Cache;
        }

		public IList<Skin> GetAll(bool includeContent)
		{
			if (includeContent)
			{
				if (_cachedAllWithContent == null)
				{
					object cachedObject = _cache.Get(CachedWithCountentCacheKey);
					if (cachedObject == null)
					{
						IList<Skin> objectToCache = _repository.GetAll(true);
						_cache.Set(CachedWithCountentCacheKey, objectToCache);
						return objectToCache;
					}
					return (IList<Skin>)cachedObject;
				}
				return _cachedAllWithContent;
			}
			if (_cachedAllWithoutContent == null)
			{
				object cachedObject = _cache.Get(CachedWithoutCountentCacheKey);
				if (cachedObject == null)
				{
					IList<Skin> objectToCache = _repository.GetAll(false);
					_cache.Set(CachedWithoutCountentCacheKey, objectToCache);
					return objectToCache;
				}
				return (IList<Skin>)cachedObject;
			}
			return _cachedAllWithoutContent;
		}

        public bool Save(Skin obj)
        {
            // The caches are cleared before the write, so they are empty even when the wrapped
            // Save throws.
            ResetAllCaches();
            return _repository.Save(obj);
        }

        public bool Remove(string alias)
        {
            ResetAllCaches();
            return _repository.Remove(alias);
        }

        public Skin GetByAlias(string alias)
        {
			// Searches the list with content. First throws InvalidOperationException when no skin
			// has exactly this alias.
			return GetAll(true).First(x => x.Alias == alias);
        }

		public void ResetAllCaches()
		{
			_cachedAllWithContent = null;
			_cache.Remove(CachedWithCountentCacheKey);
			_cachedAllWithoutContent = null;
			_cache.Remove(CachedWithoutCountentCacheKey);
		}
    }
}
