// Part of the SDK stand-ins: runs a plugin's answer on the next frame, as a device's reply comes back,
// on a hidden object kept across scene loads.
using System;
using System.Collections;
using UnityEngine;

internal class PluginAnswer : MonoBehaviour
{
	static PluginAnswer ms_runner;

	internal static void Later( Action answer )
	{
		if( ms_runner == null )
		{
			GameObject go = new GameObject( "PluginAnswers" );
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad( go );
			ms_runner = go.AddComponent<PluginAnswer>( );
		}
		ms_runner.StartCoroutine( NextFrame( answer ) );
	}

	static IEnumerator NextFrame( Action answer )
	{
		yield return null;
		answer( );
	}
}
