/*
 * Moves the text left by m_offsetDistance in Awake. After StartWave's delay it starts an endless
 * ping-pong iTween move of m_waveAmount on x that ignores the time scale. StartWave takes effect
 * only once per instance.
 */
using UnityEngine;

public class UIWaveyText : MonoBehaviour 
{
	public float m_waveTime;
	public float m_waveAmount;
	public float m_offsetDistance;

	public float m_delayIncrement;
	
	public static float startDelay = 0f;
	public static int m_numTextsOn = 0;
	
	private bool m_notStarted=true;

	public static bool staggerOn = false;
    
	void Start () 
	{
	}
	
	void Awake () 
	{
		transform.position = transform.position + new Vector3(-m_offsetDistance,0,0);
	}	

	void Update () 
	{
	
	}

	public void StartWave(float delayTime)
	{
		if (m_notStarted == true)
		{
		  // The delay comes from Invoke, which follows Time.timeScale, while the tween itself
		  // ignores it.
		  Invoke("WaveText", delayTime);
		  m_notStarted=false;
		}
	}
    
	public void WaveText()
	{
		SafeDictionary<string, object> args = new SafeDictionary<string, object>();
		args.Add("x",m_waveAmount);
		args.Add("time",m_waveTime);
		args.Add("looptype",iTween.LoopType.pingPong);
		args.Add("easetype",iTween.EaseType.easeInOutSine);
		args.Add("ignoretimescale",true);
		iTween.MoveBy(transform.gameObject, args);
    }

	
}
