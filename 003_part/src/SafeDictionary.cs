using System.Collections.Generic;

/// <summary>
/// A dictionary whose indexer gives the value type's default for a missing key instead of
/// throwing, as SafeHashtable does for strings. It is an IDictionary, so iTween takes it as
/// arguments.
/// </summary>
public class SafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
	public new TValue this[TKey key]
	{
		get
		{
			TValue value;
			if (TryGetValue(key, out value))
			{
				return value;
			}
			return default(TValue);
		}
		set
		{
			base[key] = value;
		}
	}
}
