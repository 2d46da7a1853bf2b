/*
 * Turns text into a compact string and back; the tracking pages decompress query values with it.
 */
namespace NewsletterStudio.Core.Interfaces
{
    public interface ICompressor
    {
        string Compress(string text);
        string Decompress(string compressedText);
    }
}
