/*
 * Plays a short fade on a panel's chef sprite and texts. OnPanelEnable spawns an effect and fades
 * everything to white in 0.1 s. The chef fade's completion calls FadeUpFinished, which fades
 * everything toward m_fadeDownColor over m_fadeTime after m_fadeDownDelay. Dismiss closes the
 * panel through the parent's UIPanelManager.
 */
using UnityEngine;

public class PerfectChopClosePanel : MonoBehaviour
{
    public float m_fadeTime;
    public float m_fadeDownDelay;
    public PackedSprite m_chefSprite;
    public SpriteText[] m_perfectTexts;
    public Color m_fadeDownColor;
    public GameObject m_fadeUpFXPrefab;

	// Use this for initialization
	void Start ()
    {
	}
    void OnEnable()
    {
    }
    public void OnPanelEnable()
    {
        FadeUp();
    }

    // Update is called once per frame
	void Update ()
    {
	}

    public void Dismiss()
    {
        transform.parent.GetComponent<UIPanelManager>().Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
    }

    void FadeUpFinished(EZAnimation anim)
    {
        FadeDown();
    }

    public void FadeDown()
    {
        foreach (SpriteText t in m_perfectTexts)
        {
            FadeText.Do(t, EZAnimation.ANIM_MODE.To, m_fadeDownColor,
                true, EZAnimation.linear, m_fadeTime, m_fadeDownDelay);
        }

        FadeSprite.Do(m_chefSprite, EZAnimation.ANIM_MODE.To, m_fadeDownColor,
                      EZAnimation.linear, m_fadeTime, m_fadeDownDelay);

    }

    public void FadeUp()
    {
        FXEffect();

        foreach (SpriteText t in m_perfectTexts)
        {
            FadeText.Do(t, EZAnimation.ANIM_MODE.To, Color.white,
                        true, EZAnimation.linear, 0.1f);
        }
        // Only the chef fade carries the completion callback, so the fade down starts once and not
        // once per text.
        FadeSprite.Do(m_chefSprite, EZAnimation.ANIM_MODE.To, Color.white,
                    EZAnimation.linear, 0.1f, 0f, null, FadeUpFinished);
    }

    public void FXEffect()
    {
        // The effect is spawned only when there is more than one text; it is parented to the first
        // text and placed at local z -5.
        if (m_perfectTexts.Length > 1)
        {
            GameObject a = Instantiate(m_fadeUpFXPrefab) as GameObject;
            a.transform.parent = m_perfectTexts[0].transform;
            a.transform.localPosition = new Vector3(0f,0f,-5f);
        }
    }
}
