/*
 * Shows the selected character's gear for one slot and lists inventory gear that character can
 * equip there. OpenPanel maps the slot to an item type (Suit 2, Mask 3, Bot 4) and stores it in
 * m_iItemType. It then fills the equipped-item card and rebuilds the list from InventoryManager.
 * ClearItem relies on that stored type and on the cached controller, so OpenPanel must run first.
 * Closing returns the player to the citizen info panel.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class LobbyScene_EquipItemPanel : MonoBehaviour
{
	// Object Controller
	LobbyScene_Controller m_pLobbyScene = null;
	
	public UITable m_pEquipItemListTable = null;
	
	public GameObject m_pItemListContent = null;

	public enum PanelState
	{
		Suit = 0,
		Mask,
		Bot
	}

	/// <summary>
	/// Item type of the slot being shown; only OpenPanel sets it, and ClearItem reads it again.
	/// </summary>
	[HideInInspector]
	public int m_iItemType = 0;

	[HideInInspector]
	public PanelState m_ePanelState = PanelState.Suit;

	public PanelState GetPanelState()
	{
		return m_ePanelState;
	}

	public void OpenPanel( PanelState panelState )
	{
		m_pLobbyScene = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();

		gameObject.SetActive( true );

		m_ePanelState = panelState;

		if( m_ePanelState == PanelState.Suit )
		{
			m_iItemType = 2;
		}
		else if( m_ePanelState == PanelState.Mask )
		{
			m_iItemType = 3;
		}
		else if( m_ePanelState == PanelState.Bot )
		{
			m_iItemType = 4;
		}

		// Clears the old rows. DestroyImmediate detaches each child at once, so index 0 always
		// gives the next one and the loop runs once per original child.
		for( int i = m_pEquipItemListTable.transform.childCount; i > 0; --i )
		{
			Transform t = m_pEquipItemListTable.transform.GetChild( 0 );
			DestroyImmediate( t.gameObject );
		}

		if( m_pLobbyScene.m_pSelectCharacter.isEquipItem( m_iItemType ) == true )
		{
			transform.Find( "EquipItem/Empty" ).gameObject.SetActive( false );
			ItemManager.ItemData _ItemData = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( m_iItemType );
			
			// The card sprites are first reset to the plain frame and replaced only for grade 2 or
			// 3. Because of the reset, a previous item's rare frame does not linger.
			transform.Find( "EquipItem" ).GetComponent<UIButton>().normalSprite = "lobby_content_box_small";
			transform.Find( "EquipItem/ItemImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
			
			if( _ItemData.m_iGrade == 2 )
			{
				transform.Find( "EquipItem" ).GetComponent<UIButton>().normalSprite = "lobby_content_box_small_rare";
				transform.Find( "EquipItem/ItemImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
			}
			else if( _ItemData.m_iGrade == 3 )
			{
				transform.Find( "EquipItem" ).GetComponent<UIButton>().normalSprite = "lobby_content_box_small_uniq";
				transform.Find( "EquipItem/ItemImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
			}

			transform.Find( "EquipItem/Name" ).GetComponent<UILabel>().text = "[ " + LanguageManager.GetInst().GetText( "ITEM_" + _ItemData.m_iId ) + " ]";
			transform.Find( "EquipItem/ItemImg" ).gameObject.SetActive( true );

			// Icon sprite names are "inven_" plus the resource name for suits, with "mask_" or
			// "pet_" inserted for masks and bots.
			if( _ItemData.m_iType == 2 )
			{
				transform.Find( "EquipItem/ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_" + _ItemData.m_strResName;
			}
			else if( _ItemData.m_iType == 3 )
			{
				transform.Find( "EquipItem/ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_mask_" + _ItemData.m_strResName;
			}
			else if( _ItemData.m_iType == 4 )
			{
				transform.Find( "EquipItem/ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_pet_" + _ItemData.m_strResName;
			}

			// Collects label/value pairs for the card and skips any stat equal to zero. Suit and
			// mask pairs use fixed keys, while bot pairs use localized text as keys.
			Dictionary<string, string> dictAbility = new Dictionary<string, string>();

			if( _ItemData.m_iType == 2 )
			{
				ItemManager.ItemSuitData _SuitData = ItemManager.GetInst().GetSuitItemDataByItemId( _ItemData.m_iId );
				if( _SuitData.m_iPlusRp != 0 ) dictAbility.Add( "Rp", _SuitData.m_iPlusRp.ToString() );
				if( _SuitData.m_iCon != 0 ) dictAbility.Add( "Con", _SuitData.m_iCon.ToString() );
				if( _SuitData.m_iDex != 0 ) dictAbility.Add( "Dex", _SuitData.m_iDex.ToString() );
				if( _SuitData.m_iStr != 0 ) dictAbility.Add( "Str", _SuitData.m_iStr.ToString() );
				if( _SuitData.m_iLuck != 0 ) dictAbility.Add( "Luck", _SuitData.m_iLuck.ToString() );
				if( _SuitData.m_iPlusSpeed != 0 ) dictAbility.Add( "Speed", _SuitData.m_iPlusSpeed.ToString() );
			}
			else if( _ItemData.m_iType == 3 )
			{
				ItemManager.ItemMaskData _MaskData = ItemManager.GetInst().GetMaskItemDataByItemId( _ItemData.m_iId );
				if( _MaskData.m_iPlusRp != 0 ) dictAbility.Add( "Rp", _MaskData.m_iPlusRp.ToString() );
				if( _MaskData.m_iCon != 0 ) dictAbility.Add( "Con", _MaskData.m_iCon.ToString() );
				if( _MaskData.m_iDex != 0 ) dictAbility.Add( "Dex", _MaskData.m_iDex.ToString() );
				if( _MaskData.m_iStr != 0 ) dictAbility.Add( "Str", _MaskData.m_iStr.ToString() );
				if( _MaskData.m_iLuck != 0 ) dictAbility.Add( "Luck", _MaskData.m_iLuck.ToString() );
				if( _MaskData.m_iPlusSpeed != 0 ) dictAbility.Add( "Speed", _MaskData.m_iPlusSpeed.ToString() );
			}
			else if( _ItemData.m_iType == 4 )
			{
				ItemManager.ItemBotData _BotData = ItemManager.GetInst().GetBotItemDataByItemId( _ItemData.m_iId );
				if( _BotData.m_iAttackDamage != 0 ) dictAbility.Add( LanguageManager.GetInst().GetText( "ATTACK_DAMAGE" ), _BotData.m_iAttackDamage.ToString() );
				if( _BotData.m_fAttackDelay != 0f ) dictAbility.Add( LanguageManager.GetInst().GetText( "ATTACK_DELAY" ), _BotData.m_fAttackDelay.ToString() );
				if( _BotData.m_fDetectRagne != 0f ) dictAbility.Add( LanguageManager.GetInst().GetText( "DETECT_RANGE" ), _BotData.m_fDetectRagne.ToString() );
				// Missile traits are gathered as localized words and joined with "/". For example,
				// move type 3 with a positive explosion range gives the guided text, a slash, then
				// the explosion text. Move types 2 and 3 exclude each other, while explosion and
				// knockback can both be added.
				MissileManager.MissileData _MissileData = MissileManager.GetInst().GetMissileData( _BotData.m_iMissileId );
				List<string> lMissileFeature = new List<string>();
				if( _MissileData.m_iMoveType == 2 ) lMissileFeature.Add( LanguageManager.GetInst().GetText( "MISSILE_PASS" ) );
				else if( _MissileData.m_iMoveType == 3 ) lMissileFeature.Add( LanguageManager.GetInst().GetText( "MISSILE_GUIDED" ) );
				if( _MissileData.m_fExplosionRange > 0f ) lMissileFeature.Add( LanguageManager.GetInst().GetText( "MISSILE_EXPLOSION" ) );
				if( _MissileData.m_fKnockbackPower > 0f ) lMissileFeature.Add( LanguageManager.GetInst().GetText( "MISSILE_KNOCKBACK" ) );

				if( lMissileFeature.Count != 0 )
				{
					string strFeature = string.Empty;

					for( int i = 0; i < lMissileFeature.Count; i++ )
					{
						strFeature += lMissileFeature[ i ];

						if( i < lMissileFeature.Count - 1 )
						{
							strFeature += "/";
						}
					}

					dictAbility.Add( LanguageManager.GetInst().GetText( "MISSILE_FEATURE_FEATURE" ), strFeature );
				}
			}
			
			// _nHalf is the 1-based position of the current pair: positions 1 to 3 fill the first
			// column and later ones the second. A newline follows each pair except the last and
			// the third. With 5 pairs, column one gets pairs 1 to 3 with breaks after 1 and 2, and
			// column two gets 4 and 5 with a break after 4 only.
			int _nHalf = 1;
			
			string strLabelName1 = string.Empty;
			string strLabelValue1 = string.Empty;
			string strLabelName2 = string.Empty;
			string strLabelValue2 = string.Empty;
			
			foreach( KeyValuePair<string, string> _pair in dictAbility )
			{
				if( _nHalf <= 3 )
				{
					strLabelName1 += _pair.Key;
					strLabelValue1 += ": " + _pair.Value;
					
					if( dictAbility.Count > _nHalf && _nHalf != 3 )
					{
						strLabelName1 += "\n";
						strLabelValue1 += "\n";
					}
				}
				else
				{
					strLabelName2 += _pair.Key;
					strLabelValue2 += ": " + _pair.Value;
					
					if( dictAbility.Count > _nHalf )
					{
						strLabelName2 += "\n";
						strLabelValue2 += "\n";
					}
				}
				
				_nHalf++;
			}
			
			transform.Find( "EquipItem/AbilityName1" ).GetComponent<UILabel>().text = strLabelName1;
			transform.Find( "EquipItem/AbilityValue1" ).GetComponent<UILabel>().text = strLabelValue1;
			transform.Find( "EquipItem/AbilityName2" ).GetComponent<UILabel>().text = strLabelName2;
			transform.Find( "EquipItem/AbilityValue2" ).GetComponent<UILabel>().text = strLabelValue2;

			// Shows the ruby cost of clearing the equipped item, read from the grade table by the
			// item's type, grade and grade level.
			int nItemType = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( m_iItemType ).m_iType;
			int nItemGrade = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( m_iItemType ).m_iGrade;
			int nItemGradeLevel = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( m_iItemType ).m_iGradeLevel;
			
			transform.Find( "EquipItem/Ruby" ).GetComponent<UILabel>().text = ItemManager.GetInst().GetItemGrade( nItemType, nItemGrade, nItemGradeLevel ).m_iClearRuby.ToString();
		}
		else
		{
			transform.Find( "EquipItem/Empty" ).gameObject.SetActive( true );
			transform.Find( "EquipItem/ItemImg" ).gameObject.SetActive( false );
			transform.Find( "EquipItem/Name" ).GetComponent<UILabel>().text = string.Empty;
			transform.Find( "EquipItem/AbilityName1" ).GetComponent<UILabel>().text = string.Empty;
			transform.Find( "EquipItem/AbilityValue1" ).GetComponent<UILabel>().text = string.Empty;
			transform.Find( "EquipItem/AbilityName2" ).GetComponent<UILabel>().text = string.Empty;
			transform.Find( "EquipItem/AbilityValue2" ).GetComponent<UILabel>().text = string.Empty;
			transform.Find( "EquipItem/Ruby" ).GetComponent<UILabel>().text = string.Empty;
		}

		int nCount = 0;

		for( int i = 0; i < InventoryManager.GetInst().m_lItemInventory.Count; i++ )
		{
			ItemManager.ItemData _itemData = ItemManager.GetInst().GetItemData( InventoryManager.GetInst().m_lItemInventory[i].m_iId );

			// An inventory item is listed only when its type matches this slot and its use grade
			// equals the selected character's grade. nCount records how many rows were created, so
			// the empty message can be decided below.
			if( _itemData.m_iType == m_iItemType && _itemData.m_iUseGrade == m_pLobbyScene.m_pSelectCharacter.m_pData.m_iGrade )
			{
				nCount++;
				GameObject _obj = NGUITools.AddChild( m_pEquipItemListTable.gameObject, m_pItemListContent );
				_obj.GetComponent<LobbyScene_ItemListContent>().Init( InventoryManager.GetInst().m_lItemInventory[i], LobbyScene_ItemListContent.State.Equip, m_iItemType );
			}
		}

		// This top-level Empty label belongs to the list and is separate from the EquipItem/Empty
		// marker on the card.
		if( nCount == 0 )
		{
			transform.Find( "Empty" ).gameObject.SetActive( true );
			transform.Find( "Empty" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "EQUIP_ITEM_EMPTY" );
		}
		else
		{
			transform.Find( "Empty" ).gameObject.SetActive( false );
		}
		
		m_pEquipItemListTable.GetComponent<UITable>().Reposition();
		m_pEquipItemListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount( 0f, 0f, false );
	}

	public void ClearItem()
	{
		// Clearing needs an equipped item, then free inventory room, then enough rubies. Each
		// failed check opens its own message.
		if( m_pLobbyScene.m_pSelectCharacter.isEquipItem( m_iItemType ) == true )
		{
			// There is room only when the current count is strictly below the capacity of the
			// current inventory level. For example, 19 of 20 passes, while 20 of 20 opens the
			// lack-of-inventory dialog.
			if( InventoryManager.GetInst().GetNowItemCount() < InventoryManager.GetInst().GetInventoryData( InventoryManager.GetInst().m_iNowInventoryLevel ).m_iCount )
			{
				string strName = m_pLobbyScene.m_pSelectCharacter.m_pData.m_strName;
				
				int nItemType = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( m_iItemType ).m_iType;
				int nItemGrade = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( m_iItemType ).m_iGrade;
				int nItemGradeLevel = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( m_iItemType ).m_iGradeLevel;
				
				int nRubyCount = ItemManager.GetInst().GetItemGrade( nItemType, nItemGrade, nItemGradeLevel ).m_iClearRuby;
				
				// A balance equal to the cost is enough: with a cost of 30, a balance of 30 rubies
				// opens the confirmation, and 29 opens the lack-of-ruby message.
				if( PlayerManager.GetInst().GetRuby() >= nRubyCount )
				{
					string strItemName = LanguageManager.GetInst().GetText( "ITEM_" + m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( m_iItemType ).m_iId );
					// The confirmation text is filled with the character name, the ruby cost and
					// the localized item name, in that order. The dialog is tagged ClearItem.
					m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText( "CLEAR_ITEM", strName, nRubyCount.ToString(), strItemName ),
					                                UI_OkCancel.State.ClearItem, true, null );
				}
				else
				{
					m_pLobbyScene.OpenOkPanel( LanguageManager.GetInst().GetText( "LACK_RUBY" ), UI_Ok.State.Normal );
				}
			}
			else
			{
				m_pLobbyScene.m_pFeedBackPanel.OpenImgOkCancelPanel(
					LanguageManager.GetInst().GetText( "LACK_INVENTORY" ),
					LanguageManager.GetInst().GetText( "WARNING_OK_1_WARNING" ), "lobby_1_caution_3",
					UI_ImgOkCanel.State.LackInventory
					);
			}
		}
	}

	public void ClosePanel()
	{
		m_pLobbyScene.m_pBlackBG.SetActive( false );
		gameObject.SetActive( false );
		
		// Reopens the citizen info panel with that panel's own current state, so closing lands the
		// player back on it.
		m_pLobbyScene.OpenCitizenInfoPanel( m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState() );
	}
}
