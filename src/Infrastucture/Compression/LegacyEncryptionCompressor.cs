/*
 * Reads values written by the old DES scheme and refuses to write new ones. Decompress tries to
 * decrypt the text as given, then after one URL-decode, then after a second URL-decode, so values
 * that went through zero, one or two rounds of URL encoding can all be recovered. When all three
 * attempts fail it logs the last one and throws.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Infrastucture.Compression
{
    public class LegacyEncryptionCompressor : ICompressor
    {

        /// <summary>
        /// Compress always throws, so this type can serve only as a fallback for reading.
        /// </summary>
        public string Compress(string text)
        {
            // Method should never be called, since implementation doesn't exist
            throw new WarningException("Do NOT use the LegacyEncryptionCompressor to compress values. It's only in the code base to decompress values for legacy resons.");
        }

        public string Decompress(string compressedText)
        {
            EncryptDecryptQueryString enddec = new EncryptDecryptQueryString();
            HttpUtilityUrlEncoder encode = new HttpUtilityUrlEncoder();

            try
            {
                // The raw attempt comes first because URL-decoding turns every '+' of Base64 into
                // a space, which would spoil a value that was never URL-encoded.
                return enddec.Decrypt(compressedText, "CHANGEME");
            }
            catch (Exception)
            {
                try
                {
                    // Example: a Base64 '+' encoded twice reads "%252B"; this decode gives "%2B"
                    // and the next one gives "+".
                    compressedText = encode.Decode(compressedText);
                    return enddec.Decrypt(compressedText, "CHANGEME");

                }
                catch (Exception)
                {
                    try
                    {
                        // Decodes the already once-decoded text again, which covers values that
                        // were URL-encoded twice.
                        compressedText = encode.Decode(compressedText);
                        return enddec.Decrypt(compressedText, "CHANGEME");
                    }
                    catch (Exception)
                    {
                        // The logged text is the twice-decoded value, not the original input,
                        // because compressedText has been reassigned.
                        umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Error, 0, String.Format("NewsletterStudio::LegacyEncryptionCompressor: The string {0} could not be encoded to a value. Are you running an Newsletter Studio version lower than 1.4.0? Then you should upgrade, if you are on 1.4.0 or higher this error could be becuse of an old send out that has been opened of clicked that Newsletter Studio was unable to parse. If you see this error on new send outs in Newsletter Studio version 1.4.0 or higher - please contact support.", compressedText));
                    }
                }
            }

            // Reached only after the third attempt fails and the error has been logged; the
            // message also carries the twice-decoded text.
            throw new Exception("NewsletterStudio::LegacyEncryptionCompressor: Could not parse the parameter: " + compressedText);
        }
    }
}
