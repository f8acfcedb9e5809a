/*
 * Shows one occupation map tile and picks its sprite by comparing the tile id with the active
 * occupation. A lower id shows cleared, an equal id shows open and a higher id shows locked, with
 * separate "maph" sprites for uniq occupations. A click always records the tile's occupation data
 * as the manager's current selection, then branches on the same comparison. The active tile closes
 * the map and opens the occupation info panel. A locked tile fills a reward preview popup over a
 * black backdrop, and a cleared tile does nothing more. InitContent must run first, because
 * OnClick relies on m_iId.
 */
using UnityEngine;

public class LobbyScene_OccupationContent : MonoBehaviour
{
    /// <summary>
    /// Label that shows the tile's id number.
    /// </summary>
    public UILabel m_pLabel;

    [HideInInspector]
    public int m_iId = 0;

    public void InitContent( int id )
    {
        m_iId = id;
        m_pLabel.text = m_iId.ToString();

        InvasionManager.OccupationData occupationData = InvasionManager.GetInst().GetOccupationData( m_iId );

        // With active occupation 4, tiles 1 to 3 are cleared, tile 4 is open and tiles 5 and up
        // are locked.
        if ( occupationData.m_iId < InvasionManager.GetInst().GetNowActiveOccupation() )
        {
            GetComponent<UISprite>().spriteName = "invasion_map_clear";
        }
        else if ( occupationData.m_iId == InvasionManager.GetInst().GetNowActiveOccupation() )
        {
            if ( occupationData.m_isUniq == false )
            {
                GetComponent<UISprite>().spriteName = "invasion_map_open";
            }
            else
            {
                GetComponent<UISprite>().spriteName = "invasion_maph_open";
            }
        }
        else
        {
            if ( occupationData.m_isUniq == false )
            {
                GetComponent<UISprite>().spriteName = "invasion_map_lock";
            }
            else
            {
                GetComponent<UISprite>().spriteName = "invasion_maph_lock";
            }
        }
    }

    public void OnClick()
    {
        // Recorded on every click, including cleared tiles that take no further action.
        InvasionManager.GetInst().m_pNowSelectOccupation = InvasionManager.GetInst().GetOccupationData( m_iId );

        if ( m_iId == InvasionManager.GetInst().GetNowActiveOccupation() )
        {
            // The controller is looked up by the GameObject name "SceneController" on each click.
            LobbyScene_Controller pController = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();
            pController.CloseOccupationPanel();
            pController.OpenOccupationInfoPanel();
        }
        else if ( m_iId > InvasionManager.GetInst().GetNowActiveOccupation() )
        {
            LobbyScene_Controller pController = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();
            // The preview reuses the reward back object owned by the occupation select panel. The
            // map panel is not closed on this path.
            GameObject pPanel = pController.m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().m_pInvasionRewardBack;
            pPanel.SetActive( true );
            pController.m_pFeedBackPanel.m_pBlackBack.SetActive( true );

            // The title is the INVASION_NAME_ text for this id followed by the INVASION_REWARD
            // text.
            pPanel.transform.Find( "Name" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "INVASION_NAME_" + m_iId ) + " " + LanguageManager.GetInst().GetText( "INVASION_REWARD" );
            // Each slot is hidden first and shown only if its index is below the number of reward
            // rows. With 3 rows and 5 slots, slots 3 and 4 stay hidden, and rows beyond the slot
            // count are never shown.
            for ( int i = 0; i < pPanel.transform.Find( "Rewards" ).childCount; ++i )
            {
                pPanel.transform.Find( "Rewards" ).GetChild( i ).gameObject.SetActive( false );
                if ( i < InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards.GetLength( 0 ) )
                {
                    pPanel.transform.Find( "Rewards" ).GetChild( i ).gameObject.SetActive( true );
                    // Each row of m_aRewards holds a type, an id and a value in that order.
                    int type = InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards[i, 0];
                    int id = InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards[i, 1];
                    int value = InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards[i, 2];
                    // Type 1 shows the gold icon and type 2 the ruby icon, each with "X " and the
                    // amount. Type 5 picks a box icon by id. Any other type leaves the slot's
                    // sprite and name from its previous use.
                    if ( type == 1 )
                    {
                        pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_icon_gold";
                        pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Name" ).GetComponent<UILabel>().text = "X " + value.ToString();
                    }
                    else if ( type == 2 )
                    {
                        pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
                        pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Name" ).GetComponent<UILabel>().text = "X " + value.ToString();
                    }
                    else if ( type == 5 )
                    {
                        if ( id == 1 )
                        {
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_adbox";
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Name" ).GetComponent<UILabel>().text =
                                LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + id );
                        }
                        else if ( id == 5 )
                        {
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_citizenbox";
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Name" ).GetComponent<UILabel>().text =
                                LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + id );
                        }
                        else if ( id == 7 )
                        {
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_namedcitizenbox";
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Name" ).GetComponent<UILabel>().text =
                                LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + id );
                        }
                        else if ( id == 11 )
                        {
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_randombox";
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Name" ).GetComponent<UILabel>().text = 
                                LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + id );
                        }
                        else if ( id == 25 )
                        {
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_equipmentbox";
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Name" ).GetComponent<UILabel>().text = 
                                LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + id );
                        }
                        else if ( id == 26 )
                        {
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_mubox";
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Name" ).GetComponent<UILabel>().text = 
                                LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + id );
                        }
                        else if ( id == 27 || id == 28 || id == 29 || id == 30 )
                        {
                            // Ids 27 to 30 share the material box icon, but each keeps its own
                            // REWARD_GACHA_NAME_ text.
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_materialbox";
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Name" ).GetComponent<UILabel>().text =
                                LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + id );
                        }
                        else
                        {
                            // Any box id not listed above, such as 12, falls back to the random
                            // box icon and the RANDOM_BOX text.
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_randombox";
                            pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Name" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "RANDOM_BOX" );
                        }
                        
                    }
                    // Runs for every shown slot and resizes the sprite widget to the native size
                    // of the sprite now assigned, since the icons differ in size.
                    pPanel.transform.Find( "Rewards" ).GetChild( i ).Find( "Sprite" ).GetComponent<UISprite>().MakePixelPerfect();
                }
            }
        }
    }
}
