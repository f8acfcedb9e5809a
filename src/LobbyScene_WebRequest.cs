using UnityEngine;
using System.Collections.Generic;
using ChemiJson;
using DG.Tweening;

public class LobbyScene_WebRequest : MonoBehaviour
{
    public LobbyScene_Controller m_pLobbyScene;                           // LobbyScene Controller

    /**
     * 시민 장비 착용
     * @param characterSrl 캐릭터 시리얼 번호
     * @param itemType 아이템 타입
     * @param itemId 아이템 아이디
     * @param isUnEquip 해제 일때 true 아닐때 false
     */
    public void EquipItem( int characterSrl, int itemType, int itemId, bool isUnEquip )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "srl", characterSrl );
        request.Add( "itemType", itemType );
        request.Add( "itemId", itemId );
        request.Add( "isUnequip", isUnEquip );
        WebServer.Instance.StartWebRequest( "character/equipItem", request, true );
    }

    /*
     * 시민 장비 착용 결과 처리
     */
    public void EquipItemComplete()
    {
        for( int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; ++i )
        {
            if( m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId )
            {
                CharacterManager.CharacterOwn _myUnitData = m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn;
                CharacterManager.GetInst().SetEquipItemCostume( m_pLobbyScene.m_lCharacterUnitList[i].m_pSkeletonAnim, _myUnitData.m_pData, _myUnitData.m_lEquipItem );
                break;
            }
        }

        SoundManager.Instance.PlayShot( "uw_snd_change" );
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.CloseEquipItemListPanel();
    }

    /*
     * 시민 장비 착용 실패 처리
     * @param failType 실패 타입
     */
    public void EquipItemFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "character/equipItem" ) + "\n" + LanguageManager.GetInst().GetText( "EQUIP_ITEM_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
    * 아이템 분해 
    * @param itemId 아이템 아이디
    */
    public void DecomposeItem( int itemId )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "id", itemId );
        WebServer.Instance.StartWebRequest( "item/decompose", request, true );
    }

    /*
     * 아이템 분해 결과 처리
     */
    public void DecomposeItemComplete()
    {
        SoundManager.Instance.PlayShot( "etc-sound0032" );
        m_pLobbyScene.OpenDecomposeItemList( true, true );
    }

    /*
     * 아이템 분해 실패 처리
     * @param failType 실패 타입
     */
    public void DecomposeItemFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "item/decompose" ) + "\n" + LanguageManager.GetInst().GetText( "DECOMPOSE_ITEM_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 연료 제조
     * @param dItems 아이템 정보를 담은 딕션너리 (key : 아이템 아이디, value : 개수)
     */
    public void FuelItmes( Dictionary<int, int> dItems )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        List<object> items = new List<object>();
        foreach( KeyValuePair<int, int> item in dItems )
        {
            List<object> itemInfo = new List<object>();
            itemInfo.Add( item.Key );
            itemInfo.Add( item.Value );
            items.Add( itemInfo );
        }
        request.Add( "items", items );
        WebServer.Instance.StartWebRequest( "lobby/createFuels", request, true );
    }

    /*
     * 연료 제조 결과 처리
     */
    public void FuelItemsComplete()
    {
        m_pLobbyScene.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().UpdatePanel( false );
    }

    /*
     * 연료 제조 실패 처리
     * @param failType 실패 타입
     */
    public void FuelItemsFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "lobby/createFuels" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
    * 아이템 판매
    * @param dItems 아이템 정보를 담은 딕션너리 (key : 아이템 아이디, value : 개수)
    * @param characterSrl 캐릭터 시리얼 번호 (캐릭터에 대한 판매가 아닐때 0 or 냅둔다)
    */
    public void SellItems( Dictionary<int, int> dItems, int characterSrl = 0 )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        List<object> items = new List<object>();
        foreach( KeyValuePair<int, int> item in dItems )
        {
            List<object> itemInfo = new List<object>();
            itemInfo.Add( item.Key );
            itemInfo.Add( item.Value );
            items.Add( itemInfo );
        }
        request.Add( "items", items );
        if( characterSrl != 0 )
        {
            request.Add( "characterSrl", characterSrl );
        }
        WebServer.Instance.StartWebRequest( "item/sells", request, true );
    }

    /*
     *캐릭터에게 아이템 판매 결과 처리
     *@params items 판매한 아이템 정보
     */
    public void CharacterSellsItemComplete( List<object> items )
    {
        int _iSellGold = 0;
        for( int i = 0; i < items.Count; ++i )
        {
            List<object> itemInfo = (List<object>)items[i];
            int _iId = (int)itemInfo[0];
            int _iReminder = (int)itemInfo[1];
            ItemManager.ItemData _pData = ItemManager.GetInst().GetItemData( _iId );
            ItemManager.ItemGrade _pGradeData = ItemManager.GetInst().GetItemGrade( _pData.m_iType, _pData.m_iGrade, _pData.m_iGradeLevel );
            _iSellGold += _pGradeData.m_iSellGold * _iReminder;
        }

        m_pLobbyScene.GettingGoldEffect( m_pLobbyScene.m_pExploreReturnPanel.transform.Find( "SellsBack/Sprite" ).position, 0, 360, 50, 80, RoomManager.GetInst().GetGoldIconCnt( _iSellGold ) );
        m_pLobbyScene.OpenExploreFindListPanel( false, m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().GetPanelState() );
    }

    /*
   *아이템 판매 결과 처리
   *@params items 판매한 아이템 정보
   */
    public void InventorySellsItemComplete( List<object> items )
    {
        int _iSellGold = 0;
        for( int i = 0; i < items.Count; ++i )
        {
            List<object> itemInfo = (List<object>)items[i];
            int _iId = (int)itemInfo[0];
            int _iReminder = (int)itemInfo[1];
            ItemManager.ItemData _pData = ItemManager.GetInst().GetItemData( _iId );
            ItemManager.ItemGrade _pGradeData = ItemManager.GetInst().GetItemGrade( _pData.m_iType, _pData.m_iGrade, _pData.m_iGradeLevel );
            _iSellGold += _pGradeData.m_iSellGold * _iReminder;
        }

        m_pLobbyScene.GettingGoldEffect( m_pLobbyScene.m_pItemListPanel.transform.Find( "BundlesBack/Sprite" ).position, 0, 360, 50, 80, RoomManager.GetInst().GetGoldIconCnt( _iSellGold ) );
        m_pLobbyScene.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().UpdatePanel( false );
    }

    /*
     * 아이템 판매 실패 처리
     * @params failType 실패 타입
     */
    public void SellItemsFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "item/sells" ) + "\n" + LanguageManager.GetInst().GetText( "SELL_ITEM_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 생신할 아이템 레시피 선택
     * @params recipeId 생산할 아이템 레시피 아이디
     */
    public void ProductItemStart( int recipeId )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId );
        request.Add( "itemRecipeId", recipeId );
        WebServer.Instance.StartWebRequest( "shelterFloor/procFactorySetItemRecipe", request, true );
    }

    /*
     * 생신할 아이템 레시피 선택 결과 처리
     */
    public void ProductItemStartComplete()
    {
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.CloseItemRecipeListPanel();
    }

    /*
     * 생신할 아이템 레시피 선택 실패 처리
     * @params failType 실패 타입
     */
    public void ProductItemStartFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "shelterFloor/procFactorySetItemRecipe" ) + "\n" + LanguageManager.GetInst().GetText( "SELECT_PRODUCT_ITEM_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 아이템 생산
     * @params isAccel 유물 자원으로 설치시 true
     * @params recipeId 생산할 아이템 레시피 아이디
     */
    public void ProductItem( bool isAccel, int recipeId )
    {
        AnalyticsManager.GetInst().ItemProductComplete( recipeId );
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId );
        request.Add( "isAccel", isAccel );
        request.Add( "itemRecipeId", recipeId );
        WebServer.Instance.StartWebRequest( "shelterFloor/procFactoryCreateItem", request, true );
    }

    /*
     * 아이템 생산 결과 처리
     */
    public void ProductItemComplete( int recipeId )
    {
        SocialManager.GetInst().ReportProgress( "Achievement_7", 100, null );
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.CloseRoomPanel();
        int _iItemId = ItemManager.GetInst().GetItemRecipeData( recipeId ).m_iProductItemId;
        m_pLobbyScene.OpenProductItemResultPanel( _iItemId );
    }

    /*
     * 아이템 생산 실패 처리
     * @params failType 실패 타입
     */
    public void ProductItemFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "shelterFloor/procFactoryCreateItem" ) + "\n" + LanguageManager.GetInst().GetText( "PRODUCT_ITEM_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 골드 생산 설치
     */
    public void CreateGold()
    {
        AnalyticsManager.GetInst().FirstCreateGold();

        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest( "shelterFloor/procProduction", request, true );
    }

    /*
     * 골드 생산 설치 결과 처리
     */
    public void CreateGoldComplete()
    {
        int _iProductionAmount = RoomManager.GetInst().GetTotalProductionAmount();
        MissionManager.GetInst().IncreaseActiveMissionData( MissionManager.MissionType.ProductionGold, 0, _iProductionAmount, 0 );
        m_pLobbyScene.ShelterCreateGoldRoomCheck();
        m_pLobbyScene.m_pLobbyAlarm.CompleteCreateCheck();
        m_pLobbyScene.CreateTimeCheck();
    }

    /**
     * 골드 생산 설치 실패 처리
     * @params failType 실패 타입
     */
    public void CreateGoldFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "shelterFloor/procProduction" ) + "\n" + LanguageManager.GetInst().GetText( "CREATE_GOLD_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 돌연변이 치료
     * @params isAccel 유물 자원으로 치료시 true
     * isDirect 우편 수령 돌연변이 치료시 true
     */
    public void CureMutation( bool isAccel, bool isDirect )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId );
        request.Add( "isAccel", isAccel );
        request.Add( "isDirect", isDirect );
        
        WebServer.Instance.StartWebRequest( "shelterFloor/procCure", request, true );
    }

    /*
     * 돌연변이 결과 처리
     */
    public void CureMutationComplete(bool isDirect)
    {
        if( !isDirect )
        {
            UIReuseGrid _pMutationGrid = m_pLobbyScene.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().m_pMutationReuseGrid;
            for( int i = 0; i < _pMutationGrid.transform.childCount; ++i )
            {
                LobbyScene_MutationListContent _pMutationContent = _pMutationGrid.transform.GetChild( i ).GetComponent<LobbyScene_MutationListContent>();
                if( _pMutationContent.GetCellData() != null && _pMutationContent.GetCellData().m_pCharacterOwn != null )
                {
                    if( _pMutationContent.GetCellData().m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId )
                    {
                        //치료 이펙트
                        GameObject _pEffect = Instantiate( ResourcesManager.GetInst().GetEffectResources( "CureEffect" ) ) as GameObject;
                        _pEffect.transform.parent = _pMutationGrid.transform.GetChild( i );
                        _pEffect.transform.localPosition = _pMutationGrid.transform.GetChild( i ).Find( "CitizenImg" ).localPosition;
                        m_pLobbyScene.SetGoodsUI();
                        m_pLobbyScene.m_pLobbyAlarm.CompleteCureCheck();
                        _pMutationContent.UpdateData( _pMutationContent.GetCellData() );
                        break;
                    }
                }
            }
        }
        else
        {
            m_pLobbyScene.SetGoodsUI();
            m_pLobbyScene.m_pLobbyAlarm.CompleteCureCheck();
        }

        //유닛 치료 이펙트 추가
        for(int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            if( m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId )
            {
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();
                break;
            }
        }
    }

    /*
     * 돌연변이 실패 처리
     * @params failType 실패 타입
     */
    public void CureMutationFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "shelterFloor/procCure" ) + "\n" + LanguageManager.GetInst().GetText( "MUTATION_CURE_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 돌연변이 시민 교체
     * @param isDirect 우편 수령 돌연변이 치료시 true
     */
    public void ChangeMutation( bool isDirect )
    {
        AnalyticsManager.GetInst().FirstCitizenGet();
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId );
        request.Add( "isDirect", isDirect );

        WebServer.Instance.StartWebRequest( "shelterFloor/procCureOkAndExit", request, true );
    }

    /*
     * 돌연변이 시민 교체 결과 처리
     * @param isDirect 우편 수령 돌연변이 치료시 true
     */
    public void ChangeMutationComplete( bool isDirect )
    {
        SoundManager.Instance.PlayShot( "uw_snd_rebirth" );

        for(int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            if(m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId)
            {
                DestroyImmediate( m_pLobbyScene.m_lCharacterUnitList[i].gameObject );
                m_pLobbyScene.m_lCharacterUnitList.RemoveAt( i );
                break;
            }
        }

        m_pLobbyScene.m_pLobbyAlarm.CompleteCureCheck();
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();

        if( !isDirect )
        {
            m_pLobbyScene.CloseRoomPanel();
        }

        m_pLobbyScene.OpenCitizenInfoPanel( LobbyScene_CitizenInfoPanel.PanelState.ChangeCitizen );
    }

    /*
     * 돌연변이 시민 교체 실패 처리
     * @param failType 실패 타입
     */
    public void ChangeMutationFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "shelterFloor/procCureOkAndExit" ) + "\n" + LanguageManager.GetInst().GetText( "MUTATION_CHANGE_CITIZEN_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 슬롯 이탈
     * @param isDirect 우편 수령시 true
     * @param isAccel 유물 자원 사용시 true
     */
    public void RoomSlotExit( bool isDirect, bool isAccel )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "isDirect", isDirect);
        request.Add( "characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId );
        if(isAccel)
        {
            request.Add( "onAccelIfEffect", null );
        }

        WebServer.Instance.StartWebRequest( "shelterFloor/exit", request, true );
    }

    /*
     * 슬롯 이탈 결과 처리
     * @param isDirect 우편 수령시 true
     */
    public void RoomSlotExitComplete(bool isDirect)
    {
        RoomManager.RoomsData _pRoomData = RoomManager.GetInst().GetRoomData( m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iShelterRoomId );
        for( int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; ++i )
        {
            if( m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId )
            {
                //랜덤 이벤트
                if( m_pLobbyScene.m_lCharacterUnitList[i].m_isRandomEvent )
                {
                    m_pLobbyScene.m_lCharacterUnitList[i].m_isRandomEvent = false;
                    m_pLobbyScene.m_lCharacterUnitList[i].m_pRandomEventIcon.SetActive( false );
                }
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();
                break;
            }
        }
        if( _pRoomData.m_iType == 1 || _pRoomData.m_iType == 2 || _pRoomData.m_iType == 4 || _pRoomData.m_iType == 5 )
        {
            m_pLobbyScene.CitizenSlotExitMove();
            if( _pRoomData.m_iType == 1 )
            {
                if( !isDirect )
                {
                    m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Live );
                }
            }
            else if( _pRoomData.m_iType == 2 )
            {
                m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Create );
            }
            else if( _pRoomData.m_iType == 4 )
            {
                m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Gate );
            }
            else if( _pRoomData.m_iType == 5 )
            {
                m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Product );
            }
        }
        else if( _pRoomData.m_iType == 3 )
        {
            m_pLobbyScene.MutationSlotDelete();
            m_pLobbyScene.m_pLobbyAlarm.CompleteCureCheck();
            m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Cure );
        }
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.CitizenTouchAbleUpdate();
        m_pLobbyScene.CreateTimeCheck();
        m_pLobbyScene.GetRoomById( m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iId ).SetRoom();
    }

    /*
     * 슬롯 이탈 실패 처리
     * @params failType 실패 타입
     */
    public void RoomSlotExitFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "shelterFloor/exit" ) + "\n" + LanguageManager.GetInst().GetText( "SLOT_EXIT_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 슬롯 입성
     * @param isSelectSlot 슬롯 리스트를 통해 입성 하였을때
     */
    public void RoomSlotEntry( bool isSelectSlot )
    {
        AnalyticsManager.GetInst().FirstCitizenEntry();
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "id", m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iId );
        request.Add( "slot", m_pLobbyScene.m_pSelectSlot.m_iSlot );
        request.Add( "characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId );
        request.Add( "isSelectSlot", isSelectSlot );
        WebServer.Instance.StartWebRequest( "shelterFloor/entry", request, true );
    }

    /*
     * 슬롯 입성 결과 처리
     * @param isSelectSlot 슬롯 리스트를 통해 입성 하였을때
     */
    public void RoomSlotEntryComplete( bool isSelectSlot )
    {
        SoundManager.Instance.PlayShot( "slot" );
        RoomManager.RoomsData _pRoomData = RoomManager.GetInst().GetRoomData( m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iShelterRoomId );

        //캐릭터 상태 변경 처리
        for( int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; ++i )
        {
            if( m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId )
            {
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();
                break;
            }
        }
        //슬롯에 따라 이동 상태 변경
        if( _pRoomData.m_iType == 1 || _pRoomData.m_iType == 2 || _pRoomData.m_iType == 4 || _pRoomData.m_iType == 5 )
        {
            m_pLobbyScene.CitizenSlotEntryMove();
            m_pLobbyScene.CloseCitizenListPanel();
            if( !TutorialManager.Instance.isEnable )
            {
                //HP회복
                if( PlayerPrefs.GetInt( "HpCure", 0 ) == 0 && PlayerPrefs.GetInt( "GuideStep", 1 ) == 3 )
                {
                    //회복실 입성으로 활성화됨
                    for( int i = 0; i < m_pLobbyScene.m_pRooms.transform.childCount; ++i )
                    {
                        LobbyScene_Room _pRoom = m_pLobbyScene.m_pRooms.transform.GetChild( i ).GetComponent<LobbyScene_Room>();
                        if( RoomManager.GetInst().GetRoomData( _pRoom.m_pFloorData.m_iShelterRoomId ).m_iType == 1 )
                        {
                            PlayerPrefs.SetInt( "GuideStep", 4 );
                            PlayerPrefs.SetInt( "HpCure", 1 );
                            m_pLobbyScene.GuideFocusOff( _pRoom.transform );
                            if(PlayerPrefs.GetInt("MutationGet", 0) == 0 && PlayerPrefs.GetInt( "GuideStep", 1 ) == 4 && m_pLobbyScene.m_pLobbyAlarm.GetAlarm( 5 ) != null)
                            {
                                m_pLobbyScene.GuideFocusOn( m_pLobbyScene.m_pLobbyAlarm.GetAlarm( 5 ).transform , true);
                            }
                            break;
                        }
                    }
                }
            }
            else if( _pRoomData.m_iType == 1 )
            {
                m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Live );
            }
            else if( _pRoomData.m_iType == 2 )
            {
                m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Create );
            }
            else if( _pRoomData.m_iType == 4 )
            {
                m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Gate );
            }
            else if( _pRoomData.m_iType == 5 )
            {
                m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Product );
            }
        }
        else if( _pRoomData.m_iType == 3 )
        {
            GameObject _pMutationObj = Instantiate( m_pLobbyScene.m_pCharacterUnitRes );
            m_pLobbyScene.m_lCharacterUnitList.Add( _pMutationObj.GetComponent<LobbyScene_CharacterUnit>() );
            _pMutationObj.GetComponent<LobbyScene_CharacterUnit>().Init( m_pLobbyScene.m_pSelectCharacter, m_pLobbyScene );
            _pMutationObj.GetComponent<LobbyScene_CharacterUnit>().SetStartState();

            //치료실 입성으로 활성화됨
            if( !TutorialManager.Instance.isEnable )
            {
                if( PlayerPrefs.GetInt( "MutationGet", 0 ) == 0 && PlayerPrefs.GetInt( "GuideStep", 1 ) == 4 )
                {
                    PlayerPrefs.SetInt( "GuideStep", 5 );
                    PlayerPrefs.SetInt( "MutationGet", 1 );
                    if(m_pLobbyScene.m_pLobbyAlarm.GetAlarm( 5 ) != null)
                    {
                        m_pLobbyScene.GuideFocusOff( m_pLobbyScene.m_pLobbyAlarm.GetAlarm( 5 ).transform );
                    }
                }
            }
            m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
            if( !isSelectSlot)
            {
                int _iMutationWaitNum = 0;
                for(int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; ++i)
                {
                    if(PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
                    {
                        _iMutationWaitNum += 1;
                    }
                }
                if(_iMutationWaitNum == 0)
                {
                    m_pLobbyScene.CloseMutationListPanel();
                }
                else
                {
                    m_pLobbyScene.OpenMutationListPanel( LobbyScene_MutationListPanel.PanelState.InComeWait , true);
                }
            }
            else
            {
                m_pLobbyScene.CloseMutationListPanel();
                m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Cure );
            }
            //치료실 테스트
            if(!TutorialManager.Instance.isEnable)
            {
                if( PlayerPrefs.GetInt( "FirstMutationCure", 0 ) == 0 )
                {
                    PlayerPrefs.SetInt( "FirstMutationCure", 1 );
                    m_pLobbyScene.m_pBasicPanel.gameObject.SetActive( false );
                    if( !isSelectSlot )
                    {
                        m_pLobbyScene.CloseMutationListPanel();
                    }
                    else
                    {
                        m_pLobbyScene.CloseRoomPanel();
                    }
                    m_pLobbyScene.SetRoomScrollLock( true );
                    Vector3 originCameraPos = Camera.main.transform.position;
                    float originCameraSize = Camera.main.orthographicSize;
                    Vector3 position = originCameraPos;
                    position.x = _pMutationObj.transform.position.x;
                    position.y = _pMutationObj.transform.position.y;
                    Sequence cameraSeq = DOTween.Sequence();
                    cameraSeq.Append( Camera.main.transform.DOMove( position, 0.5f ) );
                    float size = originCameraSize;
                    cameraSeq.Join( DOTween.To( () => size, ( x ) => { size = x; Camera.main.orthographicSize = size; }, 3f, 0.5f) );
                    cameraSeq.AppendInterval( 1.5f );
                    cameraSeq.Append( Camera.main.transform.DOMove( originCameraPos, 0.5f ) );
                    cameraSeq.Join( DOTween.To( () => size, ( x ) => { size = x; Camera.main.orthographicSize = size; }, originCameraSize, 0.5f ) );
                    cameraSeq.AppendCallback( () =>
                    {
                        Camera.main.transform.position = originCameraPos;
                        Camera.main.orthographicSize = originCameraSize;
                        m_pLobbyScene.SetRoomScrollLock( false );
                        m_pLobbyScene.m_pBasicPanel.gameObject.SetActive( true );
                        cameraSeq.Kill();
                    } );
                    cameraSeq.Play();
                }
                else
                {
                    //돌연변이실 입성시 경고 문구
                    m_pLobbyScene.OpenOkPanel( LanguageManager.GetInst().GetText( "MUTATION_SLOT_ENTRY", m_pLobbyScene.m_pSelectCharacter.m_pData.m_strName ), UI_Ok.State.Normal );
                }
            }
        }
        m_pLobbyScene.CitizenTouchAbleUpdate();
        m_pLobbyScene.CreateTimeCheck();
        m_pLobbyScene.GetRoomById( m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iId ).SetRoom();
    }

    /*
     * 슬롯 입성 실패 처리
     * @params failType 실패 타입
     */
    public void RoomSlotEntryFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "shelterFloor/entry" ) + "\n" + LanguageManager.GetInst().GetText( "SLOT_ENTRY_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 시설 시민을 거주 시민으로 전환
     * @param srl 캐릭터 시리얼 번호
     */
    public void CitizenConvertInside( int srl )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "srl", srl );
        WebServer.Instance.StartWebRequest( "character/convertInside", request, true );
    }

    /*
     * 시설에 있던 시민 거주 시민으로 전환 결과 처리
     * @params request 보낸 정보
     */
    public void CitizenConvertInsideComplete( Dictionary<string, object> request )
    {
        //시민 생성
        // StartPoint , 입성한 캐릭터 , FreeMove
        GameObject _pUnit = Instantiate( m_pLobbyScene.m_pCharacterUnitRes );

        _pUnit.GetComponent<LobbyScene_CharacterUnit>().Init( m_pLobbyScene.m_pSelectCharacter, m_pLobbyScene );
        _pUnit.GetComponent<LobbyScene_CharacterUnit>().m_iNowFloor = 1;
        _pUnit.GetComponent<LobbyScene_CharacterUnit>().SetUnitState( LobbyScene_CharacterUnit.CharacterMoveState.Normal );
        float x = -4f;
        float y = m_pLobbyScene.GetRoomByNowFloor( _pUnit.GetComponent<LobbyScene_CharacterUnit>().m_iNowFloor ).GetWalkYPos();
        _pUnit.transform.SetParent( m_pLobbyScene.GetRoomByNowFloor( _pUnit.GetComponent<LobbyScene_CharacterUnit>().m_iNowFloor ).transform );
        _pUnit.transform.localPosition = new Vector3( x, y, -3f + y );

        LobbyScene_CharacterUnit.NextPos _pNextPos = new LobbyScene_CharacterUnit.NextPos();
        _pNextPos.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.FreeMove;
        _pNextPos.m_iFloor = RoomManager.GetInst().GetRandomFloor();
        _pNextPos.m_vPos = new Vector2( Random.Range( -2.8f, 2.8f ), m_pLobbyScene.GetRoomByNowFloor( _pNextPos.m_iFloor ).GetWalkYPos() );
        _pUnit.GetComponent<LobbyScene_CharacterUnit>().SetNextPos( _pNextPos );

        m_pLobbyScene.FloorUnlockStateCheck();
        m_pLobbyScene.m_lCharacterUnitList.Add( _pUnit.GetComponent<LobbyScene_CharacterUnit>() );

        m_pLobbyScene.SetCitizenCount();
        m_pLobbyScene.CitizenTouchAbleUpdate();
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();

        //시민 리스트에서 제거
        int _iCount = 0;
        for( int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; ++i )
        {
            if( PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2 )
            {
                _iCount += 1;
            }
        }
        if( _iCount != 0 )
        {
            UIReuseGrid _pGrid = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid;
            for( int i = 0; i < _pGrid.DataList.Count; ++i )
            {
                LobbyScene_CitizenListContent.CitizenListItemCellData _pData = _pGrid.DataList[i] as LobbyScene_CitizenListContent.CitizenListItemCellData;
                if( _pData.m_pCharacterOwn.m_iId == int.Parse( request["srl"].ToString() ) )
                {
                    _pGrid.RemoveItem( _pGrid.GetCellData( _pData.Index ), true );
                }
            }
        }
        else
        {
            m_pLobbyScene.CloseCitizenListPanel();
        }
    }

    /*
     * 시설에 있던 시민 거주 시민으로 전환 실패 처리
     * @params failType 실패 타입
     */
    public void CitizenConvertInsideFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "character/convertInside" ) + "\n" + LanguageManager.GetInst().GetText( "CONVERT_INSIDE_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
    * 시민 제거
    * @param srls 시민 시리얼 번호 리스트
    * @param type 제거 타입
    */
    public void RemoveCharacter( List<int> srls, int type )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "srls", srls );
        request.Add( "type", type );
        WebServer.Instance.StartWebRequest( "character/remove", request, true );
    }

    /*
     * 거주 시민 목록 리스트 제거 결과 처리
     * @params request 보낸 정보
     */
    public void RemoveInsideCitizenListComplete( Dictionary<string, object> request )
    {
        List<int> srls = (List<int>)request["srls"];
        m_pLobbyScene.CitizenExitShelterMove( srls );
        m_pLobbyScene.SetCitizenCount();

        UIReuseGrid _pGrid = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid;
        for( int i = 0; i < srls.Count; ++i )
        {
            for( int k = 0; k < _pGrid.DataList.Count; ++k )
            {
                LobbyScene_CitizenListContent.CitizenListItemCellData _pData = _pGrid.DataList[k] as LobbyScene_CitizenListContent.CitizenListItemCellData;
                if( _pData.m_pCharacterOwn.m_iId == srls[i] )
                {
                    _pGrid.RemoveItem( _pGrid.GetCellData( _pData.Index ), true );
                    break;
                }
            }
        }
        m_pLobbyScene.m_pLobbyAlarm.ExploreWaitCharacterCheck();
    }

    /*
     * 거주 시민 정보 리스트 제거 결과 처리
     * @params request 보낸 정보
     */
    public void RemoveInsideCitizenInfoComplete( Dictionary<string, object> request )
    {

        List<int> srls = (List<int>)request["srls"];
        m_pLobbyScene.CitizenExitShelterMove( srls );
        m_pLobbyScene.SetCitizenCount();

        UIReuseGrid _pGrid = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid;
        if( _pGrid.DataList != null)
        {
            for( int i = 0; i < srls.Count; ++i )
            {
                for( int k = 0; k < _pGrid.DataList.Count; ++k )
                {
                    LobbyScene_CitizenListContent.CitizenListItemCellData _pData = _pGrid.DataList[k] as LobbyScene_CitizenListContent.CitizenListItemCellData;
                    if( _pData.m_pCharacterOwn.m_iId == srls[i] )
                    {
                        _pGrid.RemoveItem( _pGrid.GetCellData( _pData.Index ), true );
                        break;
                    }
                }
            }
        }
       
        m_pLobbyScene.CloseCitizenInfoPanel();
        m_pLobbyScene.m_pLobbyAlarm.ExploreWaitCharacterCheck();
    }

    /*
     * 대기 시민 정보 리스트 제거 결과 처리
     */
    public void RemoveWaitCitizenInfoComplete( )
    {
        m_pLobbyScene.CloseCitizenInfoPanel();
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();
    }

    /*
     * 대기 시민 리스트 제거 결과 처리
     * @params request 보낸 정보
     */
    public void RemoveWaitCitizenListComplete(Dictionary<string, object> request)
    {
        int _iCitizenWaitNum = 0;
        for( int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; ++i )
        {
            if( PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2 )
            {
                _iCitizenWaitNum += 1;
            }
        }
        if( _iCitizenWaitNum != 0 )
        {
            List<int> srls = (List<int>)request["srls"];

            UIReuseGrid _pGrid = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid;
            for(int i = 0; i < srls.Count; ++i)
            {
                for( int k = 0; k < _pGrid.DataList.Count; ++k )
                {
                    LobbyScene_CitizenListContent.CitizenListItemCellData _pData = _pGrid.DataList[k] as LobbyScene_CitizenListContent.CitizenListItemCellData;
                    if( _pData.m_pCharacterOwn.m_iId == srls[i] )
                    {
                        _pGrid.RemoveItem( _pGrid.GetCellData( _pData.Index ), true );
                        break;
                    }
                }
            }
        }
        else
        {
            m_pLobbyScene.CloseCitizenListPanel();
        }
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();
    }

    /*
     * 대기 돌연변이 리스트 제거 결과 처리
     * @params request 보낸 정보
     */
    public void RemoveWaitMutationListComplete( Dictionary<string, object> request )
    {
        int _iMutationWaitNum = 0;
        for( int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; ++i )
        {
            if( PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1 )
            {
                _iMutationWaitNum += 1;
            }
        }
        if( _iMutationWaitNum != 0 )
        {
            List<int> srls = (List<int>)request["srls"];

            UIReuseGrid _pGrid = m_pLobbyScene.m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>().m_pReuseGrid;
            for(int i = 0; i < srls.Count; ++i)
            {
                for( int k = 0; k < _pGrid.DataList.Count; ++k )
                {
                    LobbyScene_MutationListContent.MutationListItemCellData _pData = _pGrid.DataList[k] as LobbyScene_MutationListContent.MutationListItemCellData;
                    if( _pData.m_pCharacterOwn.m_iId == srls[i] )
                    {
                        _pGrid.RemoveItem( _pGrid.GetCellData( _pData.Index ), true );
                        break;
                    }
                }
            }
        }
        else
        {
            m_pLobbyScene.CloseMutationListPanel();
        }
        m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
    }

    /*
     * 구조된 돌널변이 리스트에서 제거 결과 처리
     */
    public void RemoveRescueMutationComplete()
    {
        m_pLobbyScene.OpenExploreFindListPanel( false, m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().GetPanelState() );
    }

    /*
    * 시민 제거 실패 처리
    * @param failType 실패 타입
    */
    public void RemoveCharacterFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "character/remove" ) + "\n" + failType; 
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 원정 시민 복귀
     */
    public void ExploreReturn()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "srl", m_pLobbyScene.m_pSelectCharacter.m_iId );
        WebServer.Instance.StartWebRequest( "character/reportExplore", request, true );
    }

    /*
     * 원정 복귀 시민 처리 결과 처리
    */
    public void ExploreReturnComplete( Dictionary<string, object> request )
    {
        if( !TutorialManager.Instance.isEnable )
        {
            //원정 시민 귀환
            if( PlayerPrefs.GetInt( "ExploreReturn", 0 ) == 0 && PlayerPrefs.GetInt( "GuideStep", 1 ) == 2 )
            {
                PlayerPrefs.SetInt( "GuideStep", 3 );
                PlayerPrefs.SetInt( "ExploreReturn", 1 );
                if( m_pLobbyScene.m_pLobbyAlarm.GetAlarm( 4 ) != null)
                {
                    m_pLobbyScene.GuideFocusOff( m_pLobbyScene.m_pLobbyAlarm.GetAlarm( 4 ).transform );
                }
            }
            m_pLobbyScene.CitizenHpCheck();
        }

        UIReuseGrid _pGrid = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid;
        if( _pGrid.DataList != null )
        {
            for( int i = 0; i < _pGrid.DataList.Count; ++i )
            {
                LobbyScene_CitizenListContent.CitizenListItemCellData _pData = _pGrid.DataList[i] as LobbyScene_CitizenListContent.CitizenListItemCellData;
                if( _pData.m_pCharacterOwn.m_iId == int.Parse( request["srl"].ToString() ) )
                {
                    _pGrid.RemoveItem( _pGrid.GetCellData( _pData.Index ), true );
                    break;
                }
            }
        }
        m_pLobbyScene.ExploreReturnMove();
        m_pLobbyScene.CloseExploreFindListPanel();
        m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
        m_pLobbyScene.m_pLobbyAlarm.ExploreWaitCharacterCheck();

        bool _isProductRoom = false;
        for(int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
        {
            RoomManager.RoomFloorData _pRoomFloor = RoomManager.GetInst().m_lRoomFloorData[i];
            if(!_pRoomFloor.m_isLock)
            {
                if( RoomManager.GetInst().GetRoomData( _pRoomFloor.m_iShelterRoomId ).m_iType == 5 )
                {
                    _isProductRoom = true;
                    break;
                }
            }
        }
        if(_isProductRoom && ItemManager.GetInst().m_lNewItemRecipeDataList.Count != 0)
        {
            m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().SetPanelState( LobbyScene_CitizenListPanel.PanelState.ExploreWait );
            m_pLobbyScene.CloseCitizenListPanel();
            m_pLobbyScene.OpenItemRecipeGetPanel();
        }
    }

    /**
     * 원정 복귀 시민 처리 실패 처리
     * @params failType 실패 타입
     */
    public void ExploreReturnFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "character/reportExplore" ) + "\n" + LanguageManager.GetInst().GetText( "EXPLORE_RETURN_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 구역 업그레이드
     */
    public void UpgradeFloor()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "id", m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iId );
        WebServer.Instance.StartWebRequest( "shelterFloor/upgrade", request, true );
    }

    /*
     * 구역 업그레이드 결과 처리
     */
    public void UpgradeFloorComplete()
    {
        SoundManager.Instance.PlayShot( "uw_snd_roomup" );
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.SetCitizenCount();
        m_pLobbyScene.CloseRoomPanel();
        m_pLobbyScene.m_pSelectRoom.UpgradeAnim();
    }

    /*
     * 구역 업그레이드 실패 처리
     * @params failType 실패 타입
     */
    public void UpgradeFloorFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "shelterFloor/upgrade" )+ "\n" + LanguageManager.GetInst().GetText( "ROOM_UPGRADE_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 구역 오픈
     * @params id 구역 아이디
     */
    public void UnlockFloor( int id )
    {
        AnalyticsManager.GetInst().FirstUnlockFloor();
        AnalyticsManager.GetInst().UnlockFloor( id );

        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "id", id );
        WebServer.Instance.StartWebRequest( "shelterFloor/unlock", request, true );
    }

    /*
     * 구역 오픈 결과 처리
     */
    public void UnlockFloorComplete()
    {
        SoundManager.Instance.PlayShot( "uw_snd_roomup" );
        for(int i = 0; i < m_pLobbyScene.m_pRooms.transform.childCount; ++i)
        {
            m_pLobbyScene.m_pRooms.transform.GetChild( i ).GetComponent<LobbyScene_Room>().SetRoom();
        }
        //튜토리얼 테스트
       if( !TutorialManager.Instance.isEnable && PlayerPrefs.GetInt( "CreateGold", 0 ) == 0 && PlayerPrefs.GetInt( "GuideStep", 1 ) == 5 )
        {
            for( int i = 0; i < m_pLobbyScene.m_pRooms.transform.childCount; ++i )
            {
                m_pLobbyScene.GuideFocusOff( m_pLobbyScene.m_pRooms.transform.GetChild( i ) );
            }
            PlayerPrefs.SetInt( "CreateGold", 1 );
        }
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.AddNextRoom();
        m_pLobbyScene.FloorUnlockStateCheck();
        m_pLobbyScene.CloseUnLockRoomPanel();
    }

    /*
     * 구역 오픈 실패 처리
     * @params failType 실패 타입
     */
    public void UnlockFloorFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "shelterFloor/unlock" ) + "\n" + LanguageManager.GetInst().GetText( "ROOM_UNLOCK_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 맵 오픈
     * @params id 맵 아이디
     */
    public void UnlockMap( int id )
    {
        AnalyticsManager.GetInst().ExploreMapUnlock( id );
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "mapId", id);
        WebServer.Instance.StartWebRequest( "explore/unlockMap", request, true );
    }

    /*
     * 맵 오픈 결과 처리
     */
    public void UnlockMapComplete( Dictionary<string, object> request )
    {
        if( int.Parse( request["mapId"].ToString() ) == int.Parse( GlobalManager.GetInst().GetConstValue( "INVASION_UNLOCK_MAP_ID" ) ) )
        {
            m_pLobbyScene.OpenOkPanel( LanguageManager.GetInst().GetText( "INVASION_UNLOCK_SHOW" ), UI_Ok.State.UnlockOccupation );

        }
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.OpenMapSelectPanel();
    }

    /*
     * 맵 오픈 실패 처리
     * @params failType 실패 타입
     */
    public void UnlockMapFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "explore/unlockMap" ) + "\n" + LanguageManager.GetInst().GetText( "MAP_UNLOCK_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 원정 시작
     */
    public void ExploreStart()
    {
        AnalyticsManager.GetInst().FirstExploreStart();
        AnalyticsManager.GetInst().ExploreStart( MapManager.GetInst().GetNowSelectMap().m_iId );
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId );
        request.Add( "mapId", MapManager.GetInst().GetNowSelectMap().m_iId );
        request.Add( "prepareBuffIds", BuffManager.GetInst().m_lSelectPrepareBuffIds);
        WebServer.Instance.StartWebRequest( "explore/start", request, true );
    }

    /*
     * 원정 시작 결과 처리
     */
    public void ExploreStartComplete()
    {
        //튜토리얼 테스트
        if( !TutorialManager.Instance.isEnable && PlayerPrefs.GetInt( "ExploreStart", 0 ) == 0 && PlayerPrefs.GetInt( "GuideStep", 1 ) == 1 )
        {
            PlayerPrefs.SetInt( "GuideStep", 2 );
            PlayerPrefs.SetInt( "ExploreStart", 1 );
        }
        m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().MinusPrepareBuff();
    }

    /*
     * 원정 시작 실패 처리
     * @params failType 실패 타입
     */
    public void ExploreStartFail( int failType )
    {
        m_pLobbyScene.CloseLoadingPanel();
        string _strMessage = SubUtill.GetApiCode( "explore/start" ) + "\n" + LanguageManager.GetInst().GetText( "EXPLORE_START_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
    * 우편 리스트 불러오기
    */
    public void StorageGet()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest( "post/gets", request, true );
    }

    /*
     * 우편 리스트 불러오기 결과 처리
     */
    public void StorageGetComplete()
    {
        m_pLobbyScene.OpenStorageListPanel();
    }

    /*
     * 우편 리스트 불러오기 실패 처리
     * @params failType 실패 타입
     */
    public void StorageGetFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "post/gets" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 우편 수령
     * @params srl 우편 시리얼 번호
     */
    public void StorageReward( int srl )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "srl", srl );
        WebServer.Instance.StartWebRequest( "post/reward", request, true );
    }

    /*
     * 우편 수령 결과 처리
     */
    public void StorageRewardComplete()
    {
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();
        m_pLobbyScene.CloseStorageListPanel();
        m_pLobbyScene.OpenRewardResultPanel( LobbyScene_RewardResultPanel.PanelState.Storage, LobbyScene_RewardResultPanel.BoxType.Default );
    }

    /*
     * 우편 실패 처리
     * @params failType 실패 타입
     */
    public void StorageRewardFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "post/reward" ) + "\n" + LanguageManager.GetInst().GetText( "POST_REWARD_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 우편 제거
     * @params srls 우편 시리얼 번호들
     */
    public void StorageDelete( List<int> srls )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "srls", srls );
        WebServer.Instance.StartWebRequest( "post/removes", request, true );
    }

    /*
     * 우편 제거 결과 처리
     */
    public void StorageDeleteComplete()
    {
        m_pLobbyScene.CloseStorageListPanel();
    }

    /*
     * 우편 제거 실패 처리
     * @params failType 실패 타입
     */
    public void StorageDeleteFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "post/removes" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 광고
     * @param type 원정 복귀 보상 아이템 획득 : 2  , 로비 보상 2배(종료하기 클릭) : 1, 원정 후 전체 구하기 : 3
     */
    public void RewardAd( int type )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "adType", type );
        WebServer.Instance.StartWebRequest( "lobby/rewardAd", request, true );
    }

    /*
     * 광고 처리 결과 처리
     */
    public void RewardAdExploreEndComplete( int type )
    {
        m_pLobbyScene.m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().CloseOnlyPanel();
        if( type == 1 )
        {
            //로비 랜덤 광고 보상 받기
            if(m_pLobbyScene.m_pLobbyRandomAdBoxObj != null)
            {
                DestroyImmediate( m_pLobbyScene.m_pLobbyRandomAdBoxObj );
            }
            m_pLobbyScene.OpenRewardResultPanel( LobbyScene_RewardResultPanel.PanelState.LobbyRandomAdBox,LobbyScene_RewardResultPanel.BoxType.AdBox );
        }
        else if(type == 2)
        {
            m_pLobbyScene.OpenRewardResultPanel( LobbyScene_RewardResultPanel.PanelState.ExploreReturnBox, LobbyScene_RewardResultPanel.BoxType.AdBox );
        }
        else if( type == 3 )
        {
            m_pLobbyScene.OpenRewardResultPanel( LobbyScene_RewardResultPanel.PanelState.ExploreReturnBox, LobbyScene_RewardResultPanel.BoxType.AdBox );
        }
    }

    /*
     * 광고 처리 실패 처리
     * @params failType 실패 타입
     */
    public void RewardAdFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "lobby/rewardAd" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }
    
    /*
     * PvP 매칭
     */
    public void PvPMatching()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest( "pvp/match", request, true );
    }

    /*
     * PvP 전투 시작
     */
    public void PvPBattleStart()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        List<int> unitList = new List<int>();
        foreach(CharacterManager.CharacterOwn pData in m_pLobbyScene.m_pSelectCharacterList)
        {
            unitList.Add( pData.m_iId );
        }
        request.Add( "characterSrls", unitList );
        WebServer.Instance.StartWebRequest( "pvp/battleStart", request, true );
    }

    /*
     * PvP 전투 종료
     */
    public void PvPBattleEnd()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        Dictionary<string, object> characters = new Dictionary<string, object>();
        foreach(var pCollection in PvPManager.GetInst().m_lBattleUnitList)
        {
            Dictionary<string, object> unitDict = new Dictionary<string, object>();
            unitDict.Add( "hp", pCollection.m_iHp );
            unitDict.Add( "rp", pCollection.m_iRp );
            characters.Add( pCollection.m_iId.ToString(), unitDict );
        }
        Dictionary<string, object> report = new Dictionary<string, object>();
        report.Add( "randomSeed", PvPManager.GetInst().GetSeed() );
        report.Add( "isWin", PvPManager.GetInst().m_isWin?false:true);
        report.Add( "striker", PvPManager.GetInst().m_pMyStrikers );
        report.Add( "strikerName", PlayerManager.GetInst().GetNickName() );
        report.Add( "enemy", PvPManager.GetInst().m_pEnemyData );
        request.Add( "isWin", PvPManager.GetInst().m_isWin );
        request.Add( "gateHp", SceneTransManager.GetInst().GetGateHp() );
        request.Add( "characterPerSrl", characters );
        request.Add( "report", report );
        WebServer.Instance.StartWebRequest( "pvp/battleEnd", request, true );
    }

    /*
     * 미션 홈 , 프로필 교체
     * @params iCloseId 닫힐 미션 아이디
     * @params iOpenId 열릴 미션 아이디
     * @params isFree 미션 프리할때 true
     */
    public void MissionChange( int iCloseId, int iOpenId, bool isFree )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "closeId", iCloseId );
        request.Add( "openId", iOpenId );
        request.Add( "isFree", isFree );
        WebServer.Instance.StartWebRequest( "mission/change", request, true );
    }

    /*
     * 미션 홈 , 프로필 교체 결과 처리
     */
    public void MissionChangeComplete()
    {
        SoundManager.Instance.PlayShot( "etc-sound0016" );
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.OpenMissionPanel();
    }

    /*
     * 미션 흠, 프로필 교체 실패 처리
     * @params failType 실패 타입
     */
    public void MissionChangeFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "mission/change" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 미션 완료
     * @params completeId 완료 될 id
     * @params openId 열릴 id
     */
    public void MissionComplete( int completeId, int openId )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        List<int> completeIds = new List<int>();
        List<int> openIds = new List<int>();
        completeIds.Add( completeId );
        openIds.Add( openId );
        request.Add( "completeIds", completeIds );
        request.Add( "openIds", openIds );
        AnalyticsManager.GetInst().MissionComplete( completeId );
        WebServer.Instance.StartWebRequest( "mission/updates", request, true );
    }

    /*
      * 미션 완료 결과 처리
      */
    public void MissionCompleteComplete( Dictionary<string, object> request )
    {
        LobbyScene_MissionPanel _pPanel = m_pLobbyScene.m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>();
        for( int i = 0; i < _pPanel.m_pMissionGrid.transform.childCount; ++i )
        {
            LobbyScene_MissionContent _pContent = _pPanel.m_pMissionGrid.transform.GetChild( i ).GetComponent<LobbyScene_MissionContent>();
            List<int> completeIds = (List<int>)request["completeIds"];
            if( _pContent.m_pMissionData.m_iId == completeIds[0] )
            {
                m_pLobbyScene.GettingGoldEffect( _pContent.transform.Find( "Reward" ).transform.position, 0, 360, 50, 80, 10 );
                break;
            }
        }
        m_pLobbyScene.m_pLobbyAlarm.CompleteMissionCheck();
        m_pLobbyScene.OpenMissionPanel();
    }

    /*
     * 미션 완료 실패 처리
     * @params failType 실패 타입
     */
    public void MissionCompleteFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "mission/updates" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 인벤토리 레벨 업
     */
    public void InventoryLevelUp()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest( "lobby/upgradeInventory", request, true );
    }

    /*
     * 인벤토리 레벨 업 결과 처리
     */
    public void InventoryLevelUpComlete()
    {
        SoundManager.Instance.PlayShot( "etc-sound0037" );
        m_pLobbyScene.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().UpdatePanel( false );
        m_pLobbyScene.SetGoodsUI();
    }

    /*
     * 인벤토리 레벨 업 실패 처리
     * @params failType 실패 타입
     */
    public void InventoryLevelUpFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "lobby/upgradeInventory" )+ "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 랜덤 이벤트
     */
    public void RandomEvent( int srl )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "characterSrl", srl );
        WebServer.Instance.StartWebRequest( "lobby/rewardRandomEvent", request, true );
    }

    /*
     * 랜덤 이벤트 결과 처리
     */
    public void RandomEventComplete()
    {
        m_pLobbyScene.RandomCreateGold();
        for( int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; ++i )
        {
            if( m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId )
            {
                m_pLobbyScene.m_lCharacterUnitList[i].m_isRandomEvent = false;
                m_pLobbyScene.m_lCharacterUnitList[i].m_pRandomEventIcon.SetActive( false );
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();
                if( m_pLobbyScene.m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry )
                {
                    m_pLobbyScene.m_lCharacterUnitList[i].StartShotAnimation( 0, "jump" );
                }
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.GetComponent<TextMesh>().text = "+" + PlayerManager.GetInst().m_iRandomEventGold + "N";
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.Init();
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetTextColor( new Color( 1f, 0.92f, 0f ) );
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetOutLineColor( new Color( 0.15f, 0.15f, 0f ) );
                Transform textTrans = m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.transform;
                textTrans.gameObject.SetActive( true );
                textTrans.localPosition = new Vector3( 0, 1.1f, 0 );
                textTrans.localScale = new Vector3(1.2f, 1.2f, 1);
                Sequence seq = DOTween.Sequence();
                seq.Append( textTrans.DOLocalMoveY( 1.5f, 1.5f) );
                float alpha = 1f;
                seq.Append( DOTween.To( () => alpha, ( x ) => {
                    alpha = x;
                    m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetTextColor( new Color( 1f, 0.92f, 0f, alpha ) );
                    m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetOutLineColor( new Color( 0.15f, 0.15f, 0f, alpha ) );
                }, 0, 1).SetEase(Ease.Linear)
                );
                seq.AppendCallback( () =>
                {
                    textTrans.gameObject.SetActive( false );
                    seq.Kill();
                } );
                seq.Play();
                break;
            }
        }
    }

    /*
    * 시민 랜덤 이벤트가 발생하지 않음
    * @param failType 실패 타입
    */
    public void RandomEventFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "lobby/rewardRandomEvent" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 정문 수리하기
     */
    public void RepairGateReq()
    {
        //체력 차이
        int _iLackValue = m_pLobbyScene.m_pLobbyPvP.GetGateHp( RoomManager.GetInst().m_lRoomFloorData ) - SceneTransManager.GetInst().GetGateHp();
        //데미지1당 재화 값
        int _iCost = _iLackValue * int.Parse( GlobalManager.GetInst().GetConstValue( "GATE_REPAIR_PRICE_PER_HP" ) );
        AnalyticsManager.GetInst().GateRepair( _iCost );
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest( "shelterFloor/repairGateHp", request, true );
    }

    /*
    * 정문 수리하기 결과 처리
    */
    public void RepairGateHpComplete()
    {
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.OpenRoomPanel( LobbyScene_RoomPanel.PanelState.Gate );
        m_pLobbyScene.m_pSelectRoom.UpdateGateState();
    }

    /*
     * 마켓 구매
     * @param marketId 상품 아이디
     */
    public void MarketBuy( int marketId )
    {
        AnalyticsManager.GetInst().MarketBuy( marketId );
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "id", marketId );
        WebServer.Instance.StartWebRequest( "lobby/buyMarketSale", request, true );
    }

    /**
     * 마켓 구매
     * @param marketId 상품 아이디
     * @param verify 인 앱 결제 프로세스 검증 처리 id
     */
    public void MarketBuy( int marketId, string verify )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "id", marketId );
        request.Add( "inAppPaidObj", verify );
