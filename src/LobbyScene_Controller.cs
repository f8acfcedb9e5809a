/*
 * Runs the lobby shelter scene. Start clears cached resources, stacks room prefabs vertically from
 * floor data, spawns a unit per citizen, parks the elevator on a random floor, then either resumes
 * the tutorial or starts the post-return presentation chain in LobbySceneStepCheck. Update sends
 * the Escape key to the open panel with the highest priority, feeds touch input into camera
 * scrolling and tap selection, steps the shared elevator one floor per interval, and calls
 * SecondUpdate once a second for slot gains, production timers and desire generation. Most panel
 * openers go through OpenPanelAnimation, and many handlers act on the m_pSelect* fields, so
 * callers must set those first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ChemiJson;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

/// <summary>
/// Expected to sit on the object named "SceneController", since OccupationRewardClose finds the
/// controller by that name instead of using this instance.
/// </summary>
public class LobbyScene_Controller : MonoBehaviour {
  /// <summary>
  /// Holds every citizen unit spawned in the lobby, including the explore-wait units added by
  /// CharactersInit. Lookups by character id scan it linearly. CitizenExitShelterMove and
  /// MutationSlotDelete remove entries from it.
  /// </summary>
  [HideInInspector()]
  public List<LobbyScene_CharacterUnit> m_lCharacterUnitList;  // Characters list

  /// <summary>
  /// Queue for the single elevator. ElevatorWaitCitizenSort reorders it before each decision, index
  /// 0 is the unit served next, and ArriveElevator removes that unit when it boards.
  /// </summary>
  [HideInInspector()]
  public List<LobbyScene_CharacterUnit> m_lElevatorWaitCitizenList;  // 엘리베이터를 대기중인 시민 리스트

  [HideInInspector()]
  public ItemManager.ItemData m_pSelectItem;

  /// <summary>
  /// Room the last tap acted on. SelectRoom sets it even when no panel opens, and
  /// CitizenSlotEntryMove reads its floor and shelter room id to build the destination.
  /// </summary>
  [HideInInspector()]
  public LobbyScene_Room m_pSelectRoom;

  /// <summary>
  /// Character targeted by the slot, explore and mutation handlers. They find the matching unit by
  /// m_iId, so this must be set before CitizenSlotExitMove, CitizenSlotEntryMove,
  /// MutationSlotDelete, ExploreReturnMove or RandomCreateGold runs.
  /// </summary>
  [HideInInspector()]
  public CharacterManager.CharacterOwn m_pSelectCharacter;

  /// <summary>
  /// Slot picked for an entry move. CitizenSlotEntryMove matches its m_iSlot against the room's
  /// slot data to get the target position.
  /// </summary>
  [HideInInspector()]
  public RoomManager.RoomSlotData m_pSelectSlot;

  [HideInInspector()]
  public List<CharacterManager.CharacterOwn> m_pSelectCharacterList;

  /// <summary>
  /// Instance created by MakeLobbyRandomAdBox and parented to the first type 4 room, where it falls
  /// and then idles.
  /// </summary>
  [HideInInspector()]
  public GameObject m_pLobbyRandomAdBoxObj;  // 로비 광고 아이템 상자 오브젝트

  /// <summary>
  /// Rooms waiting for the gold production sequence. ShelterCreateGoldRoomCheck fills it with the
  /// highest floor first, and ShelterCreateGold removes index 0 once per round until the list is
  /// empty.
  /// </summary>
  [HideInInspector()]
  List<LobbyScene_Room> m_lCreateRoomList;

  /// <summary>
  /// Collects Time.deltaTime between SecondUpdate calls. Start seeds it with 1, so the first Update
  /// already runs a one-second check.
  /// </summary>
  [HideInInspector()]
  private float m_fSecondTimer;

  /// <summary>
  /// Gold value currently shown on the label. SetGoodsUI tweens it toward PlayerManager's real
  /// gold, so the two differ while the count-up runs.
  /// </summary>
  [HideInInspector()]
  private int m_iLobbyGold;  // 연출 숫자

  [HideInInspector()]
  private int m_iLobbyRuby;  // 연출 숫자

  [HideInInspector()]
  public int m_iExploreWaitCharacterCnt;  // 탐험 나가기 대기 중인 캐릭터 수, 0일 경우 서버 요청 진행 가능

  [HideInInspector()]
  public int m_iExploreWaitStartCnt;  // 탐험에서 복귀한 순차 출발 시민 인덱스
  
  /// <summary>
  /// Citizen riding the elevator, or null when the car is empty. ArriveElevator uses null to choose
  /// between unloading this rider and loading the head of the wait queue.
  /// </summary>
  [HideInInspector()]
  private LobbyScene_CharacterUnit m_pElevetorInCitizen;  // 엘리베이터 안에 위치한 시민

  /// <summary>
  /// Set by CreateGold when the production count is still 0. When the last flying gold icon lands,
  /// the callback in CreateGoldEffect clears it and shows the review prompt once.
  /// </summary>
  [HideInInspector()]
  private bool m_isReviewShow;

  /// <summary>
  /// Local Y where the next room goes. RoomsInit starts it at 2.3 and lowers it by each room's
  /// height, and AddNextRoom continues the stack from the value left there.
  /// </summary>
  [HideInInspector()]
  private float m_fNowRoomYPos;

  /// <summary>
  /// While true, touch began, moved and ended are all ignored, and inertia stops advancing.
  /// </summary>
  [HideInInspector()]
  private bool m_isRoomScrollLock;
  
  // Room Scroll Values
  private float m_fScrollTopY;

  /// <summary>
  /// Lower clamp for the camera's Y. RoomsInit and AddNextRoom compute it from the room count, and
  /// the upper clamp m_fScrollTopY is always 0.
  /// </summary>
  private float m_fScrollBottomY;

  /// <summary>
  /// Per-frame camera offset for inertia after a flick. TouchScrollEnded sets it and
  /// TouchScrollTranslating subtracts it each frame and shrinks it by 5%.
  /// </summary>
  private Vector3 m_vScrollDelta;

  /// <summary>
  /// True while inertia scrolling runs after a flick. A new touch, reaching a scroll bound, or a
  /// delta below 0.01 clears it.
  /// </summary>
  private bool m_isScrollTranslating;

  /// <summary>
  /// True only when the current touch began outside NGUI widgets. Moved and ended handling depend
  /// on it, so drags that start on UI never move the camera.
  /// </summary>
  private bool m_isScroll;

  // Variable for Room panel
  public GameObject m_pRoomPanel;

  // Variable for Mission panel
  public GameObject m_pMissionPanel;

  // Variable for Daily Reward panel
  public GameObject m_pDailyRewardPanel;
  
  // Variable for Map select panel
  public GameObject m_pMapSelectPanel;
  
  // Variable for Citizen list panel
  public GameObject m_pCitizenListPanel;
  
  // Variable for Mutation list panel
  public GameObject m_pMutationListPanel;
  
  // Variable for Citizen info panel
  public GameObject m_pCitizenInfoPanel;
  
  // Variable for UnLock Room panel
  public GameObject m_pUnLockRoomPanel;
  
  // Variable for Item list panel
  public GameObject m_pItemListPanel;
  
  // Variable for Explore Find list panel
  public GameObject m_pExploreReturnPanel;

  // Variable for Decompose Item list panel
  public GameObject m_pDecomposeItemListPanel;

  // Variable for Equip Item list panel
  public GameObject m_pEquipItemListPanel;

  // Variable for Item Recipe list panel
  public GameObject m_pItemRecipeListPanel;

  // Variable for Storage list panel
  public GameObject m_pStorageListPanel;

  // Variable for Box Reward panel
  public GameObject m_pBoxRewardInfoPanel;

  // Variable for cillection panel
  public GameObject m_pCollectionPanel;

  // Variable for Reward Result panel
  public GameObject m_pRewardResultPanel;

  // Variable for Market panel
  public GameObject m_pMarketPanel;

  // Variable for Setting panel
  public GameObject m_pSettingPanel;

  // Variable for Product Item Result panel
  public GameObject m_pProductItemResultPanel;

  // Variable for Item Recipe Get panel
  public GameObject m_pItemRecipeGetPanel;

  // Variable for Promo Code panel
  public GameObject m_pPromoCodeInputPanel;

  // Variable for Crediets panel
  public GameObject m_pCreditsPanel;

  // Variable for Guide list panel
  public GameObject m_pGuideListPanel;

  // Variable for Guide panel
  public GameObject m_pGuidePanel;

  // Variable for Language panel
  public GameObject m_pLanguagePanel;

  // Variable for Occupation select panel
  public GameObject m_pOccupationSelectPanel;

  // Variable for Occupation info panel
  public GameObject m_pOccupationInfoPanel;

  // Variable for Occupation citizen list panel
  public GameObject m_pOccupationCitizenListPanel;

  // Variable for Occupation reward back panel
  public GameObject m_pOccupationRewardBack;

  // Variable for Total Rank panel
  public GameObject m_pTotalRankPanel;

  // Variable for Mappin Regist panel
  public GameObject m_pMappingRegistPanel;

  // Variable for Mappin Login panel
  public GameObject m_pMappingLoginPanel;

  // Variable for BuyInfo panel
  public GameObject m_pBuyInfoPanel;

  // Variable for Feedback panel
  public UI_FeedbackPanel m_pFeedBackPanel;

  // Variable for Box Reward back panel
  public GameObject m_pRewardBackPanel;

  // Variable for Market back panel
  public GameObject m_pMarketBackPanel;

  // Variable for Tutorial panel
  public GameObject m_pTutorialPanel;

  /** ------------------------------------------------------------------------------------------
  * 로비 화면에 표시되는 NGUI 라벨 정보들
  * ------------------------------------------------------------------------------------------*/
  public UILabel m_pGoldLabel;
  public UILabel m_pRubyLabel;
  /// <summary>
  /// Shows the grade 2 citizen count against RoomManager's maximum, written by SetCitizenCount.
  /// </summary>
  public UILabel m_pCitizenCountLabel;
  /// <summary>
  /// Has the children "RemainTime" and "Create", which CreateTimeCheck switches between every
  /// second.
  /// </summary>
  public GameObject m_pCreateBtn;
  /// <summary>
  /// Rebuilt from scratch each time OpenDecomposeItemList runs.
  /// </summary>
  public UITable m_pDecomposeItemListTable;
  /// <summary>
  /// Rebuilt from scratch each time OpenItemRecipeList runs.
  /// </summary>
  public UITable m_pItemRecipeListTable;

  /** ------------------------------------------------------------------------------------------
  * 로비 화면에 동적 생성되는 프리팹 정보들
  * ------------------------------------------------------------------------------------------*/
  public GameObject m_pItemRecipeListContent;  // 제작법 리스트 항목 프리팹
  public GameObject m_pItemListContent;  // 아이템 리스트 항목 프리팹
  public GameObject m_pCharacterUnitRes;  // 시민 프리팹
  public GameObject m_pShelterBack1;  // 엘리베이터 중간 부분 배경 프리팹
  public GameObject m_pShelterBack2;  // 엘리베이터 마지막 부분 배경 프리팹
  public GameObject m_pBlackBG;  // 검은 배경 프리팹
  public GameObject m_pGoldIcon;  // 아이콘 프리팹
  public GameObject m_pGoldCount;  // 생산값 텍스트 프리팹
  public GameObject m_pRooms;  // 방 프리팹 장소
  public GameObject m_pBackGround;  // 배경 프리팹 장소
  public GameObject m_pStorageBtn; // 물품보관함 버튼

  /** ------------------------------------------------------------------------------------------
  * Elevator 관련 변수
  * ------------------------------------------------------------------------------------------*/
  float m_fElevatorTime = 0.5f;
  /// <summary>
  /// Camera position at touch down. TouchScrollMoved offsets from this, not from the previous
  /// frame, so a drag never builds up error.
  /// </summary>
  Vector3 m_vOldPos;
  /// <summary>
  /// While true, Update steps m_iNowElevatorFloor toward m_iNextElevatorFloor. ArriveElevator
  /// clears it.
  /// </summary>
  bool m_isElevatorMoving;
  /// <summary>
  /// True while a door is shown open. ElevatorBtnPushNextMoveCheck will not dispatch the car then,
  /// and LeaveElevator only plays the close animation when it is set.
  /// </summary>
  bool m_isElevatorOpenDoor;
  /// <summary>
  /// Floor the car is on. It changes only through SetNowElevatorFloor, so the green and red door
  /// skins stay in step with it.
  /// </summary>
  int m_iNowElevatorFloor;
  /// <summary>
  /// Target floor of the current trip. ArriveElevator resets it to 0.
  /// </summary>
  int m_iNextElevatorFloor;
  float m_fElevatorTimer;
  /// <summary>
  /// Handle to the running LeaveElevator coroutine, kept so CloseElevator can stop an earlier close
  /// before starting a new one.
  /// </summary>
  IEnumerator m_cElevatorCloseCoroutine;

  /** ------------------------------------------------------------------------------------------
  * 터치 입력의 마우스 처리를 위한 입력값 C#용 구조체
  * ------------------------------------------------------------------------------------------*/
  float       m_fInputDownTime;
  /// <summary>
  /// Time of the last drag frame. It is recorded, but the inertia speed uses the down and up times
  /// only.
  /// </summary>
  float       m_fInputMoveTime;
  /// <summary>
  /// Used with m_fInputDownTime to get the gesture duration that turns a flick into a scroll speed.
  /// </summary>
  float       m_fInputUpTime;
  /// <summary>
  /// Viewport-space down position. TouchScrollEnded compares it with the up position to tell a tap
  /// from a drag, and TouchScrollMoved measures the vertical drag from it.
  /// </summary>
  Vector3     m_vInputDownPos;
  Vector3     m_vInputMovePos;
  Vector3     m_vInputUpPos;

  /** ------------------------------------------------------------------------------------------
   * 상단 그래픽 가림막 관련 변수
   * ------------------------------------------------------------------------------------------*/
  public Transform m_pBasicPanel;

  /// <summary>
  /// Setup order matters. The lists are created before SetGoodsUI because FloorUnlockStateCheck may
  /// call GuideFocusOn, rooms are built before SetNowElevatorFloor and the unit code that scan
  /// m_pRooms children, and the presentation chain or tutorial starts last.
  /// </summary>
  void Start () {
    // The top bar elements get fixed local positions from code, whatever the scene layout holds.
    m_pBasicPanel.transform.Find("Goods").transform.localPosition = new Vector3(56, 590, 0);
    m_pBasicPanel.transform.Find("CitizenCount").transform.localPosition = new Vector3(-261, 590, 0);
    m_pBasicPanel.transform.Find("SettingBtn").transform.localPosition = new Vector3(312, 590, 0);
    m_pBasicPanel.transform.Find("CitizenTouchAbleBtn").transform.localPosition = new Vector3(-300, 510, 0);
    // One-shot popup. The flag is cleared right after showing the "Notice" LiveOps popup so later
    // lobby entries skip it, and the popup index is set to 1 before the call.
    if (PlayerManager.GetInst().m_isShowIgaworksPopup)
    {
      PlayerManager.GetInst().m_iLiveOpsPopUpIndex = 1;
      IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("Notice");
      PlayerManager.GetInst().m_isShowIgaworksPopup = false;
    }
    m_fSecondTimer = 1.0f;

    // The background track depends on whose shelter is shown: "uw_main" for the player's own view,
    // "battle" for any other view point.
    if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
    {
      SoundManager.Instance.Play("uw_main", 0, true);
    }
    else
    {
      SoundManager.Instance.Play("battle", 0, true);
    }
    
    m_lCharacterUnitList = new List<LobbyScene_CharacterUnit>();
    m_lElevatorWaitCitizenList = new List<LobbyScene_CharacterUnit>();
    m_lCreateRoomList = new List<LobbyScene_Room>();
    m_pSelectCharacterList = new List<CharacterManager.CharacterOwn>();
    m_lFocusTransList = new List<FocusObj>();
    m_lGuideTransList = new List<GuideFocus>();

    // m_iLobbyGold and m_iLobbyRuby still hold their field values at this point, so on the first
    // entry a nonzero balance makes SetGoodsUI start its one-second count-up from 0.
    SetGoodsUI();
    SetCitizenCount();

    // Pooled objects, the resource cache and unused assets are released before any room or unit is
    // built, so the prefabs below load fresh.
    ObjPoolManager.GetInst().UnLoadObj();
    ResourcesManager.GetInst().ClearResourcesMap();
    Resources.UnloadUnusedAssets();

    SetRoomScrollLock(false);

    // Rooms come first because CharacterSlotCheck, SetNowElevatorFloor and the room lookups all
    // scan the children of m_pRooms.
    RoomsInit();
    CharactersInit();
    CharacterSlotCheck();
    CreateTimeCheck();
    
    m_isElevatorMoving = false;
    m_isElevatorOpenDoor = false;
    m_pElevetorInCitizen = null;
    // The elevator starts on a random floor with no target and an empty car. The closed door state
    // lets the first button push dispatch it at once.
    SetNowElevatorFloor(RoomManager.GetInst().GetRandomFloor());
    m_iNextElevatorFloor = 0;

    m_iLobbyGold = PlayerManager.GetInst().GetGold();
    m_iLobbyRuby = PlayerManager.GetInst().GetRuby();

    m_pLobbyPvP.BattleCreation();

    FloorUnlockStateCheck();

    StorageCountUpdate();

    // Random events, healing guidance, alarms and guide cursors apply only when viewing the
    // player's own shelter.
    if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
    {
      RandomEventCheck();
      CitizenHpCheck();
      m_pLobbyAlarm.Init();
      if (!TutorialManager.Instance.isEnable)
      {
        // At guide step 1, before any exploration, the cursor moves from the map button to the
        // menu toggle, because the bottom menu starts closed. MenuShowToggle swaps the two cursors
        // back and forth.
        if (PlayerPrefs.GetInt("ExploreStart", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 1)
        {
          GuideFocusOff(m_pBelowMenus.transform.Find("MenuGrid/MapSelectBtn"));
          GuideFocusOn(m_pBelowMenus.transform.Find("MenuPopupBtn"), true);
        }
        CitizenTouchAbleUpdate();
      }
    }

    // An active tutorial reaching the lobby skips the presentation chain. Otherwise the step
    // counter resets to 0, and the first LobbySceneStepCheck call moves it to step 1.
    if (TutorialManager.Instance.isEnable)
    {
      m_pTutorialPanel.SetActive(true);
      TutorialManager.Instance.NextStep(); //여기로 넘어오는 경우는 슬롯에서 튜토리얼 끝난 경우
    }
    else
    {
      m_pTutorialPanel.SetActive(false);
      m_iLobbySceneStep = 0;
      LobbySceneStepCheck();
      if (!PlayerManager.GetInst().m_isClearTutorial)
      {
        OpenOkCancelPanel(LanguageManager.GetInst().GetText("TUTORIAL_FIRST"), UI_OkCancel.State.StartTutorial, true);
      }
    }
  }

  // 화면을 터치 가능 여부 버튼 눌렸을 때
  public void CitizenTouchAbleBtn()
  {
    // The stored value flips between 0 and 1. The default 0 means citizens are shown solid and can
    // be tapped.
    if (PlayerPrefs.GetInt("CitizenTouchAble", 0) == 0)
    {
      PlayerPrefs.SetInt("CitizenTouchAble", 1);
    }
    else
    {
      PlayerPrefs.SetInt("CitizenTouchAble", 0);
    }
    CitizenTouchAbleUpdate();
  }

  // 화면 터치 가능 여부에 따라 시민 표시 갱신
  public void CitizenTouchAbleUpdate()
  {
    // Only units without a floor slot (GetIsCharacterFloorData is null) are dimmed to half alpha
    // and lose their collider, so taps reach the rooms behind them. Units working in rooms always
    // stay opaque and tappable.
    float fAlpha;
    if (PlayerPrefs.GetInt("CitizenTouchAble", 0) == 0)
    {
      //눈떠있는 이미지
      m_pBasicPanel.transform.Find("CitizenTouchAbleBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_eye_on";
      //온전한 알파값
      fAlpha = 1.0f;
    }
    else
    {
      //눈감은 이미지
      m_pBasicPanel.transform.Find("CitizenTouchAbleBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_eye_off";
      //반만투명한 알파값
      fAlpha = 0.5f;
    }

    for (int i = 0; i < m_lCharacterUnitList.Count; i++)
    {
      if (RoomManager.GetInst().GetIsCharacterFloorData(m_lCharacterUnitList[i].m_pCharacterOwn.m_iId) == null)
      {
        m_lCharacterUnitList[i].m_pSkeletonAnim.Skeleton.A = fAlpha;
        // fAlpha is only ever 1.0 or 0.5 here, so the exact float comparison picks the right
        // branch.
        if (fAlpha == 0.5f)
        {
          m_lCharacterUnitList[i].GetComponent<BoxCollider2D>().enabled = false;
        }
        else
        {
          m_lCharacterUnitList[i].GetComponent<BoxCollider2D>().enabled = true;
        }
      }
      else
      {
        m_lCharacterUnitList[i].m_pSkeletonAnim.Skeleton.A = 1.0f;
        m_lCharacterUnitList[i].GetComponent<BoxCollider2D>().enabled = true;
      }
    }
  }

  // 치료실 안내하기
  public void CitizenHpCheck()
  {
    // Runs only outside the tutorial, before the "HpCure" flag is set, and at guide step 3. It
    // takes the first grade 2 citizen that is not waiting to explore and is below max HP, then the
    // first type 1 room in child order. Type 1 rooms are the ones CharacterSlotCheck treats as HP
    // recovery.
    if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("HpCure", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 3)
    {
      for (int i = 0; i < m_lCharacterUnitList.Count; i++)
      {
        if (m_lCharacterUnitList[i].m_pCharacterOwn.m_pData.m_iGrade == 2 && !PlayerManager.GetInst().m_lExploreWaitList.Contains(m_lCharacterUnitList[i].m_pCharacterOwn) && CharacterManager.GetInst().GetMaxHp(m_lCharacterUnitList[i].m_pCharacterOwn) > CharacterManager.GetInst().GetNowHp(m_lCharacterUnitList[i].m_pCharacterOwn))
        {
          for (int j = 0; j < m_pRooms.transform.childCount; j++)
          {
            LobbyScene_Room pRoomObj = m_pRooms.transform.GetChild(j).GetComponent<LobbyScene_Room>();

            if (RoomManager.GetInst().GetRoomData(pRoomObj.m_pFloorData.m_iShelterRoomId).m_iType == 1)
            {
              // The cursor appears only when the room has a free slot. With a level slot array of
              // length 3 and 2 workers, 2 < 3 shows the cursor. With 3 workers nothing is shown,
              // but the break below still ends the room search.
              if (pRoomObj.m_pFloorData.m_dWorkSlotList.Count < RoomManager.GetInst().GetRoomLevelDataByLevel(pRoomObj.m_pFloorData.m_iShelterRoomId, pRoomObj.m_pFloorData.m_iLevel).m_aSlot.Length)
              {
                GuideFocusOn(pRoomObj.transform, false);
              }
              break;
            }            
          }
          // The outer break limits the guidance to the first matching citizen, whether or not a
          // cursor was placed.
          break;
        }
      }
    }
  }

  /** ------------------------------------------------------------------------------------------
  * RoomInit(), 서버에서 받아온 방 데이터를 이용하여 Room 프리팹 자체를 생성하는 역할입니다.
  * ------------------------------------------------------------------------------------------*/
  private void RoomsInit() {
    // The first room sits at local Y 2.3, and each later room is placed further down.
    m_fNowRoomYPos = 2.3f;
    float fYPos = 0.0f;

    // The child count is captured up front and GetChild(0) is always taken, because
    // DestroyImmediate removes the child at once and shifts the remaining children down.
    for (int i = 0, nCount = m_pRooms.transform.childCount; i < nCount; ++i) {
      Transform pTempRoomTrans = m_pRooms.transform.GetChild(0);
      DestroyImmediate(pTempRoomTrans.gameObject);
    }
    
    List<RoomManager.RoomFloorData> pRoomFloorData = SceneTransManager.GetInst().GetRoomFloorDataList();
    // List.Sort reorders the list instance returned by SceneTransManager in place. After this,
    // list index matches floor order.
    pRoomFloorData.Sort((RoomManager.RoomFloorData A, RoomManager.RoomFloorData B) => { return A.m_iNowFloor.CompareTo(B.m_iNowFloor); });

    // Ends as the number of the last unlocked floor in sorted order, or 0 when every floor is
    // locked.
    int iOpenFloor = 0;
    for (int j = 0; j < pRoomFloorData.Count; j++)
    {
      if (!pRoomFloorData[j].m_isLock)
      {
        iOpenFloor = pRoomFloorData[j].m_iNowFloor;
      }
    }

    // One locked floor past the open ones is also shown so it can be tapped to unlock. Example:
    // floors 1–3 unlocked and data for floor 4 exists, so iCreateCnt is 4. With no floor 4 data it
    // stays 3.
    int iCreateCnt;
    if (RoomManager.GetInst().GetRoomFloorDataByFloor(iOpenFloor + 1) != null)
    {
      iCreateCnt = iOpenFloor + 1;
    }
    else
    {
      iCreateCnt = iOpenFloor;
    }

    for (int iIndex = 0; iIndex < iCreateCnt; iIndex++) {

      GameObject pRoomObj = null;      
      // The sorted list is indexed directly, so entries 0 to iCreateCnt−1 become the rooms
      // created.
      int nType = RoomManager.GetInst().GetRoomData(pRoomFloorData[iIndex].m_iShelterRoomId).m_iType;
      int nTypeKind = RoomManager.GetInst().GetRoomData(pRoomFloorData[iIndex].m_iShelterRoomId).m_iTypeKind;

      // The prefab is looked up by a name built from the room's type and type kind.
      pRoomObj = Instantiate(ResourcesManager.GetInst().GetShelterRoomResources("Shelter_Room_" + nType + "_" + nTypeKind) as GameObject);

      // Type 4 rooms are taller, so the next room sits 3.8 lower instead of 2.28. From 2.3, the
      // next room goes to −1.5 after a type 4 room and to 0.02 after any other room.
      if (nType == 4)
      {
        fYPos = -3.8f;
      }
      else
      {
        fYPos = -2.28f;
      }

      pRoomObj.transform.SetParent(m_pRooms.transform);
      pRoomObj.transform.localPosition = new Vector3(0, m_fNowRoomYPos, 0);
      pRoomObj.GetComponent<LobbyScene_Room>().Init(pRoomFloorData[iIndex]);
      // The Y is advanced before the background piece is placed, so each background sits at the
      // new lower edge, with z 1 behind the rooms.
      m_fNowRoomYPos += fYPos;

      GameObject pBackObj;
      // The last created room gets the m_pShelterBack2 piece, and every earlier room gets
      // m_pShelterBack1.
      if (iIndex == iCreateCnt - 1)
      {
        pBackObj = Instantiate(m_pShelterBack2);
      }
      else
      {
        pBackObj = Instantiate(m_pShelterBack1);
      }
      pBackObj.transform.SetParent(m_pBackGround.transform);
      pBackObj.transform.localPosition = new Vector3(0, m_fNowRoomYPos, 1);
    }

    // Scroll range: the top is 0, and with n ≥ 3 rooms the bottom is −2 − 2.28·(n − 3). Five rooms
    // give −6.56. Fewer than three give a bottom of 0, so the camera cannot move. The 2.28 step is
    // used even when a room is the taller type 4.
    m_fScrollTopY = 0.0f;
    if(m_pRooms.transform.childCount >= 3)
    {
      m_fScrollBottomY = -2.0f - 2.28f * (m_pRooms.transform.childCount - 3);
    }
    else
    {
      m_fScrollBottomY = 0.0f;
    }
    // Clears the shelter room prefab map once the rooms exist. AddNextRoom clears it again after
    // its own lookup.
    ResourcesManager.GetInst().GetShelterRoomMap().Clear();
  }

  /** ------------------------------------------------------------------------------------------
  * AddNextRoom(), 열린 층 다음의 방을 추가로 생성하는 역할입니다.
  * ------------------------------------------------------------------------------------------*/
  public void AddNextRoom()
  {
    // Appends the room for the floor after the last unlocked one, using the same search as
    // RoomsInit. After a floor's m_isLock clears, this adds the next locked floor below. If no
    // data exists for that floor nothing is added, but the scroll limits are still recomputed.
    float fYPos = 0.0f;

    List<RoomManager.RoomFloorData> pRoomFloorData = SceneTransManager.GetInst().GetRoomFloorDataList();
    pRoomFloorData.Sort((RoomManager.RoomFloorData A, RoomManager.RoomFloorData B) => { return A.m_iNowFloor.CompareTo(B.m_iNowFloor); });

    int iOpenFloor = 0;
    for (int j = 0; j < pRoomFloorData.Count; j++)
    {
      if (!pRoomFloorData[j].m_isLock)
      {
        iOpenFloor = pRoomFloorData[j].m_iNowFloor;
      }
    }

    GameObject pRoomObj = null;
    if (RoomManager.GetInst().GetRoomFloorDataByFloor(iOpenFloor + 1) != null)
    {
      RoomManager.RoomsData pRoomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetRoomFloorDataByFloor(iOpenFloor + 1).m_iShelterRoomId);
      // The prefab name uses the same type and type kind pattern as RoomsInit.
      pRoomObj = Instantiate(ResourcesManager.GetInst().GetShelterRoomResources("Shelter_Room_" + pRoomData.m_iType + "_" + pRoomData.m_iTypeKind) as GameObject);

      if (pRoomData.m_iType == 4)
      {
        fYPos = -3.8f;
      }
      else
      {
        fYPos = -2.28f;
      }

      pRoomObj.transform.SetParent(m_pRooms.transform);
      // The new room continues from m_fNowRoomYPos, which RoomsInit or the previous AddNextRoom
      // left at the bottom of the stack.
      pRoomObj.transform.localPosition = new Vector3(0, m_fNowRoomYPos, 0);
      pRoomObj.GetComponent<LobbyScene_Room>().Init(RoomManager.GetInst().GetRoomFloorDataByFloor(iOpenFloor + 1));

      // 위에 방이 추가되었으므로 기존에 마지막 배경 오브젝트 지우기
      for (int i = 0; i < m_pBackGround.transform.childCount; i++)
      {
        Transform pRoomBackTrans = m_pBackGround.transform.GetChild(i);
        if (pRoomBackTrans.name.Equals("lobby_back_1(Clone)"))
        {
          DestroyImmediate(pRoomBackTrans.gameObject);
          break;
        }
      }
      // Here an m_pShelterBack1 piece goes at the room's own Y before advancing, and a fresh end
      // piece goes at the new bottom after advancing.
      GameObject pBackObj = Instantiate(m_pShelterBack1);
      pBackObj.transform.SetParent(m_pBackGround.transform);
      pBackObj.transform.localPosition = new Vector3(0, m_fNowRoomYPos, 1);
      m_fNowRoomYPos += fYPos;

      // 기본 배경 추가
      pBackObj = Instantiate(m_pShelterBack2);
      pBackObj.transform.SetParent(m_pBackGround.transform);
      pBackObj.transform.localPosition = new Vector3(0, m_fNowRoomYPos, 1);
    }

    // Same formula as RoomsInit, so one more room lowers the bottom limit by 2.28 once there are
    // three or more.
    m_fScrollTopY = 0.0f;
    if (m_pRooms.transform.childCount >= 3)
    {
      m_fScrollBottomY = -2.0f - 2.28f * (m_pRooms.transform.childCount - 3);
    }
    else
    {
      m_fScrollBottomY = 0.0f;
    }
    ResourcesManager.GetInst().GetShelterRoomMap().Clear();
  }

  /** ------------------------------------------------------------------------------------------
  * CharactersInit(), 시민 인스턴스를 생성하는 역할입니다.
  * ------------------------------------------------------------------------------------------*/
  private void CharactersInit()
  {
    // The list is cleared without destroying any objects. Start calls this right after its
    // resource cleanup, with an empty list.
    m_lCharacterUnitList.Clear();

    List<CharacterManager.CharacterOwn> pCharacterOwnList = SceneTransManager.GetInst().GetCharacterOwnList();
    for (int i = 0; i < pCharacterOwnList.Count; i++)
    {
      bool isExploreWaitCharacter = false;

      // Characters with a nonzero explore wait type are not spawned from the owned list. In the
      // player view they are spawned from PlayerManager's explore wait list below instead.
      if (pCharacterOwnList[i].m_iExploreWaitType != 0)
      {
        isExploreWaitCharacter = true;
      }

      if (!isExploreWaitCharacter)
      {
        GameObject CitizenObj = Instantiate(m_pCharacterUnitRes);
        CitizenObj.GetComponent<LobbyScene_CharacterUnit>().Init(pCharacterOwnList[i], this);
        CitizenObj.GetComponent<LobbyScene_CharacterUnit>().SetStartState();
        m_lCharacterUnitList.Add(CitizenObj.GetComponent<LobbyScene_CharacterUnit>());
      }
    }

    // Explore-wait units appear only in the player's own view. The sequential start index resets
    // so their departures begin from the first entry.
    if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
    {
      for (int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; i++)
      {
        GameObject CitizenObj = Instantiate(m_pCharacterUnitRes);
        CitizenObj.GetComponent<LobbyScene_CharacterUnit>().Init(PlayerManager.GetInst().m_lExploreWaitList[i], this);
        CitizenObj.GetComponent<LobbyScene_CharacterUnit>().SetStartState();
        m_lCharacterUnitList.Add(CitizenObj.GetComponent<LobbyScene_CharacterUnit>());
      }
      m_iExploreWaitStartCnt = 0;
    }
  }
  
  // 점령 패널의 보상받기 페이지 닫기 버튼 입력까지 처리
  public void OccupationRewardClose()
  {
    // Hides the invasion reward page of the occupation panel and the feedback panel's black
    // backdrop. The Escape handler calls this when m_pOccupationRewardBack is active.
    LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
    GameObject pRewardBack = pController.m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().m_pInvasionRewardBack;
    pRewardBack.SetActive(false);
    pController.m_pFeedBackPanel.m_pBlackBack.SetActive(false);
  }

  /** ------------------------------------------------------------------------------------------
  * BuyInfoPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenBuyInfoPanel()
  {
    // OpenPanelAnimation runs before SetActive, so the panel is still inactive and gets the
    // slide-in. The labels show paid and free ruby separately.
    OpenPanelAnimation(m_pBuyInfoPanel);
    m_pBuyInfoPanel.SetActive(true);
    m_pBuyInfoPanel.transform.Find("Charged").GetComponent<UILabel>().text = PlayerManager.GetInst().GetPayRuby().ToString();
    m_pBuyInfoPanel.transform.Find("Free").GetComponent<UILabel>().text = PlayerManager.GetInst().GetFreeRuby().ToString();
  }

  /// <summary>
  /// Buy info, promo code and credits close back into the settings panel, hiding the shared
  /// backdrop first.
  /// </summary>
  public void CloseBuyInfoPanel()
  {
    m_pBlackBG.SetActive(false);
    m_pBuyInfoPanel.SetActive(false);
    OpenSettingPanel();
  }

  /** ------------------------------------------------------------------------------------------
  * MarketPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenMarketPanel()
  {
    // 마켓 패널 생성
    GameObject pMarketPanel = Instantiate(ResourcesManager.GetInst().GetUIResources("MarketListBack") as GameObject, m_pMarketBackPanel.transform) as GameObject;
    // The instance is deactivated first, so the slide from −750 to −50 over 0.2 s always applies
    // before the market component's OpenPanel takes over.
    pMarketPanel.SetActive(false);
    if (!pMarketPanel.activeSelf)
    {
      pMarketPanel.transform.localPosition = new Vector3(0, -750, 0);
      pMarketPanel.transform.DOLocalMoveY(-50, 0.2f).SetEase(Ease.OutQuad);
    }
    m_pMarketBackPanel.transform.Find("BlackBack").gameObject.SetActive(true);
    pMarketPanel.GetComponent<LobbyScene_MarketPanel>().OpenPanel(LobbyScene_MarketPanel.PanelState.LobbyScene);
    // Update treats a non-null reference here as an open market and routes Escape to
    // CloseMarketPanel.
    m_pMarketPanel = pMarketPanel;
  }

  public void CloseMarketPanel()
  {
    m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * BoxRewardInfoPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState state)
  {
    // The Open*Panel wrappers all follow one pattern. OpenPanelAnimation runs while the panel
    // still has its previous active state, so already open panels are not slid again. Then the
    // panel's own component OpenPanel gets the requested state. Each Close* only forwards to the
    // component.
    OpenPanelAnimation(m_pBoxRewardInfoPanel);
    m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().OpenPanel(state);
  }

  public void CloseBoxRewardInfoPanel()
  {
    m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * RewardResultPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState panelType, LobbyScene_RewardResultPanel.BoxType boxType)
  {
    // 리워드 결과 패널 생성
    GameObject pRewardPanel = Instantiate(ResourcesManager.GetInst().GetUIResources("RewardResultBack") as GameObject, m_pRewardBackPanel.transform) as GameObject;
    pRewardPanel.SetActive(false);
    if (!pRewardPanel.activeSelf)
    {
      pRewardPanel.transform.localPosition = new Vector3(0, -750, 0);
      pRewardPanel.transform.DOLocalMoveY(-50, 0.2f).SetEase(Ease.OutQuad);
    }
    m_pRewardBackPanel.transform.Find("BlackBack").gameObject.SetActive(true);
    pRewardPanel.GetComponent<LobbyScene_RewardResultPanel>().OpenPanel(panelType, boxType);
    // Update checks this reference for null to decide whether a reward result is showing.
    m_pRewardResultPanel = pRewardPanel;
  }

  public void CloseRewardResultPanel()
  {
    m_pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * MappingPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenMappingRegistPanel()
  {
    OpenPanelAnimation(m_pMappingRegistPanel);
    m_pMappingRegistPanel.GetComponent<LobbyScene_MappingRegistPanel>().OpenPanel();
  }

  public void CloseMappingRegistPanel()
  {
    m_pMappingRegistPanel.GetComponent<LobbyScene_MappingRegistPanel>().ClosePanel();
  }

  public void OpenMappingLoginPanel()
  {
    OpenPanelAnimation(m_pMappingLoginPanel);
    m_pMappingLoginPanel.GetComponent<LobbyScene_MappingLoginPanel>().OpenPanel();
  }

  public void CloseMappingLoginPanel()
  {
    m_pMappingLoginPanel.GetComponent<LobbyScene_MappingLoginPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * ColletPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenColletionPanel()
  {
    OpenPanelAnimation(m_pCollectionPanel);
    m_pCollectionPanel.GetComponent<LobbyScene_CollectionPanel>().OpenPanel();
  }

  public void CloseCollectionPanel()
  {
    m_pCollectionPanel.GetComponent<LobbyScene_CollectionPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * StoragePanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenStorageListPanel()
  {
    OpenPanelAnimation(m_pStorageListPanel);
    m_pStorageListPanel.GetComponent<LobbyScene_StoragePanel>().OpenPanel();
  }

  public void CloseStorageListPanel()
  {
    m_pStorageListPanel.GetComponent<LobbyScene_StoragePanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * CitizenInfoPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState state)
  {
    OpenPanelAnimation(m_pCitizenInfoPanel);
    m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().OpenPanel(state);
  }

  public void CloseCitizenInfoPanel()
  {
    m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * EquipItemListPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenEquipItemListPanel(LobbyScene_EquipItemPanel.PanelState state)
  {
    OpenPanelAnimation(m_pEquipItemListPanel);
    m_pEquipItemListPanel.GetComponent<LobbyScene_EquipItemPanel>().OpenPanel(state);
  }

  public void CloseEquipItemListPanel()
  {
    m_pEquipItemListPanel.GetComponent<LobbyScene_EquipItemPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * ItemListPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenInventoryPanel()
  {
    // The inventory button always opens as a first open, with the Normal type and Normal state.
    OpenItemListPanel(true, LobbyScene_InventoryPanel.Type.Normal, LobbyScene_InventoryPanel.PanelState.Normal);
  }

  public void OpenItemListPanel(bool isFirst, LobbyScene_InventoryPanel.Type type, LobbyScene_InventoryPanel.PanelState state)
  {
    OpenPanelAnimation(m_pItemListPanel);
    m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().OpenPanel(isFirst, type, state);
  }

  public void CloseItemListPanel()
  {
    m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * ExploreFindListPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenExploreFindListPanel(bool isTopUp, LobbyScene_ExploreReturnPanel.PanelState state)
  {
    OpenPanelAnimation(m_pExploreReturnPanel);
    m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().OpenPanel(isTopUp, state);
  }

  public void CloseExploreFindListPanel()
  {
    m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * RoomPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenRoomPanel(LobbyScene_RoomPanel.PanelState state)
  {
    OpenPanelAnimation(m_pRoomPanel);
    m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().OpenPanel(state);
  }

  public void CloseRoomPanel()
  {
    m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * mutationListPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenMutationListPanel(LobbyScene_MutationListPanel.PanelState state, bool isInit)
  {
    OpenPanelAnimation(m_pMutationListPanel);
    m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>().OpenPanel(state, isInit);
  }

  public void CloseMutationListPanel()
  {
    m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * CitizenListPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState state, bool isInit)
  {
    OpenPanelAnimation(m_pCitizenListPanel);
    m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().OpenPanel(state, isInit);
  }

  public void CloseCitizenListPanel()
  {
    m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * MapSelectPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenMapSelectPanel()
  {
    OpenPanelAnimation(m_pMapSelectPanel);
    m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().OpenPanel();
    // Opening map select counts as a tutorial step when the tutorial is active.
    if (TutorialManager.Instance.isEnable)
    {
      TutorialManager.Instance.NextStep();
    }
  }

  public void CloseMapSelectPanel()
  {
    m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().ClosePanel();
  }
  
  // 플레이어가 점령 잠금 해제를 했는지 체크하여 해당 함수를 실행
  public void OpenOccupationPanelBtn()
  {
    // The unlock map id comes from a constant parsed with int.Parse, which throws if the value is
    // not numeric. If that map is unlocked the panel opens. Otherwise a warning shows the map's
    // localized name under the key "MAP_" plus the id.
    int iInvasionMapId = int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"));
    if (!MapManager.GetInst().GetMapData(iInvasionMapId).m_isLock)
    {
      OpenOccupationPanel();
    }
    else
    {
      OpenOkPanel(LanguageManager.GetInst().GetText("INVASION_UNLOCK_WARNING", LanguageManager.GetInst().GetText("MAP_" + iInvasionMapId)), UI_Ok.State.Normal);
    }
  }

  /** ------------------------------------------------------------------------------------------
  * OccupationPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenOccupationPanel()
  {
    OpenPanelAnimation(m_pOccupationSelectPanel);
    m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().OpenPanel();
  }

  public void CloseOccupationPanel()
  {
    m_pOccupationSelectPanel.GetComponent<LobbyScene_OccupationPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * MissionPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenMissionPanel()
  {
    OpenPanelAnimation(m_pMissionPanel);
    m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>().OpenPanel();
  }

  public void CloseMissionPanel()
  {
    m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * DailyRewardPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenDailyRewardPanel(bool isSettingOpen)
  {
    OpenPanelAnimation(m_pDailyRewardPanel);
    m_pDailyRewardPanel.GetComponent<LobbyScene_DailyRewardPanel>().OpenPanel(isSettingOpen);
  }

  public void CloseDailyRewardPanel()
  {
    m_pDailyRewardPanel.GetComponent<LobbyScene_DailyRewardPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * SettingPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenSettingPanel()
  {
    OpenPanelAnimation(m_pSettingPanel);
    m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().OpenPanel();
  }

  public void CloseSettingPanel()
  {
    m_pSettingPanel.GetComponent<LobbyScene_SettingPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * ProductItemResultPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenProductItemResultPanel(int itemId)
  {
    OpenPanelAnimation(m_pProductItemResultPanel);
    m_pProductItemResultPanel.GetComponent<LobbyScene_ProductItemResultPanel>().OpenPanel(itemId);
  }

  public void CloseProductItemResultPanel()
  {
    m_pProductItemResultPanel.GetComponent<LobbyScene_ProductItemResultPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * ItemRecipeGetPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenItemRecipeGetPanel()
  {
    OpenPanelAnimation(m_pItemRecipeGetPanel);
    m_pItemRecipeGetPanel.GetComponent<LobbyScene_ItemRecipeGetPanel>().OpenPanel();
  }

  public void CloseItemRecipeGetPanel()
  {
    m_pItemRecipeGetPanel.GetComponent<LobbyScene_ItemRecipeGetPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * UnLockRoomPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenUnLockRoomPanel()
  {
    OpenPanelAnimation(m_pUnLockRoomPanel);
    m_pUnLockRoomPanel.GetComponent<LobbyScene_UnlockFloorPanel>().OpenPanel();
  }

  public void CloseUnLockRoomPanel()
  {
    m_pUnLockRoomPanel.GetComponent<LobbyScene_UnlockFloorPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * GuideListPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState state)
  {
    OpenPanelAnimation(m_pGuideListPanel);
    m_pGuideListPanel.GetComponent<LobbyScene_GuideListPanel>().OpenPanel(state);
  }

  public void CloseGuideListPanel()
  {
    m_pGuideListPanel.GetComponent<LobbyScene_GuideListPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * GuidePanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenGuidePanel(GuideManager.GuideData data, LobbyScene_GuidePanel.PanelState state)
  {
    OpenPanelAnimation(m_pGuidePanel);
    m_pGuidePanel.GetComponent<LobbyScene_GuidePanel>().OpenPanel(data, state);
  }

  public void CloseGuidePanel()
  {
    m_pGuidePanel.GetComponent<LobbyScene_GuidePanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * OccupationInfoPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenOccupationInfoPanel()
  {
    OpenPanelAnimation(m_pOccupationInfoPanel);
    m_pOccupationInfoPanel.GetComponent<LobbyScene_OccupationInfoPanel>().OpenPanel();
  }

  public void CloseOccupationInfoPanel()
  {
    m_pOccupationInfoPanel.GetComponent<LobbyScene_OccupationInfoPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * Occupation CitizenListPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenOccupationCitizenListPanelBtn()
  {
    // Uses the same unlock test as OpenOccupationPanelBtn but opens the occupation citizen list in
    // its Normal state.
    int iInvasionMapId = int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"));
    if (!MapManager.GetInst().GetMapData(iInvasionMapId).m_isLock)
    {
      OpenOccuatpionCitizenListPanel(LobbyScene_OccuaptionCitizenPanel.PanelState.Normal);
    }
    else
    {
      OpenOkPanel(LanguageManager.GetInst().GetText("INVASION_UNLOCK_WARNING", LanguageManager.GetInst().GetText("MAP_" + iInvasionMapId)), UI_Ok.State.Normal);
    }
  }

  public void OpenOccuatpionCitizenListPanel(LobbyScene_OccuaptionCitizenPanel.PanelState state)
  {
    OpenPanelAnimation(m_pOccupationCitizenListPanel);
    m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().OpenPanel(state);
  }

  public void CloseOccupationCitizenListPanel()
  {
    m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * PromoCodeInputPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenPromoCodeInputPanel()
  {
    OpenPanelAnimation(m_pPromoCodeInputPanel);
    m_pPromoCodeInputPanel.SetActive(true);
    // The input is cleared on every open, so an earlier code never carries over.
    m_pPromoCodeInputPanel.transform.Find("PromoCode").GetComponent<UIInput>().value = string.Empty;
  }

  public void ClosePromoCodeInputPanel()
  {
    m_pBlackBG.SetActive(false);
    m_pPromoCodeInputPanel.SetActive(false);
    OpenSettingPanel();
  }

  public void PromoCodeOk()
  {
    // The code is sent only when it is non-empty and differs from the localized "INPUT_PROMO_CODE"
    // text, so the placeholder text is never submitted.
    if (!m_pPromoCodeInputPanel.transform.Find("PromoCode").GetComponent<UIInput>().value.Equals(string.Empty) && !m_pPromoCodeInputPanel.transform.Find("PromoCode").GetComponent<UIInput>().value.Equals(LanguageManager.GetInst().GetText("INPUT_PROMO_CODE")))
    {
      m_pLobbyWebRequest.PromoWithChemi(m_pPromoCodeInputPanel.transform.Find("PromoCode").GetComponent<UIInput>().value);
    }
  }

  /** ------------------------------------------------------------------------------------------
  * CreditPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenCreditsPanel()
  {
    OpenPanelAnimation(m_pCreditsPanel);
    m_pCreditsPanel.SetActive(true);
  }

  public void CloseCreditsPanel()
  {
    m_pBlackBG.SetActive(false);
    m_pCreditsPanel.SetActive(false);
    OpenSettingPanel();
  }

  /** ------------------------------------------------------------------------------------------
  * LanguagePanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenLanguagePanel()
  {
    OpenPanelAnimation(m_pLanguagePanel);
    m_pLanguagePanel.GetComponent<LobbyScene_LanguagePanel>().OpenPanel();
  }

  public void CloseLanguagePanel()
  {
    m_pLanguagePanel.GetComponent<LobbyScene_LanguagePanel>().ClosePanel();
  }

  /** ------------------------------------------------------------------------------------------
  * TotalRankPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void RequestTotalRank()
  {
    // Only sends the rank request for page 1. OpenTotalRankPanel is a separate call with the rank
    // type.
    m_pLobbyWebRequest.GetTotalRank(1, false);
  }

  public void OpenTotalRankPanel(int type)
  {
    OpenPanelAnimation(m_pTotalRankPanel);
    m_pTotalRankPanel.SetActive(true);
    m_pTotalRankPanel.GetComponent<LobbyScene_TotalRankPanel>().OpenPanel(type);
  }

  public void CloseTotalRankPanel()
  {
    m_pTotalRankPanel.GetComponent<LobbyScene_TotalRankPanel>().ClosePanel();
  }

  // 각 층별 해금 여부를 확인하는 함수
  public void FloorUnlockStateCheck()
  {
    // For each floor that has a room object, the unlock marker is cleared first and set again only
    // if the floor is locked, RoomManager allows its unlock, and the player's real gold covers
    // m_iUnlockGold. Start and every SetGoodsUI call this, so the markers follow gold changes.
    for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
    {
      RoomManager.RoomFloorData floorData = RoomManager.GetInst().m_lRoomFloorData[i];
      if (GetRoomById(floorData.m_iId) != null)
      {
        GetRoomById(floorData.m_iId).SetUnlockCondition(false);
        if (floorData.m_isLock)
        {
          if (RoomManager.GetInst().IsFloorUnlock(floorData) && PlayerManager.GetInst().GetGold() >= floorData.m_iUnlockGold)
          {
            // 생성하기
            if (!TutorialManager.Instance.isEnable && floorData.m_iId == 4 && PlayerPrefs.GetInt("CreateGold", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 5)
            {
              GuideFocusOn(GetRoomById(floorData.m_iId).transform, false);
            }
            GetRoomById(floorData.m_iId).SetUnlockCondition(true);
          }
        }
      }
    }
  }

  // 각 가지고 있는 재화들 UI 출력 갱신
  public void SetGoodsUI()
  {
    // Compares the real balances with the displayed m_iLobbyGold and m_iLobbyRuby.
    int iTempCurGold = PlayerManager.GetInst().GetGold();
    int iTempCurRuby = PlayerManager.GetInst().GetRuby();
    // 현재 총 재화가 갱신된 재화와 차이가 있을 경우, 숫자 연출
    if (iTempCurGold != m_iLobbyGold || iTempCurRuby != m_iLobbyRuby)
    {
      // If either value differs, both are tweened as integers over 1 s with OutQuad, and each
      // setter rewrites its label. Showing 100 gold with 250 real counts the label up through
      // whole numbers to 250.
      DOTween.To(() => { return m_iLobbyGold; }, x => 
      { 
        m_iLobbyGold = x;
        m_pGoldLabel.text = m_iLobbyGold.ToString();
      }, iTempCurGold, 1).SetEase(Ease.OutQuad);

      DOTween.To(() => { return m_iLobbyRuby; }, x => 
      {
        m_iLobbyRuby = x;
        m_pRubyLabel.text = m_iLobbyRuby.ToString();
      }, iTempCurRuby, 1).SetEase(Ease.OutQuad);
    }
    else
    {
      m_pGoldLabel.text = m_iLobbyGold.ToString();
      m_pRubyLabel.text = m_iLobbyRuby.ToString();
    }
    // The unlock markers are refreshed from real gold right away, even while the labels are still
    // counting.
    FloorUnlockStateCheck();
  }

  // 시민 수 갱신
  public void SetCitizenCount()
  {
    // Only grade 2 characters count. Grade 1 characters, which SelectCharacter handles with the
    // mutation requests, are left out.
    int iCitizenCount = 0;
    for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
    {
      if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
      {
        iCitizenCount++;
      }
    }
    m_pCitizenCountLabel.text = iCitizenCount + " / " + RoomManager.GetInst().GetCitizenMaxCount();
  }
  
  // 보관함 버튼 new구별
  public void StorageCountUpdate()
  {
    // A nonzero storage count starts the pulsing focus on the storage button. Zero stops it and
    // restores scale 1.
    if(StorageManager.GetInst().m_iNowStorageCount != 0)
    {
      StorageNewUpdate(true);
    }
    else
    {
      StorageNewUpdate(false);
    }
    m_pStorageBtn.transform.Find("Count").GetComponent<UILabel>().text = StorageManager.GetInst().m_iNowStorageCount.ToString();
  }

  /** ------------------------------------------------------------------------------------------
  * List Function (GuideTransList, TransTransList)
  * ------------------------------------------------------------------------------------------*/
  public class GuideFocus
  {
    /// <summary>
    /// Pairs a guided target with the cursor made for it, so GuideFocusOff can destroy the right
    /// cursor.
    /// </summary>
    public Transform m_pTrans;
    public GameObject m_pCursorObj;
  }

  /// <summary>
  /// Created in Start. At most one entry exists per target transform.
  /// </summary>
  List<GuideFocus> m_lGuideTransList;

  public void GuideFocusOn(Transform trans, bool isNgui)
  {
    // If the target already has a cursor, the method returns without change, so repeated calls are
    // harmless.
    bool isContain = false;
    for (int i = 0; i < m_lGuideTransList.Count; i++)
    {
      if (m_lGuideTransList[i].m_pTrans == trans)
      {
        isContain = true;
      }
    }

    if (!isContain)
    {
      GuideFocus newData = new GuideFocus();

      GameObject pCursor;
      // NGUI cursors are created under "UI Root" so they start inside the UI hierarchy. Sprite
      // cursors are created without a parent.
      if(isNgui)
         pCursor = Instantiate(ResourcesManager.GetInst().GetUIResources("NguiTutorialCursor"), GameObject.Find("UI Root").transform) as GameObject;
      else
         pCursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteTutorialCursor")) as GameObject;

      pCursor.transform.parent = trans.transform;
      // NGUI targets get the cursor 60 units above, one depth over the target widget. Sprite
      // targets get it at z −7, in front of the room art.
      if (isNgui)
      {
        pCursor.GetComponent<UISprite>().depth = trans.GetComponent<UIWidget>().depth + 1;
        pCursor.transform.localPosition = new Vector3(0, 60, 0);
      }
      else
      {
        pCursor.transform.localPosition = new Vector3(0, 0 , -7);
      }

      // The pulse runs from the cursor's current scale to 1.5 times that scale.
      pCursor.GetComponent<TweenScale>().from = pCursor.transform.localScale;
      pCursor.GetComponent<TweenScale>().to = pCursor.transform.localScale * 1.5f;

      newData.m_pTrans = trans;
      newData.m_pCursorObj = pCursor;

      m_lGuideTransList.Add(newData);
    }
  }

  /// <summary>
  /// Removes only the first matching entry and destroys its cursor at once. Nothing happens when
  /// the target has no cursor.
  /// </summary>
  public void GuideFocusOff(Transform trans)
  {
    for (int i = 0; i < m_lGuideTransList.Count; i++)
    {
      if (m_lGuideTransList[i].m_pTrans == trans)
      {
        DestroyImmediate(m_lGuideTransList[i].m_pCursorObj);
        m_lGuideTransList.RemoveAt(i);
        break;
      }
    }
  }

  /// <summary>
  /// Pairs a pulsing transform with its looping sequence, so the sequence can be killed later.
  /// </summary>
  public class FocusObj
  {
    public Transform m_pTrans;
    public Sequence m_pSeq;
  }

  List<FocusObj> m_lFocusTransList;

  /// <summary>
  /// Adds a pulse only once per transform. The scale yo-yos between its current value and endValue
  /// every 0.5 s forever. The storage button uses 0.9.
  /// </summary>
  public void TransFormFocusOn(Transform trans, float endValue)
  {
    bool isContain = false;
    for (int i = 0; i < m_lFocusTransList.Count; i++)
    {
      if (m_lFocusTransList[i].m_pTrans == trans)
      {
        isContain = true;
      }
    }

    if (!isContain)
    {
      FocusObj newData = new FocusObj();

      Sequence pSeq = DOTween.Sequence();
      pSeq.Append(trans.DOScale(endValue, 0.5f)).SetLoops(-1, LoopType.Yoyo);

      newData.m_pTrans = trans;
      newData.m_pSeq = pSeq;

      m_lFocusTransList.Add(newData);
    }
  }

  /// <summary>
  /// Killing the sequence leaves the scale wherever the tween stopped, so it is reset to the given
  /// uniform value before the entry is removed.
  /// </summary>
  public void TransFormFocusOff(Transform trans, float value)
  {
    for (int i = 0; i < m_lFocusTransList.Count; i++)
    {
      if (m_lFocusTransList[i].m_pTrans == trans)
      {
        m_lFocusTransList[i].m_pSeq.Kill();
        m_lFocusTransList[i].m_pTrans.localScale = new Vector3(value, value, value);
        m_lFocusTransList.RemoveAt(i);
        break;
      }
    }
  }

  public void StorageNewUpdate(bool isNew)
  {
    if (isNew)
    {
      TransFormFocusOn(m_pStorageBtn.transform, 0.9f);
    }
    else
    {
      TransFormFocusOff(m_pStorageBtn.transform, 1.0f);
    }
  }

  /// <summary>
  /// The bottom menu starts closed, which matches the cursor placement Start makes at guide step 1.
  /// </summary>
  bool m_bBelowMenusOpen = false;

  public GameObject m_pBelowMenus;

  public void MenuShowToggle()
  {
    if (!m_bBelowMenusOpen)
    {
      // Opening slides the menu to local Y 100 and turns the arrow (child 1 of child 1) to 0°.
      // Closing slides it to −137 and turns the arrow to 180°.
      m_pBelowMenus.transform.DOLocalMoveY(100, 0.2f).SetEase(Ease.OutQuad);
      m_pBelowMenus.transform.GetChild(1).GetChild(1).DOLocalRotate(new Vector3(0, 0, 0), 0.2f).SetEase(Ease.OutQuad);
      // At guide step 1 the cursor follows the menu state: on the map button while the menu is
      // open, on the toggle while it is closed.
      if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("ExploreStart", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 1)
      {
        GuideFocusOff(m_pBelowMenus.transform.Find("MenuPopupBtn"));
        GuideFocusOn(m_pBelowMenus.transform.Find("MenuGrid/MapSelectBtn"), true);
      }
    }
    else
    {
      m_pBelowMenus.transform.DOLocalMoveY(-137, 0.2f).SetEase(Ease.OutQuad);
      m_pBelowMenus.transform.GetChild(1).GetChild(1).DOLocalRotate(new Vector3(0, 0, 180), 0.2f).SetEase(Ease.OutQuad);
      if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("ExploreStart", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 1)
      {
        GuideFocusOff(m_pBelowMenus.transform.Find("MenuGrid/MapSelectBtn"));
        GuideFocusOn(m_pBelowMenus.transform.Find("MenuPopupBtn"), true);
      }
    }
    // The flag flips after the tweens start, so the branch above always acts on the state before
    // the toggle.
    m_bBelowMenusOpen = !m_bBelowMenusOpen;

    // Every toggle counts as a tutorial step while the tutorial is active.
    if (TutorialManager.Instance.isEnable)
    {
      TutorialManager.Instance.NextStep();
    }
  }

  /// <summary>
  /// Each call advances one step. A step whose condition holds acts and stops the chain, so
  /// something must call this again to reach later steps. A step that does not apply recurses
  /// straight on. Example after a boss clear: step 1 rolls the ad box, and step 2 shows the
  /// BossClear panel and waits. Steps past 6 do nothing.
  /// </summary>
  public void LobbySceneStepCheck()
  {
    if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView && !TutorialManager.Instance.isEnable)
    {
      m_iLobbySceneStep++;
      if(m_iLobbySceneStep == 1)
      {
        // Step 1 never stops the chain. It only rolls the lobby ad box flag that step 4 reads.
        if (PlayerManager.GetInst().m_isEndExplore)
        {
          PlayerManager.GetInst().m_isEndExplore = false;
          LobbyRandomAdBoxCheck();
        }
        LobbySceneStepCheck();
      }
      else if(m_iLobbySceneStep == 2)
      {
        if (PlayerManager.GetInst().m_isClear)
        {
          PlayerManager.GetInst().m_isClear = false;
          OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState.BossClear);
        }
        else
        {
          LobbySceneStepCheck();
        }
      }
      else if(m_iLobbySceneStep == 3)
      {
        if (PlayerManager.GetInst().m_isExploreGetAdBox)
        {
          PlayerManager.GetInst().m_isExploreGetAdBox = false;
          OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState.ExploreGetRandomBox);
        }
        else
        {
          LobbySceneStepCheck();
        }
      }
      else if(m_iLobbySceneStep == 4)
      {
        // Step 4 clears both flags and asks the server to renew the lobby ad box.
        // MakeLobbyRandomAdBox calls this method again when it finishes.
        if (PlayerManager.GetInst().m_isLobbyRandomAdBox || PlayerManager.GetInst().m_isTutorialFirstClear)
        {
          PlayerManager.GetInst().m_isTutorialFirstClear = false;
          PlayerManager.GetInst().m_isLobbyRandomAdBox = false;
          m_pLobbyWebRequest.LobbyRandomAdReNew();
        }
        else
        {
          LobbySceneStepCheck();
        }
      }
      else if(m_iLobbySceneStep == 5)
      {
        if (InvasionManager.GetInst().m_isInvasionGetReward)
        {
          InvasionManager.GetInst().m_isInvasionGetReward = false;
          OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState.OccupationClear);
        }
        else
        {
          LobbySceneStepCheck();
        }
      }
      else if(m_iLobbySceneStep == 6)
      {
        // Step 6 opens the daily reward panel without clearing m_isGetDailyReward.
        if (PlayerManager.GetInst().m_isGetDailyReward)
        {
          OpenDailyRewardPanel(false);
        }
        else
        {
          LobbySceneStepCheck();
        }
      }
    }
  }

  // 로비에 랜덤하게 등장하는 애드박스 확률 구하기
  private void LobbyRandomAdBoxCheck()
  {   
    // The flag is cleared first, so only a winning roll this visit leaves it set.
    PlayerManager.GetInst().m_isLobbyRandomAdBox = false;
    int iAdTime = int.Parse(GlobalManager.GetInst().GetConstValue("RANDOM_AD_GACHA_NEXT_TIME"));
    // The next eligible time is the last ad box timestamp plus RANDOM_AD_GACHA_NEXT_TIME minutes,
    // converted back to seconds so it can be compared with server time.
    int iNextTime = SubUtill.DateTimeToSecondTime(SubUtill.SecondTimeToDateTime(PlayerManager.GetInst().m_iLastLobbyRandomAdBoxTs).AddMinutes(iAdTime));
    if (iNextTime <= SubUtill.GetServerTime())
    {
      // Rolls a float in [0, 100) against an integer percent. With a rate of 30, a roll of 29.9
      // wins and 30.0 loses.
      float iRate = UnityEngine.Random.Range(0, 100.0f);
      if (iRate < int.Parse(GlobalManager.GetInst().GetConstValue("RANDOM_AD_GACHA_RATE")))
      {
        PlayerManager.GetInst().m_isLobbyRandomAdBox = true;
      }
    }
  }

  public void MakeLobbyRandomAdBox()
  {
    // The box goes into the first type 4 room in child order, at a random x within ±2.3, y 4.4 and
    // z −10 in front of the room. Without a type 4 room it stays unparented.
    m_pLobbyRandomAdBoxObj = Instantiate(m_pLobbyRandomAdBox);
    for (int i = 0; i < m_pRooms.transform.childCount; i++)
    {
      RoomManager.RoomsData pRoomData = RoomManager.GetInst().GetRoomData(m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData.m_iShelterRoomId);
      if (pRoomData.m_iType == 4)
      {
        m_pLobbyRandomAdBoxObj.transform.parent = m_pRooms.transform.GetChild(i);
        m_pLobbyRandomAdBoxObj.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2.3f, 2.3f), 4.4f, -10);
        m_pLobbyRandomAdBoxObj.GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "fall", true);
        Sequence pSeq = DOTween.Sequence();
        // Falls linearly to y −2.2 over 5 s while "fall" loops. Then "drop" plays once, and after
        // that animation's own duration "idle" loops. Each sequence kills itself in its last
        // callback.
        pSeq.Append(m_pLobbyRandomAdBoxObj.transform.DOLocalMoveY(-2.2f, 5).SetEase(Ease.Linear));
        pSeq.AppendCallback(() =>
        {
          m_pLobbyRandomAdBoxObj.GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "drop", false);
          Sequence pSeq2 = DOTween.Sequence();
          pSeq2.AppendInterval(m_pLobbyRandomAdBoxObj.GetComponent<SkeletonAnimation>().Skeleton.Data.FindAnimation("drop").Duration);
          pSeq2.AppendCallback(() => { m_pLobbyRandomAdBoxObj.GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "idle", true); pSeq2.Kill();    });
          pSeq2.Play();
          pSeq.Kill();
        });
        pSeq.Play();
        break;
      }
    }
    // Resumes the presentation chain after step 4 placed the box.
    LobbySceneStepCheck();
  }

  // 랜덤 이벤트가 발생할 시민 확인하기
  private void RandomEventCheck()
  {
    // No random events during the tutorial.
    if (TutorialManager.Instance.isEnable)
    {
      return;
    }

    // The first lobby entry after the flag resets only sets it and returns, so events are rolled
    // only on later entries.
    if (!PlayerManager.GetInst().m_isLobbySceneRandomEventCheck)
    {
      PlayerManager.GetInst().m_isLobbySceneRandomEventCheck = true;
      return;
    }

    for(int i = 0; i < m_lCharacterUnitList.Count; i++)
    {
      // Every unit's flag is reset first, but icons already shown are not hidden here.
      m_lCharacterUnitList[i].m_isRandomEvent = false;

      // 해당 시민이 방에 있다면
      if (RoomManager.GetInst().GetIsCharacterFloorData(m_lCharacterUnitList[i].m_pCharacterOwn.m_iId) != null)
      {
        RoomManager.RoomFloorData pCharacterFloorData = RoomManager.GetInst().GetIsCharacterFloorData(m_lCharacterUnitList[i].m_pCharacterOwn.m_iId);
        // Only units working in type 2 rooms, which CharacterSlotCheck treats as experience rooms,
        // and not yet at their level's exp target can get an event.
        if (RoomManager.GetInst().GetRoomData(pCharacterFloorData.m_iShelterRoomId).m_iType == 2)
        {
          // 경험치가 만렙이 아닐 경우
          if (CharacterManager.GetInst().GetNowExp(m_lCharacterUnitList[i].m_pCharacterOwn) < CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(m_lCharacterUnitList[i].m_pCharacterOwn.GetExp())).m_iNextExp)
          {
            // 랜덤 이벤트 발생일 경우
           // 행운 스탯이 적용
            if (CharacterManager.GetInst().GetLuckData(m_lCharacterUnitList[i].m_pCharacterOwn.GetLuck()).m_iRandomEventRate >= UnityEngine.Random.Range(1, 101))
            {
              m_lCharacterUnitList[i].m_isRandomEvent = true;
              m_lCharacterUnitList[i].m_pRandomEventIcon.SetActive(true);
            }
          }
        }
      }
    }
  }
  
  /// <summary>
  /// Escape is handled only outside the tutorial and while no web request is pending. Only the
  /// first match in the chain below is handled per press: feedback dialogs first, then the
  /// instanced market and reward panels, then the fixed panels in order. With nothing open, the
  /// exit confirmation appears.
  /// </summary>
  void Update () {
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      if (!TutorialManager.Instance.isEnable && !WebServer.Instance.GetIsRequesting())
      {
        if (m_pFeedBackPanel.transform.Find("OkBack").gameObject.activeSelf)
        {
          m_pFeedBackPanel.transform.Find("OkBack").GetComponent<UI_Ok>().ClosePanel();
        }
        else if (m_pFeedBackPanel.transform.Find("OkCancelBack").gameObject.activeSelf)
        {
          m_pFeedBackPanel.transform.Find("OkCancelBack").GetComponent<UI_OkCancel>().CancelBtn();
        }
        else if (m_pFeedBackPanel.transform.Find("ImgOkBack").gameObject.activeSelf)
        {
          m_pFeedBackPanel.transform.Find("ImgOkBack").GetComponent<UI_ImgOk>().ClosePanel();
        }
        else if (m_pFeedBackPanel.transform.Find("ImgOkCancelBack").gameObject.activeSelf)
        {
          m_pFeedBackPanel.transform.Find("ImgOkCancelBack").GetComponent<UI_ImgOkCanel>().CancelBtn();
        }
        else if (m_pMarketPanel != null)
        {
          CloseMarketPanel();
        }
        else if (m_pRewardResultPanel != null)
        {
          m_pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().UpdateRewardResult();
        }
        else if (m_pMapSelectPanel.activeSelf)
        {
          CloseMapSelectPanel();
        }
        else if (m_pOccupationSelectPanel.activeSelf)
        {
          // The occupation panel first closes its reward page, if showing, before closing itself.
          if(m_pOccupationRewardBack.activeSelf)
          {
            OccupationRewardClose();
          }
          else
          {
            CloseOccupationPanel();
          }
        }
        else if (m_pProductItemResultPanel.activeSelf)
        {
          CloseProductItemResultPanel();
        }
        else if (m_pItemRecipeGetPanel.activeSelf)
        {
          CloseItemRecipeGetPanel();
        }
        else if (m_pRoomPanel.activeSelf)
        {
          // Room and citizen info panels close their inner info or name-change pages before the
          // panel itself.
          if (m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().m_pProductGoldInfoBack.activeSelf)
          {
            m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().CloseProductGoldInfo();
          }
          else
          {
            CloseRoomPanel();
          }
        }
        else if (m_pCitizenListPanel.activeSelf)
        {
          CloseCitizenListPanel();
        }
        else if (m_pMutationListPanel.activeSelf)
        {
          CloseMutationListPanel();
        }
        else if (m_pUnLockRoomPanel.activeSelf)
        {
          CloseUnLockRoomPanel();
        }
        else if (m_pCitizenInfoPanel.activeSelf)
        {
          if (m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().m_pHappinessInfoBack.activeSelf)
          {
            m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().CloseHappinessInfo();
          }
          else if (m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().m_pChangeNameBack.activeSelf)
          {
            m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().CloseChangeName();
          }
          else
          {
            CloseCitizenInfoPanel();
          }
        }
        else if (m_pMissionPanel.activeSelf)
        {
          CloseMissionPanel();
        }
        else if (m_pDailyRewardPanel.activeSelf)
        {
          CloseDailyRewardPanel();
        }
        else if (m_pItemListPanel.activeSelf)
        {
          CloseItemListPanel();
        }
        else if (m_pExploreReturnPanel.activeSelf)
        {
          CloseExploreFindListPanel();
        }
        else if (m_pDecomposeItemListPanel.activeSelf)
        {
          CloseDecomposeItemListPanel();
        }
        else if (m_pEquipItemListPanel.activeSelf)
        {
          CloseEquipItemListPanel();
        }
        else if (m_pItemRecipeListPanel.activeSelf)
        {
          CloseItemRecipeListPanel();
        }
        else if (m_pLobbyPvP.CloseAllPanel())
        {

        }
        else if (m_pStorageListPanel.activeSelf)
        {
          CloseStorageListPanel();
        }
        else if (m_pCollectionPanel.activeSelf)
        {
          CloseCollectionPanel();
        }
        else if (m_pBoxRewardInfoPanel.activeSelf)
        {
          // A boss clear box goes through OkBtn so its reward flow completes. Explore and lobby
          // random boxes just close. Any other state ignores Escape.
          if (m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().GetPanelState() == LobbyScene_BoxRewardInfoPanel.PanelState.BossClear)
          {
            m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().OkBtn();
          }
          else if (m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().GetPanelState() == LobbyScene_BoxRewardInfoPanel.PanelState.ExploreGetRandomBox)
          {
            CloseBoxRewardInfoPanel();
          }
          else if (m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().GetPanelState() == LobbyScene_BoxRewardInfoPanel.PanelState.LobbyRandomBox)
          {
            CloseBoxRewardInfoPanel();
          }          
        }
        else if (m_pSettingPanel.activeSelf)
        {
          CloseSettingPanel();
        }
        else if (m_pPromoCodeInputPanel.activeSelf)
        {
          ClosePromoCodeInputPanel();
        }
        else if (m_pCreditsPanel.activeSelf)
        {
          CloseCreditsPanel();
        }
        else if (m_pGuideListPanel.activeSelf)
        {
          CloseGuideListPanel();
        }
        else if (m_pGuidePanel.activeSelf)
        {
          CloseGuidePanel();
        }
        else if (m_pOccupationInfoPanel.activeSelf)
        {
          CloseOccupationInfoPanel();
        }
        else if (m_pOccupationCitizenListPanel.activeSelf)
        {
          CloseOccupationCitizenListPanel();
        }
        else if (m_pLanguagePanel.activeSelf)
        {
          CloseLanguagePanel();
        }
        else if (m_pMappingRegistPanel.activeSelf)
        {
          CloseMappingRegistPanel();
        }
        else if (m_pMappingLoginPanel.activeSelf)
        {
          CloseMappingLoginPanel();
        }
        else if (m_pBuyInfoPanel.activeSelf)
        {
          CloseBuyInfoPanel();
        }
        else
        {
          OpenOkCancelPanel(LanguageManager.GetInst().GetText("EXIT"), UI_OkCancel.State.Exit, true);
        }
      }
    }

    // Touch input is handled every frame, even after Escape handling.
    InputUpdateAndoird();

    // 엘리베이터 관련
    if (m_isElevatorMoving)
    {
      m_fElevatorTimer += Time.deltaTime;
      if (m_fElevatorTimer > m_fElevatorTime)
      {
        m_fElevatorTimer = 0.0f;
        if (m_iNowElevatorFloor < m_iNextElevatorFloor)
        {
          SetNowElevatorFloor(++m_iNowElevatorFloor);
        }
        else if(m_iNowElevatorFloor > m_iNextElevatorFloor)
        {
          SetNowElevatorFloor(--m_iNowElevatorFloor);
        }
        else
        {
          ArriveElevator();
        }
      }
    }

    // 1초마다 상황 타임 체크할 곳
    m_fSecondTimer += Time.deltaTime;
    // Once the timer reaches a second, SecondUpdate runs and the timer is reset to 0.
    if(m_fSecondTimer >= 1.0f)
    {
      SecondUpdate();
      m_fSecondTimer = 0.0f;
    }
  }

  /// <summary>
  /// Both social screens open only for an already authenticated user. No sign-in is started here.
  /// </summary>
  public void ShowAchievement()
  {
    if (Social.localUser.authenticated)
    {
      Social.ShowAchievementsUI();
    }
  }

  public void ShowLeaderboard()
  {
    if (Social.localUser.authenticated)
    {
      Social.ShowLeaderboardUI();
    }
  }

  /// <summary>
  /// Slot gains and the production timer refresh every second. Desire generation is skipped during
  /// the tutorial.
  /// </summary>
  private void SecondUpdate()
  {
    CharacterSlotCheck();
    CreateTimeCheck();

    if (!TutorialManager.Instance.isEnable)
    {
      DesireTimeCheck();
    }
  }
  
  // 시민 욕구발생 조건 완성 시, 해당 정보서버로보내기
  void WebRequestCreateDesire(Dictionary<string, object> pCharacterDesireList)
  {
    // Sends the character id to desire id map collected by DesireTimeCheck under "idPerSrl" in one
    // play request.
    Dictionary<string, object> dicParam = new Dictionary<string, object>();
    dicParam.Add("idPerSrl", pCharacterDesireList);
    WebServer.Instance.StartWebRequest("character/desireSets", dicParam, false, WebServer.RequestData.Type.Play);
  }

  // 욕구 타임 체크 - 시간 한번에 갱신
  void DesireTimeCheck()
  {
    int iLoopCaheck = 0;
    Dictionary<string, object> pCharacterDesireList = new Dictionary<string, object>();
    // Catches up on missed desire intervals, one DESIRE_INTERVAL (in minutes) per pass. With a 30
    // min interval and 2 h elapsed, the gap shrinks 7200 → 5400 → 3600 → 1800, and the loop stops
    // when 1800 is not > 1800: three passes.
    while (SubUtill.GetServerTime() - PlayerManager.GetInst().m_iLastDesireTime > int.Parse(GlobalManager.GetInst().GetConstValue("DESIRE_INTERVAL")) * 60 && iLoopCaheck < 10)
    {
      iLoopCaheck++;
      PlayerManager.GetInst().m_iLastDesireTime += int.Parse(GlobalManager.GetInst().GetConstValue("DESIRE_INTERVAL")) * 60;
      // At most 10 passes run. On the tenth the last desire time jumps to now, so any remaining
      // backlog is dropped.
      if (iLoopCaheck == 10)
      {
        PlayerManager.GetInst().m_iLastDesireTime = SubUtill.GetServerTime();
      }

      // 최대 욕구 발생 시민 수
      int iMaxDesireCitizenCnt = (int)(1 + (PlayerManager.GetInst().m_lCharacterList.Count) * (int.Parse(GlobalManager.GetInst().GetConstValue("DESIRE_MAX_CITIZEN_RATE_PER")) / 100.0f));

      // 시민 욕구 발생 여부 확인하기
      int iDesireCitizenCnt = 0;
      int iEventTimeCount = 0;
      // Desires to hand out this pass. Range(1, 1 + N) on ints gives 1 to N, so a constant of 3
      // yields 1, 2 or 3.
      int iEventRandomTimeCount = UnityEngine.Random.Range(1, 1 + int.Parse(GlobalManager.GetInst().GetConstValue("DESIRE_EVENT_CITIZEN_RANGE")));  // 욕구이벤트 발생 횟수

      // 현재 ID 보유 상태 체크
      int iCandidateCnt = 0;
      // Counts grade 2 citizens that already hold a desire, and candidates without one that are
      // not on the wait list. The loop below stops once the candidates run out.
      foreach (CharacterManager.CharacterOwn pCharOwn in PlayerManager.GetInst().m_lCharacterList)
      {
        if (pCharOwn.m_iDesireId != 0 && pCharOwn.m_pData.m_iGrade == 2)
        {
          iDesireCitizenCnt++;
        }
        if (pCharOwn.m_iDesireId == 0 && !PlayerManager.GetInst().m_lWaitCharacterList.Contains(pCharOwn) && pCharOwn.m_pData.m_iGrade == 2)
        {
          iCandidateCnt++;
        }
      }

      while (iDesireCitizenCnt < iMaxDesireCitizenCnt && iEventTimeCount < iEventRandomTimeCount && iCandidateCnt > 0)
      {
        // Picks from all characters, so non-candidates are simply re-rolled. Only accepted
        // assignments change the counters.
        int iRandomIndex = UnityEngine.Random.Range(0, PlayerManager.GetInst().m_lCharacterList.Count);
        CharacterManager.CharacterOwn charOwn = PlayerManager.GetInst().m_lCharacterList[iRandomIndex];
        // 욕구 발생 체크
        if (charOwn.m_iDesireId == 0 && !PlayerManager.GetInst().m_lWaitCharacterList.Contains(charOwn) && charOwn.m_pData.m_iGrade == 2)
        {
          int iDesireIndex = UnityEngine.Random.Range(0, CharacterManager.GetInst().m_lHappinessDesire.Count);
          CharacterManager.HappinessDesire pHappinessDesire = CharacterManager.GetInst().m_lHappinessDesire[iDesireIndex];
          // A level-up desire for a max-level citizen is skipped without counting, and the loop
          // rolls again.
          if (CharacterManager.GetInst().IsMaxLevel(charOwn.GetExp()) && pHappinessDesire.m_eDesireType == CharacterManager.DesireType.eLevelUp)
          {
            continue;  // 최고 레벨일 경우 성장 욕구는 발생할 리 없으므로 넘긴다
          }
          else
          {
            // The desire id is set locally at once and also recorded for the server batch, and the
            // unit's desire icon is shown.
            charOwn.m_iDesireId = pHappinessDesire.m_iId;
            iDesireCitizenCnt++;
            iEventTimeCount++;
            iCandidateCnt--;
            pCharacterDesireList.Add(charOwn.m_iId.ToString(), pHappinessDesire.m_iId);
            GetCharacterUnitByCharOwn(charOwn).m_pDesireIcon.SetActive(true);
          }
        }
      }
    }

    // 서버 전송해서 시민 상태 변경시키기 (현재 타임은 서버에서 받아있는 상태)
    if(pCharacterDesireList.Count > 0)
    {
      WebRequestCreateDesire(pCharacterDesireList);
    }
  }

  /// <summary>
  /// Matches by character id, not by reference. Returns null when no spawned unit matches.
  /// </summary>
  private LobbyScene_CharacterUnit GetCharacterUnitByCharOwn(CharacterManager.CharacterOwn pCharOwn)
  {
    for (int i = 0; i < m_lCharacterUnitList.Count; i++)
    {
      if(m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == pCharOwn.m_iId)
      {
        return m_lCharacterUnitList[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Each unit's state is refreshed first. Gains are then recomputed from the slot start time each
  /// call, not accumulated, so they depend only on elapsed server seconds.
  /// </summary>
  private void CharacterSlotCheck()
  {
    for (int i = 0; i < m_lCharacterUnitList.Count; i++)
    {
      CharacterManager.CharacterOwn pCharOwn = m_lCharacterUnitList[i].m_pCharacterOwn;

      // 포지션 확인하기
      m_lCharacterUnitList[i].UpdateState();

      // 슬롯에 있는 시민이라면
      if (RoomManager.GetInst().GetIsCharacterFloorData(pCharOwn.m_iId) != null && pCharOwn.m_isSlotStart)
      {
        RoomManager.RoomsData pRoomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(pCharOwn.m_iId).m_iShelterRoomId);
        // 치료실, 체력 업
        if (pRoomData.m_iType == 1)
        {
          // HP gain is elapsed seconds / HP_ONE_CURE_BY_SECOND with integer division. 125 s with a
          // 60 s step gives 2.
          pCharOwn.m_iPlusHp = (SubUtill.GetServerTime() - pCharOwn.m_iSlotStartTime) / int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND"));
        }
        // 인사부, 경험치 업
        else if(pRoomData.m_iType == 2)
        {
          int iNeedTime = SubUtill.GetServerTime() - pCharOwn.m_iSlotStartTime;

          // Exp per period is EXP_UP_VALUE, plus the room's m_iPlusExp when the citizen's job
          // matches the room's related job.
          int iSlotTemp = int.Parse(GlobalManager.GetInst().GetConstValue("EXP_UP_VALUE"));

          //해당 방에서 일하는 시민의 직업에 방의 상태데이터 직업과 일치하다면
          if(pRoomData.m_iRelationJobId == pCharOwn.m_pData.m_iJobId)
          {
            iSlotTemp += pRoomData.m_iPlusExp;
          }
          
          // Only whole periods count. 100 s elapsed with a 30 s period and 5 + 2 per period gives
          // 3 × 7 = 21.
          pCharOwn.m_iPlusExp = (iNeedTime / int.Parse(GlobalManager.GetInst().GetConstValue("EXP_UP_BY_SECOND"))) * iSlotTemp;
        }
      }
    }
  }

  /** ------------------------------------------------------------------------------------------
   * 1초마다 확인해서 이곳에 지속적인 업데이트
   * ------------------------------------------------------------------------------------------*/
  public void CreateTimeCheck()
  {
    // 생성 가능한 방이 있을 경우
    if (RoomManager.GetInst().isCreateRoomCheck())
    {
      // Remaining seconds = cooldown for the current production count − seconds since the last
      // production. A 600 s cooldown with 610 s elapsed gives −10, which is ready. Exactly 0 still
      // shows as remaining time.
      int iRemainTime = RoomManager.GetInst().GetCreateGoldTime(PlayerManager.GetInst().m_iCreateGoldCount) - (SubUtill.GetServerTime() - PlayerManager.GetInst().m_iLastCreateTime);
      if (iRemainTime < 0)
      {
        m_pCreateBtn.transform.Find("RemainTime").gameObject.SetActive(false);
        m_pCreateBtn.transform.Find("Create").gameObject.SetActive(true);

        // The ready label sums production over every unlocked type 2 floor, the same rooms
        // ShelterCreateGoldRoomCheck animates.
        int iCreateGoldCount = 0;
        for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
        {
          RoomManager.RoomsData pRoomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId);
          if (pRoomData.m_iType == 2 && !RoomManager.GetInst().m_lRoomFloorData[i].m_isLock)
          {
            iCreateGoldCount += RoomManager.GetInst().GetProductionAmount(RoomManager.GetInst().m_lRoomFloorData[i]);
          }
        }
        m_pCreateBtn.transform.Find("Create/Gold").GetComponent<UILabel>().text = iCreateGoldCount.ToString();
      }
      else
      {
        m_pCreateBtn.transform.Find("RemainTime").gameObject.SetActive(true);
        m_pCreateBtn.transform.Find("Create").gameObject.SetActive(false);
        m_pCreateBtn.transform.Find("RemainTime/Label").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(iRemainTime);

      }
    }
    else
    {
      m_pCreateBtn.transform.Find("RemainTime").gameObject.SetActive(true);
      m_pCreateBtn.transform.Find("Create").gameObject.SetActive(false);
      // Without any room that can produce, the time label shows a localized message instead.
      m_pCreateBtn.transform.Find("RemainTime/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CREATE_ROOM_NOT_EXIST");
    }
  }

  /** ------------------------------------------------------------------------------------------
   * 현재 시점으로 생성이 가능한지 확인하여 생성을 진행시킨다
   * ------------------------------------------------------------------------------------------*/
  public void CreateGold()
  {
    // Repeats the readiness test from CreateTimeCheck, so a tap before the cooldown ends does
    // nothing.
    if (RoomManager.GetInst().isCreateRoomCheck())
    {
      int iRemainTime = RoomManager.GetInst().GetCreateGoldTime(PlayerManager.GetInst().m_iCreateGoldCount) - (SubUtill.GetServerTime() - PlayerManager.GetInst().m_iLastCreateTime);
      if (iRemainTime < 0)
      {
        // The first production ever (count 0) arms the review prompt shown when the gold icons
        // land.
        if (PlayerManager.GetInst().m_iCreateGoldCount == 0)
        {
          m_isReviewShow = true;
        }
        m_pLobbyWebRequest.CreateGold();
      }
    }
  }
  
  public void ShelterCreateGoldRoomCheck()
  {
    // Touch input stays locked until ShelterCreateGold has worked through every queued room.
    m_isControllLock = true;
    m_lCreateRoomList.Clear();

    for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
    {
      if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 2 && !RoomManager.GetInst().m_lRoomFloorData[i].m_isLock)
      {
        m_lCreateRoomList.Add(GetRoomById(RoomManager.GetInst().m_lRoomFloorData[i].m_iId));
      }
    }
    // Sorted by floor number descending, so the animation starts at the highest numbered floor.
    m_lCreateRoomList.Sort((LobbyScene_Room A, LobbyScene_Room B) => { return B.m_pFloorData.m_iNowFloor.CompareTo(A.m_pFloorData.m_iNowFloor); });
    ShelterCreateGold();
  }

  /// <summary>
  /// Handles one room per call and calls itself for the next. The camera moves to the room's local
  /// Y in 0.25 s, the effects play, a 0.2 s pause follows, then index 0 is removed. An empty list
  /// releases the input lock.
  /// </summary>
  public void ShelterCreateGold()
  {
    if(m_lCreateRoomList.Count != 0)
    {
      Sequence pSeq = DOTween.Sequence();
      pSeq.Append(Camera.main.transform.DOLocalMoveY(m_lCreateRoomList[0].transform.localPosition.y, 0.25f));
      pSeq.AppendCallback(()=> 
    {
      // 앞서 시민이 일하고있는 점프모션 보여주기
      foreach (KeyValuePair<int, CharacterManager.CharacterOwn> character in m_lCreateRoomList[0].m_pFloorData.m_dWorkSlotList)
      {
        for (int i = 0; i < m_lCharacterUnitList.Count; i++)
        {
          // Only workers of this room that are seated in their slot (SlotEntry) play the jump.
          if (character.Value.m_iId == m_lCharacterUnitList[i].m_pCharacterOwn.m_iId && m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry)
          {
            m_lCharacterUnitList[i].StartShotAnimation(0, "jump");
          }
        }
      }

      // Converts the room's position through viewport space from the main camera to the NGUI
      // camera, so the UI gold icons start over the room on screen.
      Vector3 vTemp = Camera.main.WorldToViewportPoint(m_lCreateRoomList[0].transform.position);
      vTemp = UICamera.mainCamera.ViewportToWorldPoint(vTemp);

      int iGoldIconCnt = RoomManager.GetInst().GetGoldIconCnt(RoomManager.GetInst().GetProductionAmount(m_lCreateRoomList[0].m_pFloorData));

      CreateGoldEffect(iGoldIconCnt, vTemp, 100);
      // The floating "+amount" text is 5× scaled at z −5. Over 2 s it fades to alpha 0 while
      // rising to local Y 1, then it is destroyed.
      GameObject goldCount = Instantiate(m_pGoldCount, m_lCreateRoomList[0].transform);
      goldCount.GetComponent<TextMesh>().text = "+ " + RoomManager.GetInst().GetProductionAmount(m_lCreateRoomList[0].m_pFloorData);
      goldCount.transform.localPosition = new Vector3(0, 0, -5);
      goldCount.transform.localScale = new Vector3(5, 5, 5);
      Sequence pSeq2 = DOTween.Sequence();
      float alpha = 1;
      pSeq2.Append(DOTween.To(() => { return alpha; }, x => 
      {
        alpha = x;
        Color col = goldCount.GetComponent<TextMesh>().color;
        col.a = alpha;
        goldCount.GetComponent<TextMesh>().color = col;
      }, 0, 2).SetEase(Ease.OutQuad));
      pSeq2.Join(goldCount.transform.DOLocalMoveY(1, 2).SetEase(Ease.OutQuad));
      pSeq2.OnComplete(()=> { Destroy(goldCount); });
    });
      pSeq.AppendInterval(0.2f);
      // The sequence kills itself, and only then is the next room dequeued, so rooms animate
      // strictly one after another.
      pSeq.AppendCallback(() => { pSeq.Kill(); m_lCreateRoomList.RemoveAt(0); ShelterCreateGold(); });
      pSeq.Play();
    }
    else
    {
      m_isControllLock = false;
    }
  }
  
  /// <summary>
  /// Bursts random event gold icons from the selected character's unit, with half the spread power
  /// used for room production.
  /// </summary>
  public void RandomCreateGold()
  {
    for(int i = 0; i < m_lCharacterUnitList.Count; i++)
    {
      if (m_pSelectCharacter.m_iId == m_lCharacterUnitList[i].m_pCharacterOwn.m_iId)
      {
        Vector3 vTemp = Camera.main.WorldToViewportPoint(m_lCharacterUnitList[i].transform.position);
        vTemp = UICamera.mainCamera.ViewportToWorldPoint(vTemp);

        int iGoldIconCnt = RoomManager.GetInst().GetGoldIconCnt(PlayerManager.GetInst().m_iRandomEventGold);

        CreateGoldEffect(iGoldIconCnt, vTemp, 50);

        break;
      }
    }
  }

  /// <summary>
  /// Icons still in flight across overlapping CreateGoldEffect calls. Labels refresh and the review
  /// prompt appears only when this returns to 0, after the last icon lands.
  /// </summary>
  int m_iCreateGoldIconCnt = 0;
  
  /// <summary>
  /// destiniPos is a Vector2, so the Z of any passed Vector3 is dropped. Each icon flies out 0.5–1
  /// × power along a random direction in 0.15–0.3 s, waits 0.1–0.3 s, then flies 0.7 s to
  /// "GoldIcon", between 0.95 and 1.3 s in total.
  /// </summary>
  public void CreateGoldEffect(int iconCnt, Vector2 destiniPos, int power)
  {
    SoundManager.Instance.PlayShot("uw_snd_coin");

    m_iCreateGoldIconCnt += iconCnt;
    for (int i = 0; i < iconCnt; i++)
    {
      GameObject goldIcon = Instantiate(m_pGoldIcon, m_pFeedBackPanel.transform);
      goldIcon.transform.localScale = Vector3.one;
      goldIcon.transform.position = destiniPos;
      goldIcon.GetComponent<UISprite>().depth = 20;

      Vector3 vDir = UnityEngine.Random.Range(0.5f, 1f) * SubUtill.GetRandomMoveDir();
      Sequence pSeq = DOTween.Sequence();
      pSeq.Append(goldIcon.transform.DOLocalMove(goldIcon.transform.localPosition + vDir * power, UnityEngine.Random.Range(0.15f, 0.3f)).SetEase(Ease.OutQuad));
      pSeq.AppendInterval(UnityEngine.Random.Range(0.1f, 0.3f));
      pSeq.Append(goldIcon.transform.DOMove(GameObject.Find("GoldIcon").transform.position, 0.7f).SetEase(Ease.InQuad));
      pSeq.AppendCallback(()=> { 
        m_iCreateGoldIconCnt--;
        if(m_iCreateGoldIconCnt == 0)
        {
          if (m_isReviewShow)
          {
            m_isReviewShow = false;
            OpenOkCancelPanel(LanguageManager.GetInst().GetText("REVIEW_ENJOY"), UI_OkCancel.State.Enjoy, true);
          }
          SetGoodsUI();
        }
        Destroy(goldIcon);
        pSeq.Kill();
      });
      pSeq.Play();
    }
  }

  /// <summary>
  /// The start position is divided by the UI Root's x scale to get local coordinates under the
  /// feedback panel. Each icon starts from straight up, rotated by a random angle between
  /// fStartAngle and fEndAngle around −forward, and flies out a random distance between fStartDis
  /// and fEndDis.
  /// </summary>
  public void GettingGoldEffect(Vector3 kStartPos, float fStartAngle, float fEndAngle, float fStartDis, float fEndDis, int iCreateCount = 10)
  {
    SoundManager.Instance.PlayShot("uw_snd_coin");
    Transform kTargetPos = GameObject.Find("GoldIcon").transform;

    // 골드 생성이 NGUI내에서 이루어 지므로, 상대 좌표로 위치를 변경해서 처리
    float fSaleX = GameObject.Find("UI Root").transform.localScale.x;
    kStartPos /= fSaleX;

    for (int i = 0; i < iCreateCount; ++i)
    {
      Vector3 vDir = Vector3.up;
      vDir = Quaternion.AngleAxis(UnityEngine.Random.Range(fStartAngle, fEndAngle), -Vector3.forward) * vDir;
      float fRadiusRandom = UnityEngine.Random.Range(fStartDis, fEndDis);

      GameObject pGolds = Instantiate(m_pGoldIcon);
      pGolds.transform.parent = m_pFeedBackPanel.transform;
      pGolds.transform.localScale = Vector3.one;
      pGolds.transform.localPosition = kStartPos;
      pGolds.GetComponent<UISprite>().depth = 20;

      Sequence pSeq = DOTween.Sequence();
      pSeq.Append(pGolds.transform.DOLocalMove(kStartPos + vDir * fRadiusRandom, UnityEngine.Random.Range(0.15f, 0.3f)).SetEase(Ease.OutQuad));
      pSeq.AppendInterval(UnityEngine.Random.Range(0.1f, 0.3f));
      // The target is converted with the same scale division so it lands on the gold icon in local
      // space.
      pSeq.Append(pGolds.transform.DOLocalMove(kTargetPos.position / fSaleX, 0.7f).SetEase(Ease.InQuad));
      pSeq.AppendCallback(()=> {
        Destroy(pGolds);
        pSeq.Kill();
      });
      pSeq.Play();
    }

    // Labels refresh after a fixed 1.2 s, without the m_iCreateGoldIconCnt counter used by
    // CreateGoldEffect.
    Sequence pSeq2 = DOTween.Sequence();
    pSeq2.AppendInterval(1.2f);
    pSeq2.AppendCallback(() =>
    {
      SetGoodsUI();
      pSeq2.Kill();
    });
    pSeq2.Play();
  }

  /** ------------------------------------------------------------------------------------------
   * 시민 : 슬롯 나가기 (이곳에서 이동과 관련된 판단까지 다 처리하고 리턴시켜주기)
   * ------------------------------------------------------------------------------------------*/
  public void CitizenSlotExitMove()
  {
    // 움직일 시민
    for (int i = 0; i < m_lCharacterUnitList.Count; i++)
    {
      // Only the selected character's unit moves. It gets a free-move destination at a random x
      // within ±2.8, at the walk height of the chosen room.
      if (m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pSelectCharacter.m_iId)
      {
        // 종착지
        float fToPosX = UnityEngine.Random.Range(-2.8f, 2.8f);

        LobbyScene_Room pToRoom;

        RoomManager.RoomFloorData pRoomFloorData = GetRoomByNowFloor(m_lCharacterUnitList[i].m_iNowFloor).m_pFloorData;
        // 슬롯 나가기는 이동 중일 때 들어올 수 없으므로 유닛상태가 이동 중일 때는 처리하지 않아도 됨.
        // 이동 중이 아닐 때는 현재 방 이동을 기본으로 하고, 5% 확률로 이동함.
        if (m_lCharacterUnitList[i].GetNextPos().m_iFloor == m_lCharacterUnitList[i].m_iNowFloor)
        {
          bool isChargeFloorChange = false;
          // Range(1, 100) on ints gives 1 to 99, so < 5 hits 4 of 99 values (about 4%). The change
          // is dropped if another citizen on this floor already waits for the elevator.
          if(UnityEngine.Random.Range(1, 100) < 5)
          {
            bool isContain = false;

            for(int j = 0 ; j <m_lElevatorWaitCitizenList.Count; j++)
            {
              if (m_lElevatorWaitCitizenList[j].m_iNowFloor == m_lCharacterUnitList[i].m_iNowFloor)
              {
                isContain = true;
                break;
              }
            }         
            
            if(!isContain)
            {
              isChargeFloorChange = true;
            }
          }

          // A unit seated in a type 4 room always changes floor when leaving.
          if(m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry && RoomManager.GetInst().GetRoomData(pRoomFloorData.m_iShelterRoomId).m_iType == 4)
          {
            isChargeFloorChange = true;
          }

          if(isChargeFloorChange)
          {
            // The random floor may turn out to be the current one.
            pToRoom = GetRoomByNowFloor(RoomManager.GetInst().GetRandomFloor());
          }
          else
          {
            pToRoom = GetRoomByNowFloor(m_lCharacterUnitList[i].m_iNowFloor);
          }
        }
        else if(RoomManager.GetInst().GetRoomData(GetRoomByNowFloor(m_lCharacterUnitList[i].GetNextPos().m_iFloor).m_pFloorData.m_iShelterRoomId).m_iType == 4)
        {
          pToRoom = GetRoomByNowFloor(RoomManager.GetInst().GetRandomFloor());
        }
        else if(m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.Undefined || 
                m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotMove ||
                m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry)
        {
          pToRoom = GetRoomByNowFloor(m_lCharacterUnitList[i].m_iNowFloor);
        }
        else
        {
          pToRoom = GetRoomByNowFloor(m_lCharacterUnitList[i].GetNextPos().m_iFloor);
        }

        // 목적지를 변경
        LobbyScene_CharacterUnit.NextPos kTempUnitDest = new LobbyScene_CharacterUnit.NextPos();
        kTempUnitDest.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.FreeMove;
        kTempUnitDest.m_iFloor = pToRoom.m_pFloorData.m_iNowFloor;
        kTempUnitDest.m_vPos = new Vector2(fToPosX, GetRoomByNowFloor(kTempUnitDest.m_iFloor).GetWalkYPos());
        m_lCharacterUnitList[i].SetNextPos(kTempUnitDest);
        break;
      }
    }
  }
  
  public void CitizenSlotEntryMove()
  {
    // 움직일 시민
    for (int i = 0; i < m_lCharacterUnitList.Count; i++)
    {
      if (m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pSelectCharacter.m_iId)
      {
        // 목적지를 변경
        LobbyScene_CharacterUnit.NextPos kTempUnitDest = new LobbyScene_CharacterUnit.NextPos();
        // Type 4 rooms use the gate entry destination type, and every other room the normal one.
        if (RoomManager.GetInst().GetRoomData(m_pSelectRoom.m_pFloorData.m_iShelterRoomId).m_iType == 4)
        {
          kTempUnitDest.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.GateSlotEntry;
        }
        else
        {
          kTempUnitDest.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.NormalSlotEntry;
        }
        kTempUnitDest.m_iFloor = m_pSelectRoom.m_pFloorData.m_iNowFloor;

        // The slot position comes from m_aPosition[0] and [1] of the entry whose m_iSlot matches
        // m_pSelectSlot. With no match, SetNextPos is never called.
        for (int j = 0; j < RoomManager.GetInst().GetRoomSlotData(m_pSelectRoom.m_pFloorData.m_iShelterRoomId).Count; j++)
        {
          if (RoomManager.GetInst().GetRoomSlotData(m_pSelectRoom.m_pFloorData.m_iShelterRoomId)[j].m_iSlot == m_pSelectSlot.m_iSlot)
          {
            float fSlotPosX = RoomManager.GetInst().GetRoomSlotData(m_pSelectRoom.m_pFloorData.m_iShelterRoomId)[j].m_aPosition[0];
            float fSlotPosY = RoomManager.GetInst().GetRoomSlotData(m_pSelectRoom.m_pFloorData.m_iShelterRoomId)[j].m_aPosition[1];
            kTempUnitDest.m_vPos = new Vector2(fSlotPosX, fSlotPosY);
            m_lCharacterUnitList[i].SetNextPos(kTempUnitDest);
            break;
          }
        }
        break;
      }
    }
  }
  
  /** ------------------------------------------------------------------------------------------
   * 시민 : 변이 시민 슬롯 연속 타장 시 삭제
   * ------------------------------------------------------------------------------------------*/
  public void MutationSlotDelete()
  {
    // 움직일 시민
    for (int i = 0; i < m_lCharacterUnitList.Count; i++)
    {
      // Destroys the selected character's unit at once and drops it from the list.
      if (m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pSelectCharacter.m_iId)
      {
        DestroyImmediate(m_lCharacterUnitList[i].gameObject);
        m_lCharacterUnitList.RemoveAt(i);
        break;
      }
    }
  }
  
  public void CitizenExitShelterMove(List<int> srls)
  {
    // Explore-wait entries of type 2 queue at the first type 4 floor. Entry i stands i × 0.634
    // left of the door, so index 2 stands 1.268 left. Each type 2 entry becomes type 1 even when
    // no unit matches it.
    for (int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; i++)
    {
      if(PlayerManager.GetInst().m_lExploreWaitList[i].m_iExploreWaitType == 2)
      {
        for (int j = 0; j < m_lCharacterUnitList.Count; j++)
        {
          if (m_lCharacterUnitList[j].m_pCharacterOwn.m_iId == PlayerManager.GetInst().m_lExploreWaitList[i].m_iId)
          {
            //목적지 조정
            LobbyScene_CharacterUnit.NextPos kTempUnitDest = new LobbyScene_CharacterUnit.NextPos();
            // Stays 0 if no floor has a type 4 room.
            int iTargetFloor = 0;

            for (int k = 0; k < RoomManager.GetInst().m_lRoomFloorData.Count; k++)
            {
              if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[k].m_iShelterRoomId).m_iType == 4)
              {
                iTargetFloor = RoomManager.GetInst().m_lRoomFloorData[k].m_iNowFloor;
                break;
              }
            }

            float fToPosX = GetRoomByNowFloor(iTargetFloor).m_pElevatorDoorAnim.transform.localPosition.x - i * 0.634f;
            float fToPosY = GetRoomByNowFloor(iTargetFloor).GetWalkYPos();
            kTempUnitDest.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.ExploreReturn;
            kTempUnitDest.m_vPos = new Vector2(fToPosX, fToPosY);
            kTempUnitDest.m_iFloor = iTargetFloor;
            m_lCharacterUnitList[j].SetNextPos(kTempUnitDest);

            break;
          }
        }
        PlayerManager.GetInst().m_lExploreWaitList[i].m_iExploreWaitType = 1;
      }
    }
    
    // Each listed id loses all status icons, leaves through OutShelter with the "sad" face, and is
    // removed from the unit list. The object itself is not destroyed here.
    for (int i = 0; i < srls.Count; i++)
    {
      for (int j = 0; j < m_lCharacterUnitList.Count; j++)
      {
        if (m_lCharacterUnitList[j].m_pCharacterOwn.m_iId == srls[i])
        {
          m_lCharacterUnitList[j].m_pHpLackIcon.SetActive(false);
          m_lCharacterUnitList[j].m_pCureCompleteIcon.SetActive(false);
          m_lCharacterUnitList[j].m_pDesireIcon.SetActive(false);
          m_lCharacterUnitList[j].m_pRandomEventIcon.SetActive(false);
          m_lCharacterUnitList[j].OutShelter();
          CharacterManager.GetInst().SetFaceCostume(m_lCharacterUnitList[j].m_pSkeletonAnim, m_lCharacterUnitList[j].m_pCharacterOwn.m_pData, "sad");
          m_lCharacterUnitList.RemoveAt(j);
          break;
        }
      }
    }
  }

  /// <summary>
  /// Queues returning explorers at the gate exactly as CitizenExitShelterMove does, then sends the
  /// selected character to the first type 1 floor.
  /// </summary>
  public void ExploreReturnMove()
  {
    for (int i = 0; i < PlayerManager.GetInst().m_lExploreWaitList.Count; i++)
    {
      if (PlayerManager.GetInst().m_lExploreWaitList[i].m_iExploreWaitType == 2)
      {
        for (int j = 0; j < m_lCharacterUnitList.Count; j++)
        {
          if (m_lCharacterUnitList[j].m_pCharacterOwn.m_iId == PlayerManager.GetInst().m_lExploreWaitList[i].m_iId)
          {
            //목적지 조정
            LobbyScene_CharacterUnit.NextPos kTempUnitDest = new LobbyScene_CharacterUnit.NextPos();
            int iTargetFloor = 0;

            for (int k = 0; k < RoomManager.GetInst().m_lRoomFloorData.Count; k++)
            {
              if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[k].m_iShelterRoomId).m_iType == 4)
              {
                iTargetFloor = RoomManager.GetInst().m_lRoomFloorData[k].m_iNowFloor;
                break;
              }
            }

            float fToPosX = GetRoomByNowFloor(iTargetFloor).m_pElevatorDoorAnim.transform.localPosition.x - i * 0.634f;
            float fToPosY = GetRoomByNowFloor(iTargetFloor).GetWalkYPos();
            kTempUnitDest.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.ExploreReturn;
            kTempUnitDest.m_vPos = new Vector2(fToPosX, fToPosY);
            kTempUnitDest.m_iFloor = iTargetFloor;
            m_lCharacterUnitList[j].SetNextPos(kTempUnitDest);

            break;
          }
        }
        PlayerManager.GetInst().m_lExploreWaitList[i].m_iExploreWaitType = 1;
      }
    }

    for (int i = 0; i < m_lCharacterUnitList.Count; i++)
    {
      if (m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pSelectCharacter.m_iId)
      {
        // Clearing the wait type marks the selected character as back from exploring.
        m_pSelectCharacter.m_iExploreWaitType = 0;

        int iTargetFloor = 0;
        for (int j = 0; j < RoomManager.GetInst().m_lRoomFloorData.Count; j++)
        {
          RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[j].m_iShelterRoomId);

          if (roomData.m_iType == 1)
          {
            iTargetFloor = RoomManager.GetInst().m_lRoomFloorData[j].m_iNowFloor;
            break;
          }
        }

        // 목적지를 변경
        LobbyScene_CharacterUnit.NextPos kTempUnitDest = new LobbyScene_CharacterUnit.NextPos();
        // The character walks to a random x within ±2.8 on that floor, and the floor stays 0 when
        // no type 1 room exists.
        float fToPosX = UnityEngine.Random.Range(-2.8f, 2.8f);
        float fToPosY = GetRoomByNowFloor(iTargetFloor).GetWalkYPos();
        kTempUnitDest.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.FreeMove;
        kTempUnitDest.m_vPos = new Vector2(fToPosX, fToPosY);
        kTempUnitDest.m_iFloor = iTargetFloor;
        m_lCharacterUnitList[i].SetNextPos(kTempUnitDest);
        break;
      }
    }
  }
  
  public void GetStorage()
  {
    // With an empty storage nothing happens. A count changed since last viewed fetches from the
    // server. Otherwise the panel opens directly.
    if(StorageManager.GetInst().m_iNowStorageCount != 0)
    {
      if (StorageManager.GetInst().m_iOldStorageCount != StorageManager.GetInst().m_iNowStorageCount)
      {
        m_pLobbyWebRequest.StorageGet();
      }
      else
      {
        OpenStorageListPanel();
      }
    }
  }

  public void CitizenAllShowBtn()
  {
    // Ignored while the citizen list is open for PvP, so that selection is not replaced by the
    // all-citizens view.
    if(m_pCitizenListPanel.activeSelf && m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().GetPanelState() == LobbyScene_CitizenListPanel.PanelState.PvP)
    {
      return;
    }
    OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.AllShow, true);
  }
  
  /** ------------------------------------------------------------------------------------------
  * ItemRecipeListPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenItemRecipeList(bool isProduct)
  {
    OpenPanelAnimation(m_pItemRecipeListPanel);
    m_pItemRecipeListPanel.SetActive(true);
    // Opening the list clears the "NewRecipe" flag.
    PlayerPrefs.SetInt("NewRecipe", 0);

    // Same clear-all-children pattern as RoomsInit: the count is captured and GetChild(0) is
    // destroyed each time.
    for (int i = 0, nCount = m_pItemRecipeListTable.transform.childCount; i < nCount; ++i)
    {
      Transform pTempItemRecipeTrans = m_pItemRecipeListTable.transform.GetChild(0);
      DestroyImmediate(pTempItemRecipeTrans.gameObject);
    }

    int iOpenCnt = 0;

    for (int i = 0; i < ItemManager.GetInst().m_lItemRecipeDataList.Count; ++i)
    {
      // Only unlocked recipes get a row, and the count drives the "Empty" label. The table is then
      // repositioned and scrolled to the top.
      if (!ItemManager.GetInst().m_lItemRecipeDataList[i].m_isLock)
      {
        iOpenCnt++;
        GameObject pTempRecipeListContentObj = NGUITools.AddChild(m_pItemRecipeListTable.gameObject, m_pItemRecipeListContent);
        pTempRecipeListContentObj.GetComponent<LobbyScene_ItemRecipeListContent>().Init(ItemManager.GetInst().m_lItemRecipeDataList[i], isProduct);
      }
    }
    if (iOpenCnt == 0)
    {
      m_pItemRecipeListPanel.transform.Find("Empty").gameObject.SetActive(true);
      m_pItemRecipeListPanel.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("RECIPE_EMPTY");
    }
    else
    {
      m_pItemRecipeListPanel.transform.Find("Empty").gameObject.SetActive(false);
    }
    m_pItemRecipeListTable.GetComponent<UITable>().Reposition();
    m_pItemRecipeListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
  }

  // 아이템 분해할 때 쓰는 별도의 아이템 리스트 판넬
  public void OpenDecomposeItemList(bool isFirst, bool isTopUp)
  {
    // The inventory panel is hidden through CloseOnlyPanel before this panel opens.
    m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().CloseOnlyPanel();
    OpenPanelAnimation(m_pDecomposeItemListPanel);
    m_pDecomposeItemListPanel.SetActive(true);

    for (int i = 0, nCount = m_pDecomposeItemListTable.transform.childCount; i < nCount; ++i)
    {
      Transform pTempRecipeListCellTrans = m_pDecomposeItemListTable.transform.GetChild(0);
      DestroyImmediate(pTempRecipeListCellTrans.gameObject);
    }

    // The "Empty" label is updated only on a first open, while rows are always rebuilt from the
    // decompose list.
    if (isFirst)
    {
      if (InventoryManager.GetInst().m_lDecomposeItemList.Count != 0)
      {
        m_pDecomposeItemListPanel.transform.Find("Empty").gameObject.SetActive(false);
      }
      else
      {
        m_pDecomposeItemListPanel.transform.Find("Empty").gameObject.SetActive(true);
      }
    }

    for (int i = 0; i < InventoryManager.GetInst().m_lDecomposeItemList.Count; ++i)
    {     
      GameObject pTempItemListContentObj = NGUITools.AddChild(m_pDecomposeItemListTable.gameObject, m_pItemListContent);
      pTempItemListContentObj.GetComponent<LobbyScene_ItemListContent>().Init(InventoryManager.GetInst().m_lDecomposeItemList[i], LobbyScene_ItemListContent.State.Decompose, 0);
    }
    m_pDecomposeItemListTable.GetComponent<UITable>().Reposition();

    // Scrolls back to the top only when asked, so a refresh after decomposing can keep the scroll
    // position.
    if (isTopUp)
    {
      m_pDecomposeItemListTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
    }
  }

  public void CloseDecomposeItemListPanel()
  {
    m_pBlackBG.SetActive(false);
    m_pDecomposeItemListPanel.SetActive(false);
    // Returns to the inventory with isFirst false, the Normal type and the inventory's previous
    // panel state.
    OpenItemListPanel(false, LobbyScene_InventoryPanel.Type.Normal, m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().m_ePanelState);
  }

  public void OpenPanelAnimation(GameObject pPanel)
  {
    // The shared backdrop is always shown. Only a panel that is currently inactive slides from
    // −750 to −50 over 0.2 s, so already open panels keep their position.
    m_pBlackBG.SetActive(true);
    if (!pPanel.activeSelf)
    {
      pPanel.transform.localPosition = new Vector3(0, -750, 0);
      pPanel.transform.DOLocalMoveY(-50, 0.2f).SetEase(Ease.OutQuad);     
    }
  }

  /** ------------------------------------------------------------------------------------------
  * 현재 위치에서 재화 얻기 함수 2개
  * ------------------------------------------------------------------------------------------*/
  public void GoldPlus()
  {
    // The gold and ruby plus buttons both just open the market with a click sound.
    OpenMarketPanel();
    SoundManager.Instance.PlayShot("uw_button");
  }

  public void RubyPlus()
  {
    OpenMarketPanel();
    SoundManager.Instance.PlayShot("uw_button");
  }

  /** ------------------------------------------------------------------------------------------
  * Unity Build OutSide - Function
  * ------------------------------------------------------------------------------------------*/
  private void SelectRoom(LobbyScene_Room room)
  {
    // Taps do nothing outside the player's own view. m_pSelectRoom is set before any tutorial
    // check, even when no panel then opens.
    if (SceneTransManager.GetInst().GetLobbyViewPoint() != SceneTransManager.ViewPoint.ePlayerView)
      return;

    SoundManager.Instance.PlayShot("uw_button");

    m_pSelectRoom = room;
    if (room.m_pFloorData.m_isLock)
    {
      // Among locked floors, only the one right after the open floors can be tapped to unlock.
      // During the tutorial this works only at step 3100, which then advances.
      if(room.m_pFloorData.m_iNowFloor == RoomManager.GetInst().GetNowOpenFloorCount() + 1)
      {
        if(TutorialManager.Instance.isEnable && TutorialManager.Instance.GetNowStep() != 3100)
        {
          return;
        }
        
        OpenUnLockRoomPanel();

        if(TutorialManager.Instance.isEnable)
        {
          TutorialManager.Instance.NextStep();
        }
      }
    }
    else
    {
      // Unlocked rooms open the room panel in the state for their type (1 Live, 2 Create, 3 Cure,
      // 4 Gate, 5 Product). Type 6 opens nothing. During the tutorial only type 3 at step 3400
      // responds.
      if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 1)
      {
        if(TutorialManager.Instance.isEnable)
        {
          return;
        }
        OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Live);
      }
      else if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 2)
      {
        if(TutorialManager.Instance.isEnable)
        {
          return;
        }
        OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Create);
      }
      else if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 3)
      {
        if(TutorialManager.Instance.isEnable && TutorialManager.Instance.GetNowStep() != 3400)
        {
          return;
        }
        OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Cure);
        if(TutorialManager.Instance.isEnable)
        {
          TutorialManager.Instance.NextStep();
        }
      }
      else if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 4)
      {
        if (TutorialManager.Instance.isEnable)
        {
          return;
        }
        OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Gate);
      }
      else if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 5)
      {
        if (TutorialManager.Instance.isEnable)
        {
          return;
        }
        OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Product);
      }
      else if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 6)
      {
        if(TutorialManager.Instance.isEnable)
        {
          return;
        }
        //재료 층
      }
    }
  }

  private void SelectAdBox()
  {
    OpenBoxRewardInfoPanel(LobbyScene_BoxRewardInfoPanel.PanelState.LobbyRandomBox);
  }

  /// <summary>
  /// Taps are ignored during the tutorial, for units whose character is not in the player's list,
  /// and outside the player's view.
  /// </summary>
  private void SelectCharacter(LobbyScene_CharacterUnit character)
  {
    if(TutorialManager.Instance.isEnable)
    {
      return;
    }

    if (!PlayerManager.GetInst().m_lCharacterList.Contains(character.m_pCharacterOwn))
    {
      return;
    }

    if (SceneTransManager.GetInst().GetLobbyViewPoint() != SceneTransManager.ViewPoint.ePlayerView)
      return;

    LobbyScene_CharacterUnit pTempUnit = GetCharacterUnitByCharOwn(character.m_pCharacterOwn);
    // Units on a type 4 floor that are seated in a slot or waiting at the gate elevator cannot be
    // selected.
    if(RoomManager.GetInst().GetRoomData(GetRoomByNowFloor(pTempUnit.m_iNowFloor).m_pFloorData.m_iShelterRoomId).m_iType == 4)
    {
      if(pTempUnit.GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry || pTempUnit.GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.ElevatorGateWait)
      {
        return;
      }
    }

    SoundManager.Instance.PlayShot("uw_snd_char");
    m_pSelectCharacter = character.m_pCharacterOwn;

    // Grade 1 characters respond only inside a type 3 room. While uncured, a request is sent only
    // when GetIsCure allows it. Once cured, ChangeMutation is sent only while the grade 2 wait
    // list is below MAX_OUTSIDE_CHARACTER_CNT; otherwise a "list full" notice shows.
    if (m_pSelectCharacter.m_pData.m_iGrade == 1)
    {
      if (RoomManager.GetInst().GetIsCharacterFloorData(m_pSelectCharacter.m_iId) != null)
      {
        RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(m_pSelectCharacter.m_iId).m_iShelterRoomId);
        if (roomData.m_iType == 3)
        {
          if (!CharacterManager.GetInst().GetIsCureComplete(m_pSelectCharacter))
          {
            if (CharacterManager.GetInst().GetIsCure(m_pSelectCharacter))
            {
              m_pLobbyWebRequest.CureMutation(false, true);
            }
          }
          else
          {
            int iTempCnt = 0;
            for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
            {
              if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
              {
                iTempCnt++;
              }
            }

            if (iTempCnt < int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT")))
            {
              m_pLobbyWebRequest.ChangeMutation(true);
            }
            else
            {
              OpenOkPanel(LanguageManager.GetInst().GetText("WAIT_CITIZEN_LIST_FULL"), UI_Ok.State.Normal);
            }              
          }
        }
      }
    }
    else
    {
      // Explore-wait citizens open the explore return panel directly.
      if (PlayerManager.GetInst().m_lExploreWaitList.Contains(character.m_pCharacterOwn))
      {
        OpenExploreFindListPanel(true, LobbyScene_ExploreReturnPanel.PanelState.DirectSelect);
      }
      else
      {
        if (RoomManager.GetInst().GetIsCharacterFloorData(m_pSelectCharacter.m_iId) != null)
        {
          RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(m_pSelectCharacter.m_iId).m_iShelterRoomId);
          // In a type 1 room a citizen at full HP leaves the slot (m_pSelectRoom is set to its
          // room first). Otherwise the info panel opens.
          if (roomData.m_iType == 1)
          {
            if(CharacterManager.GetInst().GetNowHp(character.m_pCharacterOwn) >= CharacterManager.GetInst().GetMaxHp(character.m_pCharacterOwn))
            {
              m_pSelectRoom = GetRoomById(RoomManager.GetInst().GetIsCharacterFloorData(character.m_pCharacterOwn.m_iId).m_iId);
              m_pLobbyWebRequest.RoomSlotExit(true, false);
            }
            else
            {
              OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.DirectSelect);
            }
          }
          else if (roomData.m_iType == 2)
          {
            // In a type 2 room a pending random event comes first. Next, a full exp bar below max
            // level sends UpdateExp. Anything else opens the info panel.
            if (character.m_isRandomEvent)
            {
              m_pLobbyWebRequest.RandomEvent(character.m_pCharacterOwn.m_iId);
            }
            else if (CharacterManager.GetInst().GetNowExp(character.m_pCharacterOwn) >= CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(character.m_pCharacterOwn.GetExp())).m_iNextExp)
            {
              if (!CharacterManager.GetInst().IsMaxLevel(character.m_pCharacterOwn.GetExp()))
              {
                m_pLobbyWebRequest.UpdateExp(character.m_pCharacterOwn.m_iId);
              }
              else
              {
                OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.DirectSelect);
              }
            }
            else
            {
              OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.DirectSelect);
            }
          }
          else
          {
            OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.DirectSelect);
          }
        }
        else
        {
          OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.DirectSelect);
        }
      }
    }
  }

  public void CloseItemRecipeListPanel()
  {
    m_pBlackBG.SetActive(false);
    m_pItemRecipeListPanel.SetActive(false);
    // Closing the recipe list returns to the room panel in its Product state.
    OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Product);
  }

  /** ------------------------------------------------------------------------------------------
  * 엘리베이터 관련 함수들.
  * ------------------------------------------------------------------------------------------*/
  // 엘레베이터 기다리는 시민 리스트를 정렬하는 함수
  private void ElevatorWaitCitizenSort()
  {
    // Sorts by destination type in descending enum order, so the highest DestinationType is served
    // first. List.Sort is not stable, so units with equal types can swap order.
    m_lElevatorWaitCitizenList.Sort((LobbyScene_CharacterUnit A, LobbyScene_CharacterUnit B) => { return B.GetNextPos().m_eMoveState.CompareTo(A.GetNextPos().m_eMoveState); });
  }

  // 엘레베이터 버튼 누르는 액션이 있을 경우, 즉시 움직일 수 있다면 다음 이동값을 계산하여 엘레베이터 이동 시작
  public void ElevatorBtnPushNextMoveCheck(LobbyScene_CharacterUnit character)
  {
    // Requires the caller's unit to be in the wait list already. The car is sent only if that unit
    // is now at the head, nobody rides, and no door is open. Otherwise the unit waits until
    // ElevatorLeaveNextMoveCheck picks it.
    ElevatorWaitCitizenSort();
    if (m_lElevatorWaitCitizenList[0] == character && m_pElevetorInCitizen == null && !m_isElevatorOpenDoor)
    {
      m_iNextElevatorFloor = m_lElevatorWaitCitizenList[0].m_iNowFloor;
      // When the car already sits on the caller's floor it arrives at once, with no travel.
      if (m_iNextElevatorFloor == m_iNowElevatorFloor)
      {
        ArriveElevator();
      }
      else
      {
        m_isElevatorMoving = true;
      }
    }
  }

  // 엘레베이터 안에서 나오면 다시 움직이는 이동 계산 함수 (ElevatorBtnPushNextMoveCheck 함수와의 차이는 엘레베이터 탑승/하차를 제어하는 변수가 아직 그대로라서 다름)
  public void ElevatorLeaveNextMoveCheck()
  {
    // 엘레베이터 내 캐릭터가 있을 경우
    if (m_pElevetorInCitizen != null)
    {
      // With a rider, the car heads for the rider's destination floor.
      m_iNextElevatorFloor = m_pElevetorInCitizen.GetNextPos().m_iFloor;
      if (m_iNextElevatorFloor == m_iNowElevatorFloor)
      {
        ArriveElevator();
      }
      else
      {
        m_isElevatorMoving = true;
      }
    }
    // 엘레베이터 밖으로 나왔을 경우
    else
    {
      // 탑승 대기중인 시민이 있을 경우
      if (m_lElevatorWaitCitizenList.Count != 0)
      {
        ElevatorWaitCitizenSort();
        m_iNextElevatorFloor = m_lElevatorWaitCitizenList[0].m_iNowFloor;
        if (m_iNextElevatorFloor == m_iNowElevatorFloor)
        {
          ArriveElevator();
        }
        else
        {
          m_isElevatorMoving = true;
        }
      }
    }
  }

  // 엘레베이터 움직임 정지 및 시민 이동과 문열기 진행
  public void ArriveElevator()
  {
    // Stops the car and clears the target, then either unloads the rider or loads the queue head
    // on this floor.
    m_isElevatorMoving = false;
    m_iNextElevatorFloor = 0;

    LobbyScene_Room pRoom = GetRoomByNowFloor(m_iNowElevatorFloor);

    // The door's "open" animation duration on this floor is passed to the unit, so its exit or
    // entry can follow the door.
    float fOpenTime = pRoom.m_pElevatorDoorAnim.GetComponent<SkeletonAnimation>().Skeleton.Data.FindAnimation("open").duration;
    // 엘레베이터 내의 캐릭터가 있을 경우
    if(m_pElevetorInCitizen != null)
    {
      // 엘리베이터를 타고 있는 해당 시민을 목적지 층으로 내보내기
      m_pElevetorInCitizen.transform.SetParent(pRoom.transform);
      // The rider is reparented to this floor's room, placed 0.4 below the door at z −0.5, and its
      // floor number is updated.
      m_pElevetorInCitizen.transform.localPosition = new Vector3(pRoom.m_pElevatorDoorAnim.transform.localPosition.x, pRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f, -0.5f);
      m_pElevetorInCitizen.m_iNowFloor = m_iNowElevatorFloor;

      // A rider headed to a gate slot leaves without the door opening, so LeaveElevator will later
      // skip the close animation.
      if(m_pElevetorInCitizen.GetNextPos().m_eMoveState == LobbyScene_CharacterUnit.NextPos.DestinationType.GateSlotEntry)
      {
        m_isElevatorOpenDoor = false;
      }
      else
      {
        m_isElevatorOpenDoor = true;
        pRoom.m_pElevatorDoorAnim.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "open", false);
      }
      m_pElevetorInCitizen.OutElevator(fOpenTime);
      m_pElevetorInCitizen = null;
    }
    // 엘레베이터 내부에 캐릭터가 없을 경우
    else
    {
      // 엘리베이터 외부에 있는 시민 안으로 넣기
      m_pElevetorInCitizen = m_lElevatorWaitCitizenList[0];
      m_lElevatorWaitCitizenList.RemoveAt(0);

      // 엘레베이터 탑승이 아닌 발전소일 경우
      if(m_pElevetorInCitizen.GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.ElevatorGateWait)
      {
        m_isElevatorOpenDoor = false;
      }
      else
      {
        m_isElevatorOpenDoor = true;
        pRoom.m_pElevatorDoorAnim.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "open", false);
      }
      m_pElevetorInCitizen.InElevator(fOpenTime);
    }
  }

  // 엘레베이터 문 닫기 되어 움직이기 준비 시작
  public void CloseElevator()
  {
    // Stops any close sequence already running, so only one LeaveElevator runs at a time.
    if (m_cElevatorCloseCoroutine != null)
    {
      StopCoroutine(m_cElevatorCloseCoroutine);
      m_cElevatorCloseCoroutine = null;
    }
    m_cElevatorCloseCoroutine = LeaveElevator();
    StartCoroutine(m_cElevatorCloseCoroutine);
  }

  // 엘레베이터 문 닫기 명령 코루틴
  private IEnumerator LeaveElevator()
  {
    // Waits until the end of the frame. If a door is open it plays "close", waits that animation's
    // duration and marks the door shut. Then it picks the next trip.
    yield return new WaitForEndOfFrame();
    if(m_isElevatorOpenDoor)
    {
      GetRoomByNowFloor(m_iNowElevatorFloor).m_pElevatorDoorAnim.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "close", false);
      yield return new WaitForSeconds(GetRoomByNowFloor(m_iNowElevatorFloor).m_pElevatorDoorAnim.GetComponent<SkeletonAnimation>().Skeleton.Data.FindAnimation("close").duration);
      m_isElevatorOpenDoor = false;
    }
    ElevatorLeaveNextMoveCheck();
  }

  /** ------------------------------------------------------------------------------------------
  * 엘리베이터 사용을 위한 보조 함수
  * ------------------------------------------------------------------------------------------*/
  // 엘레베이터 현재 층을 확인하는 함수
  public int GetNowElevatorFloor()
  {
    return m_iNowElevatorFloor;
  }

  // 엘레베이터 안에 위치한 시민 정보 저장
  public void SetElevatorInCitizen(LobbyScene_CharacterUnit citizen)
  {
    m_pElevetorInCitizen = citizen;
  }

  // 엘리베이터 안에 위치한 시민 정보 확인
  public LobbyScene_CharacterUnit GetElevatorInCitizen()
  {
    return m_pElevetorInCitizen;
  }

  // 현재 엘레베이터가 있는 위치로 스킨 변경
  private void SetNowElevatorFloor(int floor)
  {
    // The floor the car is on gets the "green" door skin, and every other created room gets "red".
    m_iNowElevatorFloor = floor;
    for (int i = 0; i < m_pRooms.transform.childCount; i++)
    {
      if (m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData.m_iNowFloor == m_iNowElevatorFloor)
      {
        m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().SetElevatorSkin("green");
      }
      else
      {
        m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().SetElevatorSkin("red");
      }
    }
  }

  /** ------------------------------------------------------------------------------------------
   * 로비 광고 상자 관련
  * ------------------------------------------------------------------------------------------*/
  public GameObject m_pLobbyRandomAdBox;  // 로비 광고 아이템 상자 프리팹
  
  /** ------------------------------------------------------------------------------------------
  * RoomScroll 관련 함수들
  * ------------------------------------------------------------------------------------------*/
  public void SetRoomScrollLock(bool isLock)
  {
    m_isRoomScrollLock = isLock;
  }

  /** ------------------------------------------------------------------------------------------
  * Scroll 입력 처리 함수
  * ------------------------------------------------------------------------------------------*/
  private void InputUpdateAndoird()
  {
    // Only the first touch counts, and new gestures are ignored while the gold sequence holds
    // m_isControllLock. Inertia still runs during the lock. The handlers read Input.mousePosition,
    // which Unity updates from the first touch by default.
    if (Input.touchCount > 0 && !m_isControllLock)
    {
      if (Input.GetTouch(0).phase == TouchPhase.Began)
      {
        TouchScrollBegan();
      }
      else if (Input.GetTouch(0).phase == TouchPhase.Moved)
      {
        TouchScrollMoved();
      }
      else if (Input.GetTouch(0).phase == TouchPhase.Ended)
      {
        TouchScrollEnded();
      }
    }

    if (m_isScrollTranslating)
    {
      TouchScrollTranslating();
    }
  }

  /// <summary>
  /// Mouse-button version of the touch routine, following the same began, moved, ended and inertia
  /// steps.
  /// </summary>
  private void InputUpdateTemp()
  {
    if (!m_isControllLock)
    {
      if (Input.GetMouseButtonDown(0))
      {
        TouchScrollBegan();
      }
      else if (Input.GetMouseButton(0))
      {
        TouchScrollMoved();
      }
      else if (Input.GetMouseButtonUp(0))
      {
        TouchScrollEnded();
      }
    }

    if (m_isScrollTranslating)
    {
      TouchScrollTranslating();
    }
  }
  
  /** ------------------------------------------------------------------------------------------
  * 입력의 드랙/다운/업 세가지 상태에 대한 처리
  * ------------------------------------------------------------------------------------------*/

  private void TouchScrollBegan()
  {
    // The scroll flag is set only when the press lands off NGUI, but inertia stops on any press.
    // The camera position, time and viewport down point are recorded for the drag and tap tests.
    if (!m_isRoomScrollLock)
    {
      // NGUI체크
      if (!UICamera.isOverUI)
      {
        m_isScroll = true;
      }
      
      m_isScrollTranslating = false;
      m_vOldPos = Camera.main.transform.position;

      m_fInputDownTime = Time.time;
      m_vInputDownPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
    }
  }

  private void TouchScrollMoved()
  {
    if (!m_isRoomScrollLock)
    {
      if (m_isScroll)
      {
        m_fInputMoveTime = Time.time;
        m_vInputMovePos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
        m_vInputMovePos.x = Camera.main.transform.position.x;
        // Camera Y = start Y − viewport drag × 10, clamped to the scroll range. Dragging up by a
        // tenth of the screen lowers the camera by 1 unit until it reaches m_fScrollBottomY.
        m_vInputMovePos.y = Mathf.Clamp(m_vOldPos.y + -(m_vInputMovePos.y - m_vInputDownPos.y) * 10.0f, m_fScrollBottomY, m_fScrollTopY);
        m_vInputMovePos.z = Camera.main.transform.position.z;

        Camera.main.transform.position = m_vInputMovePos;
      }
    }
  }

  private void TouchScrollEnded()
  {
    if (!m_isRoomScrollLock)
    {
      if (m_isScroll)
      {
        m_fInputUpTime = Time.time;
        m_vInputUpPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);

        // A release within 0.05 viewport units of the press counts as a tap. A zero-length raycast
        // at the touch's world point finds the collider under it, and its tag picks room,
        // character or ad box.
        if (Vector2.Distance(m_vInputDownPos, m_vInputUpPos) < 0.05f)
        {
          RaycastHit2D rayhit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0.0f);
          if (rayhit.collider != null)
          {
            if (rayhit.collider.CompareTag("Room"))
            {
              SelectRoom(rayhit.collider.GetComponent<LobbyScene_Room>());
            }
            else if (rayhit.collider.CompareTag("Character"))
            {
              SelectCharacter(rayhit.collider.GetComponent<LobbyScene_CharacterUnit>());
            }
            else if (rayhit.collider.CompareTag("AdBox"))
            {
              SelectAdBox();
            }
          }
        }
        else
        {
          m_isScrollTranslating = true;
          // Flick speed per frame = viewport dy / gesture seconds × 0.2. A 0.3 drag in 0.15 s
          // gives 2 × 0.2 = 0.4 units per frame, subtracted so the motion continues the drag
          // direction.
          float fOneSecondLength = (m_vInputUpPos.y - m_vInputDownPos.y) / (m_fInputUpTime - m_fInputDownTime) * 0.2f;
          m_vScrollDelta = new Vector3(0, fOneSecondLength, 0);
        }
        m_isScroll = false;
      }
    }
  }

  private void TouchScrollTranslating()
  {
    if (!m_isRoomScrollLock)
    {
      // Shrinks by 5% per frame, so speed depends on frame rate. From 0.4 it falls below 0.01
      // after about 72 frames.
      Camera.main.transform.position -= m_vScrollDelta;
      m_vScrollDelta = m_vScrollDelta * 0.95f;
      if (m_vScrollDelta.magnitude < 0.01f)
      {
        m_isScrollTranslating = false;
      }

      // Reaching either bound stops inertia and snaps the camera to that bound.
      if (Camera.main.transform.position.y <= m_fScrollBottomY)
      {
        m_isScrollTranslating = false;
        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, m_fScrollBottomY, Camera.main.transform.position.z);
      }

      // 맨 층일 경우
      if (Camera.main.transform.position.y >= m_fScrollTopY)
      {
        m_isScrollTranslating = false;
        Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, m_fScrollTopY, Camera.main.transform.position.z);
      }
    }
  }

  /** ------------------------------------------------------------------------------------------
  * 방 검색 함수
  * ------------------------------------------------------------------------------------------*/
  // 현재 층 번호로 방 찾기
  public LobbyScene_Room GetRoomByNowFloor(int floor)
  {
    // Linear scan of the created rooms by floor number. Returns null for floors without a room
    // object, such as floors more than one past the open ones.
    for (int i = 0; i < m_pRooms.transform.childCount; i++)
    {
      if (m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData.m_iNowFloor == floor)
      {
        return m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>();
      }
    }
    return null;
  }

  // 층 아이디로 방 찾기
  public LobbyScene_Room GetRoomById(int id)
  {
    // Same scan, but by floor data id.
    for (int i = 0; i < m_pRooms.transform.childCount; i++)
    {
      if (m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().m_pFloorData.m_iId == id)
      {
        return m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>();
      }
    }
    return null;
  }

  /** ------------------------------------------------------------------------------------------
  * FeedbackPanel Function
  * ------------------------------------------------------------------------------------------*/
  public void OpenOkPanel(string str, UI_Ok.State state)
  {
    // The feedback panel root is activated before the request is forwarded, so the dialog can show
    // even when the panel started hidden.
    m_pFeedBackPanel.gameObject.SetActive(true);
    m_pFeedBackPanel.OpenOkPanel(str, state);
  }

  /// <summary>
  /// Defaults to the image variant with no JSON payload.
  /// </summary>
  public void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg = true, JsonObjectCollection jsonData = null)
  {
    m_pFeedBackPanel.gameObject.SetActive(true);
    m_pFeedBackPanel.OpenOkCancelPanel(str, state, isImg, jsonData);
  }

  public void OpenLoadingPanel(string str)
  {
    m_pFeedBackPanel.gameObject.SetActive(true);
    m_pFeedBackPanel.OpenLoadingPanel(str);
  }

  public void CloseLoadingPanel()
  {
    m_pFeedBackPanel.CloseLoadingPanel();
  }

  // 튜토리얼 건너뛰기
  public void TutorialSkip()
  {
    // If the tutorial was already cleared on the server, the skip stays local. Otherwise the
    // server is asked to mark it cleared.
    if (PlayerManager.GetInst().m_isClearTutorial)
    {
      TutorialManager.Instance.SkipTutorial();
    }
    else
    {
      m_pLobbyWebRequest.ClearTutorial(true, true);
    }
  }

  // 게이트 방 상태 갱신
  public void UpdateGateRoom()
  {
    // Only the first type 4 floor in floor data has its gate state refreshed.
    for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
    {
      if (RoomManager.GetInst().GetRoomData(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId).m_iType == 4)
      {
        GetRoomByNowFloor(RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor).UpdateGateState();
        break;
      }
    }
  }

  /// <summary>
  /// Set for the whole gold production sequence. It blocks new touch gestures but not Escape
  /// handling.
  /// </summary>
  [HideInInspector()]
  private bool m_isControllLock;

  public LobbyScene_WebRequest m_pLobbyWebRequest;

  public LobbyScene_PvPControl m_pLobbyPvP;

  public LobbyScene_Alarm m_pLobbyAlarm;

  /** ------------------------------------------------------------------------------------------
  * 로비 씬에서 연출 분기
  * 1 : 탐험끝나고
  * 2 : 보스클리어
  * 3 : 탐험중 광고 상자
  * 4 : 광고 상자
  * 5 : 점령클리어
  * 6 : 일일보상
  * ------------------------------------------------------------------------------------------*/
  [HideInInspector()]
  public int m_iLobbySceneStep;

  public UIAtlas m_pInvenAtlas;

  public UIAtlas m_pItemAtlas;
}
