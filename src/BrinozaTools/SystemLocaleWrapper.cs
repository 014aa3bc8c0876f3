using System.Globalization;

namespace BrinozaTools
{
	public static class SystemLocaleWrapper
	{
		/// <summary>
		/// The system's language code, e.g. "en" or "zh".
		/// </summary>
		public static string GetPreferredLocale()
		{
			return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		}
	}
}
