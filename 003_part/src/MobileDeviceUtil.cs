/*
 * When polled, passes the screen orientation to the dashboard only when it has changed.
 */
using UnityEngine;

public class MobileDeviceUtil
{
	static ScreenOrientation m_lastOrient;

	public static void CheckOrientation()
	{
		if (Screen.orientation != m_lastOrient)
		{
			m_lastOrient = Screen.orientation;
			OpenFeint.SetDashboardOrientation(Screen.orientation);
		}
	}
}
