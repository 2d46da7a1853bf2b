/*
 * File access contract: read a file, check that it exists, map a server path, and write with a
 * success flag.
 */
using NewsletterStudio.Core.IO;

namespace NewsletterStudio.Core.Interfaces
{
    public interface IFileSystemHelper
    {
        ReadFileResult ReadFileToString(string fullPath);
        bool FileExists(string path);
        string ServerMapPath(string path);
        bool WriteToFile(string filepath, string content);
    }
}
