using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Vitesse.Lib
{
	/// <summary>
	/// Makes names ASCII for files written with ASCII encoding: accents are dropped, and letters
	/// that have no accent-free decomposition are spelled out.
	/// </summary>
	static class UnicodeToAsciiMap
	{
		private static readonly Dictionary<char, string> letters = new Dictionary<char, string>
		{
			{ 'Æ', "AE" }, { 'æ', "ae" }, { 'Ø', "O" }, { 'ø', "o" }, { 'Œ', "OE" }, { 'œ', "oe" },
			{ 'ß', "ss" }, { 'Đ', "D" }, { 'đ', "d" }, { 'Ł', "L" }, { 'ł', "l" }, { 'Þ', "Th" },
			{ 'þ', "th" }, { 'Ð', "D" }, { 'ð', "d" }, { 'ı', "i" }
		};

		public static string ToAscii(string s)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in s.Normalize(NormalizationForm.FormD))
			{
				if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
					continue;
				string mapped;
				if (letters.TryGetValue(c, out mapped))
					result.Append(mapped);
				else
					result.Append(c);
			}
			return result.ToString();
		}
	}
}
