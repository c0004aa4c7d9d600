// Stand-in for the engine's UnityEngine.Application: the program runs headless, never in the editor.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer,
		WindowsEditor, IPhonePlayer, XBOX360, PS3, Android, LinuxPlayer, MetroPlayerX86, MetroPlayerX64, MetroPlayerARM
	}

	public sealed class Application
	{
		// Set by the player or a test; never an editor value.
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

		public static bool isEditor { get { return false; } }
	}
}
