/*
 * Shows an order's slice count as "x" plus the number, its fish name, and its menu texture.
 */
using UnityEngine;

public class OrderCard : MonoBehaviour
{
	public SpriteText m_numSlices;
	public SpriteText m_fishName;

	void Start ()
	{
	}
	
	public void SetFish(string fishName, int howmany, Texture2D menuImage)
	{
		m_numSlices.Text = "x"+howmany;		
		m_fishName.Text = fishName;
		renderer.material.mainTexture = menuImage;
	}
}
