// Stand-in for the engine's coroutine handles and yield instructions; Engine.cs resumes them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds( float seconds ) { m_seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>( );
		internal object m_wait;
		internal int m_frame;
		internal float m_resumeAt;
		internal bool m_done;

		internal Coroutine( MonoBehaviour owner, IEnumerator routine, string methodName )
		{
			m_owner = owner;
			m_routine = routine;
			m_methodName = methodName;
			m_stack.Push( routine );
		}
	}

	/// <summary>
	/// Only isDone exists here; Unity's AsyncOperation also has progress, priority and
	/// allowSceneActivation, which this stub lacks.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		public bool isDone { get { return m_done; } }
	}
}
