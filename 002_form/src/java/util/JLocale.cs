/*
 * Java-style locale values. Construction forces the language to lower case and the country to
 * upper case, so equality and hashing compare normalized codes.
 */
using System.Globalization;

namespace java.util
{
	/// <summary>
	/// java.util.Locale: a language code and a country code.
	/// </summary>
	public class JLocale
	{
		public static readonly JLocale JAPAN = new JLocale("ja", "JP");
		public static readonly JLocale JAPANESE = new JLocale("ja", "");

		private readonly string language_;
		private readonly string country_;

		public JLocale(string language, string country)
		{
			language_ = language.ToLowerInvariant();
			country_ = country.ToUpperInvariant();
		}

		/// <summary>
		/// The locale of the running process, from its current culture.
		/// </summary>
		public static JLocale GetDefault()
		{
			CultureInfo ci = CultureInfo.CurrentCulture;
			// The country is the last hyphen-separated part of the culture name, so "ja-JP" gives
			// JP. The invariant culture's empty name gives no country, and its two-letter code
			// "iv" is replaced with "en".
			string[] parts = ci.Name.Split('-');
			string lang = ci.TwoLetterISOLanguageName;
			if (lang == "iv") lang = "en";
			string country = (parts.Length > 1) ? parts[parts.Length - 1] : "";
			return new JLocale(lang, country);
		}

		public string GetLanguage()
		{
			return language_;
		}

		public string GetCountry()
		{
			return country_;
		}

		public override string ToString()
		{
			return (country_.Length == 0) ? language_ : language_ + "_" + country_;
		}

		public override bool Equals(object obj)
		{
			JLocale other = obj as JLocale;
			return other != null && other.language_ == language_ && other.country_ == country_;
		}

		public override int GetHashCode()
		{
			// Hashing the "lang_COUNTRY" text gives equal locales equal hashes, matching Equals.
			return ToString().GetHashCode();
		}
	}
}
