using UnityEngine;

/// <summary>
/// A CSV table kept with a prefab: GetParsedData gives its rows as a List&lt;KapiNode&gt;, each
/// keyed by the header's column names. The text is parsed once, on first use.
/// </summary>
public class ParsedData : MonoBehaviour
{
	public TextAsset m_data;

	private object m_parsed;

	public object GetParsedData()
	{
		if (m_parsed == null)
		{
			m_parsed = CSVParser.LoadCSV(m_data);
		}
		return m_parsed;
	}
}
