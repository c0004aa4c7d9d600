// Stand-in for the engine's particles: nothing is drawn; an emitter counts the particles it would have
// alive, from its emission rate and their lifetime of a second, on the game clock.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true, enabled = true;
		public float minEmission = 50f, maxEmission = 50f;
		float m_lastEmitTime = -1f, m_burstEnd = -1f;
		int m_burst;

		public int particleCount
		{
			get
			{
				int count = Time.time < m_burstEnd ? m_burst : 0;
				if ( emit && enabled )
					m_lastEmitTime = Time.time;
				if ( m_lastEmitTime >= 0f && Time.time - m_lastEmitTime < 1f )
					count += Mathf.Max( 1, Mathf.RoundToInt( ( minEmission + maxEmission ) * 0.5f ) );
				return count;
			}
		}
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct;
	}

	public class ParticleRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		float m_playedAt = -1f;
		public bool IsAlive( ) { return m_playedAt >= 0f && ( loop || Time.time - m_playedAt < duration + 5f ); }
	}
}
