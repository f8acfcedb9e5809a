/*
 * Fills a citizen card with one owned character's name, level, AP, DP, HP and RP bars and a
 * layered portrait, and on click hands that character to the scene controller for invasion
 * selection. Init must run before OnClick, because OnClick passes on the character that Init
 * stored. The portrait is stacked from child sprites under CitizenImg. The frame comes from
 * rarity, the body from skin colour plus a sex suffix, and hair, suit and mask are optional. The
 * face expression is picked from the desire id and the happiness rate.
 */
using UnityEngine;

public class LobbyScene_OccuaptionCitizenContent : MonoBehaviour
{
    /// <summary>
    /// Set by Init and handed to the controller in OnClick; it stays null until Init has run.
    /// </summary>
    CharacterManager.CharacterOwn m_pCharacterOwn;

    public LobbyScene_OccuaptionCitizenContent()
    {

    }

    /// <summary>
    /// Every child is looked up by path under this transform, so the prefab needs Name, Level, Ap,
    /// Dp, Hp/Slider, Rp/Slider and CitizenImg with its Body, Hair, Suit, Mask and Face children.
    /// </summary>
    public void Init( CharacterManager.CharacterOwn characterOwn )
    {
        m_pCharacterOwn = characterOwn;
        transform.Find( "Name" ).GetComponent<UILabel>().text = m_pCharacterOwn.m_pData.m_strName;
        // A name the label reports as wider than 70 is shortened by one character per pass until
        // the reported width is 70 or less, and then an ellipsis is appended. A name that already
        // fits is left untouched.
        if( transform.Find( "Name" ).GetComponent<UILabel>().width > 70 )
        {
            while( transform.Find( "Name" ).GetComponent<UILabel>().width > 70 )
            {
                transform.Find( "Name" ).GetComponent<UILabel>().text =
                    transform.Find( "Name" ).GetComponent<UILabel>().text.Substring( 0,transform.Find( "Name" ).GetComponent<UILabel>().text.Length - 1 );
            }

            transform.Find( "Name" ).GetComponent<UILabel>().text =
                transform.Find( "Name" ).GetComponent<UILabel>().text + "...";
        }
        transform.Find( "Level" ).GetComponent<UILabel>().text = "Lv."
            + CharacterManager.GetInst().GetCitizenLevelByExp( m_pCharacterOwn.GetExp() );
        transform.Find( "Ap" ).GetComponent<UILabel>().text = "AP " + CharacterManager.GetInst().GetCharacterAp( m_pCharacterOwn ).ToString();
        transform.Find( "Dp" ).GetComponent<UILabel>().text = "DP " + CharacterManager.GetInst().GetCharacterNowDp( m_pCharacterOwn ).ToString();
        // Bar fill is the current value over the maximum, so 30 of 120 HP gives 0.25.
        transform.Find( "Hp/Slider" ).GetComponent<UISlider>().value = 
            (float)CharacterManager.GetInst().GetNowHp( m_pCharacterOwn ) / (float)CharacterManager.GetInst().GetMaxHp( m_pCharacterOwn );
        transform.Find( "Rp/Slider" ).GetComponent<UISlider>().value =
            (float)CharacterManager.GetInst().GetNowRp( m_pCharacterOwn ) / (float)CharacterManager.GetInst().GetMaxRp( m_pCharacterOwn );
        // The default frame is set first, so any rarity value other than 2 or 3 shows the plain
        // frame.
        transform.Find( "CitizenImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        if ( m_pCharacterOwn.m_pData.m_iRareType == 2 )
        {
            transform.Find( "CitizenImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if ( m_pCharacterOwn.m_pData.m_iRareType == 3 )
        {
            transform.Find( "CitizenImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        // The "_w" suffix for sex type 2 is appended to the body sprite and to suits that are not
        // shared between sexes. Every other sex type gets no suffix.
        string sexString = string.Empty;
        if ( m_pCharacterOwn.m_pData.m_iSexType == 2 )
        {
            sexString = "_w";
        }
        //피부색
        if ( m_pCharacterOwn.m_pData.m_iSkinColorId == 1 )
        {
            // A skin colour id outside 1 to 3 leaves the Body sprite as it was.
            transform.Find( "CitizenImg/Body" ).GetComponent<UISprite>().spriteName = "thumbnail_caucasian" + sexString;
        }
        else if ( m_pCharacterOwn.m_pData.m_iSkinColorId == 2 )
        {
            transform.Find( "CitizenImg/Body" ).GetComponent<UISprite>().spriteName = "thumbnail_asian" + sexString;
        }
        else if ( m_pCharacterOwn.m_pData.m_iSkinColorId == 3 )
        {
            transform.Find( "CitizenImg/Body" ).GetComponent<UISprite>().spriteName = "thumbnail_african" + sexString;
        }
        //헤어 스타일
        transform.Find( "CitizenImg/Hair" ).gameObject.SetActive( false );
        // Hair is hidden first and shown only for a nonzero hair id. Its sprite name comes from
        // the hair data's citizen resource name.
        if ( m_pCharacterOwn.m_pData.m_iHairId != 0 )
        {
            transform.Find( "CitizenImg/Hair" ).gameObject.SetActive( true );
            transform.Find( "CitizenImg/Hair" ).GetComponent<UISprite>().spriteName = 
                "thumbnail_hair_" + CharacterManager.GetInst().GetHairData( m_pCharacterOwn.m_pData.m_iHairId ).m_strCitizenResName;
        }

        // Suit and Mask are hidden before the loop, so only item types that are equipped appear.
        // If several items of one type are equipped, the last one in the list wins.
        transform.Find( "CitizenImg" ).Find( "Suit" ).gameObject.SetActive( false );
        transform.Find( "CitizenImg" ).Find( "Mask" ).gameObject.SetActive( false );
        for ( int i = 0; i < m_pCharacterOwn.m_lEquipItem.Count; ++i )
        {
            if ( ItemManager.GetInst().GetItemData( m_pCharacterOwn.m_lEquipItem[i].m_iId ).m_iType == (int)ItemManager.ItemType.CLOTHING )
            {
                transform.Find( "CitizenImg/Suit" ).gameObject.SetActive( true );
                // A sex-shared suit has one sprite for both sexes, so the suffix is skipped.
                if ( ItemManager.GetInst().GetSuitItemDataByItemId( m_pCharacterOwn.m_lEquipItem[i].m_iId ).m_isSexSharing == false )
                {
                    transform.Find( "CitizenImg/Suit" ).GetComponent<UISprite>().spriteName =
                        "thumbnail_" + ItemManager.GetInst().GetItemData( m_pCharacterOwn.m_lEquipItem[i].m_iId ).m_strResName + sexString;
                }
                else
                {
                    transform.Find( "CitizenImg/Suit" ).GetComponent<UISprite>().spriteName =
                        "thumbnail_" + ItemManager.GetInst().GetItemData( m_pCharacterOwn.m_lEquipItem[i].m_iId ).m_strResName;
                }
            }
            else if ( ItemManager.GetInst().GetItemData( m_pCharacterOwn.m_lEquipItem[i].m_iId ).m_iType == (int)ItemManager.ItemType.MASK )
            {
                transform.Find( "CitizenImg/Mask" ).gameObject.SetActive( true );
                transform.Find( "CitizenImg/Mask" ).GetComponent<UISprite>().spriteName =
                    "thumbnail_mask_" + ItemManager.GetInst().GetItemData( m_pCharacterOwn.m_lEquipItem[i].m_iId ).m_strResName;
            }
        }

        //얼굴
        if ( m_pCharacterOwn.m_iDesireId != 0 )
        {
            // Face priority: a nonzero desire id gives angry. Otherwise a happiness rate at or
            // below the SAD_HAPPINESS constant gives sad, and anything higher gives happy. With a
            // constant of 30, a rate of 30 is sad and 31 is happy.
            transform.Find( "CitizenImg/Face" ).GetComponent<UISprite>().spriteName =
                "thumbnail_" + CharacterManager.GetInst().GetFaceData( m_pCharacterOwn.m_pData.m_iFaceId ).m_strCitizenResName + "_angry";
        }
        else if ( CharacterManager.GetInst().GetNowHappinessRate( m_pCharacterOwn ) <= int.Parse( GlobalManager.GetInst().GetConstValue( "SAD_HAPPINESS" ) ) )
        {
            transform.Find( "CitizenImg/Face" ).GetComponent<UISprite>().spriteName =
                "thumbnail_" + CharacterManager.GetInst().GetFaceData( m_pCharacterOwn.m_pData.m_iFaceId ).m_strCitizenResName + "_sad";
        }
        else
        {
            transform.Find( "CitizenImg/Face" ).GetComponent<UISprite>().spriteName =
                "thumbnail_" + CharacterManager.GetInst().GetFaceData( m_pCharacterOwn.m_pData.m_iFaceId ).m_strCitizenResName + "_happy";
        }
    }

    public void OnClick()
    {
        // The controller is found by the GameObject name "SceneController". The list panel is
        // closed through OnlyClosePanel, and the character is stored as the controller's selection
        // before the info panel opens in the InvasionSelect state.
        LobbyScene_Controller pParent = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();
        pParent.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().OnlyClosePanel();
        pParent.m_pSelectCharacter = m_pCharacterOwn;
        pParent.OpenCitizenInfoPanel( LobbyScene_CitizenInfoPanel.PanelState.InvasionSelect );
    }
}
