using System.Text;

namespace TELDERIA.Server.Helpers
{
	/// <summary>
	/// Строки в байты и обратно в windows-1251 (этот Accept-Charset шлёт MPopCookieProvider): один байт на символ,
	/// поэтому строка, дополненная до кратной 8 длины, даёт целые 8-байтные блоки.
	/// </summary>
	public static class EncodingExtensions
	{
		private static readonly Encoding Encoding1251 = CodePagesEncodingProvider.Instance.GetEncoding(1251);

		public static byte[] ToBytes(this string str)
		{
			return Encoding1251.GetBytes(str);
		}

		public static string GetString(this byte[] data, uint index, uint count)
		{
			return Encoding1251.GetString(data, (int)index, (int)count);
		}
	}
}
