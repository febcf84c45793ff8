/*
 * Shortens a string to at most a given number of UTF-8 bytes by whole text elements, so no
 * character or combining sequence is split.
 */
using System.Globalization;
using System.Text;

namespace Generated
{
	public static class Utf8Trimmer
	{
		public static string Trim(string value, int maxBytes)
		{
			if (string.IsNullOrEmpty(value) || Encoding.UTF8.GetByteCount(value) <= maxBytes)
				return value;

			var enumerator = StringInfo.GetTextElementEnumerator(value);

			var sb = new StringBuilder();

			var currentBytes = 0;
			while (enumerator.MoveNext())
			{
				currentBytes += Encoding.UTF8.GetByteCount(enumerator.GetTextElement());

				// Stops at the first element that would overflow, so "aé" with 2 bytes yields "a".
				if (currentBytes > maxBytes)
				{
					break;
				}
				else
				{
					sb.Append(enumerator.GetTextElement());
				}
			}

			return sb.ToString();
		}
	}
}
