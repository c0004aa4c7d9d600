using UnityEngine;

/// <summary>
/// Base of the weapons. A weapon that starts becomes the one PlayerInput hands the touches to, so
/// the weapon chosen before a round is the one in play.
/// </summary>
public class WeaponBase : MonoBehaviour
{
	// The store item that unlocks this weapon; null when it is always available.
	public JALVANEXStoreItem m_lockedByItem;

	public virtual void Start()
	{
		PlayerInput.Instance.m_weapon = this;
	}

	public bool IsUnlocked()
	{
		return m_lockedByItem == null || m_lockedByItem.PurchasedLevel() > 0;
	}

	public virtual void HandleFingerDown(Ray ray, int touchIdx)
	{
	}

	public virtual void HandleSlash(Ray from, Ray to, int touchIdx)
	{
	}

	public virtual void HandleFingerUp(int touchIdx)
	{
	}
}
