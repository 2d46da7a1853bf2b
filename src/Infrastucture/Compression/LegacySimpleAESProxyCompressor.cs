/*
 * Writes new values with SimpleAESCompressor and reads both current and old ones: Decompress tries
 * the AES digit format first and, on any exception, passes the same text to
 * LegacyEncryptionCompressor, whose own failure propagates to the caller.
 */
using System;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Infrastucture.Compression
{
    public class LegacySimpleAESProxyCompressor : ICompressor
    {
        public virtual string Compress(string text)
        {
            return new SimpleAESCompressor().Compress(text);
        }

        public virtual string Decompress(string compressedText)
        {
            try
            {
                return new SimpleAESCompressor().Decompress(compressedText);
            }
            catch (Exception)
            {
                return new LegacyEncryptionCompressor().Decompress(compressedText);
            }
        }
    }
}
