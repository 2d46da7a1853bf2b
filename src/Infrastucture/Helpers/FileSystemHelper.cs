/*
 * Thin, overridable wrapper over file access. It reads a file as text in its detected encoding,
 * checks whether a file exists, maps a site-relative path to a disk path, and writes text as
 * UTF-8. Writing reports failure as false instead of throwing.
 */
using NewsletterStudio.Core;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Interfaces;
using System;
using System.IO;
using System.Text;
using System.Web;

namespace NewsletterStudio.Infrastucture.Helpers
{
    public class FileSystemHelper : IFileSystemHelper
    {
        public virtual Core.IO.ReadFileResult ReadFileToString(string fullPath)
        {
            FileStream fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read);
            // The encoding is detected on the open stream before any text is read. The same
            // encoding is used by the reader and returned in the result.
            var encoding = fileStream.GetTextEncoding();

            StreamReader sr = new StreamReader(fileStream, encoding);
            string content = sr.ReadToEnd();
            sr.Close();
            fileStream.Close();

            return new Core.IO.ReadFileResult { Content = content, Encoding = encoding};
        }

        public virtual bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public virtual string ServerMapPath(string path)
        {
            // Needs a current HTTP request, because HttpContext.Current is null outside one.
            return System.Web.HttpContext.Current.Server.MapPath(path);
        }

        public virtual bool WriteToFile(string filepath, string content)
        {
            try
            {
                // Replaces any existing file. Any exception, such as a missing folder or denied
                // access, is swallowed and reported only as false.
                System.IO.File.WriteAllText(filepath, content, System.Text.Encoding.UTF8);
                return true;
            } catch(Exception)
            {
                return false;
            }
        }
    }
}
