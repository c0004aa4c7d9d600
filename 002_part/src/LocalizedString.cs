using System;

/// <summary>
/// Display text with its untranslated key. m_string is the key (and the English text); the
/// string conversion gives the text for the current language, which SetString can replace.
/// </summary>
[Serializable]
public class LocalizedString
{
	public string m_string;
	private string m_text;

	public LocalizedString( )
	{
	}

	public LocalizedString( string englishText )
	{
		m_string = englishText;
	}

	public void SetString( string text )
	{
		m_text = text;
	}

	// The text SetString gave for the current language, else the English text.
	public override string ToString( )
	{
		return m_text ?? m_string;
	}

	public static implicit operator string( LocalizedString s )
	{
		return s == null ? null : s.ToString( );
	}
}
