using System;

namespace Vitesse
{
	class StringValidation
	{
		/// <summary>
		/// Removes backslashes, or puts a space in their place with insertSpaces, and by default
		/// surrounding whitespace. Null or empty input is returned as is.
		/// </summary>
		public static string ReplaceInvalidChars(string src, bool trim = true, bool insertSpaces = false)
		{
			if (String.IsNullOrEmpty(src))
				return src;
			string result = src.Replace("\\", insertSpaces ? " " : "");
			if (trim)
				result = result.Trim();
			return result;
		}
	}
}
