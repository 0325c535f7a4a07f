using System;
using System.Security.Cryptography;

namespace TELDERIA.Server.Helpers
{
	/// <summary>
	/// Хэши для MPopCookieProvider: MD5 в виде hex-строки (заглавные буквы, вызывающий приводит к нижнему регистру).
	/// </summary>
	public static class HashHelper
	{
		public static string ComputeHash(byte[] data)
		{
			return Convert.ToHexString(MD5.HashData(data));
		}

		/// <summary>
		/// Хэш от hex-строки хэша (MD5 её текста).
		/// </summary>
		public static string ConvertHash(string hash)
		{
			return ComputeHash(hash.ToBytes());
		}
	}
}
