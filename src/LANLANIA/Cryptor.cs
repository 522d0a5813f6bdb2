/*
 * Turns text into Base64 Triple DES ciphertext and back. Both directions build their cipher
 * through GetDes3Provider from the same passphrase, so a string decrypts only under the passphrase
 * that encrypted it.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace LANLANIA
{
	class Cryptor
	{
		internal static String Encrypt(String secretphrase, String original)
		{
			TripleDESCryptoServiceProvider des3 = GetDes3Provider(secretphrase);

			UTF8Encoding ae = new UTF8Encoding();
			byte[] ba = ae.GetBytes(original);
			String enc = Convert.ToBase64String(des3.CreateEncryptor().TransformFinalBlock(ba, 0, ba.Length));

			des3 = null;
			return enc;
		} // Encrypt

		internal static String Decrypt(String secretphrase, String encrypted)
		{
			TripleDESCryptoServiceProvider des3 = GetDes3Provider(secretphrase);

			byte[] ba = Convert.FromBase64String(encrypted);
			// Input that is not valid Base64 makes Convert.FromBase64String throw before any
			// decryption starts.
			String dec = (new UTF8Encoding()).GetString(des3.CreateDecryptor().TransformFinalBlock(ba, 0, ba.Length));

			des3 = null;
			return dec;
		} // Decrypt

		private static TripleDESCryptoServiceProvider GetDes3Provider(String secretphrase)
		{
			// The 16-byte MD5 digest of the passphrase's ASCII bytes is used directly as the key,
			// which Triple DES accepts as a two-part key.
			byte[] byteHash = (new MD5CryptoServiceProvider()).ComputeHash(ASCIIEncoding.ASCII.GetBytes(secretphrase));

			TripleDESCryptoServiceProvider des3 = new TripleDESCryptoServiceProvider();
			des3.Key = byteHash;
			des3.Mode = CipherMode.ECB;

			return des3;
		}
	} // Cryptor
} // LANLANIA
