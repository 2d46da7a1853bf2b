/*
 * Adapts SimpleAES to ICompressor, turning text into the three-digits-per-byte encrypted string
 * and back. Each call builds a fresh SimpleAES, so no transform is shared between calls.
 */
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Infrastucture.Compression
{
    public class SimpleAESCompressor : ICompressor
    {
        public string Compress(string text)
        {
            return new SimpleAES().EncryptToString(text);
        }

        public string Decompress(string compressedText)
        {
            return new SimpleAES().DecryptString(compressedText);
        }
    }
}
