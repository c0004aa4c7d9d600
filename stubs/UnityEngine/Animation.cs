// Stand-in for the engine's legacy animation: nothing moves, but a clip plays for its length on the game
// clock and its events are sent as messages when their time passes.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName, stringParameter;
		public float time, floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public class AnimationClip : Object
	{
		public float length;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float time, speed = 1f;
		public bool enabled;
		public float length { get { return clip.length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public List<AnimationClip> m_clips = new List<AnimationClip>( );
		[System.NonSerialized] List<AnimationState> m_states;

		List<AnimationState> States
		{
			get
			{
				if ( m_states == null )
				{
					m_states = new List<AnimationState>( );
					if ( clip != null && !m_clips.Contains( clip ) )
						m_clips.Insert( 0, clip );
					foreach ( AnimationClip c in m_clips )
						m_states.Add( new AnimationState { clip = c, name = c.name } );
				}
				return m_states;
			}
		}

		public AnimationState this[string name] { get { return States.Find( s => s.name == name ); } }
		public IEnumerator GetEnumerator( ) { return States.GetEnumerator( ); }

		public bool Play( ) { return clip != null && Play( clip.name ); }

		public bool Play( string name )
		{
			AnimationState st = this[name];
			if ( st == null )
				return false;
			foreach ( AnimationState s in States )
				s.enabled = false;
			st.enabled = true;
			st.time = 0f;
			return true;
		}
		public void Rewind( ) { foreach ( AnimationState s in States ) s.time = 0f; }

		void Advance( )
		{
			foreach ( AnimationState s in States.ToArray( ) )
			{
				if ( !s.enabled )
					continue;
				float from = s.time;
				s.time += Time.deltaTime * s.speed;
				foreach ( AnimationEvent e in s.clip.events )
					if ( e.time >= from && e.time < s.time || ( e.time == from && from == 0f && s.time > 0f ) )
						gameObject.SendMessage( e.functionName, e, SendMessageOptions.DontRequireReceiver );
				// A state always stops and rewinds here at its clip's end; the engine does this
				// only for the Once wrap mode and can also loop, which this stub cannot.
				if ( s.time >= s.length )
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
		}

		internal static void AdvanceAll( )
		{
			foreach ( Object o in Engine.FindLive( typeof( Animation ), false ) )
				( (Animation)o ).Advance( );
		}
	}
}
