/*
 * Fills a scroll list with one row per achievement from JALVANEXAchievements.GetAchievements(),
 * skipping any entry whose Name is null. When the list is empty it instantiates a row from the
 * prefab for each one, writes the name, description and reward text, and adds the row. When rows
 * already exist it reuses them by index and updates only the progress text, the progress bar and
 * the colours. The fill runs from both OnEnable and Start, and the bar changes are applied two
 * frames later by small coroutines.
 */
using UnityEngine;
using System.Collections;

public class UIAchievementList : MonoBehaviour 
{
	public UIScrollList m_scrollList;
	public GameObject m_achievementPrefab;
	
	public Color m_greyColor;
	public Color m_headlineColor;
	public Color m_textColor;
	
	private LocalizedString m_valueString = new LocalizedString("{0}/{1}");
	private LocalizedString m_scoreString = new LocalizedString("(Bonus Score +{0})");
	
	private void OnEnable()
	{
		StartCoroutine(FillAchievementList());
	}
	
	void Start () 
	{
		StartCoroutine(FillAchievementList());
	}
	
	public IEnumerator RefreshProgBars(UIProgressBar bar, float val)
	{
		// The value is written two frames after the call, which is after RepositionItems has run
		// one frame after a fresh fill.
		yield return null;
		yield return null;
		bar.Value = val;
	}
	
	public IEnumerator TurnOffBar(UIProgressBar bar)
	{
		yield return null;
		yield return null;
		bar.gameObject.SetActiveRecursively(false);
	}
	
	public IEnumerator FillAchievementList()
	{
		
		var achivements = JALVANEXAchievements.GetAchievements();
		// An empty list means the rows must be built. Otherwise each row is reused in achievement
		// order, so that order must stay the same between fills.
		bool bFreshFill = m_scrollList.Count == 0;
		int idx = 0;
		foreach (var ach in achivements)
		{
            if (ach.Name == null)
            {
                continue;
            }
			// idx advances only for achievements with a name, so reused rows line up with the same
			// entries that were skipped on the first fill.
			GameObject go = bFreshFill ? Instantiate( m_achievementPrefab ) as GameObject : m_scrollList.GetItem( idx++ ).gameObject;
			
			SpriteText nameText = go.transform.FindChild("nameText").GetComponent<SpriteText>();
			SpriteText descText = go.transform.FindChild("descText").GetComponent<SpriteText>();
			SpriteText valueText = go.transform.FindChild("valueText").GetComponent<SpriteText>();
			SpriteText pointText = go.transform.FindChild("pointText").GetComponent<SpriteText>();
			PackedSprite iconImage = go.transform.FindChild("iconImage").GetComponent<PackedSprite>();
			UIProgressBar progBar = go.transform.FindChild("progBar").GetComponent<UIProgressBar>();
			
			// The shown value is capped at the target. For example, current 7 and needed 5 gives
			// "5/5".
			valueText.Text = JALVANEXMiscTools.StringFormat( m_valueString, 
				Mathf.Clamp(ach.GetCurrentVal(), 0, ach.GetNeededVal()),
				ach.GetNeededVal());


			if ( bFreshFill )
			{
				pointText.Text =  JALVANEXMiscTools.StringFormat( m_scoreString, ach.GetReward().ToString() );
				nameText.Text = ach.Name;
				descText.Text = ach.Desc;
			}
            
			// A target of 0 or 1 is a one-step achievement, so the bar is hidden and the count
			// text cleared.
			if (ach.GetNeededVal()<=1)
			{
				StartCoroutine(TurnOffBar(progBar));
				valueText.Text=string.Empty;
			}
			else
			{
				StartCoroutine(RefreshProgBars(progBar, ach.GetPercentComplete()));	
			}
			
			if (ach.IsUnlocked())
			{
				nameText.SetColor(m_headlineColor);
				pointText.SetColor(m_headlineColor);
				descText.SetColor(m_textColor);
				valueText.SetColor(m_textColor);
				iconImage.PlayAnim("AchivementAnimation",ach.m_iconID);
			}
			else
			{
				nameText.SetColor(m_greyColor);
				pointText.SetColor(m_greyColor);
				descText.SetColor(m_greyColor);
				valueText.SetColor(m_greyColor);
				iconImage.PlayAnim("AchivementAnimation",0);
			}
			
			if ( bFreshFill )
			{
				m_scrollList.AddItem( go );
			}
		}
		// Positioning happens only after rows were added, and the reposition runs one frame later.
		if ( bFreshFill )
		{
			m_scrollList.PositionItems();
			yield return null;
			m_scrollList.RepositionItems();
		}
	}
}
