/*
 * Scrolls news lines leftward one at a time, looping through the list. Lines come from two
 * callbacks: the XML config supplies news items whose active attribute is true, and A/B test data
 * supplies the first NEWS entry's description split on '|'. Each callback replaces m_newsItems
 * outright, so whichever runs last wins. Update hides the text while the list is null or empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuNewsTicker : MonoBehaviour
{
    List<string> m_newsItems;
    int m_currNews = -1;
    float m_currXOffset;
    float m_startingX;

    Vector3 m_startingLocalPos;

    public float m_scrollSpeed = 1.0f;
    SpriteText m_text;

    void Awake()
    {
        // The parent's local x sets how far the text travels before the next line starts.
        m_startingX = transform.parent.localPosition.x;
        m_startingLocalPos = transform.localPosition;
    }

	void Start()
	{
        m_text = GetComponent<SpriteText>();
        
        SushiChopCfg.Instance.m_xmlCfg.RegisterForUpdates( UseXMLData );
        AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForCategoryAB( ApplyABTestData );
	}

    private void OnDestroy()
    {
        // Exists is checked first so teardown doesn't go through Instance when no instance
        // remains.
        if ( SushiChopCfg.Exists() )
        {
            SushiChopCfg.Instance.m_xmlCfg.UnregisterForUpdates( UseXMLData );
        }
        if ( RRGABTestManager.Exists() )
        {
            RRGABTestManager.Instance.UnregisterForCategoryAB( ApplyABTestData );
        }
    }

    private void ApplyABTestData( Dictionary<string, List<object>> in_data )
    {
        if ( in_data.ContainsKey( "NEWS" ) && in_data[ "NEWS" ].Count > 0 )
        {
            string description = ( in_data["NEWS"][ 0 ] as SafeHashtable )[ "description" ].ToString();
            // For example, "Sale on|New level" yields two lines; lines from this source are not
            // filtered by any active flag.
            string[] descs = description.Split( '|' );
            int howMany = descs.Length;
            m_newsItems = new List<string>( howMany );
            for ( int i = 0; i < howMany; ++i )
            {
                m_newsItems.Add( descs[ i ] );
            }
        }
    }

    void UseXMLData( JALVANEXConfig cfg )
    {
        XMLNode wholeDoc = cfg.GetData<XMLNode>();
        if ( wholeDoc == null )
            return;

        XMLNode section = wholeDoc.GetNode( "news>0" );
        if ( section != null )
        {
            XMLNodeList nodes = section.GetNodeList( "item" );
            if ( nodes != null )
            {
                int howMany = nodes.GetCount();
                
                m_newsItems = new List<string>( howMany );
                
                for ( int i = 0; i < howMany; ++i )
                {
                    string item = nodes.GetElement( i ).GetValue( "@msg" );
                    bool bIsActive;
                    bool.TryParse( nodes.GetElement( i ).GetValue( "@active" ), out bIsActive );
                    if ( bIsActive )
                    {
                        m_newsItems.Add( item );
                    }
                }
            }
        }
    }

    void Update()
    {
        if ( m_newsItems != null && m_newsItems.Count > 0 )
        {
            renderer.enabled = true;
            // The first visible frame (index -1), or a line scrolled past the threshold, starts
            // the next line: with m_startingX 100 and text 50 wide, the switch comes once the
            // offset drops below -250.
            if ( m_currNews < 0 || m_currXOffset < -( m_startingX * 2 ) - renderer.bounds.size.x )
            {
                m_currNews = ( m_currNews + 1 ) % m_newsItems.Count;
                m_text.Text = m_newsItems[ m_currNews ];
                transform.localPosition = m_startingLocalPos;
                m_currXOffset = 0;
            }
            else
            {
                // Uses scaled deltaTime, so the ticker stops while Time.timeScale is zero.
                m_currXOffset -= Time.deltaTime * m_scrollSpeed;
                transform.localPosition = new Vector3( m_currXOffset, m_startingLocalPos.y, m_startingLocalPos.z );
            }
        }
        else
        {
            renderer.enabled = false;
        }
    }
}
