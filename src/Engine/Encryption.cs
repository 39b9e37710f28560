using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IxlaVel.Gaming.Engine
{
	/// <summary>
	/// AES encryption of text with a key string (the AES key is the SHA-256 of the key string).
	/// The output is Base64 of a random IV followed by the cipher text.
	/// </summary>
	public static class Encryption
	{
		public static string Encrypt(string text, string key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
				aes.GenerateIV();
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
				byte[] output = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(output, 0);
				cipher.CopyTo(output, aes.IV.Length);
				return Convert.ToBase64String(output);
			}
		}

		public static string Decrypt(string text, string key)
		{
			byte[] input = Convert.FromBase64String(text);
			using (Aes aes = Aes.Create())
			{
				aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
				int ivLength = aes.BlockSize / 8;
				byte[] iv = new byte[ivLength];
				Array.Copy(input, iv, ivLength);
				byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(input, ivLength, input.Length - ivLength), iv);
				return Encoding.UTF8.GetString(plain);
			}
		}
	}
}
