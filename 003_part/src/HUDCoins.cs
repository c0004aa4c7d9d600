/*
 * Spawns pooled coins at random points around a given center and flies each one along a
 * three-point path to this object's position; when a flight ends, the game is credited one coin
 * and the coin goes back to the pool. VanishCoin instead shrinks a coin to nothing and returns it
 * without credit. iTween reaches SlurpDone and VanishDone by name on this game object, passing the
 * coin back as the parameter.
 */
using UnityEngine;

public class HUDCoins : JALVANEXGameObjectPool
{
	public float				m_slurpTimeMin = 0.2f;
	public float 				m_slurpTimeMax = 0.5f;
	public float				m_slurpArcMin = -15.0f;
	public float				m_slurpArcMax = 60.0f;
	public float				m_slurpArcBegin = 0.15f;
	public float				m_circularSlurpRad = 20.0f;
	public float				m_vanishTime = 0.3f;

	public void SlurpCoin(GameObject coin, bool bCircular)
	{
		// The path has three points: the coin's current position, a random middle bend point, and
		// this object's position.
		Vector3[] path = new Vector3[3];
		path[0] = coin.transform.position;
		if (bCircular)
		{
			path[1] = path[0];
			// The circular case offsets the bend point in x and y by up to m_circularSlurpRad (20
			// by default) from the start, so coins scatter before flying in.
			Vector2 move = UnityEngine.Random.insideUnitCircle * m_circularSlurpRad;
			path[1].x += move.x;
			path[1].y += move.y;
		}
		else
		{
			// The bend point is placed 15% of the way toward the target by default and then
			// shifted sideways in x by -15 to 60, bowing the path.
			path[1] = Vector3.Lerp(path[0], transform.position, m_slurpArcBegin);
			path[1].x += UnityEngine.Random.Range(m_slurpArcMin, m_slurpArcMax);
		}
		path[2] = transform.position;
		iTween.MoveTo(coin, iTween.Hash("position", transform.position,
	               "path", path,
	               "time", UnityEngine.Random.Range(m_slurpTimeMin, m_slurpTimeMax),
	               "easeType", iTween.EaseType.linear,
	               "oncomplete", "SlurpDone",
	               "oncompletetarget", gameObject,
	               "oncompleteparams", coin,
		           "ignoretimescale", true));
	}

	/// <summary>
	/// Credit happens only here, so a coin counts once its flight has finished.
	/// </summary>
	private void SlurpDone(GameObject coin)
	{
		GameManager.Instance.AddCoins(1);
		ReturnObject(coin);
	}

	public void SpewCoins(int howmany, Vector3 center, float rndRadius, bool bCircular, float scale)
	{
		//If we don't show coin icons we don't need to show particle effects/play SFX/change amount of coins
		if (!GameManager.Instance.m_ruleMgr.GivesCoins)
			return;

		for (int i = 0; i < howmany; ++i)
		{
			// Each coin starts at a random offset within rndRadius of the center, keeping the
			// center's z.
			Vector2 move = UnityEngine.Random.insideUnitCircle * rndRadius;
			Vector3 newCenter = new Vector3(center.x + move.x, center.y + move.y, center.z);
			Vector3 newScale = new Vector3(scale, scale, scale);
			GameObject go = SpawnObject(newCenter, Quaternion.identity);
			// The animation speed follows the coin size: scale 1 gives 30 frames per second and
			// 0.5 gives 15.
			go.GetComponent<PackedSprite>().GetAnim(0).framerate = scale * 30.0f;
			go.transform.localScale = newScale;
			SlurpCoin(go, bCircular);
		}
	}

	public void VanishCoin(GameObject coin)
	{
		iTween.ScaleTo(coin, iTween.Hash(
			"scale", Vector3.zero,
		   	"time", m_vanishTime,
		   	"oncomplete", "VanishDone",
		   	"oncompletetarget", gameObject,
		   	"oncompleteparams", coin));
	}
	
	private void VanishDone(GameObject coin)
	{
		ReturnObject(coin);
	}
	
}
