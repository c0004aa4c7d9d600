// Stand-in for the localisation library the game used: language codes.
public enum LanguageCode
{
	EN,
	// Lower-case spelling used by some callers; the same language
	en = EN,
}
