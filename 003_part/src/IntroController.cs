using UnityEngine;
/// <summary>
/// Unitys side for Director controlling
/// </summary>
public class IntroController : MonoBehaviour 
{
	float m_time = 0;
	public float m_skipDelay = 1f;
	// Use this for initialization
	void Start () {
		MonoSingleton<ScreenDoorControl>.Instance.Open();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The delay stops a press made just before the intro started from skipping it straight
		// away.
		m_time += Time.deltaTime;
		if(m_time > m_skipDelay)
		{
			if(Input.GetButtonUp("Slice") || Input.GetKeyUp(KeyCode.Escape))
			{
				SplashSpringboard.OnIntroComplete();
				// The controller is disabled so the intro-complete call fires only once.
				enabled = false;
			}
		}
	}
}
