namespace App.Core
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	/// <summary>
	/// Checksums and hashes of text and streams.
	/// </summary>
	public static class Checksum
	{
		/// <summary>
		/// CRC-32 (the zip polynomial, reflected 0xEDB88320) of the UTF-8 bytes of text. "123456789"
		/// gives 3421780262 (0xCBF43926).
		/// </summary>
		public static uint A(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (0 != (crc & 1u)) ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			return ~crc;
		}

		/// <summary>
		/// SHA-1 of the stream from its current position to the end, as 40 uppercase hex digits.
		/// </summary>
		public static string A(Stream stream)
		{
			using (SHA1 sha = SHA1.Create())
			{
				return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
			}
		}

		/// <summary>
		/// True when the two hash strings are equal, ignoring case. Two nulls match; null and a
		/// value do not.
		/// </summary>
		public static bool A(string hash, string expected)
		{
			return string.Equals(hash, expected, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// MD5 of the whole stream content, as 32 uppercase hex digits. A seekable stream is read
		/// from position 0 and left at its end.
		/// </summary>
		public static string Compute(Stream stream)
		{
			if (stream.CanSeek)
			{
				stream.Position = 0L;
			}
			using (MemoryStream content = new MemoryStream())
			{
				stream.CopyTo(content);
				return Networking.Md5Hasher.ComputeHashHex(content.ToArray());
			}
		}

		/// <summary>
		/// HMAC-SHA1 keyed with the UTF-8 bytes of secret. The caller disposes it.
		/// </summary>
		public static HMACSHA1 CreateHmac(string secret)
		{
			return new HMACSHA1(Encoding.UTF8.GetBytes(secret));
		}
	}
}
