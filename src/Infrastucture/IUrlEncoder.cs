/*
 * Contract for encoding a string for use in URLs and decoding it back.
 */
using System.IO.Compression;
using System.Web;

namespace NewsletterStudio.Infrastucture
{
    public interface IUrlEncoder
    {
        string Encode(string str);

        string Decode(string str);
    }
}
