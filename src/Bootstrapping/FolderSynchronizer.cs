/*
 * Copies one folder tree, given as application-relative paths, onto another and creates missing
 * folders. Synchronize maps both paths. DirectoryCopy then copies the files and, if asked,
 * recurses into subfolders. Any failure is written to the Umbraco log and not rethrown, so the
 * caller carries on.
 */
using System;
using System.IO;
using System.Web;
using Umbraco.Core.IO;
using umbraco.BusinessLogic;

namespace NewsletterStudio.Bootstrapping
{
    public class FolderSynchronizer
    {
        public void Synchronize(String sourceFolder, String destinationFolder, bool copySubDirs=true, bool overwrite=true)
        {
            try
            {
                DirectoryCopy(MapPath(sourceFolder), MapPath(destinationFolder), copySubDirs, overwrite);
            }
            catch (Exception ex)
            {
                // Only the message and stack trace are logged, and files copied before the failure
                // stay in place.
                Log.Add(LogTypes.Error, 0, ex.Message + ex.StackTrace);
            }
        }

        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, bool overwriteFiles=true)
        {
            // Get the subdirectories for the specified directory.
            var dir = new DirectoryInfo(sourceDirName);
            var dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            var files = dir.GetFiles();
            foreach (var file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // With overwrite off, files already at the destination are skipped and their
                // existing copies remain. With overwrite on, every file is replaced.
                if (overwriteFiles || !System.IO.File.Exists(temppath))
                {
                    file.CopyTo(temppath, overwriteFiles);
                }
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                // Each subfolder is mirrored under the same name, and copySubDirs and
                // overwriteFiles pass down unchanged to every level.
                foreach (DirectoryInfo subdir in dirs)
                {
                    var temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs, overwriteFiles);
                }
            }
        }

        /// <summary>
        /// IOHelper resolves ~/ paths against the site root.
        /// </summary>
        private string MapPath(string path)
        {
            return IOHelper.MapPath(path);
        }
    }
}
