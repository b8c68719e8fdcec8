using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Decrypts resources written with AES-256-CBC (PKCS7 padding) under a password-derived key.
/// </summary>
public static class CipherHelper
{
	/// <summary>
	/// The AES key is 32 bytes of PBKDF2 (Rfc2898, HMAC-SHA1) over the UTF-8 password followed by
	/// the key bytes, salted with the UTF-8 salt, for the given iterations; the IV is 16 bytes of
	/// PBKDF2 over the vector bytes with the same salt and iterations. The plain bytes are read as
	/// UTF-8. A wrong password, salt, key or vector throws CryptographicException (bad padding) or
	/// gives garbled text.
	/// </summary>
	public static string a(byte[] data, string password, string salt, byte[] key, byte[] vector, int iterations)
	{
		byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
		byte[] secret = new byte[passwordBytes.Length + key.Length];
		passwordBytes.CopyTo(secret, 0);
		key.CopyTo(secret, passwordBytes.Length);
		using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(secret, Encoding.UTF8.GetBytes(salt), iterations, HashAlgorithmName.SHA1))
		using (Rfc2898DeriveBytes deriveVector = new Rfc2898DeriveBytes(vector, Encoding.UTF8.GetBytes(salt), iterations, HashAlgorithmName.SHA1))
		using (Aes aes = Aes.Create())
		{
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = derive.GetBytes(32);
			aes.IV = deriveVector.GetBytes(16);
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			using (MemoryStream input = new MemoryStream(data))
			using (CryptoStream crypto = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
			using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
