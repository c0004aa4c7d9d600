/*
 * Downloads an XML game list once at start. Each item whose active attribute is true becomes a
 * scroll-list entry built from the list-item prefab, with its description, image path and a button
 * id. The button id is the entry's position among active items and also its slot in m_launchURLs.
 * SelectedItem uses that id to map the chosen entry back to the URL it logs and opens. The static
 * flag changes only when the document parses down to its item list; otherwise it keeps its
 * previous value.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Fills a scroll list with the studio's other games from a remote XML list; ms_bHasJALVANEXGames
/// reports whether any are active.
/// </summary>
public class MenuJALVANEXGames : MonoBehaviour
{
    public string m_gamesListURL = "http://www.games-service.example/service/games.xml";

    public GameObject m_listItemPrefab;
    public UIScrollList m_list;
    public UIButton m_jalvanexGamesButton;

    /// <summary>
    /// Sized to the total item count but filled only in its first slots, one per active item, so
    /// trailing slots stay null when some items are inactive.
    /// </summary>
    private string[] m_launchURLs;

    Transform m_buttonParent;

	public static bool ms_bHasJALVANEXGames = false;


	void Start ()
	{
		StartCoroutine( GetGamesList() );
	}

    IEnumerator GetGamesList()
    {
        WWW www = new WWW( m_gamesListURL );

        // Resumes once the request finishes; a non-null error skips everything below and leaves
        // the list empty.
        yield return www;
        
        // check for errors
        if ( www.error == null )
        {
            XMLParser parser = new XMLParser();
            XMLNode xml = parser.Parse( www.text );
            
            if ( xml != null )
            {
                XMLNode dataSection = xml.GetNode( "data>0" );
                if ( dataSection != null )
                {
                    XMLNodeList msgs = dataSection.GetNodeList( "item" );
                    if ( msgs != null )
                    {
                        int howmany = msgs.GetCount();

                        int numActive = 0;
                        
                        m_launchURLs = new string[ howmany ];
                        
                        for ( int i = 0; i < howmany; ++i )
                        {
                            XMLNode node = msgs.GetElement( i );
                            bool bActive;
                            // A missing or unparsable attribute leaves bActive false, so that item
                            // is skipped.
                            bool.TryParse( node.GetValue( "@active" ), out bActive );

                            if ( bActive )
                            {
                                string desc = node.GetValue( "@descText" );
                                // Indexed by numActive rather than i: with item 0 inactive and
                                // item 1 active, item 1's URL lands in slot 0 and its button id is
                                // 0.
                                m_launchURLs[ numActive ] = node.GetValue( "@clickURL" );
                                string imgURL = node.GetValue( "@imgURL" );

                                GameObject go = GameObject.Instantiate( m_listItemPrefab ) as GameObject;
                                UIListItem listObj = go.GetComponent<UIListItem>();
                                listObj.m_buttonId = numActive;
                                listObj.Text = desc;
                                go.GetComponentInChildren<WWWTexture>().m_serverPath = imgURL;
                                m_list.AddItem( listObj );

                                ++numActive;
                            }
                        }
						
						if ( numActive > 0 )
						{
							ms_bHasJALVANEXGames = true;
						}
						else
						{
							ms_bHasJALVANEXGames = false;
						}
                    }
                }
            }
        }
    }

    void SelectedItem()
    {
        int selection = ( m_list.SelectedItem as UIListItem ).m_buttonId;
        Debug.Log( "SELECTED:" + m_launchURLs[ selection ] ); 
        JALVANEXAnalytics.LogEvent( "Go_OtherGame" + m_launchURLs[ selection ] );
        Application.OpenURL( m_launchURLs[ selection ] );
    }
}
