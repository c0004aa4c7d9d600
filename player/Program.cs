using System;
using UnityEngine;

public static class Program
{
	public static int Main( string[] args )
	{
		Scenes.Register( );
		return 0;
	}
}
