/*
 * Removes both cached skin lists whenever a file in the skin storage folder is changed, created,
 * deleted or renamed, so the next read rebuilds them. StartWatching must run while
 * HttpContext.Current is set, because it takes the cache and application state from it.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.IO;
using NewsletterStudio.Infrastucture.Data;

namespace NewsletterStudio.Bootstrapping
{
    public class FolderSkinRepositoryFileSystemWatcher
    {
        FileSystemWatcher fsw;
        private Cache _cache;

        public void StartWatching()
        {
			_cache = HttpContext.Current.Cache;
			var path = SkinFolderRepository.SkinsStoragePath;
            // Storing the watcher in application state keeps a reference to it for as long as the
            // application runs.
            HttpContext.Current.Application.Add("watcher", new FileSystemWatcher(path));
            fsw = (FileSystemWatcher)HttpContext.Current.Application["watcher"];
            fsw.EnableRaisingEvents = true;
            // Only files directly in the skin folder are watched.
            fsw.IncludeSubdirectories = false;

            fsw.Changed += new FileSystemEventHandler(fsw_ResetCache);
            fsw.Created += new FileSystemEventHandler(fsw_ResetCache);
            fsw.Deleted += new FileSystemEventHandler(fsw_ResetCache);
            fsw.Renamed += new RenamedEventHandler(fsw_Renamed);
        }

        void fsw_Renamed(object sender, RenamedEventArgs e)
        {
            ResetCache();
        }

        void fsw_ResetCache(object sender, FileSystemEventArgs e)
        {
            ResetCache();
        }

        private void ResetCache()
        {
            // Watcher events arrive on another thread. Any error while removing the entries is
            // swallowed, so the handler never throws.
            try
            {
                _cache.Remove(CachedFolderSkinRepository.CachedWithCountentCacheKey);
                _cache.Remove(CachedFolderSkinRepository.CachedWithoutCountentCacheKey);
            }
            catch (Exception)
            {

            }
        }
    }
}