#if UNITY_ANDROID
        int _iType = 1;
#else
        int _iType = 2;
#endif
        request.Add( "platformType", _iType );
        WebServer.Instance.StartWebRequest( "lobby/buyMarketSale", request, true );
    }

    /*
     * 마켓 구매 결과 처리
     * @param marketId 상품 아이디
     * @param isInApp 인앱 결제 여부
     */
    public void MarketBuyComplete( int marketId, bool isInApp )
    {
        MarketManager.MarketSaleData pData = MarketManager.GetInst().GetMarketSaleData( marketId );
        
        //보상 획득
        if( isInApp )
        {
            InAppManager.Instance.ConfirmPendingPurchase( pData.m_strInAppName );
        }
        
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();
        m_pLobbyScene.CloseMarketPanel();
        LobbyScene_RewardResultPanel.BoxType _eType;
        if( pData.m_iRewardType == 4 )
        {
            if( pData.m_iRewardRefId == 1 )
            {
                _eType = LobbyScene_RewardResultPanel.BoxType.Starter1;
            }
            else
            {
                _eType = LobbyScene_RewardResultPanel.BoxType.Starter2;
            }
        }
        else if( pData.m_iRewardType == 5 )
        {
            if( pData.m_iGrade == 1 )
            {
                _eType = LobbyScene_RewardResultPanel.BoxType.Normal;
            }
            else if( pData.m_iGrade == 2 )
            {
                _eType = LobbyScene_RewardResultPanel.BoxType.Rare;
            }
            else
            {
                _eType = LobbyScene_RewardResultPanel.BoxType.Uniq;
            }
        }
        else if( pData.m_iRewardType == 1 )
        {
            _eType = LobbyScene_RewardResultPanel.BoxType.Gold;
        }
        else if( pData.m_iRewardType == 2 )
        {
            _eType = LobbyScene_RewardResultPanel.BoxType.Ruby;
        }
        else
        {
            _eType = LobbyScene_RewardResultPanel.BoxType.Default;
        }
        m_pLobbyScene.OpenRewardResultPanel( LobbyScene_RewardResultPanel.PanelState.LobbyMarket, _eType );
    }

    /*
     * 마켓 구매 실패 처리
     * @param failType 실패 타입
     */
    public void MarketBuyFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "lobby/buyMarketSale" ) + "\n" + LanguageManager.GetInst().GetText( "MARKET_BUY_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /*
     * 시민 rp 치료
     * @param type 1 : 모루네 2 : 시민 목록
    */
    public void RpCure( int id ,int type )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "srl", id );
        request.Add( "type", type );
        WebServer.Instance.StartWebRequest( "character/cureRp", request, true );
    }

    /*
     * 시민 rp 치료 결과 처리
     * @params request 보낸 정보
     */
    public void RpCureComplete(Dictionary<string, object> request)
    {
        int _iId = int.Parse( request["srl"].ToString() );
        int _iType = int.Parse( request["type"].ToString() );
       
        if(_iType == 1)
        {
            LobbyScene_CitizenInfoPanel pPanel = m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
            pPanel.OpenPanel( pPanel.GetPanelState() );
        }
        else if( _iType == 2 )
        {
            LobbyScene_CitizenListPanel pPanel = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>();
            for( int i = 0; i < pPanel.m_pReuseGrid.transform.childCount; ++i )
            {
                LobbyScene_CitizenListContent pContent = pPanel.m_pReuseGrid.transform.GetChild( i ).GetComponent<LobbyScene_CitizenListContent>();
                if( pContent.GetCharacterOwn().m_iId == _iId )
                {
                    pContent.UpdateData( pContent.GetCellData() );
                    break;
                }
            }
        }
        SoundManager.Instance.PlayShot( "etc-sound0005" );
        m_pLobbyScene.SetGoodsUI();
    }

    /**
     * 시민 rp 치료 실패 처리
     * @params failType 실패 타입
     */
    public void RpCureFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "character/cureRp" ) + "\n" + LanguageManager.GetInst().GetText( "CURE_RP_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 회원 탈퇴
     */
    public void DropOut()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest( "user/dropout", request, true );
    }

    /**
     * 회원 탈퇴 결과 처리
     */
    public void DropOutComplete()
    {
        if( Social.localUser.authenticated )
        {
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
        PlayerPrefs.SetString( "LoginType", string.Empty );
        PlayerPrefs.SetString( "GuestLoginID", string.Empty );
        PlayerPrefs.SetString( "GoogleLoginID", string.Empty );
        AutoFade.LoadLevel( "LoginScene" );
    }

    /**
     * 회원 탈퇴 실패 처리
     * @params failType 실패 타입
     */
    public void DropOutFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "user/dropout" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 튜토리얼 완료 신청
     * @param isSkip 튜토리얼 스킵했을시 true
     * @param isOnGoing 진행중인 튜토리얼일때 true 신규 튜토리얼일떄 false 
     */
    public void ClearTutorial( bool isSkip, bool isOnGoing )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "tutorialProcType", isSkip ? 1 : 2);
        request.Add( "isOnGoing", isOnGoing );

        AnalyticsManager.GetInst().FirstTutorialComplete();
        AnalyticsManager.GetInst().TutorialComplete( isSkip );
        WebServer.Instance.StartWebRequest( "user/updateTutorialProcType", request, true );
    }

    /**
     * 튜토리얼 완료 신청 결과 처리
     * @param isOnGoing 진행중인 튜토리얼일때 true 신규 튜토리얼일떄 false 
     */
    public void ClearTutorialComplete( bool isOnGoing )
    {
        if( isOnGoing )
        {
            TutorialManager.Instance.SkipTutorial();
        }
        else
        {
            m_pLobbyScene.OpenOkPanel( LanguageManager.GetInst().GetText( "TUTORIAL_FIRST_CANCEL" ), UI_Ok.State.Normal );
        }
    }

    /**
     * 튜토리얼 완료 신청 실패 처리
     * @params failType 실패 타입
     */
    public void ClearTutorialFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "user/updateTutorialProcType" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 캐릭터 이름 바꾸기
     * @pram name 변경할 캐릭터 이름
     */
    public void ChangeCharacterName( int srl, string name )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "srl", srl );
        request.Add( "name", name );
        WebServer.Instance.StartWebRequest( "character/updateName", request, true );
    }

    /**
     * 캐릭터 이름 바꾸기 결과 처리
     */
    public void ChangeCharacterNameComplete()
    {
        LobbyScene_CitizenInfoPanel pPanel = m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
        pPanel.CloseChangeName();
        m_pLobbyScene.OpenCitizenInfoPanel( pPanel.GetPanelState() );
    }

    /**
     * 캐릭터 이름 바꾸기 실패 처리
     * @params failType 실패 타입
     */
    public void ChangeCharacterNameFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "character/updateName" ) + "\n" + LanguageManager.GetInst().GetText( "CHANGE_NAME_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 시민 욕구 초기화
     * @param srl 캐릭터 시리얼 번호
     */
    public void DesireClear( int srl )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "srl", srl );
        WebServer.Instance.StartWebRequest( "character/desireReset", request, true );
    }

    /**
    * 시민 욕구 초기화 결과 처리
    */
    public void DesireClearComplete()
    {
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.CreateTimeCheck();
        m_pLobbyScene.OpenCitizenInfoPanel( m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState() );
    }

    /**
     * 시민 욕구 초기화 실패 처리
     * @params failType 실패 타입
     */
    public void DesireClearFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "character/desireReset" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 프로모션 체미 코드 입력 요청
     * @params code 체미 코드
     */
    public void PromoWithChemi( string code )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "userCode", code );
        WebServer.Instance.StartWebRequest( "event/promoUwOpenWithChemi", request, true );
    }

    /**
     * 프로모션 체미 코드 입력 결과 처리
     */
    public void PromoWithChemiComplete()
    {
        m_pLobbyScene.ClosePromoCodeInputPanel();
        m_pLobbyScene.OpenOkPanel( LanguageManager.GetInst().GetText( "CHEMI_PROMO_COMPLETE" ), UI_Ok.State.Normal );
    }

    /**
     * 프로모션 체미 코드 입력 실패 처리
     * @params failType 실패 타입
     */
    public void PromoWithChemiFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "event/promoUwOpenWithChemi" ) + "\n" + LanguageManager.GetInst().GetText( "PROMO_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 해당 계정 닉네임 요청
     * @param channelType 체널 타입
     * @param channelId 체널 아이디
     */
    public void GetUser( int channelType, string channelId )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        List<object> channel = new List<object>();
        channel.Add( channelType );
        channel.Add( channelId );
        request.Add( "channel", channel );
        WebServer.Instance.StartWebRequest( "user/getNameByChannel", request, true );
    }

    /**
     * 해당 계정 닉네임 요청 결과 처리
     */
    public void GetUserComplete()
    {
        m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText( "MAPPING_ALLREADY", PlayerManager.GetInst().m_strTempNickName ), UI_OkCancel.State.Mapping );
    }

    /**
     * 해당 계정 닉네임 요청 실패 처리
     * @params failType 실패 타입
     */
    public void GetUserFail( int failType )
    {
        if(failType == 1)
        {
            m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText( "MAPPING_START" ), UI_OkCancel.State.Mapping );
        }
        else
        {
            string _strMessage = SubUtill.GetApiCode( "user/getNameByChannel" ) + "\n" + failType;
            m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
        } 
    }

    /**
    * 모바일 체널 등록
    * @param channelType 체널 타입
    * @param channelId 체널 아이디
    */
    public void UpdateChannel( int channelType, string channelId )
    {

        Dictionary<string, object> request = new Dictionary<string, object>();
        List<object> channel = new List<object>();
        channel.Add( channelType );
        channel.Add( channelId );
        request.Add( "channel", channel );
        WebServer.Instance.StartWebRequest( "user/updateChannel", request, true );
    }

    /**
     * 계정연동 등록 결과 처리
     */
    public void UpdateChannelComplete()
    {
        m_pLobbyScene.OpenOkPanel( LanguageManager.GetInst().GetText( "MAPPING_SUCCESS" ), UI_Ok.State.Normal );
        m_pLobbyScene.OpenSettingPanel();
    }

    /**
     * 계정연동 등록 실패 처리
     * @params failType 실패 타입
     */
    public void UpdateChannelFail( int failType)
    {
        string _strMessage = SubUtill.GetApiCode( "user/updateChannel" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
    * 시민 레벨업
    * @param srl 캐릭터 시리얼 번호
    */
    public void UpdateExp( int srl )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "characterSrl", srl );
        WebServer.Instance.StartWebRequest( "shelterFloor/procExpUp", request, true );
    }

    /*
     * 시민 레벨업 결과 처리
     * @params request 보낸 정보
     */
    public void UpdateExpComplete( Dictionary<string, object> request )
    {
        for( int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; ++i )
        {
            if( m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == int.Parse( request["characterSrl"].ToString() ) )
            {
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();
                if( m_pLobbyScene.m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry )
                {
                    m_pLobbyScene.m_lCharacterUnitList[i].StartShotAnimation( 0, "jump" );
                }
                int _iLevel = CharacterManager.GetInst().GetCitizenLevelByExp( m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.GetExp() );
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.GetComponent<TextMesh>().text = "Lv." + _iLevel;
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.Init();
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetTextColor( new Color( 1f, 0.92f, 0f ) );
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetOutLineColor( new Color( 0.15f, 0.15f, 0f ) );
                Transform textTrans = m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.transform;
                textTrans.gameObject.SetActive( true );
                textTrans.localPosition = new Vector3(0, 1.1f, 0);
                textTrans.localScale = new Vector3(1.2f, 1.2f, 1);
                Sequence seq = DOTween.Sequence();
                seq.Append( textTrans.DOLocalMoveY( 1.5f, 1.5f) );
                float alpha = 1f;
                seq.Append( DOTween.To( () => alpha, ( x ) => {
                    alpha = x;
                    m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetTextColor( new Color( 1f, 0.92f, 0f, alpha ) );
                    m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetOutLineColor( new Color( 0.15f, 0.15f, 0f, alpha ) );
                }, 0, 1).SetEase(Ease.Linear)
                );
                seq.AppendCallback( () =>
                {
                    textTrans.gameObject.SetActive( false );
                    seq.Kill();
                } );
                seq.Play();
                m_pLobbyScene.CreateTimeCheck();
                break;
            }
        }
    }

    /*
     * 시민 레벨업 실패 처리
     * @params failType 실패 타입
     */
    public void UpdateExpFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "shelterFloor/procExpUp" ) + "\n" + LanguageManager.GetInst().GetText( "PROC_EXP_UP_ERROR_" + failType );
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 로비 랜덤 광고 시간 갱신 요청
     */
    public void LobbyRandomAdReNew()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest( "lobby/refreshRandomAdTs", request, true );
    }

    /*
     * 로비 랜덤 광고 시간 갱신 요청 결과 처리
     */
    public void LobbyRandomAdReNewComplete()
    {
        m_pLobbyScene.MakeLobbyRandomAdBox();
    }

    /*
     * 로비 랜덤 광고 시간 갱신 요청 실패 처리
     * @params failType 실패 타입
     */
    public void LobbyRandomAdReNewFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "lobby/refreshRandomAdTs" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 전 시민 rp 치료
     * @param type 1 : 모루네 2 : 점거 미션
     */
    public void AllCitizenRpCure( int type )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "type",type );
        WebServer.Instance.StartWebRequest( "character/cureAllRp", request, true );
    }

    /*
     * 전 시민 rp 치료 결과 처리
     * @params request 보낸 정보
    */
    public void AllCitizenRpCureComplete( Dictionary<string, object> request )
    {
        if( int.Parse( request["type"].ToString() ) == 2 )
        {
            m_pLobbyScene.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().UpdateMyGroupInfo();
            m_pLobbyScene.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().UpdateCitizenList();
        }
        m_pLobbyScene.SetGoodsUI();
    }

    /*
     * 전 시민 rp 치료 실패 처리
     * @params failType 실패 타입
    */
    public void AllCitizenRpCureFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "character/cureAllRp" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 점거 신청
     * @param id 거점 아이디
     */
    public void InvasionStart( int id )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "id", id );
        WebServer.Instance.StartWebRequest( "occupation/captureStart", request, true );
    }

    /*
     * 점거 신청 결과 처리
     */
    public void InvasionStartComplete()
    {
        AutoFade.LoadLevel( "InvasionScene" );
    }

    /*
     * 점거 신청 실패 처리
     * @params failType 실패 타입
     */
    public void InvasionStartFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "occupation/captureStart" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * 재화로 캐릭터 레벨 업 강화 하기
     * @param srl 캐릭터 시리얼 번호
     * @param failCount 실패 횟수
     */
    public void GoldLevelUp( int srl, int failCount )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "characterSrl", srl );
        request.Add( "failCount", failCount );
        WebServer.Instance.StartWebRequest( "character/lvUpByGold", request, true );
    }

    /*
     * 재화로 캐릭터 레벨 업 강화 하기 결과 처리
     * @params request 보낸 정보
     */
    public void GoldLevelUpComplete( Dictionary<string, object> request )
    {
        int _iSrl = int.Parse( request["characterSrl"].ToString() );
        for( int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; ++i )
        {
            if( m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == _iSrl)
            {
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();
                break;
            }
        }
        m_pLobbyScene.OpenCitizenInfoPanel( m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState() );
        m_pLobbyScene.SetGoodsUI();
        if(PlayerManager.GetInst().m_iLevelUpFailCount == 0 )
        {
            m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().UpdateLevelUpInfoCount( true );
        }
        else
        {
            m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().UpdateLevelUpInfoCount( false );
        }
    }

    /*
    * 재화로 캐릭터 레벨 업 강화 하기 실패 처리
    * @params failType 실패 타입
    */
    public void GoldLevelUpFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "character/lvUpByGold" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /**
     * PvP 랭크 가져오기
     */
    public void GetPvPRank()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest( "pvp/getWeeklyRank", request, true );
    }

    /*
     * PvP 랭크 가져오기 결과 처리
     */
    public void GetPvPRankComplete()
    {
        if(PvPManager.GetInst().m_pPrevSeasonRankData != null)
        {
            m_pLobbyScene.m_pLobbyPvP.ClosePvPPanel();
            m_pLobbyScene.m_pLobbyPvP.OpenPvPRewardPanel();
        }
        else
        {
            m_pLobbyScene.m_pLobbyPvP.OpenPvPPanel();
        }
    }

    /*
     * PvP 랭크 가져오기 실패 처리
     * @params failType 실패 타입
     */
    public void GetPvPRankFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "pvp/getWeeklyRank" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /// <summary>
    /// 전체 랭킹
    /// </summary>
    public void GetTotalRank(int type , bool isRefresh)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "isRefresh", isRefresh );
        request.Add( "type", type );
        WebServer.Instance.StartWebRequest( "pvp/getWeeklyRank", request, true );
    }

    /// <summary>
    /// 전체 랭킹 결과 처리
    /// </summary>
    public void GetTotalRankComplete( Dictionary<string, object> request )
    {
        if(!bool.Parse(request["isRefresh"].ToString()))
        {
            m_pLobbyScene.OpenTotalRankPanel( int.Parse( request["type"].ToString() ) );
        }
        else
        {
            m_pLobbyScene.m_pTotalRankPanel.GetComponent<LobbyScene_TotalRankPanel>().OpenPanel( int.Parse( request["type"].ToString() ) );
        }          
    }

    /// <summary>
    /// 전체 랭킹 실패 처리
    /// @params failType 실팹 타입
    /// </summary>
    public void GetTotalRankFail( int failType )
    {
        string _strMessage = SubUtill.GetApiCode( "pvp/getWeeklyRank" ) + "\n" + failType;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /// <summary>
    /// 계정 매핑 등록
    /// </summary>
    public void MappingRegist( string id, string pw)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "id", id );
        request.Add( "pw", pw );
        WebServer.Instance.StartWebRequest( "user/setIdPw", request, true );
    } 

    /// <summary>
    /// 계정 매핑 등록 결과 처리
    /// </summary>
    public void MappingRegistComplete(Dictionary<string,object> request)
    {
        m_pLobbyScene.CloseMappingRegistPanel();
        m_pLobbyScene.OpenOkPanel( LanguageManager.GetInst().GetText( "MAPPING_REGIST_SUCCESS", request["id"].ToString() ), UI_Ok.State.Normal );
    }

    /// <summary>
    /// 계정 매핑 등록 실패 처리
    /// @params failType 실패 타입
    /// </summary>
    public void MappingRegistFail(int failType)
    {
        string _strMessage = SubUtill.GetApiCode( "user/setIdPw" ) + "\n" + LanguageManager.GetInst().GetText( "USER_MAPPING_SET_ID_PW_" + failType ) ;
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }

    /// <summary>
    /// 계정 매핑 로그인
    /// </summary>
    public void MappingGet( string id, string pw )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "id", id );
        request.Add( "pw", pw);
        WebServer.Instance.StartWebRequest( "user/findAccount", request, true );
    }

    /// <summary>
    /// 계정 매핑 로그인 결과 처리
    /// </summary>
    public void MappingGetComplete(JsonObjectCollection data, Dictionary<string, object> request)
    {
        JsonObjectCollection _pJsonObjectCollection = new JsonObjectCollection();
        _pJsonObjectCollection.Add( new JsonStringValue( "id", request["id"].ToString() ) );
        _pJsonObjectCollection.Add( new JsonStringValue( "pw", request["pw"].ToString() ) );
        m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText( "MAPPING_GET_SUCCESS", data["nickName"].GetValue().ToString() ), UI_OkCancel.State.MappingLogin, false, _pJsonObjectCollection );
    }

    /// <summary>
    /// 계정 매핑 로그인 실패 처리
    /// @param failType 실패 타입
    /// </summary>
    public void MappingGetFail(int failType)
    {
        string _strMessage = SubUtill.GetApiCode( "user/findAccount" )+"\n"+  LanguageManager.GetInst().GetText( "USER_MAPPING_GET_ACCOUNT_" + failType );
        m_pLobbyScene.OpenOkPanel(_strMessage , UI_Ok.State.Normal);
    }

    /// <summary>
    /// 계정 매핑 로그인
    /// </summary>
    public void MappingLogin( string id, string pw )
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add( "id", id );
        request.Add( "pw", pw );
        WebServer.Instance.StartWebRequest( "user/changeAccount", request, true );
    }

    public void MappingLoginComplete()
    {
        AutoFade.LoadLevel( "LoginScene" );
    }

    public void MappingLoginFail( int failType  )
    {
        string _strMessage = SubUtill.GetApiCode( "user/changeAccount" ) + "\n" + LanguageManager.GetInst().GetText( "USER_MAPPING_CHANGE_ACCOUNT_" + failType );
       
        m_pLobbyScene.OpenOkPanel( _strMessage, UI_Ok.State.Normal );
    }
}
