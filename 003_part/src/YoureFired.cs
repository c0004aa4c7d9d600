/*
 * Counts failures in a run and ends the game once they reach the allowed number, with a
 * last-chance offer that can hold off game over. The static ReportFuckup forwards to the singleton
 * when it exists, and each report sends the new count to the HUD. Start can raise the limit by
 * consuming an extra-lives item.
 */
using UnityEngine;
using System.Collections;

public class YoureFired : MonoSingleton<YoureFired> 
{
    public JALVANEXStoreItem m_extraLivesItem;

    bool m_bOfferedOnce;

    int m_numFuckups;
    public int NumFuckups
    {
        get
        {
            return m_numFuckups;
        }
    }

    public int m_numFuckupsGiven = 3;

    void Start()
    {
        // Check for extra lives
        m_extraLivesItem = m_extraLivesItem.ValidateStoreItem();
        // If the player holds an extra-lives item and the rules allow powerups, one item is
        // consumed and the limit rises by one, for example from 3 to 4.
        if ((m_extraLivesItem.GetConsumableCount() > 0) && GameManager.Instance.m_ruleMgr.IsPowerupsAllowed)
        {
            m_numFuckupsGiven++;
            m_extraLivesItem.Give(-1);

            SushiChop_GameInfo.Achievement_UseExtraLife.SetValue(1);

        }
    }

    public void GiftALife()
    {
        m_numFuckups--;
        GameManager.Instance.m_Hud.GiveALifeBack();
    }


    public void ForceNextFail()
    {
        // Sets the count one short of the limit, so the next report reaches it.
        m_numFuckups = m_numFuckupsGiven - 1;
    }

    private void ReportFuckup_impl()
    {
        m_numFuckups++;

        GameManager gm = GameManager.Instance;

        if (gm.m_Hud != null)
        {
            gm.m_Hud.NotifyFuckedup(m_numFuckups);
        }


        if (m_numFuckups >= m_numFuckupsGiven)
        {
            MenuLastChance lastchance = MonoSingleton<MenuLastChance>.Instance;
            int highscore = Singleton<JALVANEXLeaderboards>.Instance.GetMyHighscore(GameManager.Instance.m_ruleMgr.GetLeaderboardID());
            // The offer needs powerups, no earlier offer in this run, a non-negative minimum that
            // the score meets, and a score less than m_rangeToHS above the high score. Example: a
            // score of 900 against a high score of 1000 gives -100.
            if (GameManager.Instance.m_ruleMgr.IsPowerupsAllowed && !m_bOfferedOnce
                && (lastchance.m_lastChanceMin >= 0) && (gm.Score >= lastchance.m_lastChanceMin) && (gm.Score - highscore) < lastchance.m_rangeToHS)
            {
                m_bOfferedOnce = true;

                // A stored counter spaces out the offers. At 0 the offer is shown and the counter
                // is set to m_lastChanceSkip; otherwise it is decremented and the game ends. With
                // a skip of 2, qualifying losses go: offer, end, end, offer.
                int lastChanceAmount = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["lastchance"].AsInt();
                if (lastChanceAmount == 0)
                {
                    lastChanceAmount = lastchance.m_lastChanceSkip;
                    AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["lastchance"].SetValue(lastChanceAmount);

                    StartCoroutine(FakeLoseSequence());
                    return;
                }
                else
                {
                    lastChanceAmount--;
                    AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["lastchance"].SetValue(lastChanceAmount);
                }


            } // no extra life

            Debug.Log("GAME OVER!!!");
            gm.GameOver = true;
        }
    }

    /// <summary>
    /// Plays the forced knife last-chance effect, waits 2.5 seconds, then brings in the last-chance
    /// menu panel.
    /// </summary>
    IEnumerator FakeLoseSequence()
    {
        GameManager.Instance.ForceKnifeThingLastChance();

        yield return new WaitForSeconds( 2.5f );

        MonoSingleton<MenuLastChance>.Instance.m_panelMgr.BringIn(0);
    }

    public static void ReportFuckup()
    {
        if (Instance != null)
        {
            Instance.ReportFuckup_impl();
        }
    }
}
