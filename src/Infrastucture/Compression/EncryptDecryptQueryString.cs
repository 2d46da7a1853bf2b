/*
 * Decrypts Base64 strings that were encrypted with DES, using a key passed in as text and the
 * 8-byte IV field, which nothing in the class reassigns. Decrypt converts the key to UTF-8 bytes,
 * Base64-decodes the input, pushes it through a DES decryptor into a memory stream and reads the
 * result back as UTF-8. Encrypt runs the same path in reverse, but its attribute turns any call to
 * it into a compile error.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace NewsletterStudio.Infrastucture.Compression
{
	/// <summary>
	/// This is a legacy decryption class. Only use for decryption (not encryption) due to safety issues
	/// </summary>
	public class EncryptDecryptQueryString
	{
		/// <summary>
		/// Replaced by the key bytes of every Decrypt or Encrypt call, so it only ever holds the
		/// last key this instance used.
		/// </summary>
		byte[] key = { };
		byte[] IV = new byte[8];

		[Obsolete("Please use the new SimpleAES-encryption")]
		public string Decrypt(string stringToDecrypt, string sEncryptionKey)
		{
			byte[] inputByteArray = new byte[stringToDecrypt.Length + 1];
			// DES accepts only an 8-byte key, so the key string must encode to exactly 8 UTF-8
			// bytes or CreateDecryptor throws.
			key = Encoding.UTF8.GetBytes(sEncryptionKey);
			inputByteArray = Convert.FromBase64String(stringToDecrypt);
			using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
			using (ICryptoTransform decryptor = des.CreateDecryptor(key, IV))
			using (MemoryStream ms = new MemoryStream())
			using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
			{
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				// Flushing the final block strips the padding. A wrong key or damaged input
				// usually fails here with a CryptographicException, which
				// LegacyEncryptionCompressor catches to try another decoding.
				cs.FlushFinalBlock();
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		/// <summary>
		/// The second argument, true, makes every call site a compile error rather than a warning.
		/// </summary>
		[Obsolete("Please use the new SimpleAES-encryption", true)]
		public string Encrypt(string stringToEncrypt, string SEncryptionKey)
		{
			try
			{
				key = Encoding.UTF8.GetBytes(SEncryptionKey);
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] inputByteArray = Encoding.UTF8.GetBytes(stringToEncrypt);
				MemoryStream ms = new MemoryStream();
				CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, IV), CryptoStreamMode.Write);
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				cs.FlushFinalBlock();
				return Convert.ToBase64String(ms.ToArray());
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
	}
}
