// Stand-in for the UI toolkit's controls (buttons, panel-changing buttons, toggle buttons, progress bars, sliders): a tap given to OnInput calls the control's target method by name, as a click does; nothing is drawn.
using System.Reflection;
using UnityEngine;

// What the toolkit's input code hands a control.
public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		TAP
	}

	public INPUT_EVENT evt;
}

public class AutoSpriteControlBase : AutoSpriteBase
{
	public string text = "";
	public SpriteText spriteText;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public object data;

	// The label lives in the control's SpriteText when it has one.
	public string Text
	{
		get { return spriteText != null ? spriteText.Text : text; }
		set
		{
			text = value;
			if ( spriteText != null )
				spriteText.Text = value;
		}
	}

	public override void Hide( bool tf )
	{
		base.Hide( tf );
		if ( spriteText != null )
			spriteText.Hide( tf );
	}

	/// <summary>A tap presses the control unless it is hidden, disabled or its input is blocked by the UIManager.</summary>
	public virtual void OnInput( ref POINTER_INFO ptr )
	{
		if ( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP || !enabled || IsHidden( ) || UIManager.IsBlocked( this ) )
			return;
		Pressed( );
	}

	protected virtual void Pressed( )
	{
		CallMethod( scriptWithMethodToInvoke, methodToInvoke, this );
	}

	// Calls target's method by name at once: the one without parameters, else one taking a single argument (the control when it fits).
	internal static void CallMethod( MonoBehaviour target, string method, object control )
	{
		if ( target == null || string.IsNullOrEmpty( method ) )
			return;
		MethodInfo m = null;
		for ( int count = 0; count <= 1 && m == null; count++ )
			for ( System.Type t = target.GetType( ); t != null && m == null; t = t.BaseType )
				foreach ( MethodInfo mi in t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
					if ( mi.Name == method && mi.GetParameters( ).Length == count && !mi.IsGenericMethodDefinition )
					{
						m = mi;
						break;
					}
		if ( m == null )
		{
			UnityEngine.Debug.LogError( "Trying to Invoke method: " + target.GetType( ).Name + "." + method + " couldn't be called." );
			return;
		}
		ParameterInfo[] ps = m.GetParameters( );
		object[] args = null;
		if ( ps.Length == 1 )
			args = new object[] { ps[0].ParameterType.IsInstanceOfType( control ) ? control : ( ps[0].ParameterType.IsValueType ? System.Activator.CreateInstance( ps[0].ParameterType ) : null ) };
		try
		{
			m.Invoke( target, args );
		}
		catch ( TargetInvocationException e )
		{
			UnityEngine.Debug.LogException( e.InnerException );
		}
	}
}

public class UIButton : AutoSpriteControlBase
{
	// The game's copy of the toolkit also tells this responder which button was pressed.
	public IUIButtonResponder m_clickResponder;
	public int m_buttonId;

	protected override void Pressed( )
	{
		base.Pressed( );
		try
		{
			if ( m_clickResponder != null )
				m_clickResponder.OnUIButtonPressed( m_buttonId );
		}
		catch ( System.Exception e )
		{
			UnityEngine.Debug.LogException( e );	// a script error: logged, and the game goes on
		}
	}
}

// A button that brings in a panel of its manager, or dismisses the current one, then calls its method.
public class UIBtnChangePanel : UIButton
{
	public enum ChangeType
	{
		BringIn,
		DismissCurrent
	}

	public UIPanelManager panelManager;
	public ChangeType changeType;
	public string panel = "";

	protected override void Pressed( )
	{
		if ( changeType == ChangeType.BringIn )
			panelManager.BringIn( panel );
		else
			panelManager.Dismiss( );
		base.Pressed( );
	}
}

// A button that steps through its states on each press, then calls its method.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	[SerializeField] int m_state;

	public int StateNum { get { return m_state; } }

	public void SetToggleState( int s )
	{
		m_state = s;
	}

	protected override void Pressed( )
	{
		m_state = ( m_state + 1 ) % 2;
		base.Pressed( );
	}
}

public class UIProgressBar : AutoSpriteControlBase
{
	[SerializeField] float m_value;

	/// <summary>Fill from 0 to 1.</summary>
	public float Value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01( value ); }
	}
}

// The bar of a scroll list; its knob is a UIScrollKnob below it.
public class UISlider : AutoSpriteControlBase
{
}

public class UIScrollKnob : UIButton
{
}
