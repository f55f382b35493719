// Stand-in for the localisation plug-in's Language. The game runs in English, the language its texts are
// written in; Get passes the key's own text through, as there are no translations here.
public static class Language
{
	public static LanguageCode CurrentLanguage()
	{
		return LanguageCode.EN;
	}

	public static string Get(string key)
	{
		return key;
	}
}
