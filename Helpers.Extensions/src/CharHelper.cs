namespace Helpers.Extensions
{
	using System.Globalization;

	/// <summary>
	/// Contains helper methods for <see cref="char">characters</see>.
	/// </summary>
	public static class CharHelper
	{
		/// <summary>
		/// Converts the specified character to its HTML equivalent.
		/// </summary>
		/// <param name="character">The character.</param>
		/// <returns>
		/// The HTML equivalent.
		/// </returns>
		public static string ToHtml(this char character)
		{
			// Above 127, the UTF-16 code unit becomes a numeric entity, e.g. 'é' (233) gives
			// "&#233;". Each half of a surrogate pair gets its own entity.
			if (character > 127)
			{
				////any unicode to html
				return string.Format(CultureInfo.CurrentCulture, "&#{0};", (int)character);
			}

			// Numeric entities for > < & " and the backtick, so the result can go inside quoted
			// attributes and element text.
			if (character == 62)
			{
				return "&#62;";
			}

			if (character == 60)
			{
				return "&#60;";
			}

			if (character == 38)
			{
				return "&#38;";
			}

			if (character == 34)
			{
				return "&#34;";
			}

			if (character == 96)
			{
				return "&#96;";
			}

			// A newline becomes a tag, so the output only suits element content.
			if (character == '\n')
			{
				return "</br>";
			}

			return character.ToString();
		}
	}
}
