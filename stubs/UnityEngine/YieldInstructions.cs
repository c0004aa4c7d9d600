// Stand-in for the engine's coroutine yield instructions.
namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
