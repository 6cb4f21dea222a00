/*
 * Encrypts and decrypts strings, byte arrays and file streams with AES, using a key and IV derived
 * once in the constructor from a pass key and salt. Every method reuses CachedAesKey and
 * CachedAesIV, so data can only be read back by an instance built from the same pass key and salt.
 * All decryption goes through DecryptStream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Synotec.Mobile.Utils
{
	public class CryptoHelper
	{

		public byte[] CachedAesKey;
		public byte[] CachedAesIV;

		private byte[] _salt = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

		public CryptoHelper(string passKey, string salt = null)
		{
			if (salt != null)
				_salt = Encoding.UTF8.GetBytes(salt);
			// PBKDF2 with 1000 iterations. The two GetBytes calls read consecutive output, so the
			// first 32 bytes become the AES-256 key and the next 16 the IV.
			Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(passKey, _salt, 1000);
			CachedAesKey = kdf.GetBytes(32);
			CachedAesIV = kdf.GetBytes(16);
		}

		public string DecryptString(string encryptedText)
		{
			if (string.IsNullOrEmpty(encryptedText))
				return encryptedText;
			var encryptedBytes = Convert.FromBase64String(encryptedText);
			using (MemoryStream outputStream = new MemoryStream(encryptedBytes))
			{
				// Strings use Encoding.Unicode (UTF-16) and the text-file methods use UTF-8.
				// Ciphertext from EncryptString must therefore be read with DecryptString, not
				// DecryptTextFile.
				return Encoding.Unicode.GetString(DecryptStream(outputStream));
			}
		}

		public string EncryptString(string plainText)
		{
			
			using (SymmetricAlgorithm crypto = Aes.Create())
			{
				using (MemoryStream outputStream = new MemoryStream())
				{
					using (var cryptoStream = new CryptoStream(outputStream, crypto.CreateEncryptor(CachedAesKey, CachedAesIV), CryptoStreamMode.Write))
					{
						byte[] plainTextBytes = Encoding.Unicode.GetBytes(plainText);
						cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
						cryptoStream.FlushFinalBlock();
						return Convert.ToBase64String(outputStream.ToArray());
					}
				}
			}
		}

		public string DecryptTextFile(FileStream encryptedStream)
		{
			return Encoding.UTF8.GetString(DecryptStream(encryptedStream));
		}

		public byte[] DecryptBytesFile(FileStream encryptedStream)
		{
			return DecryptStream(encryptedStream);
		}

		public void EncryptTextFile(string plainText, FileStream outputStream)
		{
			using (SymmetricAlgorithm crypto = Aes.Create())
			{
				// Disposing the CryptoStream also closes outputStream, so the caller's FileStream
				// cannot be used after this call.
				using (var cryptoStream = new CryptoStream(outputStream, 
					crypto.CreateEncryptor(CachedAesKey, CachedAesIV), CryptoStreamMode.Write))
				{
					byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
					cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
					cryptoStream.FlushFinalBlock();
				}
			}
		}

		public void EncryptBytesFile(byte[] plainBytes, FileStream outputStream)
		{
			using (SymmetricAlgorithm crypto = Aes.Create())
			{
				using (var cryptoStream = new CryptoStream(outputStream,
					crypto.CreateEncryptor(CachedAesKey, CachedAesIV), CryptoStreamMode.Write))
				{
					cryptoStream.Write(plainBytes, 0, plainBytes.Length);
					cryptoStream.FlushFinalBlock();
				}
			}
		}

		private byte[] DecryptStream(Stream input)
		{
			using (SymmetricAlgorithm crypto = Aes.Create())
			{
				using (var ms = new MemoryStream())
				{
					using (var cryptoStream = new CryptoStream(ms, crypto.CreateDecryptor(CachedAesKey, CachedAesIV), CryptoStreamMode.Write))
					{
						input.CopyTo(cryptoStream);
						// FlushFinalBlock processes the last block and removes padding. It throws
						// CryptographicException when the key, IV or data don't match.
						cryptoStream.FlushFinalBlock();
						return ms.ToArray();
					}
				}
			}
		}
	}
}
