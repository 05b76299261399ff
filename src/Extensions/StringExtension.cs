using System.Linq;
using System.Text;

namespace BRIREVAN.Extensions
{
	public static class StringExtension
	{
		/// <summary>
		/// CRC-32 (the zip polynomial) of the text's UTF-8 bytes, as a checksum two copies of the
		/// same JSON agree on.
		/// </summary>
		public static int CRC(this string text)
		{
			uint crc = 0xFFFFFFFF;
			foreach (var b in Encoding.UTF8.GetBytes(text))
			{
				crc ^= b;
				for (var i = 0; i < 8; i++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return unchecked((int)~crc);
		}

		/// <summary>
		/// The first length characters of the text; a shorter text, or null, is returned as it is.
		/// </summary>
		public static string Truncate(this string text, int length)
		{
			if (text == null || text.Length <= length)
			{
				return text;
			}
			return text.Substring(0, length);
		}

		/// <summary>
		/// The text without its empty and whitespace-only lines.
		/// </summary>
		public static string StripBlankLines(this string text)
		{
			var lines = text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim().Length > 0);
			return string.Join("\n", lines);
		}
	}
}
