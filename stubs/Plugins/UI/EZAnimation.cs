// Stand-in for the UI toolkit's animations (EZAnimation, FadeText, FadeSprite) and the EZAnimator that runs them: a fade moves its target's colour to the given one over its time (after its delay) on the unscaled game clock, then calls its end delegate.
using System.Collections.Generic;
using UnityEngine;

public abstract class EZAnimation
{
	public enum ANIM_MODE
	{
		To
	}

	public delegate float Interpolator( float time, float start, float delta, float duration );
	public delegate void CompletionDelegate( EZAnimation anim );

	public static float linear( float time, float start, float delta, float duration )
	{
		return delta * time / duration + start;
	}

	Interpolator m_interp;
	float m_duration, m_startAt;
	bool m_begun;
	CompletionDelegate m_startDel, m_endDel;

	protected void Run( Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate endDel )
	{
		m_interp = interp;
		m_duration = dur;
		m_startAt = Time.realtimeSinceStartup + delay;
		m_startDel = startDel;
		m_endDel = endDel;
		EZAnimator.Add( this );
	}

	// Moves the animation to the clock's time; false once it has ended (or its target is gone).
	internal bool Step( float now )
	{
		if ( now < m_startAt )
			return true;
		if ( !TargetAlive( ) )
			return false;
		if ( !m_begun )
		{
			m_begun = true;
			Begin( );
			if ( m_startDel != null )
				m_startDel( this );
		}
		float t = now - m_startAt;
		if ( t < m_duration )
		{
			Apply( m_interp( t, 0f, 1f, m_duration ) );
			return true;
		}
		Apply( 1f );
		if ( m_endDel != null )
			m_endDel( this );
		return false;
	}

	protected abstract bool TargetAlive( );
	protected abstract void Begin( );
	protected abstract void Apply( float amount );
}

// Fades a sprite's colour.
public class FadeSprite : EZAnimation
{
	SpriteRoot m_sprite;
	Color m_from, m_to;

	public static FadeSprite Do( SpriteRoot sprite, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate endDel = null )
	{
		return Fade( new FadeSprite( ), sprite, dest, interp, dur, delay, startDel, endDel );
	}

	protected static T Fade<T>( T a, SpriteRoot sprite, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate endDel ) where T : FadeSprite
	{
		a.m_sprite = sprite;
		a.m_to = dest;
		a.Run( interp, dur, delay, startDel, endDel );
		return a;
	}

	protected override bool TargetAlive( ) { return m_sprite != null; }
	protected override void Begin( ) { m_from = m_sprite.color; }
	protected override void Apply( float amount ) { m_sprite.SetColor( Color.Lerp( m_from, m_to, amount ) ); }
}

// Fades a text's colour, as a sprite's.
public class FadeText : FadeSprite
{
	public static FadeText Do( SpriteText text, ANIM_MODE mode, Color dest, bool applyToChildren, Interpolator interp, float dur, float delay = 0f, CompletionDelegate startDel = null, CompletionDelegate endDel = null )
	{
		return Fade( new FadeText( ), text, dest, interp, dur, delay, startDel, endDel );
	}
}

// Runs the animations each frame; made on first use and kept across scene loads.
public class EZAnimator : MonoBehaviour
{
	static EZAnimator ms_instance;
	readonly List<EZAnimation> m_running = new List<EZAnimation>( );

	internal static void Add( EZAnimation anim )
	{
		if ( ms_instance == null )
		{
			GameObject go = new GameObject( "EZAnimator" );
			DontDestroyOnLoad( go );
			ms_instance = go.AddComponent<EZAnimator>( );
		}
		ms_instance.m_running.Add( anim );
	}

	void Update( )
	{
		float now = Time.realtimeSinceStartup;
		foreach ( EZAnimation anim in m_running.ToArray( ) )
			if ( !anim.Step( now ) )
				m_running.Remove( anim );
	}
}
