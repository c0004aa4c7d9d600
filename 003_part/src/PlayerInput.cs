using UnityEngine;

/// <summary>
/// Registers player inputs and passes them to the weapon
/// </summary>
public class PlayerInput : MonoBehaviour
{
	public Camera m_gameCamera;
	
	[HideInInspector]
	public WeaponBase m_weapon;
	
	/// <summary>
	/// Only two fingers are tracked. Touches that arrive while both slots are held are ignored.
	/// </summary>
	public const int kMaxTouches = 2;
	
    private Vector2[] m_lastTouchPositions = new Vector2[kMaxTouches];	// Position of the last touch of this finger
    /// <summary>
    /// The slot index (0 or 1), not the platform fingerId, is the finger index passed to the
    /// weapon.
    /// </summary>
    private int[] m_activeTouchIDs = new int[kMaxTouches];				// -1 if unused, otherwise finger ID of touch we're tracking
	
	/// <summary>
	/// Gets a static reference to the single instance of this class
	/// </summary>
	public static PlayerInput Instance { get; private set; }
	
	private struct TouchData
	{
		public TouchPhase phase;
		public Vector2 position;
		public int touchIdx;
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		for(int i=0; i<kMaxTouches; i++)
			m_activeTouchIDs[i] = -1;
	}
	
	/// <summary>
	/// Update is called every frame.
	/// </summary>
	void Update()
 	{
		if(m_weapon == null)
		{
			// Can't do anything without a weapon active
			return;
		}
		
		// Held slots get HandleFingerUp so the weapon does not keep a slice open across the pause.
		if(Time.timeScale <= 0.0f)
		{
			// Game is paused.  Release any held touches
			for(int i=0; i<kMaxTouches; i++)
			{
				if(m_activeTouchIDs[i] >= 0)
				{
					m_weapon.HandleFingerUp(i);
					m_activeTouchIDs[i] = -1;
				}
			}
			
			// Ignore any other touch events - return without doing anything
			return;
		}

		int numTouches = Input.touchCount;
		Touch[] touches = Input.touches;
		
		TouchData[] eventTouches = new TouchData[kMaxTouches];
		for(int i=0; i<kMaxTouches; i++)
			eventTouches[i].touchIdx = -1;
		
		// The mouse drives slot 0 through the Slice button. The array shrinks to one entry, so the
		// processing loop below is bounded by its length.
		if(Application.isEditor)
		{
			// Emulate a touch using the mouse
			eventTouches = new TouchData[1];
			numTouches = 1;
			if(Input.GetButtonDown("Slice"))
				eventTouches[0].phase = TouchPhase.Began;
			else if(Input.GetButtonUp("Slice"))
				eventTouches[0].phase = TouchPhase.Ended;
			else if(Input.GetButton("Slice"))
				eventTouches[0].phase = TouchPhase.Moved;
			else
				numTouches = 0;
			eventTouches[0].touchIdx = 0;
			eventTouches[0].position.x = Input.mousePosition.x;
			eventTouches[0].position.y = Input.mousePosition.y;
			m_activeTouchIDs[0] = 0;
		}
		else
		{
			for(int i=0; i<numTouches; i++)
			{
				int bestFreeTouch = -1;
				int htIdx = -1;
				// Reuses the slot already tracking this fingerId; failing that, remembers the
				// first free slot.
				for(int j=0; j<kMaxTouches; j++)
				{
					if(m_activeTouchIDs[j] == touches[i].fingerId)
					{
						// Already assigned to a hand
						htIdx = j;
						break;
					}
					else if(bestFreeTouch < 0 && m_activeTouchIDs[j] < 0)
					{
						bestFreeTouch = j;
					}
				}
				
				// When both slots belong to other fingers, htIdx stays -1 and this touch is
				// dropped.
				if(htIdx < 0 && bestFreeTouch >= 0)
				{
					// Assign this touch to a hand
					htIdx = bestFreeTouch;
					m_activeTouchIDs[bestFreeTouch] = touches[i].fingerId;
				}
				
				if(htIdx >= 0 && eventTouches[htIdx].phase != TouchPhase.Ended)
				{
					// It's possible to get both an end and a move event in the same frame.
					// Those events represent slices that are too small to register, so throw
					// away the move in those cases
					eventTouches[htIdx].phase = touches[i].phase;
					eventTouches[htIdx].position.x = touches[i].position.x;
					eventTouches[htIdx].position.y = touches[i].position.y;
					eventTouches[htIdx].touchIdx = htIdx;
				}
			}
		}
		
		if(numTouches > 0)
		{
			// Process the events
			for(int i=0; i<Mathf.Min(eventTouches.Length, kMaxTouches); i++)
			{
				if(eventTouches[i].touchIdx >= 0)
				{
					// Began only records the start point. Moved and Ended slash from the last
					// point to the current one, so a tap that never moves slashes a zero-length
					// segment on Ended. A touch the system cancels ends as Ended does.
					if(eventTouches[i].phase == TouchPhase.Began)
					{
						m_lastTouchPositions[i] = eventTouches[i].position;								
						m_weapon.HandleFingerDown(m_gameCamera.ScreenPointToRay(m_lastTouchPositions[i]), i);
	                }
					else if(eventTouches[i].phase == TouchPhase.Moved || eventTouches[i].phase == TouchPhase.Ended || eventTouches[i].phase == TouchPhase.Canceled)
					{
						Ray lastRay = m_gameCamera.ScreenPointToRay(m_lastTouchPositions[i]);
	                   	Ray currentRay = m_gameCamera.ScreenPointToRay(eventTouches[i].position);
						
						m_weapon.HandleSlash(lastRay, currentRay, i);
						
						if(eventTouches[i].phase == TouchPhase.Ended || eventTouches[i].phase == TouchPhase.Canceled)
						{
							m_weapon.HandleFingerUp(i);
							// Freeing the slot lets the next new finger take it.
							m_activeTouchIDs[eventTouches[i].touchIdx] = -1;
						}
	                }
					
					// Every handled event updates the last point, so the next slash starts where
					// this one ended.
					m_lastTouchPositions[i] = eventTouches[i].position;
				}
			}
		}
	}
}
