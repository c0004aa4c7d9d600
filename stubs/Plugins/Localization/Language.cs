// Stand-in for the localisation library the game used: the program has no localisation data, so the language is English.
public static class Language
{
	public static LanguageCode CurrentLanguage()
	{
		return( LanguageCode.EN );
	}
}
