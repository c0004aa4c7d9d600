// Stand-in for the UI toolkit's scroll list and its items: the list keeps its items in order, its selection and its scroll position; tapping a list item selects it and calls the list's method. Nothing is laid out or drawn.
using System.Collections.Generic;
using UnityEngine;

public interface IUIListObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	int Index { get; }
	void SetList( UIScrollList list );
}

public class UIScrollList : MonoBehaviour
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public UISlider slider;
	public bool positionItemsImmediately = true;
	readonly List<IUIListObject> m_items = new List<IUIListObject>( );
	IUIListObject m_selected;
	float m_scrollPos;

	public int Count { get { return m_items.Count; } }
	public IUIListObject SelectedItem { get { return m_selected; } }

	public IUIListObject GetItem( int index )
	{
		return index >= 0 && index < m_items.Count ? m_items[index] : null;
	}

	// Takes the object itself (not a copy) into the list; an object with no list item component is given a container.
	public void AddItem( GameObject item )
	{
		IUIListObject o = item.GetComponent<IUIListObject>( );
		AddItem( o ?? item.AddComponent<UIListItemContainer>( ) );
	}

	public void AddItem( IUIListObject item )
	{
		item.transform.parent = transform;
		item.SetList( this );
		m_items.Add( item );
	}

	public void ClearList( bool destroy )
	{
		foreach ( IUIListObject item in m_items )
		{
			item.SetList( null );
			if ( destroy )
				Destroy( item.gameObject );
		}
		m_items.Clear( );
		m_selected = null;
		m_scrollPos = 0f;
	}

	public void SetSelectedItem( int index )
	{
		m_selected = GetItem( index );
	}

	public void ScrollListTo( float pos )
	{
		m_scrollPos = Mathf.Clamp01( pos );
	}

	// Scrolls at once; scrollTime is the toolkit's animation time.
	public void ScrollToItem( int index, float scrollTime )
	{
		if ( index >= 0 && index < m_items.Count )
			ScrollListTo( m_items.Count > 1 ? (float)index / ( m_items.Count - 1 ) : 0f );
	}

	// The toolkit lays the items out here; nothing is drawn, so only their order counts.
	public void PositionItems( )
	{
	}

	public void RepositionItems( )
	{
	}

	internal int IndexOf( IUIListObject item )
	{
		return m_items.IndexOf( item );
	}

	internal void DidClick( IUIListObject item )
	{
		m_selected = item;
		AutoSpriteControlBase.CallMethod( scriptWithMethodToInvoke, methodToInvoke, this );
	}
}

// A list row that is itself a button.
public class UIListItem : UIButton, IUIListObject
{
	UIScrollList m_list;

	public int Index { get { return m_list != null ? m_list.IndexOf( this ) : -1; } }
	public void SetList( UIScrollList list ) { m_list = list; }

	protected override void Pressed( )
	{
		if ( m_list != null )
			m_list.DidClick( this );
		base.Pressed( );
	}
}

// A list row made of other controls.
public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	UIScrollList m_list;

	public int Index { get { return m_list != null ? m_list.IndexOf( this ) : -1; } }
	public void SetList( UIScrollList list ) { m_list = list; }

	// The toolkit stops managing (clipping) the child; there is no clipping here, so nothing changes.
	public void RemoveChild( GameObject child )
	{
	}
}
