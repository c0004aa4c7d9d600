/// <summary>
/// Registers every scene and prefab the game loads by name.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		BootScenes.Register( );
		PlayScenes.Register( );
		MenuScenes.Register( );
	}
}
