/*
 * Converts strings to Base64 DES ciphertext and back. Both directions use the UTF-8 bytes of two
 * fixed constants as the key and IV. Encrypt pushes the UTF-8 bytes of the text through an
 * encryptor stream into memory and then Base64-encodes the result. Decrypt undoes those steps in
 * reverse order.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Solvenex {
	public class EncryptionUtils
	{
		public const string encryptKey = "KEY_HERE";

		public const string encryptIV = "IV__HERE";

		public static string Encrypt( string str)
		{
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();

			// DES accepts only an 8-byte key and IV. If these byte arrays have any other length,
			// CreateEncryptor throws.
			byte[] key = Encoding.UTF8.GetBytes(encryptKey);
			byte[] iv = Encoding.UTF8.GetBytes(encryptIV);
			byte[] inputByteArray = Encoding.UTF8.GetBytes(str);
			MemoryStream ms = new MemoryStream();

			var cs = new CryptoStream(ms, descsp.CreateEncryptor(key, iv), CryptoStreamMode.Write);

			cs.Write(inputByteArray, 0, inputByteArray.Length);
			// FlushFinalBlock writes the padded last block. Reading the MemoryStream before this
			// call would leave out the tail of the ciphertext.
			cs.FlushFinalBlock();

			var retStr = Convert.ToBase64String(ms.ToArray());

			cs.Close();
			ms.Close();

			return retStr;
		}

		public static string Decrypt(string str)
		{
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();

			byte[] key = Encoding.UTF8.GetBytes(encryptKey);
			byte[] iv = Encoding.UTF8.GetBytes(encryptIV);

			// Input that is not valid Base64 throws FormatException here. A wrong key or damaged
			// data can throw CryptographicException at FlushFinalBlock.
			byte[] inputByteArray = Convert.FromBase64String(str);

			MemoryStream ms = new MemoryStream();
			var cs = new CryptoStream(ms, descsp.CreateDecryptor(key, iv), CryptoStreamMode.Write);

			cs.Write(inputByteArray, 0, inputByteArray.Length);
			cs.FlushFinalBlock();

			var retStr =  Encoding.UTF8.GetString(ms.ToArray());

			cs.Close();
			ms.Close();

			return retStr;
		}

	}
}
