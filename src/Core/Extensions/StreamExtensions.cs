/*
 * Guesses a stream's text encoding from its byte order mark, reading up to five bytes. When no
 * known mark matches, it falls back to Encoding.Default.
 */
using System.IO;
using System.Text;


// ReSharper disable once CheckNamespace
namespace NewsletterStudio.Core.Extensions
{
    public static class StreamExtensions
    {
        public static Encoding GetTextEncoding(this Stream srcFile)
        {
            Encoding enc = Encoding.Default;
            var bytes = new byte[5];
            srcFile.Read(bytes, 0, 5);
            if (bytes[0] == 0xef && bytes[1] == 0xbb && bytes[2] == 0xbf)
                enc = Encoding.UTF8;
            else if (bytes[0] == 0xfe && bytes[1] == 0xff)
                enc = Encoding.BigEndianUnicode;
            else if (bytes[0] == 0xff && bytes[1] == 0xfe)
                enc = Encoding.Unicode;
            else if (bytes[0] == 0 && bytes[1] == 0 && bytes[2] == 0xfe && bytes[3] == 0xff)
                enc = new UTF32Encoding(true, true);
            else if (bytes[0] == 0x2b && bytes[1] == 0x2f && bytes[2] == 0x76)
                enc = Encoding.UTF7;
            // Rewinds to position 0 even if the stream did not start there, so callers read the
            // mark as well; the stream must be seekable.
            srcFile.Seek(0, SeekOrigin.Begin);
            return enc;
        }
    }
}
