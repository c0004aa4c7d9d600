// Stand-in for the engine's audio: no sound is played; a source plays for its clip's length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;

		public AudioClip( string name, float length )
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		float m_startedAt = -1f;

		public bool isPlaying
		{
			get
			{
				if ( m_startedAt < 0f || clip == null )
					return false;
				return loop || Time.realtimeSinceStartup - m_startedAt < clip.length;
			}
		}

		public void Play( ) { m_startedAt = Time.realtimeSinceStartup; }
		public void Play( ulong delay ) { Play( ); }
		public void Stop( ) { m_startedAt = -1f; }
		/// <summary>
		/// Pause acts as Stop here; the engine keeps the position for UnPause.
		/// </summary>
		public void Pause( ) { m_startedAt = -1f; }
		public void PlayOneShot( AudioClip clip ) { }
	}

	public class AudioListener : Behaviour
	{
	}
}
