using UnityEngine;

/// <summary>
/// A weapon that has a high chance of swatting the stinky fish away to save lives.
/// </summary>
public class Weapon_StinkSwatter : Weapon_Standard
{
    public float[] m_successChances;

    public float m_swipeForce = 10.0f;
    public float m_randomFactor = 0.15f;

    public GameObject m_swatFX;

    private int m_numStinkies = 0;
    private bool m_bHasSwatted = false;
    private float m_successChance = 0.5f;

    public override void Start()
    {
        // PurchasedLevel is 1-based here. Level 1 reads index 0, so the array needs one entry for
        // each purchasable level.
        m_successChance = m_successChances[m_lockedByItem.PurchasedLevel() - 1];
        base.Start();
    }

    protected override void HitFish(Fish hitfish, Vector3 pt, Vector3 dir)
    {
        // Only rotten fish that are not frozen can be swatted. Anything else falls through to the
        // standard hit.
        if (hitfish is FishRotten && !(hitfish as FishRotten).IsFrozen)
        {
            if (!hitfish.Sliceable) //you can't swat sushi you already sliced to shreds.
                return;

            m_numStinkies++;
            
            //always swat from the third stinky on if none was swatted yet, otherwise by chance
            if ((m_numStinkies > 2 && !m_bHasSwatted) || Random.Range(0.0f, 1f) <= m_successChance)
            {
                m_bHasSwatted = true;
                SushiChop_GameInfo.Achievement_30Swatted.Add(1);

                // The direction is randomized and then normalized, so m_swipeForce alone sets the
                // size of the push.
                dir += Random.insideUnitSphere * m_randomFactor;
                dir.Normalize();
                hitfish.rigidbody.AddForce(dir * m_swipeForce);
                // Marking the fish unsliceable stops it from being swatted or sliced again later.
                hitfish.Sliceable = false;

                if (m_swatFX != null)
                {
                    Instantiate(m_swatFX, hitfish.transform.position, Quaternion.LookRotation(dir));
                }
                return;
            }
        }
        //else proceed with the standard hit
        base.HitFish(hitfish, pt, dir);
    }
}
