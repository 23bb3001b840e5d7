using System;

namespace Vitesse
{
	class StringValidation
	{
		/// <summary>
		/// Removes backslashes and, by default, surrounding whitespace. Null or empty input is
		/// returned as is.
		/// </summary>
		public static string ReplaceInvalidChars(string src, bool trim = true)
		{
			if (String.IsNullOrEmpty(src))
				return src;
			string result = src.Replace("\\", "");
			if (trim)
				result = result.Trim();
			return result;
		}
	}
}
