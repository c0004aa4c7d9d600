/*
 * Shows the PlayHaven badge count on a sprite text, and hides the whole view when
 * MenuJALVANEXGames reports its own games.
 */
using UnityEngine;
using PlayHaven;

public class PlayHavenNotifierView : MonoBehaviour
{
	public const string kStoreDataKey = "PHNotify";
	
	private SpriteText m_countText;
	public string Placement = "more_games";
	
	private string lastValue = "UNSET";
	
    // Use this for initialization
    void Start()
    {
		m_countText = GetComponentInChildren<SpriteText>();
		m_countText.Text = "1";
		lastValue = "1";
    }

	public void Update()
	{
		if(MenuJALVANEXGames.ms_bHasJALVANEXGames)
		{
			gameObject.SetActiveRecursively(false);
			return;
		}
		
		if(PlayHavenManager.instance != null)
		{
			string newValue = PlayHavenManager.instance.Badge;
			
			// The text is rewritten only when the badge changes; a null or empty badge shows "1",
			// the same as the start value.
			if(newValue != lastValue)
			{
				lastValue = newValue;
				
				if(newValue != null && newValue.Length > 0)
				{
					m_countText.Text = newValue;
				}
				else
				{
					m_countText.Text = "1";
				}
			}
		}
	}
}
