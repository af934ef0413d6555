// Stand-in for the SmartLocalization library (asset store): SmartCultureInfo, a language the game has texts for.
namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		/// <summary>The code of the language's text asset, e.g. "en", "zh-CHS".</summary>
		public string languageCode;

		public SmartCultureInfo(string languageCode, string englishName, string nativeName, bool isRightToLeft)
		{
			this.languageCode = languageCode;
		}
	}
}
