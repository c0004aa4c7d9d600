// Stand-in for the engine's low-level graphics calls: there is no renderer, so a plugin event goes nowhere.
namespace UnityEngine
{
	public sealed class GL
	{
		public static void IssuePluginEvent( int eventID ) { }
	}
}
