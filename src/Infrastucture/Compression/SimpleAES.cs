/*
 * Encrypts text with Rijndael and turns the cipher bytes into a string of decimal digits, three
 * per byte, so it can travel in a URL; the reverse path turns the digits back into bytes and
 * decrypts them. The constructor builds one encryptor and one decryptor from the Key and Vector
 * fields, and every Encrypt and Decrypt call on the instance reuses those transforms.
 * EncryptToString chains Encrypt with ByteArrToString, and DecryptString chains StrToByteArray
 * with Decrypt, so a digit string written by one instance can be read by another instance built
 * the same way.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NewsletterStudio.Infrastucture.Compression
{
    /// <summary>
    /// SimpleAES 
    /// </summary>
    public class SimpleAES
    {
        #region Private Members
        /// <summary>
        /// 32 bytes selects a 256-bit Rijndael key; the same array feeds both transforms, so both
        /// directions share it.
        /// </summary>
        private readonly byte[] Key = new byte[32];
        /// <summary>
        /// 16 bytes matches the 128-bit block size that RijndaelManaged uses by default.
        /// </summary>
        private readonly byte[] Vector = new byte[16];
        private readonly ICryptoTransform EncryptorTransform;
        private readonly ICryptoTransform DecryptorTransform;
        private readonly UTF8Encoding UTFEncoder;
        #endregion

        /// <summary>
        /// The transforms are created once here and shared by all calls on this instance;
        /// RijndaelManaged defaults to CBC mode with PKCS7 padding.
        /// </summary>
        public SimpleAES()
        {
            //This is our encryption method
            RijndaelManaged rm = new RijndaelManaged();

            //Create an encryptor and a decryptor using our encryption method, key, and vector.
            EncryptorTransform = rm.CreateEncryptor(this.Key, this.Vector);
            DecryptorTransform = rm.CreateDecryptor(this.Key, this.Vector);

            //Used to translate bytes to text and vice versa
            UTFEncoder = new System.Text.UTF8Encoding();
        }

        /// -------------- Two Utility Methods (not used but may be useful) -----------
        /// Generates an encryption key.
        static public byte[] GenerateEncryptionKey()
        {
            //Generate a Key.
            RijndaelManaged rm = new RijndaelManaged();
            // Fills the key with random bytes; with the default 256-bit key size the array is 32
            // bytes, the same length as the Key field.
            rm.GenerateKey();
            return rm.Key;
        }

        /// Generates a unique encryption vector
        static public byte[] GenerateEncryptionVector()
        {
            //Generate a Vector
            RijndaelManaged rm = new RijndaelManaged();
            // A random IV the size of the 16-byte block, the same length as the Vector field.
            rm.GenerateIV();
            return rm.IV;
        }


        /// ----------- The commonly used methods ------------------------------        
        /// Encrypt some text and return a string suitable for passing in a URL.
        public string EncryptToString(string TextValue)
        {
            // Example: a 5-byte text pads to one 16-byte block, which becomes a 48-digit string.
            return ByteArrToString(Encrypt(TextValue));
        }

        /// Encrypt some text and return an encrypted byte array.
        public byte[] Encrypt(string TextValue)
        {
            //Translates our text value into a byte array.
            Byte[] bytes = UTFEncoder.GetBytes(TextValue);

            //Used to stream the data in and out of the CryptoStream.
            MemoryStream memoryStream = new MemoryStream();

            /*
             * We will have to write the unencrypted bytes to the stream,
             * then read the encrypted result back from the stream.
             */
            CryptoStream cs = new CryptoStream(memoryStream, EncryptorTransform, CryptoStreamMode.Write);
            cs.Write(bytes, 0, bytes.Length);
            // Writes the PKCS7 padding, so a text of exactly 16 bytes gains a whole extra block
            // and yields 32 cipher bytes.
            cs.FlushFinalBlock();

            // Rewinds so the cipher bytes can be read from the start. This must happen before
            // cs.Close, which also closes memoryStream.
            memoryStream.Position = 0;
            byte[] encrypted = new byte[memoryStream.Length];
            memoryStream.Read(encrypted, 0, encrypted.Length);

            //Clean up.
            cs.Close();
            memoryStream.Close();

            return encrypted;

        }

        /// The other side: Decryption methods
        public string DecryptString(string EncryptedString)
        {
            // Throws before any decryption if the string is empty, is not a run of three-digit
            // groups, or has a group above 255. These exceptions are what make
            // LegacySimpleAESProxyCompressor fall back to the legacy format.
            return Decrypt(StrToByteArray(EncryptedString));
        }

        /// Decryption when working with byte arrays.    
        public string Decrypt(byte[] EncryptedValue)
        {
            #region Write the encrypted value to the decryption stream
            MemoryStream encryptedStream = new MemoryStream();
            CryptoStream decryptStream = new CryptoStream(encryptedStream, DecryptorTransform, CryptoStreamMode.Write);
            // In write mode the decrypted plaintext is written into encryptedStream, despite its
            // name.
            decryptStream.Write(EncryptedValue, 0, EncryptedValue.Length);
            // Removes the padding; a wrong key or altered cipher text usually throws a
            // CryptographicException here.
            decryptStream.FlushFinalBlock();
            #endregion

            #region Read the decrypted value from the stream.
            // Rewinds so the plaintext can be read from its first byte.
            encryptedStream.Position = 0;
            Byte[] decryptedBytes = new Byte[encryptedStream.Length];
            encryptedStream.Read(decryptedBytes, 0, decryptedBytes.Length);
            encryptedStream.Close();
            #endregion
            // Decodes with UTF-8, the same encoding Encrypt used to turn the text into bytes.
            return UTFEncoder.GetString(decryptedBytes);
        }

        /// Convert a string to a byte array.  NOTE: Normally we'd create a Byte Array from a string using an ASCII encoding.
        // However, this results in character values that cannot be passed in a URL.  So, instead, I just
        // lay out all of the byte values in a long string of numbers (three per - must pad numbers less than 100).
        public byte[] StrToByteArray(string str)
        {
            // Without this check an empty string would fail later, in Substring, with a less
            // telling exception.
            if (str.Length == 0)
                throw new Exception("Invalid string value in StrToByteArray");

            byte val;
            // Assumes the length is a multiple of three. Example: "0650" makes a 1-byte array and
            // parses "065", then Substring(3, 3) throws ArgumentOutOfRangeException because only
            // one character remains.
            byte[] byteArr = new byte[str.Length / 3];
            int i = 0;
            int j = 0;
            do
            {
                // byte.Parse throws FormatException on non-digits and OverflowException on groups
                // such as "300".
                val = byte.Parse(str.Substring(i, 3));
                byteArr[j++] = val;
                i += 3;
            }
            while (i < str.Length);
            return byteArr;
        }

        // Same comment as above.  Normally the conversion would use an ASCII encoding in the other direction.
        public string ByteArrToString(byte[] byteArr)
        {
            // Pads every byte to three digits: [5, 65, 200] becomes "005065200", and an empty
            // array gives "".
            return byteArr.Select(val => val < 10 ? "00" + val : val < 100 ? "0" + val : val.ToString()).Aggregate("", (current, pad) => current + pad);
        }
    }
}
