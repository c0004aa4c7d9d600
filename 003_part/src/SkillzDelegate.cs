/*
 * Receives Skillz game starts, keeps their parameters in static state for the mode rules, and
 * loads the master or standard Skillz level.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillzDelegate : MonoBehaviour
{
	static public Dictionary<string, string> ms_gameParams = null;
	static public bool IsSkillzGame { get;set; }

	/// <summary>
	/// True only when parameters exist and "powerups" is exactly "1"; a missing key leaves the
	/// value null and gives false.
	/// </summary>
	static public bool CheckPowerupsAllowed()
	{
		if( ms_gameParams != null )
		{
			string powerupsValue = null;
			ms_gameParams.TryGetValue("powerups", out powerupsValue);
			Debug.Log("SKILLZ POWERUPS: " + powerupsValue + " check " + (powerupsValue == "1"));
			return (powerupsValue == "1");
		}
		return false;
	}
	
	public void startGame(Dictionary<string, string> gameParams)
	{
		IsSkillzGame = true;
		ScreenDoorControl.Instance.CloseImmediate();

		ms_gameParams = gameParams;
		// Mode "1" loads the master level; any other value, a missing mode key or null parameters
		// load the standard one.
		if( ms_gameParams != null && ms_gameParams.ContainsKey("mode") && ms_gameParams["mode"] == "1" )
		{
        	Application.LoadLevelAsync("PlaySkillzMaster");
		}
		else
		{
        	Application.LoadLevelAsync("PlaySkillz");
		}
	}
	
    public void receiveSkillzMessage(string message)
    {
		startGame( Skillz.stringToDictionary(message) );
    }
}
