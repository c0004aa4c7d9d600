/// <summary>
/// A slice specifically for the rotten slice power up
/// </summary>
public class RottenSlice : Slice
{
	/// <summary>
	/// Gets the location of the target
	/// </summary>
	protected override void GetTargetLocation()
	{
		GameManager gameMgr = GameManager.Instance;
		
		// Which tray is the player slicing?
		Tray tray = gameMgr.m_activeTray;
		// With no active tray, m_targetSlice keeps whatever value it had.
		if(tray != null)
		{
			// What sushi type does the tray want?
			m_targetSlice = tray.AnyOpenSushi();
		}
	}
}
