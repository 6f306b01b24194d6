/*
 * Turns text into Base64 Rijndael CBC ciphertext with PKCS7 padding and back, using a key derived
 * by Rfc2898DeriveBytes from a passphrase, a fixed salt and 6 iterations. The general encrypt
 * makes a new random passphrase on each call and hides it inside the ciphertext at a third of its
 * length. The general decrypt finds that passphrase by its leading marker and cuts it out before
 * decoding, and the file overloads send a file's text through the same pair. encryptname and
 * decryptname use one fixed passphrase instead, so their output carries no marker. Failures come
 * back as fixed message strings, not exceptions.
 */
namespace Dalritro
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	public class Encryption : IDisposable
	{
		public Encryption()
		{
		}
		/// <summary>
		/// Expects the layout that encrypt produces: Base64 ciphertext holding an 85-character
		/// passphrase that starts at the marker, somewhere after index 0. A marker at index 0 or
		/// none at all gives the failure message. So does any exception, such as one from a string
		/// too short to cut, bad Base64 or bad padding.
		/// </summary>
		private string decrypt(string _text)
		{
			int markerIndex = _text.IndexOf("D6_xSDDM");
			if (markerIndex > 0)
			{
				try
				{
					// 85 is the fixed length of encrypt's passphrase: the 9-character prefix plus
					// 76 Base64 characters for 55 random bytes (19 groups of 3 bytes, 4 characters
					// each).
					string passphrase = _text.Substring(markerIndex, 85);
					// Removing the passphrase leaves plain Base64, which FromBase64String needs.
					_text = _text.Remove(markerIndex, 85);
					string saltText = "SALT_PLACEHOLDER";
					string ivText = "IV_PLACEHOLDER16";
					byte[] ivBytes = System.Text.Encoding.UTF8.GetBytes(ivText);
					byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes(saltText);
					byte[] cipherBytes = Convert.FromBase64String(_text);
					Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(passphrase, saltBytes, 6);
					RijndaelManaged rijndael = new RijndaelManaged();
					rijndael.Padding = PaddingMode.PKCS7;
					// The first 32 derived bytes are the key, the same as in encrypt, because the
					// passphrase, salt and iteration count are the same.
					byte[] keyBytes = deriveBytes.GetBytes(32);
					rijndael.IV = deriveBytes.GetBytes(rijndael.BlockSize / 8);
					rijndael.Key = deriveBytes.GetBytes(rijndael.KeySize / 8);
					rijndael.Mode = CipherMode.CBC;
					ICryptoTransform decryptor = rijndael.CreateDecryptor(keyBytes, ivBytes);
					MemoryStream memoryStream = new MemoryStream(cipherBytes);
					CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
					// PKCS7 plaintext is always shorter than its ciphertext, so a buffer of the
					// ciphertext's length is large enough, and readCount gives the real length.
					byte[] plainBytes = new byte[cipherBytes.Length];
					int readCount = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
					cryptoStream.Close();
					memoryStream.Close();
					return System.Text.Encoding.UTF8.GetString(plainBytes, 0, readCount);
				}
				catch (Exception)
				{
					return "Passphrase cannot be located. String has not been decrypted";
				}
			}
			return "Passphrase cannot be located. String has not been decrypted";
		}
		/// <summary>
		/// When _hasfile is set, _string is a path: the file is read through Common, decoded as
		/// ASCII and decrypted. ASCII covers every character in encrypt's output, which is Base64
		/// plus the marker. Otherwise _string is the ciphertext itself.
		/// </summary>
		public string decrypt(string _string, bool _hasfile)
		{
			if (! _hasfile)
			{
				return decrypt(_string);
			}
			Common common = new Common();
			byte[] fileBytes = common.openFile(_string);
			System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
			string fileText = encoding.GetString(fileBytes);
			// The cast yields null when Common does not implement IDisposable, so Dispose runs
			// only when it does.
			IDisposable disposableCommon = common as IDisposable;
			if (disposableCommon != null)
			{
				disposableCommon.Dispose();
			}
			return decrypt(fileText);
		}
		/// <summary>
		/// Each call draws a new passphrase, so the same text encrypted twice gives different
		/// output even though the salt and IV are fixed.
		/// </summary>
		private string encrypt(string _text)
		{
			try
			{
				byte[] randomBytes = new byte[55];
				rand.GetBytes(randomBytes);
				string passphrase = Convert.ToBase64String(randomBytes);
				// This prefix is the marker that decrypt searches for, and it makes the passphrase
				// 85 characters long.
				passphrase = "D6_xSDDM?" + passphrase;
				string saltText = "SALT_PLACEHOLDER";
				string ivText = "IV_PLACEHOLDER16";
				// The IV text must encode to the block size in bytes, 16 for the default 128-bit
				// block, or CreateEncryptor throws and the failure message is returned.
				byte[] ivBytes = System.Text.Encoding.UTF8.GetBytes(ivText);
				byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes(saltText);
				byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(_text);
				Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(passphrase, saltBytes, 6);
				byte[] keyBytes = deriveBytes.GetBytes(32);
				RijndaelManaged rijndael = new RijndaelManaged();
				rijndael.Padding = PaddingMode.PKCS7;
				rijndael.Mode = CipherMode.CBC;
				ICryptoTransform encryptor = rijndael.CreateEncryptor(keyBytes, ivBytes);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
				cryptoStream.Write(plainBytes, 0, plainBytes.Length);
				cryptoStream.FlushFinalBlock();
				byte[] cipherBytes = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				string cipherText = Convert.ToBase64String(cipherBytes);
				// Example: 16 bytes of ciphertext give 24 Base64 characters, so the passphrase
				// goes in at index 8. Every ciphertext is at least one 16-byte block, so the index
				// is at least 8 and decrypt's test of markerIndex > 0 passes.
				int insertAt = cipherText.Length;
				insertAt = insertAt / 3;
				cipherText = cipherText.Insert(insertAt, passphrase);
				return cipherText;
			}
			catch (Exception)
			{
				return "Text failed to encrypt;";
			}
		}
		/// <summary>
		/// When _hasfile is set, the file at path _string is read, decoded as UTF-8 and encrypted.
		/// The result is passed to saveTextFile under the same path and is also returned.
		/// </summary>
		public string encrypt(string _string, bool _hasfile)
		{
			if (! _hasfile)
			{
				return encrypt(_string);
			}
			Common common = new Common();
			byte[] fileBytes = common.openFile(_string);
			string cipherText = encrypt(System.Text.Encoding.UTF8.GetString(fileBytes));
			common.saveTextFile(_string, cipherText);
			return cipherText;
		}
		/// <summary>
		/// Uses one fixed passphrase with the fixed salt and IV, so the same name always gives the
		/// same Base64 text and nothing is embedded in it; decryptname reverses it.
		/// </summary>
		public string encryptname(string _name)
		{
			string passphrase = "NAME_PASSPHRASE_PLACEHOLDER";
			try
			{
				string saltText = "SALT_PLACEHOLDER";
				string ivText = "IV_PLACEHOLDER16";
				byte[] ivBytes = System.Text.Encoding.UTF8.GetBytes(ivText);
				byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes(saltText);
				byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(_name);
				byte[] keyBytes = new Rfc2898DeriveBytes(passphrase, saltBytes, 6).GetBytes(32);
				RijndaelManaged rijndael = new RijndaelManaged();
				rijndael.Padding = PaddingMode.PKCS7;
				rijndael.Mode = CipherMode.CBC;
				ICryptoTransform encryptor = rijndael.CreateEncryptor(keyBytes, ivBytes);
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
				cryptoStream.Write(plainBytes, 0, plainBytes.Length);
				cryptoStream.FlushFinalBlock();
				byte[] cipherBytes = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				return Convert.ToBase64String(cipherBytes);
			}
			catch (Exception)
			{
				return "Text failed to encrypt;";
			}
		}
		/// <summary>
		/// Reverses encryptname with the same fixed passphrase. Bad Base64, a wrong key or bad
		/// padding gives the failure message.
		/// </summary>
		public string decryptname(string _name)
		{
			string passphrase = "NAME_PASSPHRASE_PLACEHOLDER";
			try
			{
				string saltText = "SALT_PLACEHOLDER";
				string ivText = "IV_PLACEHOLDER16";
				byte[] ivBytes = System.Text.Encoding.UTF8.GetBytes(ivText);
				byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes(saltText);
				byte[] cipherBytes = Convert.FromBase64String(_name);
				Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(passphrase, saltBytes, 6);
				RijndaelManaged rijndael = new RijndaelManaged();
				rijndael.Padding = PaddingMode.PKCS7;
				byte[] keyBytes = deriveBytes.GetBytes(32);
				rijndael.IV = deriveBytes.GetBytes(rijndael.BlockSize / 8);
				rijndael.Key = deriveBytes.GetBytes(rijndael.KeySize / 8);
				rijndael.Mode = CipherMode.CBC;
				ICryptoTransform decryptor = rijndael.CreateDecryptor(keyBytes, ivBytes);
				MemoryStream memoryStream = new MemoryStream(cipherBytes);
				CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
				byte[] plainBytes = new byte[cipherBytes.Length];
				int readCount = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
				cryptoStream.Close();
				memoryStream.Close();
				return System.Text.Encoding.UTF8.GetString(plainBytes, 0, readCount);
			}
			catch (Exception)
			{
				return "Passphrase cannot be located. String has not been decrypted";
			}
		}
		/// <summary>
		/// Holds nothing to release; a derived class can override it.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Shared by every instance; encrypt fills its random passphrase bytes from it.
		/// </summary>
		private static readonly RandomNumberGenerator rand = RandomNumberGenerator.Create();
	}
}
