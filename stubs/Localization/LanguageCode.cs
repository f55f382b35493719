// Stand-in for the localisation plug-in's LanguageCode (language ids; only English is used).
public enum LanguageCode
{
	EN
}
