/*
 * Fills one ranked-battle reward entry from a reward type, a reference id and an amount. Both
 * Sprite and ItemImg are hidden first, then one is enabled. Gold, ruby and box types use Sprite
 * with a fixed icon. Item type 7 uses ItemImg with a grade frame and an item icon drawn from one
 * of two atlases. The label always ends with " x " and the amount, and any other type leaves both
 * images hidden and the label unchanged.
 */
using UnityEngine;
public class LobbyScene_PvPRewardContent : MonoBehaviour
{
    /// <summary>
    /// Atlas for item types 1 and 5, whose sprites use the "item_" prefix.
    /// </summary>
    public UIAtlas m_pItemAtlas;
    /// <summary>
    /// Atlas for all other item types, whose sprites use "inven_" prefixes.
    /// </summary>
    public UIAtlas m_pInvenAtlas;

    public LobbyScene_PvPRewardContent()
    {
    }

    /// <summary>
    /// iRefId is the box id for type 5 and the item id for type 7. iRef is the amount shown after "
    /// x ".
    /// </summary>
    public void Init( int iType, int iRefId, int iRef )
    {
        transform.Find( "Sprite" ).gameObject.SetActive( false );
        transform.Find( "ItemImg" ).gameObject.SetActive( false );

        if ( iType == 1 )
        {
            transform.Find( "Sprite" ).gameObject.SetActive( true );
            transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_icon_gold";
            transform.Find( "Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "NORMAL_GOODS" ) + " x " + iRef.ToString();
            // Currency icons are set to full scale and box icons to half scale, so the scale is
            // written on every branch for an entry that switches type.
            transform.Find( "Sprite" ).transform.localScale = new Vector3( 1f,1f,1f );
        }
        else if ( iType == 2 )
        {
            transform.Find( "Sprite" ).gameObject.SetActive( true );
            transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
            transform.Find( "Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "SPECIAL_GOODS" ) + " x " + iRef.ToString();
            transform.Find( "Sprite" ).transform.localScale = new Vector3( 1f, 1f, 1f );
        }
        else if ( iType == 5 )
        {
            transform.Find( "Sprite" ).gameObject.SetActive( true );
            string strTemp = string.Empty;
            // Uses the same id-to-icon mapping as the occupation reward preview. Ids 27 to 30
            // share the material box icon, and unknown ids show the random box with the RANDOM_BOX
            // text.
            if ( iRefId == 1 )
            {
                transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_adbox";
                strTemp = LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + iRefId );
            }
            else if ( iRefId == 5 )
            {
                transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_citizenbox";
                strTemp = LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + iRefId );
            }
            else if ( iRefId == 7 )
            {
                transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_namedcitizenbox";
                strTemp = LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + iRefId );
            }
            else if ( iRefId == 11 )
            {
                transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_randombox";
                strTemp = LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + iRefId );
            }
            else if( iRefId == 25 )
            {
                transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_equipmentbox";
                strTemp = LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + iRefId );
            }
            else if ( iRefId == 26 )
            {
                transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_mubox";
                strTemp = LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + iRefId );
            }
            else if ( iRefId == 27 || iRefId == 28 || iRefId == 29 || iRefId == 30 )
            {
                transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_materialbox";
                strTemp = LanguageManager.GetInst().GetText( "REWARD_GACHA_NAME_" + iRefId );
            }
            else
            {
                transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_1_icon_randombox";
                strTemp = LanguageManager.GetInst().GetText( "RANDOM_BOX" );
            }
            transform.Find( "Sprite" ).transform.localScale = new Vector3( 0.5f, 0.5f, 1f );
            transform.Find( "Label" ).GetComponent<UILabel>().text = strTemp + " x " + iRef;
        }
        else if ( iType == 7 )
        {
            transform.Find( "ItemImg" ).gameObject.SetActive( true );
            ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData( iRefId );
            // Grades 1 to 3 select the plain, rare and uniq frames, and any other grade keeps the
            // frame the entry already had.
            if ( itemData.m_iGrade == 1 )
            {
                transform.Find( "ItemImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
            }
            else if ( itemData.m_iGrade == 2 )
            {
                transform.Find( "ItemImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
            }
            else if ( itemData.m_iGrade == 3 )
            {
                transform.Find( "ItemImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
            }

            // The atlas is assigned before the sprite name, since the name is looked up in
            // whichever atlas the sprite holds. Type 1 and 5 items use the item atlas, and types
            // 2, 3 and 4 use the inven atlas with the "inven_", "inven_mask_" and "inven_pet_"
            // prefixes.
            if ( itemData.m_iType == 1 || itemData.m_iType == 5 )
            {
                transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pItemAtlas;
            }
            else
            {
                transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pInvenAtlas;
            }

            if ( itemData.m_iType == 1 )
            {
                transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
            }
            else if ( itemData.m_iType == 2 )
            {
                transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
            }
            else if ( itemData.m_iType == 3 )
            {
                transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
            }
            else if ( itemData.m_iType == 4 )
            {
                transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
            }
            else if ( itemData.m_iType == 5 )
            {
                transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
            }



            // The caption is the ITEM_ text for the item's id plus the amount, so item 40 with
            // amount 2 reads as that item's text followed by " x 2".
            transform.Find( "Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "ITEM_" + itemData.m_iId ) + " x " + iRef;
        }
    }
}
