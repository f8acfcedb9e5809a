/*
 * Runs one exploration from building the maps to the results panel. GameStart creates one map for
 * each stage id of the selected map and links their exits into a chain. The MapInit coroutine then
 * fills one map at a time with boxes, buffs, monsters and citizens, preloads missiles, spawns the
 * player and builds the UI. Update and FixedUpdate drive movement, timed pollution damage to RP,
 * HP warnings, per-second mission data and the queues for exp, floating text and mission toasts,
 * all gated by m_isUpdate and m_isStart. NextMap and PrevMap swap the single active map, and a
 * death goes through RevivalCheck either to a buff revival or to ShowResultUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the run state that the rest of the scene works on: the stage dictionary, the current
/// stage, collected loot and the counters. It passes itself to Character and Monster through
/// SetPlayScene. Only one map is active at a time, and most methods act on m_pNowStage, which
/// GameStart sets before the first physics step reads its monster list.
/// </summary>
public class PlayScene_Controller : MonoBehaviour
{
    /// <summary>
    /// Chooses where the camera follows. When true, CameraUpdate runs in FixedUpdate; when false,
    /// it runs at the end of Update. In either mode only one of the two loops calls it.
    /// </summary>
    [HideInInspector]
    public bool                                                 m_isFixedUpdate = true;

    /// <summary>
    /// Master switch for the frame logic. When false, player input, monster moves, timers,
    /// missions, toasts and the exp queue all stop, but UnitUpdate for the player and monsters
    /// still runs every physics step. MoveCameraEndTile turns it back on when its camera pan ends.
    /// </summary>
    bool                                                        m_isUpdate;

    /// <summary>
    /// Mission toasts on screen. Entry i of this list is drawn by child i of m_pMissionStateTable,
    /// so any removal must be followed by RefreshMissionStatePosition to keep the rows matched to
    /// the list.
    /// </summary>
    List<MissionStateView>                                      m_pMissionStateList;
    /// <summary>
    /// Toasts waiting for a free table row. UpdateMissionStateView offers the oldest one a row once
    /// per frame and drops it from here only when it gets one.
    /// </summary>
    List<MissionStateView>                                      m_pMissionStateRVList;
    /// <summary>
    /// Tutorial cursors with the transform each one points at; GuideFocusOn allows at most one
    /// cursor per transform.
    /// </summary>
    List<LobbyScene_Controller.GuideFocus>                      m_lGuideTransList;

    [HideInInspector]
    public Character                                            m_pChar;
    /// <summary>
    /// Companion spawned only when the character has an item of type 4 equipped. Otherwise it stays
    /// null, which NextMap and PrevMap check before moving it.
    /// </summary>
    Bot                                                         m_pBot;

    public GameObject                                           m_pCharRes;
    public GameObject                                           m_pBuffContent;
    public UIGrid                                               m_pBuffGrid;
    public FollowCam                                            m_pCamera1;
    public GameObject                                           m_pSight;
    public GameObject                                           m_pBlackBack;

    public UILabel                                              m_pNavigatorDistance;
    public GameObject                                           m_pNavigatorStick;
    public JoyStick                                             m_pJoyStick;

    public UISlider                                             m_pHpBar;
    public UISlider                                             m_pShieldBar;
    public UISlider                                             m_pExpBar;

    /// <summary>
    /// Seconds since the last pollution tick. It resets to 0 every time it passes the stage's
    /// m_fSufferDamageTime, whether or not damage was dealt.
    /// </summary>
    float                                                       m_fShieldTimer;

    public GameObject                                           m_pResultItemRes;
    public GameObject                                           m_pResultCharacterRes;

    public GameObject                                           m_pInGamePanel;

    public GameObject                                           m_pResultPanel;

    public GameObject                                           m_pMarketPanel;
    public GameObject                                           m_pRewardResultPanel;

    public GameObject                                           m_pTutorialPanel;
    public GameObject                                           m_pUIBlackBack;
    public GameObject                                           m_pRewardBackPanel;
    public GameObject                                           m_pMarketBackPanel;

    public UIGrid                                               m_pMessageGrid;

    public Transform                                            m_pBasicPanel;

    public GameObject                                           m_pMasterKey;
    /// <summary>
    /// Number of master keys held. Prepared buff id 4 and AddMasterKey raise it, and the key icon
    /// shows while it is 1 or more.
    /// </summary>
    int                                                         m_iMasterKeyCount;

    public UI_FeedbackPanel                                     m_pFeedBackPanel;

    [HideInInspector]
    public float                                                m_fGameTimer;
    [HideInInspector]
    public float                                                m_fSecondTimer;

    /// <summary>
    /// True while the player is actively exploring. NextMap and PrevMap clear it, and RevivalStart
    /// sets it. Pollution damage, timers, missions and buff updates run only while it is true, and
    /// StopGame ignores the pause key until then.
    /// </summary>
    bool                                                        m_isStart;

    [HideInInspector]
    public int                                                  m_iGetBoxCnt;
    /// <summary>
    /// Total of each stage's m_iItemBoxCnt from the data. It counts what the data asks for, not
    /// what was placed, and buff boxes are not part of it.
    /// </summary>
    int                                                         m_iBoxTotalCnt;
    [HideInInspector]
    public int                                                  m_iRescueCnt;
    /// <summary>
    /// Mutations plus citizens over all stages, added before placement. It can therefore exceed the
    /// number placed when a placement loop gave up.
    /// </summary>
    int                                                         m_iRescueTotalCnt;

    Vector3                                                     m_vBlackBackPos;

    Vector3                                                     m_vSightPos;

    /// <summary>
    /// Entry point of the current stage. Distance is measured from here, and the navigator stick
    /// points back to it.
    /// </summary>
    Vector2                                                     m_vStartPos;
    /// <summary>
    /// Point where the AccDistance mission was last credited. The next credit comes once the player
    /// is 1 unit away from it in a straight line.
    /// </summary>
    Vector2                                                     m_kLastMovedPos;

    [HideInInspector]
    public Dictionary<int, int>                                 m_dGetItemList;
    [HideInInspector]
    public List<CharacterObj>                                   m_lGetCharacterList;
    [HideInInspector]
    public int                                                  m_iGetGold;
    [HideInInspector]
    public int                                                  m_iGetRuby;
    [HideInInspector]
    public int                                                  m_iGetExp;
    [HideInInspector]
    public List<int>                                            m_lKillMonsterList;

    /// <summary>
    /// Stages keyed 1..N in the order of the map's m_aStageData, so key i+1 holds entry i.
    /// GameStart reads key i to link entry i to the stage before it.
    /// </summary>
    Dictionary<int, Stage>                                      m_dStageMap;
    /// <summary>
    /// Key of the active stage in m_dStageMap. It starts at 1, and NextMap and PrevMap step it by
    /// one.
    /// </summary>
    int                                                         m_iNowStage;
    Stage                                                       m_pNowStage;

    public Transform                                            m_pMissionList;
    public UITable                                              m_pMissionStateTable;
    /// <summary>
    /// Toast whose shrink-out is running. While it is set, UpdateMissionStateView neither counts
    /// down the timers nor starts another removal.
    /// </summary>
    MissionStateView                                            m_pDeletingMSView;

    /// <summary>
    /// Straight-line distance from m_vStartPos at the player's last non-stunned move.
    /// </summary>
    float                                                       m_fDistanceFromStart;

    public Transform                                            m_pMissionCompleteLabel;
    /// <summary>
    /// True while a completion banner slides. Queued banners wait in m_pMSCompleteLabelList until
    /// it clears.
    /// </summary>
    bool                                                        m_bMissionCompAning;

    List<string>                                                m_pMSCompleteLabelList;

    public UISprite                                             m_pHPEffect;

    /// <summary>
    /// Exp gains waiting to be animated, oldest first. AddExpBar appends to it and
    /// UpdateExpAddEffect takes one entry at a time.
    /// </summary>
    List<int>                                                   m_pExpAddList;
    /// <summary>
    /// True while one exp gain is animating. The next queued gain waits until the sequence callback
    /// clears it.
    /// </summary>
    bool                                                        m_bExpAning;

    public GameObject                                           m_pLoadingBack;

    [HideInInspector]
    public List<ShowUpMessage>                                  m_lShowUpMessageList;

    /// <summary>
    /// These flags are set when a placement loop gives up after more than 1000 tries; the object is
    /// then skipped. The ad box also sets m_isBuffBreak, and buff boxes also set m_isBoxBreak.
    /// </summary>
    bool                                                        m_isBuffBreak;
    bool                                                        m_isBoxBreak;
    bool                                                        m_isMonsterBreak;
    bool                                                        m_isMutationBreak;
    bool                                                        m_isCitizenBreak;

    [HideInInspector]
    public bool                                                 m_isGetAdBox;

    /// <summary>
    /// Run-level clear flag read and written through GetClear and SetClear. It is separate from
    /// each stage's own m_isClear.
    /// </summary>
    bool                                                        m_isClear;

    public PlayScene_WebRequest                                 m_pPlayWebRequest;

    List<Buff>                                                  m_lBuffList;

    [HideInInspector]
    public bool                                                 m_isAdRevival;

    public GameObject                                           m_pDebuffIcon;

    public GameObject                                           m_pFirstNavigator;
    public GameObject                                           m_pHpWarning;
    public GameObject                                           m_pStageClearLabel;
    public GameObject                                           m_pStageClearEffect;

    GameObject                                                  m_pJoyStickGuide;
    List<GameObject>                                            m_lGuideCursor;

    /// <summary>
    /// True when the character starts with 0 exp and full HP. Together with the FirstExplore
    /// preference still at 0, it turns on the beginner cursors, the first navigator and the
    /// joystick hint.
    /// </summary>
    bool                                                        m_isFirstExplore;

    /// <summary>
    /// True while the HpWarning coroutine runs, so a second one is not started on top of it.
    /// </summary>
    bool                                                        m_isHpWarning;
    /// <summary>
    /// Armed while HP is at or above half. The first frame below half uses it up, so the warning
    /// plays once each time HP drops.
    /// </summary>
    bool                                                        m_isHpWarningAble;
    bool                                                        m_isRpWarningAble;

    /// <summary>
    /// Makes sure the switch from box and citizen cursors to start-tile cursors happens only once
    /// per run.
    /// </summary>
    bool                                                        m_isGuideCursor;

    public GameObject                                           m_pStageNum;
    public GameObject                                           m_pTextMesh;

    /// <summary>
    /// The running stage-clear label sequence. It is kept so NextMap can stop it and hide the
    /// label.
    /// </summary>
    Sequence                                                    m_pClearLabelSeq;
    /// <summary>
    /// The one sight-radius tween. It lives in a field so a new radius change can kill one still
    /// playing instead of two tweens writing LightRadius at once.
    /// </summary>
    Sequence                                                    m_pClearBlackBackOutSeq;

    public GameObject                                           m_pInGameItem;
    public GameObject                                           m_pInGameBuff;

    /// <summary>
    /// Kinds of floating text. ItemMax and LockDoor are limited to one on screen at a time; the
    /// others stack freely.
    /// </summary>
    public enum ShowUpMessageType
    {
        Normal,
        ItemMax,
        LockDoor,
        Avoid,
        Buff
    }

    /// <summary>
    /// One generated map in the chain and everything placed on it. Each Stage owns its map instance
    /// and object lists, which the placement routines clear and refill.
    /// </summary>
    public class Stage
    {
        public GameObject                                       m_pMap;

        public int                                              m_iId;

        /// <summary>
        /// Set the first time the player leaves this stage forward. After that, m_fBestDistance no
        /// longer changes.
        /// </summary>
        public bool                                             m_isCheck;
        public bool                                             m_isClear;
        /// <summary>
        /// Farthest distance from the entry reached on this stage. The sum over all stages feeds
        /// the BestDistance mission once per second.
        /// </summary>
        public float                                            m_fBestDistance;

        /// <summary>
        /// Ad box placed on this stage, or null. At most one stage of a run gets one.
        /// </summary>
        public ItemObj                                          m_pAdBoxObj;

        public List<Monster>                                    m_pMonsters;
        public List<BoxObj>                                     m_pItemBoxObjs;
        public List<BuffObj>                                    m_pBuffObjs;
        public List<CharacterObj>                               m_pCharacterObjs;
        public List<MissileObj>                                 m_pMissileObjs;

        public PlayScene_MapGenerator                           m_pMapGenerator;

        /// <summary>
        /// Returns the world point just outside the exit edge. The exit axis uses a cell index one
        /// past the grid, or -1, plus half a cell; the other axis uses the middle index. For a 10
        /// by 8 grid of unit cells: Top gives (5, 8.5), Bottom (5, -0.5), Left (-0.5, 4) and Right
        /// (10.5, 4). A direction of None leaves both at 0. Maps sit at x,y 0, so these values are
        /// also world positions.
        /// </summary>
        public void GetEndPos(out float xPos, out float yPos)
        {
            int iX = 0;
            int iY = 0;
            xPos = 0;
            yPos = 0;

            if (m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Top)
            {
                iX = m_pMapGenerator.m_iMapWidthSellSzie / 2;
                iY = m_pMapGenerator.m_iMapHeightSellSize;
                // Only the axis that crosses the edge gets the half-cell shift. The other axis
                // stays on a cell boundary, for example x 5.0 for a width of 10.
                xPos = iX * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x;
                yPos = iY * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;
            }
            else if (m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Bottom)
            {
                iX = m_pMapGenerator.m_iMapWidthSellSzie / 2;
                iY = -1;
                xPos = iX * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x;
                yPos = iY * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;
            }
            else if (m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Left)
            {
                iX = -1;
                iY = m_pMapGenerator.m_iMapHeightSellSize / 2;
                xPos = iX * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                yPos = iY * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y;
            }
            else if (m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Right)
            {
                iX = m_pMapGenerator.m_iMapWidthSellSzie;
                iY = m_pMapGenerator.m_iMapHeightSellSize / 2;
                xPos = iX * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                yPos = iY * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y;
            }
        }

        /// <summary>
        /// Same point rule as GetEndPos, but for the entry edge m_ePrevEdgePos. The first spawn and
        /// NextMap place the player here.
        /// </summary>
        public void GetStartPos(out float xPos, out float yPos)
        {
            int iX = 0;
            int iY = 0;
            xPos = 0;
            yPos = 0;

            if (m_pMapGenerator.m_ePrevEdgePos == PlayScene_MapGenerator.Direction.Top)
            {
                iX = m_pMapGenerator.m_iMapWidthSellSzie / 2;
                iY = m_pMapGenerator.m_iMapHeightSellSize;
                xPos = iX * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x;
                yPos = iY * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;
            }
            else if (m_pMapGenerator.m_ePrevEdgePos == PlayScene_MapGenerator.Direction.Bottom)
            {
                iX = m_pMapGenerator.m_iMapWidthSellSzie / 2;
                iY = -1;
                xPos = iX * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x;
                yPos = iY * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;
            }
            else if (m_pMapGenerator.m_ePrevEdgePos == PlayScene_MapGenerator.Direction.Left)
            {
                iX = -1;
                iY = m_pMapGenerator.m_iMapHeightSellSize / 2;
                xPos = iX * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                yPos = iY * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y;
            }
            else if (m_pMapGenerator.m_ePrevEdgePos == PlayScene_MapGenerator.Direction.Right)
            {
                iX = m_pMapGenerator.m_iMapWidthSellSzie;
                iY = m_pMapGenerator.m_iMapHeightSellSize / 2;
                xPos = iX * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                yPos = iY * m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y;
            }
        }
    }

    /// <summary>
    /// One mission toast: the mission, the seconds left before it shrinks away (set back to 4 on
    /// every update of the same type), and whether the mission was complete when the toast was
    /// made.
    /// </summary>
    public class MissionStateView
    {
        public MissionManager.MissionData m_pMData;
        public float m_fViewTime;
        public bool m_bCompleted;
    }

    /// <summary>
    /// A floating text and its kind. The object itself is what the fade callback removes from
    /// m_lShowUpMessageList, so each message needs its own instance.
    /// </summary>
    public class ShowUpMessage
    {
        public string m_str;
        public ShowUpMessageType m_eType;
    }

    /// <summary>
    /// Creates every collection before Start, so public accessors and the GameStart chain find them
    /// non-null. It also turns on the update switch and arms both warnings.
    /// </summary>
    void Awake()
    {
        m_dGetItemList          = new Dictionary<int, int>();
        m_lGetCharacterList     = new List<CharacterObj>();
        m_lBuffList             = new List<Buff>();

        m_iGetGold              = 0;
        m_iGetExp               = 0;
        m_lKillMonsterList      = new List<int>();

        m_pMissionStateList     = new List<MissionStateView>();
        m_pMissionStateRVList   = new List<MissionStateView>();

        m_pExpAddList           = new List<int>();

        m_lShowUpMessageList    = new List<ShowUpMessage>();

        m_pMSCompleteLabelList  = new List<string>();

        m_dStageMap             = new Dictionary<int, Stage>();

        m_vBlackBackPos         = Vector3.zero;
        m_vSightPos             = Vector3.zero;

        m_isGetAdBox            = false;

        m_isClear               = false;

        m_lGuideCursor          = new List<GameObject>();
        m_lGuideTransList       = new List<LobbyScene_Controller.GuideFocus>();

        m_isUpdate              = true;

        m_isHpWarningAble       = true;
        m_isRpWarningAble       = true;
    }

    public void AddMasterKey()
    {
        ++m_iMasterKeyCount;
        // Refreshes the key icon right after each change.
        MasterKeyCountUpdate();
    }

    public void MinusMasterKey()
    {
        --m_iMasterKeyCount;
        MasterKeyCountUpdate();
    }

    /// <summary>
    /// Reports false only when the count is exactly 0.
    /// </summary>
    public bool IsMasterKey()
    {
        if (m_iMasterKeyCount == 0)
        {
            return false;
        }
        return true;
    }

    public Dictionary<int, int> GetItemList()
    {
        return m_dGetItemList;
    }

    public bool GetClear()
    {
        return m_isClear;
    }

    public void SetClear(bool clear)
    {
        m_isClear = clear;
    }

    /// <summary>
    /// Adds to the run total only; the player's own ruby balance is not touched here.
    /// </summary>
    public void GetRuby(int ruby)
    {
        m_iGetRuby += ruby;
        SetRubyLabel();
    }

    /// <summary>
    /// Also credits the ExploreGetGold mission of the current quest with the same amount.
    /// </summary>
    public void GetGold(int gold)
    {
        m_iGetGold += gold;
        SetGoldLabel();
        
        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.ExploreGetGold, 0, gold, PlayerManager.GetInst().m_iLastQuestId);
    }

    public List<CharacterObj> GetCharacterList()
    {
        return m_lGetCharacterList;
    }

    /// <summary>
    /// Keeps ids unique, so killing several monsters with one id records that id once.
    /// </summary>
    public void KillMonster(int id)
    {
        if (!m_lKillMonsterList.Contains(id))
        {
            m_lKillMonsterList.Add(id);
        }
    }

    /// <summary>
    /// The whole run is built from Start, after Awake has created the collections and serialized
    /// references are set.
    /// </summary>
    void Start()
    {
        GameStart();
    }

    /// <summary>
    /// Toggles pause through Time.timeScale and shows the mission list with its resume button while
    /// paused. Before m_isStart is true the key does nothing here.
    /// </summary>
    public void StopGame()
    {
        if (m_isStart)
        {
            if (Time.timeScale != 0.0f)
            {
                // 미션 맵핑해서 보여주기
                m_pMissionList.gameObject.SetActive(true);
                m_pMissionList.transform.Find("StartBtn").gameObject.SetActive(false);
                m_pMissionList.transform.Find("ResumeBtn").gameObject.SetActive(true);
                // A time scale of 0 also makes deltaTime 0 and stops FixedUpdate. The game timer,
                // pollution ticks and tweens that use scaled time freeze until it is set back to
                // 1.
                Time.timeScale = 0.0f;
            }
            else
            {
                m_pMissionList.gameObject.SetActive(false);
                Time.timeScale = 1.0f;
            }
        }
    }

    public void SetStart(bool start)
    {
        m_isStart = start;
    }

    public bool IsStart()
    {
        return m_isStart;
    }

    /// <summary>
    /// Applies the buffs chosen before the run: ids 1 to 3 become the buff with the same id on the
    /// player, and id 4 adds a master key. MapInit calls it after the player exists and before
    /// InitUI, which refreshes the key icon.
    /// </summary>
    void PrepareBuffCheck()
    {
        for (int i = 0; i < BuffManager.GetInst().m_lSelectPrepareBuffIds.Count; ++i)
        {
            if (BuffManager.GetInst().m_lSelectPrepareBuffIds[i] == 1)
            {
                m_pChar.AddBuff(BuffManager.GetInst().GetBuffData(1), 0);
            }
            else if (BuffManager.GetInst().m_lSelectPrepareBuffIds[i] == 2)
            {
                m_pChar.AddBuff(BuffManager.GetInst().GetBuffData(2), 0);
            }
            else if (BuffManager.GetInst().m_lSelectPrepareBuffIds[i] == 3)
            {
                m_pChar.AddBuff(BuffManager.GetInst().GetBuffData(3), 0);
            }
            //마스터키
            else if (BuffManager.GetInst().m_lSelectPrepareBuffIds[i] == 4)
            {
                // Only the count changes here; InitUI shows the icon afterwards.
                m_iMasterKeyCount++;
            }
        }
    }

    /// <summary>
    /// Calls MissileDestory on every missile recorded for the given stage.
    /// </summary>
    public void AllMissileDestory(Stage stage)
    {
        for (int i = 0; i < stage.m_pMissileObjs.Count; ++i)
        {
            stage.m_pMissileObjs[i].MissileDestory();
        }
    }

    void MasterKeyCountUpdate()
    {
        if (m_iMasterKeyCount >= 1)
        {
            m_pMasterKey.gameObject.SetActive(true);
        }
        else
        {
            m_pMasterKey.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds, for example, the localized map name followed by [2 - 5] while on stage 2 of 5.
    /// </summary>
    void StageNumUpdate()
    {
        m_pStageNum.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_" + MapManager.GetInst().GetNowSelectMap().m_iId) + " [" + m_iNowStage + " - " + m_dStageMap.Count + "]";
    }

    /// <summary>
    /// Walks every stage of the selected map and collects distinct ids. Buff ids come from the box
    /// buff tables; item ids come from the box and monster tables and, when a boss can appear, from
    /// the first and second clear tables. Column 0 of each rate table holds the id.
    /// </summary>
    void ResourcesLoad()
    {
        List<int> itemIdList = new List<int>();
        List<int> buffIdList = new List<int>();

        MapManager.MapData mapData = MapManager.GetInst().GetNowSelectMap();


        for (int i = 0; i < mapData.m_aStageData.Length; ++i)
        {
            //버프
            for (int n = 0; n < StageManager.GetInst().GetStageById(mapData.m_aStageData[i]).m_aBoxBuffSetRate.GetLength(0); ++n)
            {
                // Contains keeps each id once, even when several stages list the same one.
                int buffId = StageManager.GetInst().GetStageById(mapData.m_aStageData[i]).m_aBoxBuffSetRate[n, 0];
                if (!buffIdList.Contains(buffId))
                {
                    buffIdList.Add(buffId);
                }
            }

            //아이템박스
            for (int n = 0; n < StageManager.GetInst().GetStageById(mapData.m_aStageData[i]).m_aBoxItemSetRate.GetLength(0); ++n)
            {
                int itemId = StageManager.GetInst().GetStageById(mapData.m_aStageData[i]).m_aBoxItemSetRate[n, 0];
                if (!itemIdList.Contains(itemId))
                {
                    itemIdList.Add(itemId);
                }
            }
            //몬스터
            for (int n = 0; n < StageManager.GetInst().GetStageById(mapData.m_aStageData[i]).m_aMonsterItemSetRate.GetLength(0); ++n)
            {
                int itemId = StageManager.GetInst().GetStageById(mapData.m_aStageData[i]).m_aMonsterItemSetRate[n, 0];
                if (!itemIdList.Contains(itemId))
                {
                    itemIdList.Add(itemId);
                }
            }

            // The boss clear tables matter only with a non-zero boss rate, because a rate of 0
            // never spawns the boss in MapInit.
            if (mapData.m_iBossRate != 0)
            {
                //보스클리어
                for (int n = 0; n < mapData.m_aFirstClearItemSetRate.GetLength(0); ++n)
                {
                    int itemId = mapData.m_aFirstClearItemSetRate[n, 0];
                    if (!itemIdList.Contains(itemId))
                    {
                        itemIdList.Add(itemId);
                    }
                }
                for (int n = 0; n < mapData.m_aSecondClearItemSetRate.GetLength(0); ++n)
                {
                    int itemId = mapData.m_aSecondClearItemSetRate[n, 0];
                    if (!itemIdList.Contains(itemId))
                    {
                        itemIdList.Add(itemId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the stage chain in one pass, then hands placement to the MapInit coroutine. Timers
    /// and counters are reset here, and the run starts with m_isStart false.
    /// </summary>
    void GameStart()
    {
        ResourcesLoad();

        m_fGameTimer            = 0.0f;
        m_iGetBoxCnt            = 0;
        m_iRescueCnt            = 0;

        SetStart(false);

        MasterKeyCountUpdate();

        //맵 데이터 셋
        for (int i = 0; i < MapManager.GetInst().GetNowSelectMap().m_aStageData.Length; ++i)
        {
            // Looks up the theme of this stage id. The first match instantiates that theme's map
            // prefab, and the break at the end stops the search.
            for (int n = 0; n < MapManager.GetInst().m_lThemaDataList.Count; ++n)
            {
                if (StageManager.GetInst().GetStageById(MapManager.GetInst().GetNowSelectMap().m_aStageData[i]).m_iThemaId == MapManager.GetInst().m_lThemaDataList[n].m_iId)
                {
                    Stage stage = new Stage();

                    UnityEngine.Object resObj = ResourcesManager.GetInst().GetMapResources(MapManager.GetInst().m_lThemaDataList[n].m_strName);

                    // Every map is created at (0, 0, 10), so all of them overlap in space. This is
                    // why only one map may be active at any time.
                    stage.m_pMap                = Instantiate(resObj, new Vector3(0, 0, 10), Quaternion.identity) as GameObject;
                    stage.m_pAdBoxObj           = null;
                    stage.m_pItemBoxObjs        = new List<BoxObj>();
                    stage.m_pBuffObjs           = new List<BuffObj>();
                    stage.m_pMonsters           = new List<Monster>();
                    stage.m_pCharacterObjs      = new List<CharacterObj>();
                    stage.m_pMissileObjs        = new List<MissileObj>();
                    stage.m_pMapGenerator       = stage.m_pMap.GetComponent<PlayScene_MapGenerator>();

                    PlayScene_MapGenerator.Direction prevPos;

                    // The first stage enters from a random side. Later stages enter from the side
                    // opposite the previous stage's exit, so leaving through Top arrives at the
                    // next map's Bottom. m_dStageMap[i] is the previous stage because keys are
                    // 1-based while i is 0-based.
                    if (i + 1 == 1)
                    {
                        prevPos = (PlayScene_MapGenerator.Direction)UnityEngine.Random.Range(0, 4);
                    }
                    else
                    {
                        if (m_dStageMap[i].m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Top)
                        {
                            prevPos = PlayScene_MapGenerator.Direction.Bottom;
                        }
                        else if (m_dStageMap[i].m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Bottom)
                        {
                            prevPos = PlayScene_MapGenerator.Direction.Top;
                        }
                        else if (m_dStageMap[i].m_pMapGenerator.m_eNextEdgePos == PlayScene_MapGenerator.Direction.Left)
                        {
                            prevPos = PlayScene_MapGenerator.Direction.Right;
                        }
                        else
                        {
                            prevPos = PlayScene_MapGenerator.Direction.Left;
                        }
                    }

                    // The exit must differ from the entry. In the tutorial it stays None, so
                    // GetEndPos of that stage returns (0, 0).
                    PlayScene_MapGenerator.Direction nextPos = PlayScene_MapGenerator.Direction.None;

                    bool isAble = true;
                    if (TutorialManager.Instance.isEnable)
                    {
                        isAble = false;
                    }

                    if (isAble)
                    {
                        while (true)
                        {
                            // Draws again until the side differs from the entry; with four sides
                            // each draw succeeds 3 times in 4.
                            nextPos = (PlayScene_MapGenerator.Direction)UnityEngine.Random.Range(0, 4);

                            if (prevPos != nextPos)
                            {
                                break;
                            }
                        }
                    }

                    

                    // The edge directions must be set before Init, which receives the stage data,
                    // the 1-based stage number and true.
                    stage.m_pMapGenerator.m_ePrevEdgePos = prevPos;
                    stage.m_pMapGenerator.m_eNextEdgePos = nextPos;

                    stage.m_isClear                     = false;
                    stage.m_isCheck                     = false;
                    stage.m_fBestDistance               = 0.0f;

                    stage.m_iId                         = MapManager.GetInst().GetNowSelectMap().m_aStageData[i];

                    stage.m_pMapGenerator.Init(StageManager.GetInst().GetStageById(stage.m_iId), i + 1, true);

                    m_dStageMap.Add(i + 1, stage);
                    break;
                }
            }
        }


        // The map prefab caches are emptied once every stage has its own instance.
        ResourcesManager.GetInst().GetMapMap().Clear();
        ResourcesManager.GetInst().GetMapPieceMap().Clear();

        // m_pNowStage is set before MapInit starts because FixedUpdate reads its monster list
        // every step. m_pChar stays null until MapInit spawns the player, and FixedUpdate checks
        // for that.
        m_iNowStage         = 1;
        m_pNowStage         = m_dStageMap[m_iNowStage];

        StartCoroutine(MapInit());
        SoundManager.Instance.Play("explore", 0, true);
    }

    /// <summary>
    /// Yields to the end of the frame, then places content stage by stage, preloads what the placed
    /// monsters and the bot fire, spawns the player on stage 1 and builds the UI. It ends by
    /// starting the tutorial or, on a first exploration, attaching bobbing cursors to every box and
    /// citizen.
    /// </summary>
    IEnumerator MapInit()
    {
        yield return new WaitForEndOfFrame();
        // All maps are switched off first, so that during placement only the map being filled has
        // active colliders for the overlap tests.
        foreach (KeyValuePair<int, Stage> iter in m_dStageMap)
        {
            iter.Value.m_pMap.SetActive(false);
        }

        int                 iPollutionMonsterCnt    = 0;

        List<string>        lMissileList            = new List<string>();
        List<string>        lExplosionList          = new List<string>();

        // Pooled objects left from before are released before new pools load further down.
        ObjPoolManager.GetInst().UnLoadObj();

        // 광고 박스를 넣을 스테이지
        int adBoxStage = 0;

        // m_iAdBoxRate is a percent: Range(1, 101) yields 1..100, so a rate of 30 passes 30 times
        // in 100. The stage is drawn from 1 to Count - 1 because the int Range leaves out its
        // maximum, so the last stage never gets the ad box.
        if (MapManager.GetInst().GetNowSelectMap().m_iAdBoxRate >= UnityEngine.Random.Range(1, 101))
        {
            adBoxStage = UnityEngine.Random.Range(1, m_dStageMap.Count);
        }

        foreach (KeyValuePair<int, Stage> iter in m_dStageMap)
        {
            // Turning on one map at a time keeps the overlap checks in the placement routines
            // limited to this stage's objects.
            iter.Value.m_pMap.SetActive(true);

            // The ad box is placed only if an ad is ready at this moment; otherwise the chosen
            // stage simply gets none.
            if (iter.Key == adBoxStage && adBoxStage != 0 && AdManager.Instance.IsReady())
            {
                RandomsituateAdBox(iter.Value, StageManager.GetInst().GetStageById(iter.Value.m_iId));
            }

            // Order matters. Buffs, item boxes, buff boxes, monsters and citizens are placed in
            // this order after the ad box, and each later overlap test sees the colliders of
            // everything placed before it.
            RandomSituateBuff(iter.Value, StageManager.GetInst().GetStageById(iter.Value.m_iId));
            RandomSituateItemBox(iter.Value, StageManager.GetInst().GetStageById(iter.Value.m_iId));
            RandomSituateBuffBox(iter.Value, StageManager.GetInst().GetStageById(iter.Value.m_iId));
            RandomSituateMonster(iter.Value, StageManager.GetInst().GetStageById(iter.Value.m_iId));
            RandomSituateCharacter(iter.Value, StageManager.GetInst().GetStageById(iter.Value.m_iId));

            // The boss appears only on the last stage. Range(1.0f, 100.0f) is a float draw, so a
            // rate of 0 never passes and a rate of 100 always does.
            if (iter.Key == m_dStageMap.Count && MapManager.GetInst().GetNowSelectMap().m_iBossRate >= UnityEngine.Random.Range(1.0f, 100.0f))
            {
                RandomSituateBossMonster(iter.Value, MapManager.GetInst().GetNowSelectMap().m_iBossId);
            }

            m_iBoxTotalCnt      += StageManager.GetInst().GetStageById(iter.Value.m_iId).m_iItemBoxCnt;

            // Counts monsters that leave pollution as they move, to size the liquid pool. It also
            // collects the missile and explosion resource names of every monster whose standby or
            // detection action is one of the fire actions, with no duplicates.
            for (int i = 0; i < iter.Value.m_pMonsters.Count; ++i)
            {
                if (iter.Value.m_pMonsters[i].m_isPollutionMove)
                {
                    ++iPollutionMonsterCnt;
                }

                if (iter.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.RandomFire || iter.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.TargetFire ||
                    iter.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.LeftFire || iter.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.RightFire ||
                    iter.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.BottomFire || iter.Value.m_pMonsters[i].m_eDetectionAfterAction == Monster.Action.TopFire ||
                    iter.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.RandomFire || iter.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.TargetFire ||
                    iter.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.LeftFire || iter.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.RightFire ||
                    iter.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.BottomFire || iter.Value.m_pMonsters[i].m_eStandByAction == Monster.Action.TopFire)
                {
                    int missileId       = MonsterManager.GetInst().GetMonsterData(iter.Value.m_pMonsters[i].GetId()).m_iLongAttackMissileId;
                    
                    if (!lMissileList.Contains(MissileManager.GetInst().GetMissileData(missileId).m_strResName))
                    {
                        lMissileList.Add(MissileManager.GetInst().GetMissileData(missileId).m_strResName);
                    }

                    if (!lExplosionList.Contains(MissileManager.GetInst().GetMissileData(missileId).m_iExplosionId.ToString()))
                    {
                        lExplosionList.Add(MissileManager.GetInst().GetMissileData(missileId).m_iExplosionId.ToString());
                    }
                }
            }

            // Turned off again, so the next stage's placement does not hit this stage's colliders.
            iter.Value.m_pMap.SetActive(false);
        }

        ResourcesManager.GetInst().GetBoxMap().Clear();
        ResourcesManager.GetInst().GetMonsterMap().Clear();
        ResourcesManager.GetInst().GetCharacterMap().Clear();
        ResourcesManager.GetInst().GetEtcResources("LevelUpEft");
        // Ten pooled pollution liquid objects per pollution-moving monster across all stages; 3
        // such monsters give a pool of 30.
        ObjPoolManager.GetInst().LoadPollutionLiquidPool(iPollutionMonsterCnt * 10);

        // Equip slot 4 holds the bot item. Its missile and explosion are preloaded like the
        // monsters' ones.
        if (PlayerManager.GetInst().m_pSelectCharacter.GetEquipItemData(4) != null)
        {
            int missileId = ItemManager.GetInst().GetBotItemDataByItemId(PlayerManager.GetInst().m_pSelectCharacter.GetEquipItemData(4).m_iId).m_iMissileId;

            if (!lMissileList.Contains(MissileManager.GetInst().GetMissileData(missileId).m_strResName))
            {
                lMissileList.Add(MissileManager.GetInst().GetMissileData(missileId).m_strResName);
            }

            if (!lExplosionList.Contains(MissileManager.GetInst().GetMissileData(missileId).m_iExplosionId.ToString()))
            {
                lExplosionList.Add(MissileManager.GetInst().GetMissileData(missileId).m_iExplosionId.ToString());
            }
        }

        for (int i = 0; i < lMissileList.Count; ++i)
        {
            ResourcesManager.GetInst().GetMissileResources(lMissileList[i]);
        }

        for (int i = 0; i < lExplosionList.Count; ++i)
        {
            ResourcesManager.GetInst().GetExplosionResources(lExplosionList[i]);
        }

        // Only the current stage stays active for play.
        foreach (KeyValuePair<int, Stage> iter in m_dStageMap)
        {
            if (iter.Key == m_iNowStage)
            {
                iter.Value.m_pMap.SetActive(true);
            }
            else
            {
                iter.Value.m_pMap.SetActive(false);
            }
        }

        // The player is spawned only once placement is done. PrepareBuffCheck needs m_pChar, and
        // InitUI reads the player's HP, shield and exp.
        RandomSituateMyCharacter(m_pNowStage);
        PrepareBuffCheck();
        m_pCamera1.SetTarget(m_pChar.transform);

        // A first exploration means 0 exp and HP equal to the computed maximum.
        m_isFirstExplore = (m_pChar.m_pCharacterOwn.GetExp() == 0) && (m_pChar.m_pCharacterOwn.m_iHp == CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn));

        InitUI();

        // The tutorial takes priority. Otherwise beginners with the FirstExplore preference at 0
        // get cursors on every box, buff box included, and every citizen of every stage.
        if (TutorialManager.Instance.isEnable)
        {
            m_pTutorialPanel.SetActive(true);
            TutorialManager.Instance.NextStep();
        }
        else if (PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
        {
            foreach (KeyValuePair<int, Stage> iter in m_dStageMap)
            {
                for (int i = 0; i < iter.Value.m_pItemBoxObjs.Count; ++i)
                {
                    // The cursor is parented to the box and given its layer so it renders with it.
                    // Its TweenPosition bobs between its start and 0.2 units above.
                    GameObject cursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteCursor"))as GameObject;
                    cursor.transform.parent = iter.Value.m_pItemBoxObjs[i].transform;
                    cursor.transform.localPosition = new Vector3(0f, 0.8f, -0.7f);
                    cursor.layer = iter.Value.m_pItemBoxObjs[i].gameObject.layer;
                    cursor.GetComponent<TweenPosition>().from = cursor.transform.localPosition;

                    Vector3 temp = cursor.transform.localPosition;
                    temp.y += 0.2f;
                    cursor.GetComponent<TweenPosition>().to = temp;
                    m_lGuideCursor.Add(cursor);
                }

                for (int i = 0; i < iter.Value.m_pCharacterObjs.Count; ++i)
                {
                    GameObject cursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteCursor")) as GameObject;
                    cursor.transform.parent = iter.Value.m_pCharacterObjs[i].transform;
                    cursor.transform.localPosition = new Vector3(0f, 0.8f, -0.7f);
                    cursor.layer = iter.Value.m_pCharacterObjs[i].gameObject.layer;
                    cursor.GetComponent<TweenPosition>().from = cursor.transform.localPosition;

                    Vector3 temp = cursor.transform.localPosition;
                    temp.y += 0.2f;
                    cursor.GetComponent<TweenPosition>().to = temp;
                    m_lGuideCursor.Add(cursor);
                }
            }
        }
    }

    /// <summary>
    /// Shows the joystick hint for 2 seconds. InitUI picks which hint object to use so it matches
    /// the UI side.
    /// </summary>
    IEnumerator FirstJoyStickGuide()
    {
        m_pJoyStickGuide.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        m_pJoyStickGuide.SetActive(false);
    }

    /// <summary>
    /// Lays out the explore info panel for one of two sides from the InGameUI preference. The
    /// default value 1 puts it at x -230 with left-pivoted labels; any other value mirrors it to x
    /// 230, flips the background and pivots the labels right. Every bar and label is then filled
    /// from the current state.
    /// </summary>
    void InitUI()
    {
        m_pJoyStick.transform.Find("JoyStick/RightMove").gameObject.SetActive(false);
        m_pJoyStick.transform.Find("JoyStick/LeftMove").gameObject.SetActive(false);
        if (PlayerPrefs.GetInt("InGameUI", 1) == 1)
        {
            // The joystick hint follows the side as well: RightMove for the default layout and
            // LeftMove otherwise. Both start hidden.
            m_pJoyStickGuide = m_pJoyStick.transform.Find("JoyStick/RightMove").gameObject;
            m_pInGamePanel.transform.Find("ExploreInfo").localPosition = new Vector3(-230.0f, 0.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/InfoGrid").localPosition     = new Vector3(-110.0f, -530.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowPollution").localPosition = new Vector3(60.0f, -420.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowItemCount").localPosition = new Vector3(-45.0f, -420.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster").localPosition   = new Vector3(-110.0f, -230.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").localPosition = new Vector3(55.0f, -2.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold").localPosition      = new Vector3(-110.0f, -280.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").localPosition = new Vector3(55.0f, -2.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby").localPosition      = new Vector3(-110.0f, -330.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Left;
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").localPosition = new Vector3(55.0f, -2.0f, 0.0f);
        }
        else
        {
            m_pJoyStickGuide = m_pJoyStick.transform.Find("JoyStick/LeftMove").gameObject;
            m_pInGamePanel.transform.Find("ExploreInfo").localPosition = new Vector3(230.0f, 0.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/BackGround").Rotate(new Vector3(0.0f, 180.0f, 0.0f));
            m_pInGamePanel.transform.Find("ExploreInfo/InfoGrid").localPosition     = new Vector3(-75.0f, -530.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowPollution").localPosition = new Vector3(-55.0f, -420.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowItemCount").localPosition = new Vector3(45.0f, -420.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster").localPosition   = new Vector3(80.0f, -230.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Right;
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").localPosition = new Vector3(-5.0f, -2.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold").localPosition      = new Vector3(80.0f, -280.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Right;
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").localPosition = new Vector3(-5.0f, -2.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby").localPosition      = new Vector3(80.0f, -330.0f, 0.0f);
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").GetComponent<UILabel>().pivot = UIWidget.Pivot.Right;
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").localPosition = new Vector3(-5.0f, -2.0f, 0.0f);
        }
        // Stays hidden until FirstJoyStickGuide shows it.
        m_pJoyStickGuide.SetActive(false);

        SetHpBar();
        SetShieldBar();
        UpdateCurrentExpBar();
        SetMissionList();
        SetPollutionLabel();
        SetGoldLabel();
        SetRubyLabel();
        SetMonsterLabel();
        SetItemCntLabel();
        ClearExploreInfo();
        MasterKeyCountUpdate();
        StageNumUpdate();

        m_pFirstNavigator.SetActive(false);
        m_pHpWarning.SetActive(false);
    }

    /// <summary>
    /// Shows progress inside the current level. The previous level's m_iNextExp is the floor (0
    /// when there is no data for it) and the current level's m_iNextExp is the ceiling. With floor
    /// 100, ceiling 250 and 175 exp, the bar is 0.5 and the label reads 75 / 150. At max level both
    /// labels read MAX.
    /// </summary>
    void UpdateCurrentExpBar()
    {
        int iCurLevel                                                           = CharacterManager.GetInst().GetCitizenLevelByExp(
                                                                                        m_pChar.m_pCharacterOwn.GetExp());
        int iPrevExp                                                            = CharacterManager.GetInst().GetCitizenLevelData(iCurLevel - 1) == null ? 0 : 
                                                                                        CharacterManager.GetInst().GetCitizenLevelData(iCurLevel - 1).m_iNextExp;
        float fValue                                                            = (float)(m_pChar.m_pCharacterOwn.GetExp() - iPrevExp) / 
                                                                                        (float)(CharacterManager.GetInst().GetCitizenLevelData(iCurLevel).m_iNextExp - iPrevExp);

        if (CharacterManager.GetInst().IsMaxLevel(m_pChar.m_pCharacterOwn.GetExp()))
        {
            m_pExpBar.transform.GetChild(0).GetComponent<UILabel>().text        = "MAX";
            m_pExpBar.transform.Find("ExpLabel").GetComponent<UILabel>().text   = "MAX";
        }
        else
        {
            m_pExpBar.transform.GetChild(0).GetComponent<UILabel>().text        = iCurLevel.ToString();
            m_pExpBar.transform.Find("ExpLabel").GetComponent<UILabel>().text   = (m_pChar.m_pCharacterOwn.GetExp() -
                                                                                    iPrevExp) + " / " +
                                                                                    (CharacterManager.GetInst().GetCitizenLevelData(iCurLevel).m_iNextExp - iPrevExp);
        }
        
        m_pExpBar.value                                                         = fValue;
    }

    /// <summary>
    /// Animates one queued gain at a time. It applies the exp to the character, tweens the bar
    /// toward the fill measured against the old level (capped at 1), and in the completion callback
    /// runs the level-up effects and clears m_bExpAning for the next entry. Update calls it every
    /// frame while m_isUpdate is true.
    /// </summary>
    void UpdateExpAddEffect()
    {
        if (m_pExpAddList.Count > 0 && !m_bExpAning)
        {
            int iAddExp                                 = m_pExpAddList[0];
            m_pExpAddList.RemoveAt(0);

            m_bExpAning                                 = true;

            int iOldLevel                               = CharacterManager.GetInst().GetCitizenLevelByExp(m_pChar.m_pCharacterOwn.GetExp());
            // The exp is stored before the tween starts, so the saved value is already final even
            // if the animation never completes.
            m_pChar.m_pCharacterOwn.SetExp(m_pChar.m_pCharacterOwn.GetExp() + iAddExp);
            int iCurLevel                               = CharacterManager.GetInst().GetCitizenLevelByExp(m_pChar.m_pCharacterOwn.GetExp());

            // At max level the exp is pinned to that level's m_iNextExp, so it does not keep
            // growing past the cap.
            if (CharacterManager.GetInst().IsMaxLevel(m_pChar.m_pCharacterOwn.GetExp()))
            {
                m_pChar.m_pCharacterOwn.SetExp(
                    CharacterManager.GetInst().GetCitizenLevelData(iCurLevel).m_iNextExp);
            }

            int iPrevExp = CharacterManager.GetInst().GetCitizenLevelData(iOldLevel - 1) == null ? 0 : 
                           CharacterManager.GetInst().GetCitizenLevelData(iOldLevel - 1).m_iNextExp;
            float fValue = (float)(m_pChar.m_pCharacterOwn.GetExp() - iPrevExp) / 
                           (float)(CharacterManager.GetInst().GetCitizenLevelData(iOldLevel).m_iNextExp - iPrevExp);

            // Capping at 1 makes a level-up first fill the bar completely before the callback
            // restarts it.
            fValue = Mathf.Min(1.0f, fValue);
            
            Sequence pSeq = DOTween.Sequence();
            float fDuration;

            // A level-up uses a quicker 0.15 s fill because a second 0.15 s tween follows in the
            // callback. A gain within the same level takes 0.3 s.
            if (iCurLevel > iOldLevel)
            {
                fDuration = 0.15f;
            }
            else
            {
                fDuration = 0.3f;
            }

            pSeq.Append(DOTween.To(() => m_pExpBar.value, x => m_pExpBar.value = x, fValue, fDuration).SetEase(Ease.OutQuad));
            pSeq.AppendCallback(() =>
            {
                int iOldLevelExp = CharacterManager.GetInst().GetCitizenLevelData(iOldLevel - 1) == null ? 0 : 
                                    CharacterManager.GetInst().GetCitizenLevelData(iOldLevel - 1).m_iNextExp;

                // Reaching max level and an ordinary level-up both refill HP and RP to the new
                // maxima, refresh both bars, play the effect, and credit the TotalCitizenLvUp
                // mission and the level-up desire. The max-level case reports iCurLevel + 1 to
                // analytics.
                if (CharacterManager.GetInst().IsMaxLevel(m_pChar.m_pCharacterOwn.GetExp()))
                {
                    m_pChar.SetMaxHp(CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetHp(CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetMaxRp(CharacterManager.GetInst().GetMaxRp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetRp(CharacterManager.GetInst().GetMaxRp(m_pChar.m_pCharacterOwn));
                    SetHpBar();
                    SetShieldBar();

                    LevelUpEffect();

                    AnalyticsManager.GetInst().CharacterLevelUp(iCurLevel + 1);

                    MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.TotalCitizenLvUp, 0, 1, 0);
                    m_pChar.m_pCharacterOwn.IncreaseDesireCondition(CharacterManager.DesireType.eLevelUp);
                }
                else if (iCurLevel > iOldLevel)
                {
                    // After a level-up the bar restarts at 0 and tweens to the share of the new
                    // level already earned. With an old ceiling of 250, a new ceiling of 400 and
                    // 310 exp, it goes to (310 - 250) / (400 - 250) = 0.4.
                    iOldLevelExp                        = CharacterManager.GetInst().GetCitizenLevelData(iCurLevel - 1) == null ? 0 :
                                                                CharacterManager.GetInst().GetCitizenLevelData(iCurLevel - 1).m_iNextExp;
                    m_pExpBar.value                     = 0;
                    float fPercent              = (float)(m_pChar.m_pCharacterOwn.GetExp() - CharacterManager.GetInst().GetCitizenLevelData(iOldLevel).m_iNextExp) /
                                                    (float)(CharacterManager.GetInst().GetCitizenLevelData(iCurLevel).m_iNextExp - CharacterManager.GetInst().GetCitizenLevelData(iOldLevel).m_iNextExp);
                    DOTween.To(() => m_pExpBar.value, x => m_pExpBar.value = x, fPercent , 0.15f).SetEase(Ease.OutQuad);

                    SoundManager.Instance.PlayShot("uw_snd_levelup");

                    m_pChar.SetMaxHp(CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetHp(CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetMaxRp(CharacterManager.GetInst().GetMaxRp(m_pChar.m_pCharacterOwn));
                    m_pChar.SetRp(CharacterManager.GetInst().GetMaxRp(m_pChar.m_pCharacterOwn));
                    SetHpBar();
                    SetShieldBar();

                    LevelUpEffect();

                    AnalyticsManager.GetInst().CharacterLevelUp(iCurLevel);

                    MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.TotalCitizenLvUp, 0, 1, 0);
                    m_pChar.m_pCharacterOwn.IncreaseDesireCondition(CharacterManager.DesireType.eLevelUp);
                }

                if (CharacterManager.GetInst().IsMaxLevel(m_pChar.m_pCharacterOwn.GetExp()))
                {
                    m_pExpBar.transform.GetChild(0).GetComponent<UILabel>().text    = "MAX";
                    m_pExpBar.transform.Find("ExpLabel").GetComponent<UILabel>().text   = "MAX";
                }
                else
                {
                    m_pExpBar.transform.GetChild(0).GetComponent<UILabel>().text = iCurLevel.ToString();
                    m_pExpBar.transform.Find("ExpLabel").GetComponent<UILabel>().text = (m_pChar.m_pCharacterOwn.GetExp() -
                                                                                        iOldLevelExp) + " / " +
                                                                                        (CharacterManager.GetInst().GetCitizenLevelData(iCurLevel).m_iNextExp - iOldLevelExp);
                }

                m_bExpAning                     = false;

                // Each sequence kills itself after running its callback.
                pSeq.Kill(false);
            });

            pSeq.Play();
        }
    }

    /// <summary>
    /// Ignored at max level. Otherwise it shows a yellow EXP +n with a dark outline 1.2 units above
    /// the player, adds n to the run total m_iGetExp and queues n for the bar animation.
    /// </summary>
    public void AddExpBar(int iAddExp)
    {
        if (!CharacterManager.GetInst().IsMaxLevel(m_pChar.m_pCharacterOwn.GetExp()))
        {
            ShowUpMessage pShowUpMessage                = new ShowUpMessage();
            pShowUpMessage.m_str                        = "EXP +" + iAddExp;
            pShowUpMessage.m_eType                      = ShowUpMessageType.Normal;

            ShowUpStringEffect(m_pChar.transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1.0f), pShowUpMessage, new Color(1.0f, 0.929f, 0.0f), new Color(0.157f, 0.157f, 0.0f));

            m_iGetExp                                   += iAddExp;
            m_pExpAddList.Add(iAddExp);
        }
    }

    /// <summary>
    /// Blocks a new ItemMax or LockDoor message while one of the same kind is still on screen.
    /// Other kinds always pass.
    /// </summary>
    bool ShowUpMessageCheck(ShowUpMessageType type)
    {
        bool isAble             = true;

        if (type == ShowUpMessageType.ItemMax || type == ShowUpMessageType.LockDoor)
        {
            for (int i = 0; i < m_lShowUpMessageList.Count; ++i)
            {
                if (m_lShowUpMessageList[i].m_eType == type)
                {
                    isAble  = false;
                    break;
                }
            }
        }

        return isAble;
    }

    /// <summary>
    /// Spawns a floating text under trans. It drifts 0.5 units in one of four tilted directions
    /// over 1 s, fades text and outline over 0.5 s, and is then destroyed and removed from
    /// m_lShowUpMessageList. A blocked ItemMax or LockDoor message is dropped without any effect.
    /// </summary>
    public void ShowUpStringEffect(Transform trans, Vector2 localPos, Vector3 localScale, ShowUpMessage message, Color textColor, Color outlineColor)
    {
        if (ShowUpMessageCheck(message.m_eType))
        {
            m_lShowUpMessageList.Add(message);

            GameObject pShowUpMessage           = Instantiate(m_pTextMesh);
            int iRandIndex                      = 0;

            // The slot last used on this Character or Monster is taken out of the choices, so two
            // messages in a row never go the same way. Any other transform reads slot 0, which
            // removes nothing.
            if (trans.gameObject.GetComponent<Character>() != null)
            {
                iRandIndex                      = trans.gameObject.GetComponent<Character>().m_iNowShowUpMessageIndex;
            }
            else if (trans.gameObject.GetComponent<Monster>() != null)
            {
                iRandIndex                      = trans.gameObject.GetComponent<Monster>().m_iNowShowUpMessageIndex;
            }

            List<int> pRandList                 = new List<int>();

            pRandList.Add(1);
            pRandList.Add(2);
            pRandList.Add(3);
            pRandList.Add(4);

            for (int i = 0; i < pRandList.Count; ++i)
            {
                if (pRandList[i] == iRandIndex)
                {
                    pRandList.RemoveAt(i);
                    break;
                }
            }

            pShowUpMessage.transform.localScale         = localScale;

            // Parented to the target and given its layer, along with every child, so the text
            // follows the unit and renders on the same camera layer.
            pShowUpMessage.transform.parent             = trans;
            pShowUpMessage.transform.localPosition      = localPos;
            pShowUpMessage.layer                        = trans.gameObject.layer;
            pShowUpMessage.GetComponent<TextMesh>().text = message.m_str;
            pShowUpMessage.GetComponent<TextMeshOutLine>().Init();
            pShowUpMessage.GetComponent<TextMeshOutLine>().SetTextColor(textColor);
            pShowUpMessage.GetComponent<TextMeshOutLine>().SetOutLineColor(outlineColor);
            for (int i = 0; i < pShowUpMessage.transform.childCount; ++i)
            {
                pShowUpMessage.transform.GetChild(i).gameObject.layer   = trans.gameObject.layer;
            }

            Sequence pSeq                       = DOTween.Sequence();
            // The chosen slot is stored back on the unit for the next message to avoid.
            iRandIndex                          = pRandList[UnityEngine.Random.Range(0, pRandList.Count)];

            if (trans.gameObject.GetComponent<Character>() != null)
            {
                trans.gameObject.GetComponent<Character>().m_iNowShowUpMessageIndex = iRandIndex;
            }
            else if (trans.gameObject.GetComponent<Monster>() != null)
            {
                trans.gameObject.GetComponent<Monster>().m_iNowShowUpMessageIndex   = iRandIndex;
            }

            Vector3 pTargetLocalPos             = Vector3.zero;
            // Each slot turns Vector2.up around z. Slots 1 and 2 lean right by 60 and 20 degrees,
            // and slots 3 and 4 lean left by 20 and 60 degrees.
            if (iRandIndex == 1)
            {
                pTargetLocalPos                 = pShowUpMessage.transform.localPosition + Quaternion.Euler(0, 0, -60) * Vector2.up * 0.5f;
            }
            else if (iRandIndex == 2)
            {
                pTargetLocalPos                 = pShowUpMessage.transform.localPosition + Quaternion.Euler(0, 0, -20) * Vector2.up * 0.5f;
            }
            else if (iRandIndex == 3)
            {
                pTargetLocalPos                 = pShowUpMessage.transform.localPosition + Quaternion.Euler(0, 0, 20) * Vector2.up * 0.5f;
            }
            else if (iRandIndex == 4)
            {
                pTargetLocalPos                 = pShowUpMessage.transform.localPosition + Quaternion.Euler(0, 0, 60) * Vector2.up * 0.5f;
            }

            pTargetLocalPos.z                   = 0.1f;

            pSeq.Append(pShowUpMessage.transform.DOLocalMove(pTargetLocalPos, 1.0f).SetEase(Ease.OutQuad));

            // The alpha is tweened through a local float because the outline component takes whole
            // colors. Each step writes the faded alpha into copies of the starting text and
            // outline colors.
            float fValue                        = 1.0f;
            Color pTextColor                    = pShowUpMessage.GetComponent<TextMeshOutLine>().GetTextColor();
            Color pOutTextColor                 = pShowUpMessage.GetComponent<TextMeshOutLine>().GetOutTextColor();

            pSeq.Append(DOTween.To(() => fValue, x => {
                fValue                          = x;
                pTextColor.a                    = fValue;
                pOutTextColor.a                 = fValue;
                pShowUpMessage.GetComponent<TextMeshOutLine>().SetTextColor(pTextColor);
                pShowUpMessage.GetComponent<TextMeshOutLine>().SetOutLineColor(pOutTextColor);
            }, 0.0f, 0.5f).SetEase(Ease.Linear));
            pSeq.AppendCallback(() =>
            {
                Destroy(pShowUpMessage);
                m_lShowUpMessageList.Remove(message);
                pSeq.Kill(false);
            });

            pSeq.Play();
        }
    }

    /// <summary>
    /// Pops the level number from double size back to 1 over 0.5 s. A level-up effect floats above
    /// the player: it sways between local x 0.4 and 0.8 on an endless yoyo while rising to y 1.5
    /// over 2 s, then shrinks to 0 in 0.5 s and is destroyed.
    /// </summary>
    void LevelUpEffect()
    {
        m_pExpBar.transform.GetChild(0).localScale = Vector3.one * 2.0f;
        m_pExpBar.transform.GetChild(0).DOScale(1.0f, 0.5f).SetEase(Ease.InQuad);

        GameObject pLevelUpEft          = Instantiate(ResourcesManager.GetInst().GetEtcResources("LevelUpEft")) as GameObject;
        pLevelUpEft.transform.parent    = m_pChar.transform;
        pLevelUpEft.transform.localPosition = new Vector3(0.4f, 1.0f, 0.0f);

        Sequence pSeq                   = DOTween.Sequence();
        pLevelUpEft.transform.DOLocalMoveX(0.8f, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        pSeq.Append(pLevelUpEft.transform.DOLocalMoveY(1.5f, 2.0f).SetEase(Ease.Linear));
        pSeq.Append(pLevelUpEft.transform.DOScale(0.0f, 0.5f).SetEase(Ease.OutQuad));
        pSeq.AppendCallback(() =>
        {
            Destroy(pLevelUpEft);
            pSeq.Kill(false);
        });

        pSeq.Play();
    }

    /// <summary>
    /// The fill is RP divided by max RP. The label truncates both values to ints, so 37.8 of 100
    /// reads 37 / 100.
    /// </summary>
    public void SetShieldBar()
    {
        m_pShieldBar.value                                                  = m_pChar.GetRp() / m_pChar.GetMaxRp();
        m_pShieldBar.transform.GetChild(0).GetComponent<UILabel>().text     = ((int)m_pChar.GetRp()) + " / " + ((int)m_pChar.GetMaxRp());
    }

    /// <summary>
    /// Same rule as the shield bar, applied to HP and max HP.
    /// </summary>
    public void SetHpBar()
    {
        m_pHpBar.value                                                      = m_pChar.GetHp() / m_pChar.GetMaxHp();
        m_pHpBar.transform.GetChild(0).GetComponent<UILabel>().text         = ((int)m_pChar.GetHp()) + " / " + ((int)m_pChar.GetMaxHp());
    }

    /// <summary>
    /// Shows pollution damage per second on the current stage after PollutionStimulant buffs: the
    /// damage divided by the tick time, reduced by the summed buff percent clamped to 0..100.
    /// Damage 10 every 2 s with buffs totalling 30 shows 3.5; a cleared stage shows 0.
    /// </summary>
    public void SetPollutionLabel()
    {
        StageManager.StageData exploreData                  = StageManager.GetInst().GetStageById(m_pNowStage.m_iId);

        List<Buff> buffs                                    = m_pChar.GetBuffList(BuffManager.Type.PollutionStimulant);
        float _value                                        = 0;

        for (int i = 0; i < buffs.Count; ++i)
        {
            _value                                          += buffs[i].m_fValue;
        }

        float value                                         = 0.0f;
        if (m_pNowStage.m_isClear)
        {
            value                                           = 0;
        }
        else
        {
            value                                           = 1.0f / exploreData.m_fSufferDamageTime * (exploreData.m_fSufferDamage - 
                                                                                                        exploreData.m_fSufferDamage * Mathf.Clamp01(_value / 100.0f));
        }
        
        m_pInGamePanel.transform.Find("ExploreInfo/NowPollution").GetComponent<UILabel>().text = (value).ToString();
    }

    /// <summary>
    /// Shows the total quantity over the carry cap, for example 7 / 10. The switch to MAX depends
    /// on the number of distinct item ids, because m_dGetItemList.Count counts keys, not quantity.
    /// </summary>
    public void SetItemCntLabel()
    {
        int _value = 0;

        foreach (KeyValuePair<int, int> iter in GetItemList())
        {
            _value += iter.Value;
        }

        if (m_dGetItemList.Count < CharacterManager.GetInst().GetItemMaxCount(m_pChar.m_pCharacterOwn))
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowItemCount").GetComponent<UILabel>().text = (_value).ToString() + " / " + CharacterManager.GetInst().GetItemMaxCount(m_pChar.m_pCharacterOwn);
        }
        else
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowItemCount").GetComponent<UILabel>().text = "MAX";
        }
    }

    /// <summary>
    /// Puts the colon on the icon side: ": 120" in the default layout and "120 :" in the mirrored
    /// one. The ruby and monster labels follow the same rule.
    /// </summary>
    public void SetGoldLabel()
    {
        if (PlayerPrefs.GetInt("InGameUI", 1) == 1)
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").GetComponent<UILabel>().text = ": " + m_iGetGold;
        }
        else
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowGold/Label").GetComponent<UILabel>().text = m_iGetGold + " :";
        }
    }

    public void SetRubyLabel()
    {
        if (PlayerPrefs.GetInt("InGameUI", 1) == 1)
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").GetComponent<UILabel>().text = ": " + m_iGetRuby;
        }
        else
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowRuby/Label").GetComponent<UILabel>().text = m_iGetRuby + " :";
        }
    }

    /// <summary>
    /// Counts dead monsters on the current stage only, for example ": 3 / 8". NextMap and PrevMap
    /// call it again after a stage change.
    /// </summary>
    public void SetMonsterLabel()
    {
        int _value = 0;

        for (int i = 0; i < m_pNowStage.m_pMonsters.Count; ++i)
        {
            if (m_pNowStage.m_pMonsters[i].GetUnitState() == UnitBase.UnitState.Dead)
            {
                _value++;
            }
        }

        if (PlayerPrefs.GetInt("InGameUI", 1) == 1)
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").GetComponent<UILabel>().text = ": " + _value + " / " + m_pNowStage.m_pMonsters.Count;
        }
        else
        {
            m_pInGamePanel.transform.Find("ExploreInfo/NowMonster/Label").GetComponent<UILabel>().text = _value + " / " + m_pNowStage.m_pMonsters.Count + " :";
        }
    }

    /// <summary>
    /// Blanks every row of the info log by giving each an empty Normal message.
    /// </summary>
    void ClearExploreInfo()
    {
        for (int i = m_pMessageGrid.GetChildList().Count - 1; i >= 0; --i)
        {
            m_pMessageGrid.GetChild(i).GetComponent<PlayScene_ExploreInfoContent>().Init(string.Empty, PlayScene_ExploreInfoContent.Type.Normal);
        }
    }

    /// <summary>
    /// Treats the grid children as a fixed-length log. Each row copies the row after it, which
    /// drops the oldest message, and the new message goes into the last row. With 4 rows holding A
    /// B C D, adding E gives B C D E.
    /// </summary>
    public void UpdateExploreInfo(string strMsg, PlayScene_ExploreInfoContent.Type type, int ItemId = 0)
    {
        for (int i = 0; i < m_pMessageGrid.GetChildList().Count - 1; ++i)
        {
            PlayScene_ExploreInfoContent content        = m_pMessageGrid.GetChild(i).GetComponent<PlayScene_ExploreInfoContent>();
            PlayScene_ExploreInfoContent targetContent  = m_pMessageGrid.GetChild(i + 1).GetComponent<PlayScene_ExploreInfoContent>();
            content.Init(targetContent.m_strMessage, targetContent.m_eType, targetContent.m_iItemId);
        }
        m_pMessageGrid.GetChild(m_pMessageGrid.GetChildList().Count - 1).GetComponent<PlayScene_ExploreInfoContent>().Init(strMsg, type, ItemId);
    }

    /// <summary>
    /// Plays one queued completion banner at a time. It drops to local y 640, holds 1 s, returns to
    /// 740 and waits another 0.5 s before the next can start, so each banner takes 2.5 s.
    /// </summary>
    void UpdateMissionCompleteLabel()
    {
        if (m_bMissionCompAning)
        {
            return;
        }

        if (m_pMSCompleteLabelList.Count > 0)
        {
            m_bMissionCompAning                 = true;

            string str                          = m_pMSCompleteLabelList[0];
            m_pMSCompleteLabelList.RemoveAt(0);

            m_pMissionCompleteLabel.GetChild(0).GetComponent<UILabel>().text = str;

            Sequence seq1                       = DOTween.Sequence();
            seq1.Append(m_pMissionCompleteLabel.DOLocalMoveY(640, 0.5f).SetEase(Ease.OutBounce));
            seq1.AppendInterval(1.0f);
            seq1.Append(m_pMissionCompleteLabel.DOLocalMoveY(740, 0.5f).SetEase(Ease.OutBounce));
            seq1.AppendInterval(0.5f);
            seq1.AppendCallback(() =>
            {
                m_bMissionCompAning = false;
                seq1.Kill(false);
            });

            seq1.Play();
        }
    }

    /// <summary>
    /// Takes the mission MissionManager reports for this frame, if any, and marks it as seen (and
    /// as seen complete once its progress reaches m_iMissionRef). It then offers it as a 4 s toast.
    /// </summary>
    void CheckMissionProgress()
    {
        MissionManager.MissionData pMData                   = MissionManager.GetInst().GetCheckedMissionProgress();

        if (pMData != null)
        {
            MissionStateView pState                         = new MissionStateView();
            bool bCompleted                                 = pMData.m_iProgress >= pMData.m_iMissionRef;
            pState.m_bCompleted                             = bCompleted;
            pState.m_fViewTime                              = 4.0f;
            pState.m_pMData                                 = pMData;
            pMData.m_bCheckedProg                           = true;
            if (bCompleted)
            {
                pMData.m_bCheckedComp                       = true;
            }

            // BestDistance is set every second, so its toasts appear only when it completes.
            if (pMData.m_eMissionType != MissionManager.MissionType.BestDistance || bCompleted)
            {
                AddMissionStateView(pState);
            }
        }
    }

    /// <summary>
    /// Rebuilds the toast table from scratch. Every row has its tweens stopped, is hidden, has its
    /// scale reset and is stacked downward by its height plus twice the vertical padding. One row
    /// per entry of m_pMissionStateList is then shown and filled in order. With a row height of 40
    /// and padding of 5, rows sit at y -25, -75 and -125.
    /// </summary>
    void RefreshMissionStatePosition()
    {
        for (int i = 0; i < m_pMissionStateTable.transform.childCount; ++i)
        {
            GameObject pMSView = m_pMissionStateTable.transform.GetChild(i).gameObject;

            pMSView.transform.DOKill();
            pMSView.SetActive(false);
            pMSView.transform.localScale = Vector3.one;

            Vector3 vLocalPos = pMSView.transform.localPosition;
            float fHeight = pMSView.GetComponent<UIWidget>().localSize.y + m_pMissionStateTable.padding.y * 2.0f;
            vLocalPos.y = -fHeight / 2.0f - i * fHeight;
            pMSView.transform.localPosition = vLocalPos;
        }

        int iRef = 0;
        foreach (MissionStateView pState in m_pMissionStateList)
        {
            UILabel pMissionStateLabel = m_pMissionStateTable.transform.GetChild(iRef).GetComponent<UILabel>();
            pMissionStateLabel.gameObject.SetActive(true);
            pMissionStateLabel.text = MissionManager.GetInst().GetMissionProgressText(pState.m_pMData);

            ++iRef;
        }
    }

    /// <summary>
    /// Counts down the toast timers. For the first toast that runs out, it shrinks that row, slides
    /// the rows below it up one slot, and after 0.6 s removes the toast from the list and rebuilds
    /// the table. Only one removal runs at a time. Afterwards it offers the oldest reserved toast a
    /// free row without reserving it again.
    /// </summary>
    void UpdateMissionStateView()
    {
        if (m_pDeletingMSView != null)
        {
            return;
        }

        for (int i = 0; i < m_pMissionStateList.Count; ++i)
        {
            MissionStateView pState = m_pMissionStateList[i];
            // The timer of every toast before the expired one is reduced this frame; later ones
            // wait for the next frame because of the break.
            pState.m_fViewTime -= Time.deltaTime;

            if (pState.m_fViewTime <= 0.0f)
            {
                m_pDeletingMSView = pState;

                UILabel pMSView = m_pMissionStateTable.transform.GetChild(i).GetComponent<UILabel>();

                Sequence mySequence = DOTween.Sequence();
                mySequence.SetId("MSStateView");
                mySequence.Append(pMSView.transform.DOScale(0.0f, 0.5f).SetEase(Ease.OutQuad));
                mySequence.AppendCallback(() =>
                {
                    // The callbacks use i; the break below keeps it equal to this toast's index
                    // until the sequence ends.
                    for (int ref_ = i + 1; ref_ < m_pMissionStateTable.transform.childCount; ++ref_)
                    {
                        UILabel pMSView_ = m_pMissionStateTable.transform.GetChild(ref_).GetComponent<UILabel>();
                        pMSView_.transform.DOLocalMoveY(m_pMissionStateTable.transform.GetChild(ref_ - 1).localPosition.y, 0.5f).SetEase(Ease.OutQuad);
                    }
                });
                mySequence.AppendInterval(0.6f);
                mySequence.AppendCallback(() =>
                {
                    // The list entry is removed only after the slide, so the rows and the list
                    // stay matched until RefreshMissionStatePosition re-lays them.
                    m_pMissionStateList.RemoveAt(i);

                    RefreshMissionStatePosition();

                    m_pDeletingMSView = null;
                    mySequence.Kill(false);
                });

                mySequence.Play();
                break;
            }
        }

        if (m_pMissionStateRVList.Count > 0)
        {
            if (AddMissionStateView(m_pMissionStateRVList[0], false))
            {
                m_pMissionStateRVList.Remove(m_pMissionStateRVList[0]);
            }
        }
    }

    /// <summary>
    /// A toast of a mission type already shown is refreshed in place: its timer returns to 4 s, its
    /// text updates and it punches up from 0.8 scale. A running removal of that row is cancelled
    /// first. Otherwise a free row takes it or, when bReserv is true, it waits in the reserve list.
    /// A completed mission that got a row also queues a completion banner. Returns whether a row
    /// now shows it.
    /// </summary>
    bool AddMissionStateView(MissionStateView pState, bool bReserv=true)
    {
        bool bResult = false;

        foreach (MissionStateView view in m_pMissionStateList)
        {
            if (view.m_pMData.m_eMissionType == pState.m_pMData.m_eMissionType)
            {
                if (m_pDeletingMSView == view)
                {
                    // Killing the tagged removal sequence and rebuilding the table restores the
                    // row layout before this row is reused, so the index lookup below stays valid.
                    DOTween.Kill("MSStateView");
                    RefreshMissionStatePosition();
                    m_pDeletingMSView = null;
                }

                view.m_fViewTime = 4.0f;

                UILabel pMSView = m_pMissionStateTable.transform.GetChild(m_pMissionStateList.IndexOf(view)).GetComponent<UILabel>();
                pMSView.text = MissionManager.GetInst().GetMissionProgressText(pState.m_pMData);
                // 펀치 효과
                pMSView.transform.localScale = Vector3.one * 0.8f;
                pMSView.transform.DOKill();
                pMSView.transform.DOScale(Vector3.one, 1.0f).SetEase(Ease.OutElastic);

                bResult = true;
            }
        }

        // Rows are limited to the table's child count. A new type beyond that goes to the reserve
        // list or, when bReserv is false, is left where it was.
        if (!bResult && m_pMissionStateList.Count < m_pMissionStateTable.transform.childCount)
        {
            m_pMissionStateList.Add(pState);
            int iIndex = m_pMissionStateList.IndexOf(pState);

            UILabel pMSView = m_pMissionStateTable.transform.GetChild(iIndex).GetComponent<UILabel>();
            pMSView.gameObject.SetActive(true);
            pMSView.text = MissionManager.GetInst().GetMissionProgressText(pState.m_pMData);
            pMSView.transform.localScale = Vector3.one * 0.8f;
            // 펀치 효과
            pMSView.transform.DOScale(Vector3.one, 1.0f).SetEase(Ease.OutElastic);

            bResult = true;
        }
        else if (bReserv && !bResult)
        {
            m_pMissionStateRVList.Add(pState);
        }

        if (pState.m_bCompleted && bResult)
        {
            m_pMSCompleteLabelList.Add(MissionManager.GetInst().GetMissionText(pState.m_pMData) + " " + LanguageManager.GetInst().GetText("COMPLETE"));
        }

        return bResult;
    }


    /// <summary>
    /// Shows the mission panel before the run. It fills one grid row for each player mission whose
    /// quest id equals the selected map's id and that is not a lobby mission, with its reward. Rows
    /// past the matches stay hidden, and the Empty label shows when there are none.
    /// </summary>
    public void SetMissionList()
    {
        m_pMissionList.gameObject.SetActive(true);
        m_pMissionList.transform.Find("Empty").gameObject.SetActive(false);
        m_pMissionList.transform.Find("StartBtn").gameObject.SetActive(true);
        m_pMissionList.transform.Find("ResumeBtn").gameObject.SetActive(false);

        UIGrid pGrid = (UIGrid)m_pMissionList.Find("MissionGrid").GetComponent<UIGrid>();

        int cnt = 0;
        for (int i = 0; i < pGrid.transform.childCount; ++i)
        {
            pGrid.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < PlayerManager.GetInst().m_pMissionList.Count; ++i)
        {
            MissionManager.MissionData pData                = PlayerManager.GetInst().m_pMissionList[i];

            if (pData.m_iQuestId == MapManager.GetInst().GetNowSelectMap().m_iId && !pData.m_isLobbyMission)
            {
                pGrid.transform.GetChild(cnt).gameObject.SetActive(true);
                pGrid.transform.GetChild(cnt).Find("MissionLabel").GetComponent<UILabel>().text    = MissionManager.GetInst().GetMissionText(pData);
                pGrid.transform.GetChild(cnt).Find("Gold").GetComponent<UILabel>().text             = pData.m_iRewardRef.ToString();

                cnt++;
            }
        }
        pGrid.GetComponent<UIGrid>().Reposition();

        if (cnt == 0)
        {
            m_pMissionList.transform.Find("Empty").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Start button of the mission list. It closes the list, shows the joystick hint on a first
    /// exploration, and tweens the sight light radius from its current value to 3 over 1.5 s,
    /// replacing any radius tween still playing.
    /// </summary>
    public void OkCheckMission()
    {
        if (!TutorialManager.Instance.isEnable)
        {
            if (PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
            {
                StartCoroutine(FirstJoyStickGuide());
            }
        }

        if (m_pClearBlackBackOutSeq != null && m_pClearBlackBackOutSeq.IsPlaying())
        {
            m_pClearBlackBackOutSeq.Kill(false);
        }

        m_pClearBlackBackOutSeq                                     = DOTween.Sequence();

        float radius                                                = m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius;

        m_pClearBlackBackOutSeq.Append(DOTween.To(() => radius, x => {
            radius                                                  = x;

            m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius    = radius;
        }, 3.0f, 1.5f));
        m_pClearBlackBackOutSeq.AppendCallback(() =>
        {
            m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius    = 3.0f;
            m_pClearBlackBackOutSeq.Kill(false);
        });
        m_pClearBlackBackOutSeq.Play();

        m_pMissionList.gameObject.SetActive(false);
    }

    /// <summary>
    /// Switches the screen glow between a fast red pulse with a looping heartbeat (0.5 s tween) and
    /// a slow green pulse (1 s). The sprite name check makes repeated calls with the same state do
    /// nothing, so the sound starts and stops only on changes.
    /// </summary>
    void UpdateHpEffect(bool bWarning)
    {
        if (bWarning)
        {
            if (m_pHPEffect.spriteName != "ingame_gloweffect_red")
            {
                //loop
                m_pHPEffect.GetComponent<UITweener>().duration              = 0.5f;
                m_pHPEffect.spriteName                                      = "ingame_gloweffect_red";

                SoundManager.Instance.Play("uw_snd_heartbeat", 3, true);
            }
        }
        else
        {
            //normal
            if (m_pHPEffect.spriteName != "ingame_gloweffect_green")
            {
                //normal
                m_pHPEffect.GetComponent<UITweener>().duration              = 1.0f;
                m_pHPEffect.spriteName                                      = "ingame_gloweffect_green";

                SoundManager.Instance.Stop("uw_snd_heartbeat");
            }
        }
    }

    /// <summary>
    /// Blinks the warning 10 times, 0.2 s on and 0.2 s off, with a second warning sound after the
    /// sixth blink, then holds it for 3 s; about 7 s in all. m_isHpWarning blocks overlapping runs.
    /// </summary>
    IEnumerator HpWarning()
    {
        m_isHpWarning = true;

        SoundManager.Instance.PlayShot("warning");

        for (int i = 0; i < 10; ++i)
        {
            m_pHpWarning.SetActive(true);
            yield return new WaitForSeconds(0.2f);
            m_pHpWarning.SetActive(false);
            yield return new WaitForSeconds(0.2f);

            if (i == 5)
            {
                SoundManager.Instance.PlayShot("warning");
            }
        }

        m_pHpWarning.SetActive(true);
        yield return new WaitForSeconds(3.0f);
        m_pHpWarning.SetActive(false);

        m_isHpWarning = false;
    }

    /// <summary>
    /// Physics-step work: camera follow in fixed mode, joystick movement, monster depth and
    /// movement, and MissionManager time, all only while m_isUpdate is true. UnitUpdate for the
    /// player and every monster of the current stage runs on every step regardless.
    /// </summary>
    void FixedUpdate()
    {
        if (m_isUpdate)
        {
            if (m_isFixedUpdate)
            {
                m_pCamera1.CameraUpdate();
            }
            if (m_pChar != null)
            {
                MoveCharacter();
            }

            // Each monster's depth is set before it moves, using the same y-based ordering as
            // placement.
            for (int i = 0; i < m_pNowStage.m_pMonsters.Count; ++i)
            {
                m_pNowStage.m_pMonsters[i].SetZPos();
                m_pNowStage.m_pMonsters[i].Move(m_pNowStage.m_pMonsters[i].GetMoveDir());
            }

            MissionManager.GetInst().Update(Time.fixedDeltaTime);
        }

        // Unit updates continue even while m_isUpdate is false, for example during the end-tile
        // camera pan.
        if (m_pChar != null)
        {
            m_pChar.UnitUpdate();
        }

        for (int i = 0; i < m_pNowStage.m_pMonsters.Count; ++i)
        {
            m_pNowStage.m_pMonsters[i].UnitUpdate();
        }
    }

    /// <summary>
    /// Frame work: the back key; then, while updating and started, pollution ticks, HP warnings,
    /// per-second missions, mission toasts and buff timers. The exp queue and the camera in
    /// non-fixed mode run whenever m_isUpdate is true.
    /// </summary>
    void Update()
    {
        // The back key is ignored in the tutorial and during a web request. An open market panel
        // takes it first, then a reward panel, and otherwise it toggles pause. A destroyed panel
        // compares equal to null in Unity, so the next case then applies.
        if (Input.GetKeyDown(KeyCode.Escape) && !TutorialManager.Instance.isEnable && !WebServer.Instance.GetIsRequesting())
        {
            if (m_pMarketPanel != null)
            {
                CloseMarketPanel();
            }
            else if(m_pRewardResultPanel != null)
            {
                m_pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().UpdateRewardResult();
            }
            else
            {
                StopGame();
            }
        }

        if (m_isUpdate)
        {
            if (m_isStart)
            {
                float fTime         = Time.deltaTime;
                m_fShieldTimer      += fTime;
                
                // The exploration clock stops while the current stage is cleared, so time spent on
                // cleared stages is not counted.
                if (!m_pNowStage.m_isClear)
                {
                    m_fGameTimer    += fTime;
                }

                // on / off 타일 체크
                if (m_fShieldTimer > StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_fSufferDamageTime)
                {
                    // Each time m_fShieldTimer passes m_fSufferDamageTime, the player loses RP
                    // unless the tile state is TileState.Safe. Every PollutionStimulant buff
                    // removes its percent of the damage, and the result never goes below 0. Damage
                    // 10 with buffs of 30 and 80 gives 10 - 3 - 8 = -1, which becomes 0.
                    if (m_pChar.GetTileState() != Character.TileState.Safe)
                    {
                        float damage        = 0.0f;

                        if (m_pNowStage.m_isClear)
                        {
                            damage          = 0.0f;
                        }
                        else
                        {
                            damage          = StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_fSufferDamage;
                        }

                        float fValue        = 0.0f;
                        List<Buff> buffs    = m_pChar.GetBuffList(BuffManager.Type.PollutionStimulant);

                        for (int i = 0; i < buffs.Count; ++i)
                        {
                            Buff buff       = buffs[i];
                            fValue          += (damage * (buff.m_fValue / 100.0f));
                        }

                        m_pChar.SufferRp((damage - fValue) <= 0 ? 0 : (damage - fValue));
                    }

                    // The timer resets on any tile, so stepping off a TileState.Safe tile does not
                    // deal damage at once.
                    m_fShieldTimer          = 0;
                }

                //hp 체크
                if (m_pChar.GetHp() < m_pChar.GetMaxHp() / 2)
                {
                    // Below half HP the warning plays once per drop. On a first exploration the
                    // box cursors are also hidden, one cursor is put on each stage's start tile
                    // (only once per run), and the first navigator is shown.
                    if (m_isHpWarningAble)
                    {
                        if (!m_isHpWarning)
                        {
                            StartCoroutine(HpWarning());
                        }
                    }

                    if (!TutorialManager.Instance.isEnable)
                    {
                        if (PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
                        {
                            if (!m_isGuideCursor)
                            {
                                m_isGuideCursor = true;

                                for (int i = 0; i < m_lGuideCursor.Count; ++i)
                                {
                                    m_lGuideCursor[i].SetActive(false);
                                }

                                foreach (KeyValuePair<int, Stage> iter in m_dStageMap)
                                {
                                    // Each start-tile cursor bobs between the tile's first child
                                    // position and 0.5 units above it, on the tile's layer.
                                    GameObject cursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteCursor")) as GameObject;
                                    cursor.transform.parent = iter.Value.m_pMapGenerator.m_pStartTile.transform;
                                    cursor.transform.localPosition = iter.Value.m_pMapGenerator.m_pStartTile.transform.GetChild(0).localPosition + new Vector3(0.0f, 0.0f, -0.7f);
                                    cursor.layer = iter.Value.m_pMapGenerator.m_pStartTile.gameObject.layer;
                                    cursor.GetComponent<TweenPosition>().from = cursor.transform.localPosition;

                                    Vector3 temp = cursor.transform.localPosition;
                                    temp.y += 0.5f;
                                    cursor.GetComponent<TweenPosition>().to = temp;
                                }
                            }

                            m_pFirstNavigator.SetActive(true);
                        }
                    }

                    if (m_isHpWarningAble)
                    {
                        m_isHpWarningAble       = false;
                    }
                }
                else
                {
                    // At or above half HP the warning is armed again and the first navigator is
                    // hidden.
                    if (!m_isHpWarningAble)
                    {
                        m_isHpWarningAble       = true;
                    }

                    if (PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
                    {
                        m_pFirstNavigator.SetActive(false);
                    }
                }

                m_fSecondTimer += fTime;
                // Once per second, the summed best distance of all stages goes to BestDistance.
                // While the stage is not cleared, the elapsed time also goes to BestTime, and one
                // second is added to AccExploreTime and to the explore-time desire.
                if (m_fSecondTimer >= 1.0f)
                {
                    float iDistance = 0.0f;

                    foreach (KeyValuePair<int, Stage> iter in m_dStageMap)
                    {
                        iDistance += iter.Value.m_fBestDistance;
                    }

                    if (!m_pNowStage.m_isClear)
                    {
                        MissionManager.GetInst().SetActiveMissionData(MissionManager.MissionType.BestTime, (int)m_fGameTimer, 0, PlayerManager.GetInst().m_iLastQuestId);
                        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.AccExploreTime, 0, 1, PlayerManager.GetInst().m_iLastQuestId);
                        m_pChar.m_pCharacterOwn.IncreaseDesireCondition(CharacterManager.DesireType.eExploreTime);
                    }
                    MissionManager.GetInst().SetActiveMissionData(MissionManager.MissionType.BestDistance, (int)iDistance, 0, PlayerManager.GetInst().m_iLastQuestId);

                    // The glow turns red exactly when the shield (RP) is empty.
                    UpdateHpEffect(m_pChar.GetRp() == 0);

                    m_fSecondTimer = 0.0f;
                }
                
                // Mission toasts and banners advance every frame while the run is started.
                CheckMissionProgress();
                UpdateMissionStateView();
                UpdateMissionCompleteLabel();

                m_pChar.UpdateBuff();
                for (int i = 0; i < m_pNowStage.m_pMonsters.Count; ++i)
                {
                    m_pNowStage.m_pMonsters[i].UpdateBuff();
                }
            }

            // The exp queue keeps animating whenever m_isUpdate is true, even when m_isStart is
            // false.
            UpdateExpAddEffect();
            if (!m_isFixedUpdate)
            {
                m_pCamera1.CameraUpdate();
            }
        }
    }

    /// <summary>
    /// Tweens the sight light radius over 1.5 s to 6 on a cleared stage and to 3 otherwise, and
    /// sets the exact value at the end. NextMap and PrevMap kill any running radius tween before
    /// calling it.
    /// </summary>
    void UpdateBlackBack()
    {
        if (m_pNowStage.m_isClear)
        {
            m_pClearBlackBackOutSeq                                         = DOTween.Sequence();

            float radius                                                    = m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius;

            m_pClearBlackBackOutSeq.Append(DOTween.To(() => radius, x => {
                radius                                                      = x;

                m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius    = radius;

            }, 6.0f, 1.5f));

            m_pClearBlackBackOutSeq.AppendCallback(() =>
            {
                m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius    = 6.0f;
                m_pClearBlackBackOutSeq.Kill(false);
            });

            m_pClearBlackBackOutSeq.Play();
        }
        else
        {
            m_pClearBlackBackOutSeq                                         = DOTween.Sequence();

            float radius                                                    = m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius;

            m_pClearBlackBackOutSeq.Append(DOTween.To(() => radius, x => {
                radius                                                      = x;

                m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius    = radius;

            }, 3.0f, 1.5f));

            m_pClearBlackBackOutSeq.AppendCallback(() =>
            {
                m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius    = 3.0f;
                m_pClearBlackBackOutSeq.Kill(false);
            });

            m_pClearBlackBackOutSeq.Play();
        }
    }

    /// <summary>
    /// Pans the camera to the exit tile with a z offset of -150 and opens its door. It waits for
    /// the unlock animation plus 0.5 s, pans back to the player at the follow offset, then plays
    /// the clear effect and turns the joystick and m_isUpdate back on.
    /// </summary>
    public void MoveCameraEndTile()
    {
        Sequence seq                                                        = DOTween.Sequence();

        seq.Append(m_pCamera1.transform.DOMove(m_pNowStage.m_pMapGenerator.m_pEndTile.transform.position + m_pNowStage.m_pMapGenerator.m_pEndTile.transform.GetChild(0).localPosition + new Vector3(0.0f, 0.0f, -150.0f), 1.0f));
        seq.AppendCallback(() =>
        {
            m_pNowStage.m_pMapGenerator.m_pEndTile.OpenDoor();
        });

        // The wait is read from the Spine data of the unlock animation, so it matches that
        // animation's length.
        seq.AppendInterval(m_pNowStage.m_pMapGenerator.m_pEndTile.m_pSkeletonAnim.Skeleton.Data.FindAnimation("unlock").Duration + 0.5f);
        seq.Append(m_pCamera1.transform.DOMove(m_pChar.transform.position + m_pCamera1.GetComponent<FollowCam>().m_vOffset, 1.0f));
        seq.AppendCallback(() =>
        {
            StageClearEffect();

            m_pJoyStick.gameObject.SetActive(true);
            m_isUpdate = true;

            seq.Kill(false);
        });

        seq.Play();
    }

    /// <summary>
    /// Pops the clear label in over 0.5 s, holds it 1.5 s and shrinks it away in 0.5 s while the
    /// Spine effect plays once, then hides both. At the same time the sight radius grows to 6 over
    /// 1.5 s, after which UpdateBlackBack sets it from the stage's clear state.
    /// </summary>
    public void StageClearEffect()
    {
        m_pStageClearLabel.SetActive(true);
        m_pStageClearLabel.transform.localScale                             = new Vector3(0.0f, 0.0f, 0.0f);

        m_pClearLabelSeq                                                    = DOTween.Sequence();

        m_pStageClearEffect.SetActive(true);
        m_pStageClearEffect.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.SetAnimation(0, "animation", false);
        m_pClearLabelSeq.Append(m_pStageClearLabel.transform.DOScale(1.0f, 0.5f));
        m_pClearLabelSeq.AppendInterval(1.5f);
        m_pClearLabelSeq.Append(m_pStageClearLabel.transform.DOScale(0.0f, 0.5f));
        m_pClearLabelSeq.AppendCallback(() =>
        {
            m_pStageClearEffect.SetActive(false);
            m_pStageClearLabel.SetActive(false);

            m_pClearLabelSeq.Kill(false);
        });
        m_pClearLabelSeq.Play();

        if (m_pClearBlackBackOutSeq != null && m_pClearBlackBackOutSeq.IsPlaying())
        {
            m_pClearBlackBackOutSeq.Kill(false);
        }

        m_pClearBlackBackOutSeq                                             = DOTween.Sequence();

        float radius                                                        = m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius;

        m_pClearBlackBackOutSeq.Append(DOTween.To(() => radius, x => {
            radius                                                          = x;

            m_pSight.GetComponent<DynamicLight2D.DynamicLight>().LightRadius = radius;

        }, 6.0f, 1.5f));

        m_pClearBlackBackOutSeq.AppendCallback(() =>
        {
            m_pClearBlackBackOutSeq.Kill(false);
            UpdateBlackBack();
        });

        m_pClearBlackBackOutSeq.Play();
    }

    public void SetUpdate(bool isUpdate)
    {
        m_isUpdate = isUpdate;
    }

    public bool GetUpdate()
    {
        return m_isUpdate;
    }

    /// <summary>
    /// Marks the first exploration as done in PlayerPrefs before sending the exit request, so the
    /// beginner guides do not appear on the next run.
    /// </summary>
    public void GoToLobbyScene()
    {
        if (PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
        {
            PlayerPrefs.SetInt("FirstExplore", 1);
        }

        m_pPlayWebRequest.ExploreExit();
    }
    

    /// <summary>
    /// Sets m_vStartPos to the current stage's entry point, which is the origin for distance and
    /// for the navigator.
    /// </summary>
    void SetDirectionCompass()
    {
        float xPos          = 0.0f;
        float yPos          = 0.0f;

        m_pNowStage.GetStartPos(out xPos, out yPos);

        float tempX         = xPos;
        float tempY         = yPos;

        m_vStartPos         = new Vector2(tempX, tempY);
    }

    public void DelayNextMapStart(float delay, EndTileObj endTileObj)
    {
        StartCoroutine(DelayNextMap(delay, endTileObj));
    }

    /// <summary>
    /// After delay seconds it restores the player's speed and collider and loops the exit tile's
    /// open animation. Then it either moves to the next stage or, on the last stage, ends the move
    /// with MoveEnd(true).
    /// </summary>
    public IEnumerator DelayNextMap(float delay, EndTileObj endTileObj)
    {
        yield return new WaitForSeconds(delay);

        m_pChar.SetNowSpeed(m_pChar.GetMoveSpeed());
        m_pChar.GetComponent<CapsuleCollider2D>().enabled                           = true;

        endTileObj.m_pSkeletonAnim.loop                                             = true;
        endTileObj.m_pSkeletonAnim.AnimationName                                    = "idel_open";

        if (m_iNowStage != m_dStageMap.Count)
        {
            m_pChar.SetMoveLock(false);
            NextMap();
        }
        else
        {
            m_pChar.MoveEnd(true);
        }
    }

    /// <summary>
    /// Leaves the current stage through its exit. It records the best distance on the first exit
    /// only, hides the stage and resets the PassTileObj counters under Object. It then turns on the
    /// next stage and puts the player, bot and camera at its entry point. m_isStart is cleared, and
    /// the sight radius, pollution, monster and stage labels are refreshed.
    /// </summary>
    public void NextMap()
    {
        if (!m_pNowStage.m_isCheck)
        {
            m_pNowStage.m_isCheck               = true;
            // The stored distance is the one at the moment of leaving, measured from this stage's
            // entry point.
            m_pNowStage.m_fBestDistance         = Vector2.Distance(m_vStartPos, m_pChar.transform.position);
        }

        m_pNowStage.m_pMap.SetActive(false);

        // Only direct children of the map's Object node are checked; buff pickups sit on the map
        // root and are never reached here.
        for (int i = 0; i < m_pNowStage.m_pMap.transform.Find("Object").childCount; ++i)
        {
            if (m_pNowStage.m_pMap.transform.Find("Object").GetChild(i).GetComponent<PassTileObj>() != null)
            {
                m_pNowStage.m_pMap.transform.Find("Object").GetChild(i).GetComponent<PassTileObj>().SetIncomeCount(0);
            }
        }

        ++m_iNowStage;
        m_pNowStage = m_dStageMap[m_iNowStage];

        float xPos      = 0.0f;
        float yPos      = 0.0f;

        m_pNowStage.GetStartPos(out xPos, out yPos);

        SetDirectionCompass();
        // Depth follows the rule z = y * 0.1 used for every placed object.
        m_pChar.transform.position                          = new Vector3(xPos, yPos, yPos * 0.1f);

        if (m_pBot != null)
        {
            m_pBot.transform.position                       = new Vector3(xPos, yPos, yPos * 0.1f);
        }

        // The camera snaps to the follow offset instead of panning, so the new stage appears at
        // once.
        m_pCamera1.transform.position                       = m_pChar.transform.position + m_pCamera1.m_vOffset;

        SetStart(false);

        m_pNowStage.m_pMap.SetActive(true);

        // Any running radius and clear-label tweens are stopped before UpdateBlackBack starts a
        // new one, so only one tween writes LightRadius.
        if (m_pClearBlackBackOutSeq != null && m_pClearBlackBackOutSeq.IsPlaying())
        {
            m_pClearBlackBackOutSeq.Kill(false);
        }

        if (m_pClearLabelSeq != null)
        {
            if (m_pClearLabelSeq.IsPlaying())
            {
                m_pClearLabelSeq.Kill(false);
                m_pStageClearLabel.SetActive(false);
            }
        }

        UpdateBlackBack();

        SetPollutionLabel();
        SetMonsterLabel();
        StageNumUpdate();
    }

    /// <summary>
    /// Goes back one stage. The player appears at that stage's exit point, where the two maps join,
    /// while m_vStartPos still becomes its entry point. Otherwise it works like NextMap, except
    /// that no best distance is recorded and the clear label is left running.
    /// </summary>
    public void PrevMap()
    {
        m_pNowStage.m_pMap.SetActive(false);

        for (int i = 0; i < m_pNowStage.m_pMap.transform.Find("Object").childCount; ++i)
        {
            if (m_pNowStage.m_pMap.transform.Find("Object").GetChild(i).GetComponent<PassTileObj>() != null)
            {
                m_pNowStage.m_pMap.transform.Find("Object").GetChild(i).GetComponent<PassTileObj>().SetIncomeCount(0);
            }
        }

        --m_iNowStage;
        m_pNowStage = m_dStageMap[m_iNowStage];

        float xPos = 0.0f;
        float yPos = 0.0f;

        m_pNowStage.GetEndPos(out xPos, out yPos);

        SetDirectionCompass();
        m_pChar.transform.position                          = new Vector3(xPos, yPos, yPos * 0.1f);

        if (m_pBot != null)
        {
            m_pBot.transform.position                       = new Vector3(xPos, yPos, yPos * 0.1f);
        }

        m_pCamera1.transform.position                       = m_pChar.transform.position + m_pCamera1.m_vOffset;

        SetStart(false);

        m_pNowStage.m_pMap.SetActive(true);

        if (m_pClearBlackBackOutSeq != null && m_pClearBlackBackOutSeq.IsPlaying())
        {
            m_pClearBlackBackOutSeq.Kill(false);
        }

        UpdateBlackBack();

        SetPollutionLabel();
        SetMonsterLabel();
        StageNumUpdate();
    }

    /// <summary>
    /// Releases the joystick and restores movement, gives 1 s of invincibility, and marks the run
    /// as started again.
    /// </summary>
    public void RevivalStart()
    {
        ResumeGame();
        m_pChar.SetSkeletonAnimationLoop(true);
        m_pChar.StartInvincible(1.0f);
        SetStart(true);
        m_pJoyStick.gameObject.SetActive(true);
    }

    /// <summary>
    /// Slides a panel that is not yet active up from y -750 to -50 in 0.2 s. A panel that is
    /// already active only gets the backdrop.
    /// </summary>
    public void OpenPanelAnimation(GameObject pPanel)
    {
        m_pUIBlackBack.SetActive(true);

        if (!pPanel.activeSelf)
        {
            pPanel.transform.localPosition                  = new Vector3(0.0f, -750.0f, 0.0f);
            pPanel.transform.DOLocalMoveY(-50.0f, 0.2f).SetEase(Ease.OutQuad);
        }
    }

    /// <summary>
    /// Creates a reward panel under m_pRewardBackPanel, slides it in if it is inactive, shows the
    /// backdrop, and keeps a reference so the back key can reach it.
    /// </summary>
    public void OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState panelType, LobbyScene_RewardResultPanel.BoxType boxType)
    {
        GameObject pRewardResultPanel                       = Instantiate(ResourcesManager.GetInst().GetUIResources("RewardResultBack") as GameObject, m_pRewardBackPanel.transform);
        

        if(!pRewardResultPanel.activeSelf)
        {
            pRewardResultPanel.transform.localPosition      = new Vector3(0.0f, -750.0f, 0.0f);
            pRewardResultPanel.transform.DOLocalMoveY(-50.0f, 0.2f).SetEase(Ease.OutQuad);
        }

        m_pRewardBackPanel.transform.Find("BlackBack").gameObject.SetActive(true);

        pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().OpenPanel(panelType, boxType);

        m_pRewardResultPanel                            = pRewardResultPanel;
    }

    public void CloseRewardResultPanel()
    {
        m_pRewardResultPanel.GetComponent<LobbyScene_RewardResultPanel>().ClosePanel();
    }

    /// <summary>
    /// Creates the market list inactive, so the slide from -750 to -50 always applies, then opens
    /// it in PlayScene mode. While it exists the back key closes it.
    /// </summary>
    public void OpenMarketPanel()
    {
        GameObject pMarketPanel                             = Instantiate(ResourcesManager.GetInst().GetUIResources("MarketListBack") as GameObject, m_pMarketBackPanel.transform);
        pMarketPanel.SetActive(false);

        if (!pMarketPanel.activeSelf)
        {
            pMarketPanel.transform.localPosition            = new Vector3(0.0f, -750.0f, 0.0f);
            pMarketPanel.transform.DOLocalMoveY(-50.0f, 0.2f).SetEase(Ease.OutQuad);
        }

        m_pMarketBackPanel.transform.Find("BlackBack").gameObject.SetActive(true);

        pMarketPanel.GetComponent<LobbyScene_MarketPanel>().OpenPanel(LobbyScene_MarketPanel.PanelState.PlayScene);

        m_pMarketPanel                                      = pMarketPanel;
    }

    public void CloseMarketPanel()
    {
        m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().ClosePanel();
    }

    /// <summary>
    /// Left result button. When dead: in the tutorial the player revives at full HP and RP for
    /// free; with ad revival the ad plays; otherwise the player is asked to pay rubies, or is
    /// offered the market if the balance is too low. When alive: the tutorial advances at step
    /// 1700, or the player leaves for the lobby.
    /// </summary>
    public void ResultOk()
    {
        if (m_pChar.GetUnitState() == UnitBase.UnitState.Dead)
        {
            if (TutorialManager.Instance.isEnable)
            {
                m_pResultPanel.SetActive(false);
                m_pChar.StartRevival((int)m_pChar.GetMaxHp(), (int)m_pChar.GetMaxRp());

                TutorialManager.Instance.UnlockAllUIBtn();
            }
            else if (m_isAdRevival)
            {
                AdManager.Instance.PlayAd(AdManager.State.AdRevival);
            }
            else
            {
                // The ruby price is (maxHp * HP_ONE_CURE_BY_SECOND / HP_CURE_ACCEL_SECOND + 1) *
                // HP_CURE_ACCEL_RUBY plus the stage's m_iRevivalRuby, all in integer math. With
                // maxHp 200, constants 1, 10 and 3 and a stage price of 5, that is (20 + 1) * 3 +
                // 5 = 68.
                int iRuby               = (CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn)
                                            * int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND")) / int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_SECOND")) + 1)
                                            * int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_RUBY")) + StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iRevivalRuby;

                if (PlayerManager.GetInst().GetRuby() >= iRuby)
                {
                    OpenOkCancelPanel(LanguageManager.GetInst().GetText("RUBY_REVIVAL", iRuby.ToString()), UI_OkCancel.State.Revival, true);
                }
                else
                {
                    OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_RUBY_GO_MARKET"), UI_OkCancel.State.GoMarket, true);
                }
            }
        }
        else
        {
            if (TutorialManager.Instance.isEnable)
            {
                if (TutorialManager.Instance.GetNowStep() == 1700)
                {
                    TutorialManager.Instance.NextStep();
                }
            }
            else
            {
                GoToLobbyScene();
            }
        }
    }

    /// <summary>
    /// Right result button. When dead, it asks to confirm ending without revival. When alive, it
    /// returns to play, unlocks movement and the joystick, and advances the tutorial. The result
    /// panel is hidden either way.
    /// </summary>
    public void ResultCancel()
    {
        if (m_pChar.GetUnitState() == UnitBase.UnitState.Dead)
        {
            OpenOkCancelPanel(LanguageManager.GetInst().GetText("DEAD_NOT_RIVIVAL"), UI_OkCancel.State.Dead, true);
        }
        else
        {
            ResumeGame();
            m_pChar.SetMoveLock(false);
            m_pJoyStick.gameObject.SetActive(true);

            if (TutorialManager.Instance.isEnable)
            {
                TutorialManager.Instance.NextStep();
            }
        }

        m_pResultPanel.SetActive(false);
    }

    /// <summary>
    /// Runs the revival check after delay seconds; nothing about the player changes before then.
    /// </summary>
    public void GameOver(float delay)
    {
        StartCoroutine(RevivalCheck(delay));
    }

    /// <summary>
    /// After delay seconds, a dead player with an HpRevival or RpRevival buff revives in place
    /// instead of seeing results. HpRevival adds its percent of max HP, capped at max, so HP 0 with
    /// max 100 and a 30 buff gives 30. RpRevival sets HP to 0.1 and adds its percent of max RP.
    /// Each buff used is counted down with CountBuff. Otherwise, or if the player is alive, the
    /// result panel opens.
    /// </summary>
    public IEnumerator RevivalCheck(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (m_pChar.GetUnitState() == UnitBase.UnitState.Dead)
        {
            Buff revivalBuff                        = m_pChar.GetBuff(BuffManager.Type.HpRevival);
            Buff equivalentBuff                     = m_pChar.GetBuff(BuffManager.Type.RpRevival);

            if (revivalBuff != null || equivalentBuff != null)
            {
                float hp                            = m_pChar.GetHp();
                float rp                            = m_pChar.GetRp();

                if (revivalBuff != null)
                {
                    hp                              += CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn) * (revivalBuff.m_fValue / 100.0f);
                    if (hp >= m_pChar.GetMaxHp())
                    {
                        hp                          = m_pChar.GetMaxHp();
                    }

                    revivalBuff.CountBuff();
                }

                if (equivalentBuff != null)
                {
                    // When both buffs are present, RpRevival decides HP: the HP gained above is
                    // replaced by 0.1.
                    hp                              = 0.1f;
                    rp                              += CharacterManager.GetInst().GetMaxRp(m_pChar.m_pCharacterOwn) * (equivalentBuff.m_fValue / 100.0f);
                    if (rp >= m_pChar.GetMaxRp())
                    {
                        rp                          = m_pChar.GetMaxRp();
                    }

                    equivalentBuff.CountBuff();
                }

                // Buffs are updated right after CountBuff and before StartRevival.
                m_pChar.UpdateBuff();
                m_pChar.StartRevival(hp, rp);
                yield break;
            }
        }

        ShowResultUI();
    }

    /// <summary>
    /// Releases the joystick and restores the player's movement speed and current direction.
    /// </summary>
    public void ResumeGame()
    {
        m_pJoyStick.Release();
        m_pChar.SetNowSpeed(m_pChar.GetMoveSpeed());
        m_pChar.Move(m_pChar.GetMoveDir());
    }

    /// <summary>
    /// Adds a pulsing tutorial cursor, scaling from 1 to 1.5, to trans unless it already has one.
    /// NGUI targets get the UI cursor 60 units above at the given depth; world targets get the
    /// sprite cursor at local z -7.
    /// </summary>
    public void GuideFocusOn(Transform trans, bool isNgui, int depth = 0)
    {
        bool bExist                                 = false;
        for (int i = 0; i < m_lGuideTransList.Count; ++i)
        {
            if (m_lGuideTransList[i].m_pTrans == trans)
            {
                bExist                              = true;
            }
        }

        if (!bExist)
        {
            LobbyScene_Controller.GuideFocus pData  = new LobbyScene_Controller.GuideFocus();
            GameObject pObj;
            if (isNgui)
            {
                // The NGUI cursor is created under UI Root and then moved under the target.
                pObj                                = Instantiate(ResourcesManager.GetInst().GetUIResources("NguiTutorialCursor"), GameObject.Find("UI Root").transform) as GameObject;
            }
            else
            {
                pObj                                = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteTutorialCursor")) as GameObject;
            }

            pObj.transform.parent                   = trans.transform;
            if (isNgui)
            {
                pObj.GetComponent<UISprite>().depth = depth;
                pObj.transform.localPosition        = new Vector3(0.0f, 60.0f, 0.0f);
            }
            else
            {
                pObj.transform.localPosition        = new Vector3(0.0f, 0.0f, -7.0f);
            }
            pObj.GetComponent<TweenScale>().from    = pObj.transform.localScale;
            pObj.GetComponent<TweenScale>().to      = pObj.transform.localScale * 1.5f;

            pData.m_pTrans                          = trans;
            pData.m_pCursorObj                      = pObj;

            m_lGuideTransList.Add(pData);
        }
    }

    /// <summary>
    /// Destroys the first cursor found for trans and forgets it. A transform without a cursor is
    /// ignored.
    /// </summary>
    public void GuideFocusOff(Transform trans)
    {
        for (int i = 0; i < m_lGuideTransList.Count; ++i)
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
    /// Fills and shows the result panel: time, the character's look, gold and rubies gained and
    /// owned, and a list of rescued citizens followed by collected items. In the tutorial at step
    /// 1225, a living player who misses the condition gets a message and is put back into play
    /// instead.
    /// </summary>
    public void ShowResultUI()
    {
        if (TutorialManager.Instance.isEnable)
        {
            if (m_pChar.GetHp() != 0)
            {
                if (TutorialManager.Instance.GetNowStep() == 1225)
                {
                    if (TutorialManager.Instance.CheckCondition())
                    {
                        TutorialManager.Instance.NextStep();
                    }
                    else
                    {
                        OpenOkPanel(LanguageManager.GetInst().GetText("TUTORIAL_CONDISION_ERROR_12"), UI_Ok.State.Normal);
                        ResumeGame();
                        m_pChar.SetMoveLock(false);
                        m_pJoyStick.gameObject.SetActive(true);
                        return;
                    }
                }
            }
            else
            {
                // 튜토리얼 실패, 컷씬으로 넘어감
                if (TutorialManager.Instance.GetNowStep() == 1225)
                {
                    // A dead player at tutorial step 1225 is sent on to step 1250.
                    TutorialManager.Instance.SetNextStep(1250);
                }

                TutorialManager.Instance.NextStep();
            }
        }

        // The joystick is hidden while the result panel is up; ResultCancel and RevivalStart turn
        // it back on.
        m_pJoyStick.gameObject.SetActive(false);
        SetStart(false);

        m_pResultPanel.SetActive(true);

        // The time label shows m_fGameTimer, which counts only time spent on uncleared stages.
        m_pResultPanel.transform.Find("Time").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXPLORE_TIME") + " : " + SubUtill.GetStringTimeBySecond(m_fGameTimer);

        CharacterManager.GetInst().SetBaseCostume(m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>(), m_pChar.m_pCharacterOwn.m_pData);
        CharacterManager.GetInst().SetEquipItemCostume(m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>(), m_pChar.m_pCharacterOwn.m_pData, m_pChar.m_pCharacterOwn.m_lEquipItem);

        // Dead: a sad face and the dead animation played once. The revival button shows either a
        // free 0 price in the tutorial, the ad option, or the ruby price from the same formula as
        // ResultOk. The first death outside the tutorial also shows a one-time guide, remembered
        // in the Dead preference.
        if (m_pChar.GetUnitState() == UnitBase.UnitState.Dead)
        {
            CharacterManager.GetInst().SetFaceCostume(m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>(), m_pChar.m_pCharacterOwn.m_pData, "sad");
            m_pResultPanel.transform.Find("GameState").GetComponent<UILabel>().text             = LanguageManager.GetInst().GetText("EXPLORE_END_REVIVAL");
            m_pResultPanel.transform.Find("OkBtn/Alive").gameObject.SetActive(false);
            m_pResultPanel.transform.Find("OkBtn/Dead").gameObject.SetActive(true);
            m_pResultPanel.transform.Find("OkBtn/Dead/Ruby").gameObject.SetActive(false);
            m_pResultPanel.transform.Find("OkBtn/Dead/Ad").gameObject.SetActive(false);

            if (TutorialManager.Instance.isEnable)
            {
                m_pResultPanel.transform.Find("OkBtn/Dead/Ruby").gameObject.SetActive(true);
                m_pResultPanel.transform.Find("OkBtn/Dead/Ruby").GetComponent<UILabel>().text       = "0";
            }
            else
            {
                if (m_isAdRevival)
                {
                    m_pResultPanel.transform.Find("OkBtn/Dead/Ad").gameObject.SetActive(true);
                }
                else
                {
                    m_pResultPanel.transform.Find("OkBtn/Dead/Ruby").gameObject.SetActive(true);

                    int iRuby               = (CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn)
                                                * int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND")) / int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_SECOND")) + 1)
                                                * int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_RUBY")) + StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iRevivalRuby;
                    m_pResultPanel.transform.Find("OkBtn/Dead/Ruby").GetComponent<UILabel>().text       = iRuby.ToString();
                }

                if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("Dead", 0) == 0)
                {
                    PlayerPrefs.SetInt("Dead", 1);
                    OpenOkPanel(LanguageManager.GetInst().GetText("DEAD_GUIDE"), UI_Ok.State.Normal);
                }
            }

            m_pResultPanel.transform.Find("CharacterAnimation").localPosition   = new Vector3(160.0f, 270.0f);

            m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>().loop      = false;
            m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "dead";
        }
        else
        {
            CharacterManager.GetInst().SetFaceCostume(m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>(), m_pChar.m_pCharacterOwn.m_pData, "happy");
            m_pResultPanel.transform.Find("OkBtn/Alive").gameObject.SetActive(true);
            m_pResultPanel.transform.Find("OkBtn/Dead").gameObject.SetActive(false);
            m_pResultPanel.transform.Find("CharacterAnimation").localPosition = new Vector3(205.0f, 270.0f);

            m_pResultPanel.transform.Find("GameState").GetComponent<UILabel>().text             = LanguageManager.GetInst().GetText("EXPLORE_END");

            m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>().loop = true;
            m_pResultPanel.transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "run";

            GuideFocusOff(m_pResultPanel.transform.Find("OkBtn"));
            GuideFocusOff(m_pResultPanel.transform.Find("CancelBtn"));

            // On a first exploration the cursor points to OK, which returns to the lobby, when HP
            // is below half or something was collected. Otherwise it points to Cancel, which
            // resumes play.
            if (!TutorialManager.Instance.isEnable && PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore)
            {
                if ((m_pChar.GetHp() < CharacterManager.GetInst().GetMaxHp(m_pChar.m_pCharacterOwn) / 2) || m_dGetItemList.Count != 0)
                {
                    GuideFocusOn(m_pResultPanel.transform.Find("OkBtn"), true, 8);
                }
                else
                {
                    GuideFocusOn(m_pResultPanel.transform.Find("CancelBtn"), true, 8);
                }
            }
        }

        m_pResultPanel.transform.Find("GetGold").GetComponent<UILabel>().text           = m_iGetGold.ToString();
        m_pResultPanel.transform.Find("GetRuby").GetComponent<UILabel>().text           = m_iGetRuby.ToString();

        m_pResultPanel.transform.Find("NowGoods/GoldLabel").GetComponent<UILabel>().text = PlayerManager.GetInst().GetGold().ToString();
        m_pResultPanel.transform.Find("NowGoods/RubyLabel").GetComponent<UILabel>().text = PlayerManager.GetInst().GetRuby().ToString();

        // Removes all old rows by deleting child 0 as many times as there were children, because
        // DestroyImmediate shifts the remaining children down at once.
        for (int i = m_pResultPanel.transform.Find("Scroll View").Find("Table").transform.childCount, j = 0; j < i; ++j)
        {
            Transform child                                         = m_pResultPanel.transform.Find("Scroll View").Find("Table").transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }

        int cnt                                         = 0;

        // Citizens are listed first, then each collected item id with its quantity.
        for (int i = 0; i < m_lGetCharacterList.Count; ++i)
        {
            ++cnt;
            GameObject pContent                         = NGUITools.AddChild(m_pResultPanel.transform.Find("Scroll View").Find("Table").gameObject, m_pResultCharacterRes);
            pContent.GetComponent<PlayScene_CharacterContent>().Init(m_lGetCharacterList[i].m_pTempCharacterOwn);
        }

        foreach (KeyValuePair<int, int> iter in m_dGetItemList)
        {
            ++cnt;
            GameObject pContent                         = NGUITools.AddChild(m_pResultPanel.transform.Find("Scroll View").Find("Table").gameObject, m_pResultItemRes);
            pContent.GetComponent<PlayScene_ItemContent>().InitContent(iter.Key, iter.Value);
        }

        // cnt counts both kinds of rows; 0 of both shows the empty message.
        if (cnt == 0)
        {
            m_pResultPanel.transform.Find("Empty").gameObject.SetActive(true);
            m_pResultPanel.transform.Find("Empty").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("EXPLORE_RETURN_EMPTY");
        }
        else
        {
            m_pResultPanel.transform.Find("Empty").gameObject.SetActive(false);
        }

        // The table is re-laid after the rows change, and the scroll view is set back to its
        // start.
        m_pResultPanel.transform.Find("Scroll View").Find("Table").GetComponent<UITable>().Reposition();
        m_pResultPanel.transform.Find("Scroll View").GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
    }

    /// <summary>
    /// Turns the joystick vector into movement unless the player is dead or move-locked. Speed is
    /// the move speed when the stick is off-centre and the player is not stunned, otherwise 0.
    /// ControllReverse flips the vector. While moving and not stunned, it credits AccDistance,
    /// tracks the stage's best distance until the stage is checked, and points the navigator at the
    /// entry.
    /// </summary>
    void MoveCharacter()
    {
        if (m_pChar.GetUnitState() != UnitBase.UnitState.Dead && !m_pChar.IsMoveLock())
        {
            Vector2 vJoyStickDir            = m_pJoyStick.GetJoyStickVector();

            if (vJoyStickDir != Vector2.zero)
            {
                if (m_pChar.GetUnitState() != UnitBase.UnitState.Stun)
                {
                    m_pChar.SetNowSpeed(m_pChar.GetMoveSpeed());
                }
                else
                {
                    m_pChar.SetNowSpeed(0);
                }
                
            }
            else
            {
                m_pChar.SetNowSpeed(0);
            }

            // Depth is set before the move, using the y-based ordering.
            m_pChar.SetZPos();

            if (m_pChar.GetBuff(BuffManager.Type.ControllReverse) != null)
            {
                m_pChar.Move(-m_pJoyStick.GetJoyStickVector());
            }
            else
            {
                m_pChar.Move(m_pJoyStick.GetJoyStickVector());
            }

            if (m_pChar.GetMoveDir() != Vector2.zero)
            {
                if (m_pChar.GetUnitState() != UnitBase.UnitState.Stun)
                {
                    float fDistance                     = Vector2.Distance(m_vStartPos, m_pChar.transform.position);
                    float fAccDistance                  = Vector2.Distance(m_kLastMovedPos, m_pChar.transform.position);

                    // The checkpoint moves each time the player is 1 unit from it, so walking 3.5
                    // units in a straight line credits 3. Cleared stages credit nothing.
                    if (!m_pNowStage.m_isClear && fAccDistance >= 1.0f)
                    {
                        m_kLastMovedPos                 = m_pChar.transform.position;
                        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.AccDistance, 0, 1, PlayerManager.GetInst().m_iLastQuestId);
                    }

                    // The best distance only grows, and stops changing once NextMap has checked
                    // the stage.
                    if (!m_pNowStage.m_isCheck && m_pNowStage.m_fBestDistance < fDistance)
                    {
                        m_pNowStage.m_fBestDistance = fDistance;
                    }

                    m_fDistanceFromStart                = fDistance;
                    string strDistance                  = string.Format("{0:0.0} M", fDistance);
                    m_pNavigatorDistance.text           = strDistance;

                    Vector2 vNormalPos                  = m_pChar.transform.position;

                    // Gives the angle of the vector from the player to the entry, 0 to 360 degrees
                    // counter-clockwise from +x. Acos returns 0 to 180, and a negative cross z
                    // moves the result to the lower half. An entry straight above gives 90 and
                    // straight below gives 270. At the entry itself the zero vector gives 90.
                    float fDot                          = Vector3.Dot(Vector2.right, (m_vStartPos - vNormalPos).normalized);
                    Vector3 vCross                      = Vector3.Cross(Vector2.right, (m_vStartPos - vNormalPos).normalized);
                    float fAngle                        = Mathf.Acos(fDot) * Mathf.Rad2Deg;
                    if (vCross.z < 0.0f)
                    {
                        fAngle                          = 360.0f - fAngle;
                    }

                    m_pNavigatorStick.transform.rotation    = Quaternion.Euler(0.0f, 0.0f, fAngle);

                    if (PlayerPrefs.GetInt("FirstExplore", 0) == 0 && m_isFirstExplore && m_pFirstNavigator.activeSelf)
                    {
                        m_pFirstNavigator.transform.Find("Stick").rotation  = Quaternion.Euler(0.0f, 0.0f, fAngle);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns the player at the stage's entry, makes that point the distance origin and checkpoint,
    /// and links the player to the selected character. It applies the named character's buffs and
    /// spawns a bot for the first equipped item of type 4.
    /// </summary>
    void RandomSituateMyCharacter(Stage stage)
    {
        if (m_pChar != null)
        {
            DestroyImmediate(m_pChar);
        }

        float xPos              = 0;
        float yPos              = 0;

        stage.GetStartPos(out xPos, out yPos);

        GameObject character    = Instantiate(m_pCharRes, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity);

        m_vStartPos             = new Vector2(xPos, yPos);
        m_kLastMovedPos         = (m_vStartPos);

        m_pChar                 = character.GetComponent<Character>();
        // A fresh buff list is given before any buff is added below.
        m_pChar.m_lBuffList     = new List<Buff>();
        m_pChar.SetPlayScene(this);
        m_pChar.m_pCharacterOwn = PlayerManager.GetInst().m_pSelectCharacter;

        // A named id of 0 means a plain character with no named buffs.
        if (PlayerManager.GetInst().m_pSelectCharacter.m_iNamedId != 0)
        {
            CharacterManager.CitizenNamedData namedData = CharacterManager.GetInst().GetCitizenNamedData(PlayerManager.GetInst().m_pSelectCharacter.m_iNamedId);

            for (int i = 0; i < namedData.m_aBuffIds.Length; ++i)
            {
                m_pChar.AddBuff(BuffManager.GetInst().GetBuffData(namedData.m_aBuffIds[i]), 0.0f);
            }
        }

        for (int i = 0; i < m_pChar.m_pCharacterOwn.m_lEquipItem.Count; ++i)
        {
            if (ItemManager.GetInst().GetItemData(m_pChar.m_pCharacterOwn.m_lEquipItem[i].m_iId).m_iType == 4)
            {
                ItemManager.ItemData pItemData          = ItemManager.GetInst().GetItemData(m_pChar.m_pCharacterOwn.m_lEquipItem[i].m_iId);
                GameObject resObj                       = ResourcesManager.GetInst().GetBotResources(pItemData.m_strResName) as GameObject;
                GameObject botObj                       = Instantiate(resObj, new Vector3(xPos, yPos, yPos * 0.1f), Quaternion.identity);

                m_pBot                                  = botObj.GetComponent<Bot>();

                ItemManager.ItemBotData pItemBotData    = ItemManager.GetInst().GetBotItemDataByItemId(m_pChar.m_pCharacterOwn.m_lEquipItem[i].m_iId);
                m_pBot.Init(m_pChar, pItemBotData);

                // Only one bot is created, even if more items of type 4 are equipped.
                break;
            }
        }
    }

    /// <summary>
    /// Places mutations (grade 1) and then citizens (grade 2) on free cells. Each one gets a
    /// temporary owner with a default id drawn from the stage tables, a mask and suit from its
    /// generation group, where id 0 means none, and the stage's rescue time. Only mutations get a
    /// start pollution level.
    /// </summary>
    void RandomSituateCharacter(Stage stage, StageManager.StageData stageData)
    {
        //character obj 초기화
        for (int i = 0; i < stage.m_pCharacterObjs.Count; ++i)
        {
            DestroyImmediate(stage.m_pCharacterObjs[i]);
        }

        stage.m_pCharacterObjs.Clear();

        UnityEngine.Object resObj   = ResourcesManager.GetInst().GetCharacterResources("CharacterObj") as GameObject;
        // The prefab's box collider gives the size and offset used to test each cell before
        // anything is instantiated.
        BoxCollider2D characterCol  = (resObj as GameObject).GetComponent<BoxCollider2D>();

        //돌연변이 셋

        int cnt = SubUtill.GetTwoArrayRandomValue(stageData.m_aMutationCntRate);

        for (int i = 0; i < cnt; ++i)
        {
            // Cells are tested at their centre, index * cell size + half a cell, so column 3 with
            // 1-unit cells is x 3.5. The overlap box is shifted by the collider's offset.
            int widthPos        = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            int heightPos       = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

            float fPosX         = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
            float fPosY         = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

            Vector2 _pos = new Vector2(fPosX + characterCol.offset.x, fPosY + characterCol.offset.y);

            //돌연변이 생성 체크 break 걸기
            int safeCnt = 0;

            // A cell is rejected if any of the three tilemap layers has a tile with a collider
            // there, or if the collider box overlaps anything at all; a new random cell is then
            // drawn. After 1000 retries the loop gives up, sets m_isMutationBreak, and this
            // mutation is not placed.
            while (true)
            {
                if (safeCnt > 1000)
                {
                    m_isMutationBreak = true;
                    break;
                }

                safeCnt += 1;
                bool isAble = false;

                //collider  체크
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble)
                {
                    // Any collider counts here, trigger or not, unlike in the buff and monster
                    // checks.
                    Collider2D[] colliders = Physics2D.OverlapBoxAll(_pos, characterCol.size, 0f);
                    if (colliders.Length != 0)
                    {
                        isAble = true;
                    }
                }

                if (isAble)
                {
                    widthPos    = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                    heightPos   = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                    fPosX       = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                    fPosY       = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

                    _pos.x = fPosX + characterCol.offset.x;
                    _pos.y = fPosY + characterCol.offset.y;

                    continue;
                }

                // Placed under the map's Object child, so it turns on and off with its stage.
                GameObject character        = Instantiate(resObj, new Vector3(fPosX, fPosY, fPosY * 0.1f), Quaternion.identity) as GameObject;
                character.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));

                int defaultId               = SubUtill.GetTwoArrayRandomValue(stageData.m_aMutationDefault);
                int iMutationGroupId        = SubUtill.GetTwoArrayRandomValue(stageData.m_aMutationSetRate);

                // The temporary owner carries the look and stats shown later in the rescue list.
                CharacterManager.TempCharacterOwn pTempCharacterOwn = CharacterManager.GetInst().CreateTempCharacterOwn(defaultId);
                pTempCharacterOwn.m_pData.m_iGrade  = 1;

                // Only the first generation group whose id matches is used. If none matches, the
                // owner keeps its default look.
                for (int j = 0; j < CharacterManager.GetInst().m_lMutationGenDataList.Count; ++j)
                {
                    if (CharacterManager.GetInst().m_lMutationGenDataList[j].m_iId == iMutationGroupId)
                    {
                        CharacterManager.MutationGenData pMGenData      = CharacterManager.GetInst().m_lMutationGenDataList[j];

                        if (pMGenData.m_aMaskId.Length != 0)
                        {
                            int iMaskItemId         = pMGenData.m_aMaskId[UnityEngine.Random.Range(0, pMGenData.m_aMaskId.Length)];

                            if (iMaskItemId != 0)
                            {
                                ItemManager.Item pItem      = new ItemManager.Item();
                                pItem.m_iId                 = iMaskItemId;
                                pItem.m_iCount              = 1;

                                pTempCharacterOwn.m_lEquipItem.Add(pItem);
                            }
                        }

                        if (pMGenData.m_aSuitId.Length != 0)
                        {
                            int iSuitItemId         = pMGenData.m_aSuitId[UnityEngine.Random.Range(0, pMGenData.m_aSuitId.Length)];

                            if (iSuitItemId != 0)
                            {
                                ItemManager.Item pItem      = new ItemManager.Item();
                                pItem.m_iId                 = iSuitItemId;
                                pItem.m_iCount              = 1;

                                pTempCharacterOwn.m_lEquipItem.Add(pItem);
                            }
                        }

                        // The start pollution level is drawn from the group's own table.
                        pTempCharacterOwn.m_pData.m_iStartPollutionLevel = SubUtill.GetTwoArrayRandomValue(pMGenData.m_aStartPollutionLevel);

                        break;
                    }
                }

                character.GetComponent<CharacterObj>().m_pTempCharacterOwn  = pTempCharacterOwn;
                character.GetComponent<CharacterObj>().SetRescueTime(stageData.m_fRescueTime);

                stage.m_pCharacterObjs.Add(character.GetComponent<CharacterObj>());

                break;
            }
        }

        //시민 셋
        int cnt2 = SubUtill.GetTwoArrayRandomValue(stageData.m_aCitizenCntRate);

        // Citizens use the same cell search with their own count, default and generation tables,
        // and with m_isCitizenBreak. They get grade 2 and no start pollution level.
        for (int i = 0; i < cnt2; ++i)
        {
            int widthPos            = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            int heightPos           = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

            float fPosX             = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
            float fPosY             = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

            Vector2 _pos           = new Vector2(fPosX + characterCol.offset.x, fPosY + characterCol.offset.y);

            //시민 생성 체크 break 걸기
            int safeCnt = 0;

            while (true)
            {
                if (safeCnt > 1000)
                {
                    m_isCitizenBreak = true;
                    break;
                }

                safeCnt += 1;
                bool isAble = false;

                //collider  체크
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble)
                {
                    Collider2D[] colliders = Physics2D.OverlapBoxAll(_pos, characterCol.size, 0f);
                    if (colliders.Length != 0)
                    {
                        isAble = true;
                    }
                }

                if (isAble)
                {
                    widthPos                = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                    heightPos               = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                    fPosX                   = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                    fPosY                   = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

                    _pos.x = fPosX + characterCol.offset.x;
                    _pos.y = fPosY + characterCol.offset.y;

                    continue;
                }

                GameObject character    = Instantiate(resObj, new Vector3(fPosX, fPosY, fPosY * 0.1f), Quaternion.identity) as GameObject;
                character.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));

                int defaultId           = SubUtill.GetTwoArrayRandomValue(stageData.m_aCitizenDefault);
                int iMutationGroupId    = SubUtill.GetTwoArrayRandomValue(stageData.m_aCitizenSetRate);

                CharacterManager.TempCharacterOwn pTempCharacterOwn = CharacterManager.GetInst().CreateTempCharacterOwn(defaultId);
                pTempCharacterOwn.m_pData.m_iGrade  = 2;

                for (int j = 0; j < CharacterManager.GetInst().m_lCitizenGenDataList.Count; ++j)
                {
                    if (CharacterManager.GetInst().m_lCitizenGenDataList[j].m_iId == iMutationGroupId)
                    {
                        CharacterManager.CitizenGenData pCGenData   = CharacterManager.GetInst().m_lCitizenGenDataList[j];

                        if (pCGenData.m_aMaskId.Length != 0)
                        {
                            int iMaskItemId     = pCGenData.m_aMaskId[UnityEngine.Random.Range(0, pCGenData.m_aMaskId.Length)];

                            if (iMaskItemId != 0)
                            {
                                ItemManager.Item pItem  = new ItemManager.Item();
                                pItem.m_iId             = iMaskItemId;
                                pItem.m_iCount          = 1;

                                pTempCharacterOwn.m_lEquipItem.Add(pItem);
                            }
                        }

                        if (pCGenData.m_aSuitId.Length != 0)
                        {
                            int iSuitItemId     = pCGenData.m_aSuitId[UnityEngine.Random.Range(0, pCGenData.m_aSuitId.Length)];

                            if (iSuitItemId != 0)
                            {
                                ItemManager.Item pItem  = new ItemManager.Item();
                                pItem.m_iId             = iSuitItemId;
                                pItem.m_iCount          = 1;

                                pTempCharacterOwn.m_lEquipItem.Add(pItem);
                            }
                        }

                        break;
                    }
                }

                character.GetComponent<CharacterObj>().m_pTempCharacterOwn  = pTempCharacterOwn;
                character.GetComponent<CharacterObj>().SetRescueTime(stageData.m_fRescueTime);

                stage.m_pCharacterObjs.Add(character.GetComponent<CharacterObj>());

                break;
            }
        }

        // Adds the drawn counts, not the number actually placed.
        m_iRescueTotalCnt       += (cnt + cnt2);
    }

    /// <summary>
    /// Places m_iItemBoxCnt boxes, each a random box id of the stage's theme, on free cells by the
    /// same rules as citizens: any overlapping collider rejects a cell. Each box gets the stage's
    /// item box open time. A box that finds no cell in 1000 tries is skipped and m_isBoxBreak is
    /// set.
    /// </summary>
    void RandomSituateItemBox(Stage stage, StageManager.StageData stageData)
    {
        //box 초기화
        for (int i = 0; i < stage.m_pItemBoxObjs.Count; ++i)
        {
            DestroyImmediate(stage.m_pItemBoxObjs[i]);
        }

        stage.m_pItemBoxObjs.Clear();

        for (int i = 0; i < stageData.m_iItemBoxCnt; ++i)
        {
            MapManager.ThemaData themaData              = MapManager.GetInst().GetMapThemaData(stageData.m_iThemaId);

            // The box id is drawn from the whole theme list, and its prefab's collider sets the
            // test size for this box.
            int                                         _boxId = themaData.m_aItemBoxIds[UnityEngine.Random.Range(0, themaData.m_aItemBoxIds.Length)];

            UnityEngine.Object                          resObj                    = ResourcesManager.GetInst().GetItemBoxResources(_boxId.ToString()) as GameObject;
            BoxCollider2D                               boxCol                    = (resObj as GameObject).GetComponent<BoxCollider2D>();

            int widthPos        = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            int heightPos       = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

            float fPosX         = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
            float fPosY         = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

            Vector2 _pos = new Vector2(fPosX + boxCol.offset.x, fPosY + boxCol.offset.y);

            //itembox 생성 체크 break 걸기
            int safeCnt = 0;

            while (true)
            {
                if (safeCnt > 1000)
                {
                    m_isBoxBreak = true;
                    break;
                }

                safeCnt++;
                bool isAble     = false;

                //collider  체크
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble  = true;
                    }
                }

                if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble)
                {
                    Collider2D[] colliders = Physics2D.OverlapBoxAll(_pos, boxCol.size, 0f);
                    if (colliders.Length != 0)
                    {
                        isAble = true;
                    }
                }

                if (isAble)
                {
                    widthPos                = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                    heightPos               = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                    fPosX                   = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                    fPosY                   = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

                    _pos.x                  = fPosX + boxCol.offset.x;
                    _pos.y                  = fPosY + boxCol.offset.y;

                    continue;
                }

                GameObject box              = Instantiate(resObj, new Vector3(fPosX, fPosY, fPosY * 0.1f), Quaternion.identity) as GameObject;
                box.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));

                // The open time comes from the stage data, so every item box on a stage takes the
                // same time to open.
                box.GetComponent<BoxObj>().SetOpenTime(stageData.m_fItemBoxOpenTime);

                stage.m_pItemBoxObjs.Add(box.GetComponent<BoxObj>());

                break;
            }
        }
    }

    /// <summary>
    /// Works like item boxes but uses the theme's buff box ids and the buff box open time. These
    /// boxes also go into m_pItemBoxObjs, so the first-explore cursors mark them too. The list is
    /// not cleared here, so this must run after RandomSituateItemBox.
    /// </summary>
    void RandomSituateBuffBox(Stage stage, StageManager.StageData stageData)
    {
        for (int i = 0; i < stageData.m_iBuffBoxCnt; ++i)
        {
            MapManager.ThemaData themaData          = MapManager.GetInst().GetMapThemaData(stageData.m_iThemaId);

            int _boxId                              = themaData.m_aBuffBoxIds[UnityEngine.Random.Range(0, themaData.m_aBuffBoxIds.Length)];

            UnityEngine.Object resObj               = ResourcesManager.GetInst().GetBuffBoxResources(_boxId.ToString()) as GameObject;
            BoxCollider2D boxCol                    = (resObj as GameObject).GetComponent<BoxCollider2D>();

            int widthPos                            = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            int heightPos                           = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

            float fPosX                             = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
            float fPosY                             = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

            Vector2 _pos                            = new Vector2(fPosX + boxCol.offset.x, fPosY + boxCol.offset.y);

            //buffbox 생성 체크 break 걸기
            int safeCnt                             = 0;

            while (true)
            {
                if (safeCnt > 1000)
                {
                    m_isBoxBreak                    = true;
                    break;
                }

                safeCnt++;
                bool isAble = false;

                //collider  체크
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble = true;
                    }
                }

                if (!isAble)
                {
                    Collider2D[] colliders = Physics2D.OverlapBoxAll(_pos, boxCol.size, 0f);
                    if (colliders.Length != 0)
                    {
                        isAble = true;
                    }
                }

                if (isAble)
                {
                    widthPos                        = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                    heightPos                       = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                    fPosX                           = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                    fPosY                           = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

                    _pos.x                          = fPosX + boxCol.offset.x;
                    _pos.y                          = fPosY + boxCol.offset.y;

                    continue;
                }

                GameObject box                      = Instantiate(resObj, new Vector3(fPosX, fPosY, fPosY * 0.1f), Quaternion.identity) as GameObject;
                box.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));

                box.GetComponent<BoxObj>().SetOpenTime(stageData.m_fBuffBoxOpenTime);

                stage.m_pItemBoxObjs.Add(box.GetComponent<BoxObj>());

                break;
            }
        }
    }

    /// <summary>
    /// Places one ad box made from the in-game item prefab, typed AdBox with ref 1, replacing any
    /// earlier one on this stage. If no cell is found, it sets m_isBuffBreak and the stage has no
    /// ad box.
    /// </summary>
    void RandomsituateAdBox(Stage stage, StageManager.StageData stageData)
    {
        if (stage.m_pAdBoxObj != null)
        {
            DestroyImmediate(stage.m_pAdBoxObj);
        }

        stage.m_pAdBoxObj = null;

        UnityEngine.Object resObj       = m_pInGameItem;
        BoxCollider2D boxCol            = (resObj as GameObject).GetComponent<BoxCollider2D>();

        int widthPos                    = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
        int heightPos                   = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

        float fPosX                     = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
        float fPosY                     = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

        Vector2 _pos                    = new Vector2(fPosX + boxCol.offset.x, fPosY + boxCol.offset.y);

        int safeCnt                     = 0;

        while (true)
        {
            if (safeCnt > 1000)
            {
                m_isBuffBreak           = true;
                break;
            }

            safeCnt                     += 1;
            bool isAble                 = false;

            //collider  체크
            if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                {
                    isAble              = true;
                }
            }

            if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                {
                    isAble              = true;
                }
            }

            if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                {
                    isAble              = true;
                }
            }

            if (!isAble)
            {
                Collider2D[] colliders  = Physics2D.OverlapBoxAll(_pos, boxCol.size, 0f);
                if (colliders.Length != 0)
                {
                    isAble              = true;
                }
            }

            if (isAble)
            {
                widthPos                = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                heightPos               = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                fPosX                   = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                fPosY                   = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

                _pos.x                  = fPosX + boxCol.offset.x;
                _pos.y                  = fPosY + boxCol.offset.y;

                continue;
            }

            GameObject box              = Instantiate(m_pInGameItem, new Vector3(fPosX, fPosY, fPosY * 0.1f), Quaternion.identity) as GameObject;
            box.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));
            
            ItemObj pItemObj            = box.GetComponent<ItemObj>();
            ItemObj.Item item           = new ItemObj.Item();
            item.m_iType                = ItemObj.Type.AdBox;
            item.m_iRefId               = 0;
            item.m_iRef                 = 1;
            pItemObj.Init(item);

            stage.m_pAdBoxObj           = pItemObj;

            break;
        }
    }

    /// <summary>
    /// Places loose buff pickups; the count and each buff id come from the stage tables. Only
    /// non-trigger colliders block a cell here, so pickups may sit inside trigger areas. They are
    /// parented to the map root rather than to Object, at scale 0.9.
    /// </summary>
    void RandomSituateBuff(Stage stage, StageManager.StageData stageData)
    {
        //Buff box 초기화
        for (int i = 0; i < stage.m_pBuffObjs.Count; ++i)
        {
            DestroyImmediate(stage.m_pBuffObjs[i]);
        }

        stage.m_pBuffObjs.Clear();

        int cnt                         = SubUtill.GetTwoArrayRandomValue(stageData.m_aBuffCntRate);

        for (int i = 0; i < cnt; ++i)
        {
            // Each pickup draws its own buff id, so ids can repeat on a stage.
            int id                      = SubUtill.GetTwoArrayRandomValue(stageData.m_aBuffSetRate);
            
            UnityEngine.Object resObj   = m_pInGameBuff;
            BoxCollider2D boxCol        = (resObj as GameObject).GetComponent<BoxCollider2D>();

            int widthPos                = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            int heightPos               = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

            float fPosX                 = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
            float fPosY                 = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

            Vector2 _pos                = new Vector2(fPosX + boxCol.offset.x, fPosY + boxCol.offset.y);

            //itembox 생성 체크 break 걸기
            int safeCnt                 = 0;

            while (true)
            {
                if (safeCnt > 1000)
                {
                    m_isBuffBreak       = true;
                    break;
                }

                safeCnt++;
                bool isAble             = false;

                //collider  체크
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble          = true;
                    }
                }

                if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble          = true;
                    }
                }

                if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                {
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                    {
                        isAble          = true;
                    }
                }

                if (!isAble)
                {
                    Collider2D[] colliders  = Physics2D.OverlapBoxAll(_pos, boxCol.size, 0f);
                    for (int n = 0; n < colliders.Length; ++n)
                    {
                        if (!colliders[n].isTrigger)
                        {
                            isAble          = true;
                            break;
                        }
                    }
                }

                if (isAble)
                {
                    widthPos                = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                    heightPos               = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                    fPosX                   = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                    fPosY                   = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

                    _pos.x                  = fPosX + boxCol.offset.x;
                    _pos.y                  = fPosY + boxCol.offset.y;

                    continue;
                }

                GameObject buffItem         = Instantiate(m_pInGameBuff, new Vector3(fPosX, fPosY, fPosY * 0.1f), Quaternion.identity) as GameObject;
                buffItem.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform);
                
                buffItem.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                buffItem.GetComponent<BuffObj>().Init(id);

                stage.m_pBuffObjs.Add(buffItem.GetComponent<BuffObj>());

                break;
            }
        }
    }

    /// <summary>
    /// Picks one monster set for the stage and places each of its rows: column 0 of m_aSet is the
    /// monster id and column 1 the count. Each monster gets its id, this controller, a fresh buff
    /// list and m_isBoss false.
    /// </summary>
    void RandomSituateMonster(Stage stage, StageManager.StageData stageData)
    {
        //monster 초기화
        for (int i = 0; i < stage.m_pMonsters.Count; ++i)
        {
            DestroyImmediate(stage.m_pMonsters[i]);
        }

        stage.m_pMonsters.Clear();

        int id                          = SubUtill.GetTwoArrayRandomValue(stageData.m_aMonsterSetRate);

        for (int i = 0; i < MonsterManager.GetInst().GetMonsterSetData(id).m_aSet.GetLength(0); ++i)
        {
            int monsterId               = MonsterManager.GetInst().GetMonsterSetData(id).m_aSet[i, 0];
            int monsterCnt              = MonsterManager.GetInst().GetMonsterSetData(id).m_aSet[i, 1];

            for (int n = 0; n < monsterCnt; ++n)
            {
                // The prefab's capsule collider is read before instantiating so each cell can be
                // tested at that size.
                UnityEngine.Object resObj       = ResourcesManager.GetInst().GetMonsterResources(MonsterManager.GetInst().GetMonsterData(monsterId).m_strResName) as GameObject;
                CapsuleCollider2D capCol        = (resObj as GameObject).GetComponent<CapsuleCollider2D>();

                int widthPos                    = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                int heightPos                   = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                float fPosX                     = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                float fPosY                     = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

                Vector2 _pos                    = new Vector2(fPosX + capCol.offset.x, fPosY + capCol.offset.y);

                //몬스터 생성 체크 break 걸기
                int safeCnt                     = 0;

                while (true)
                {
                    if (safeCnt > 1000)
                    {
                        m_isMonsterBreak        = true;
                        break;
                    }

                    safeCnt++;
                    bool isAble                 = false;

                    //collider  체크
                    if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                        {
                            isAble              = true;
                        }
                    }

                    if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                        {
                            isAble              = true;
                        }
                    }

                    if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
                    {
                        if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                        {
                            isAble              = true;
                        }
                    }

                    if (!isAble)
                    {
                        // The horizontal capsule is tested as a middle box plus two end circles.
                        // For a 2 by 1 capsule that is a 1 by 1 box and circles of radius 0.5
                        // centred 0.5 to the left and right of the centre. Only non-trigger
                        // colliders block.
                        Collider2D[] colliders  = Physics2D.OverlapBoxAll(_pos, new Vector2(capCol.size.x - capCol.size.y, capCol.size.y), 0f);
                        for (int j = 0; j < colliders.Length; ++j)
                        {
                            if (!colliders[j].isTrigger)
                            {
                                isAble          = true;
                                break;
                            }
                        }
                    }

                    if (!isAble)
                    {
                        Collider2D[] colliders  = Physics2D.OverlapCircleAll(new Vector2(_pos.x - (capCol.size.x * 0.5f - capCol.size.y * 0.5f), _pos.y), capCol.size.y * 0.5f);
                        for (int j = 0; j < colliders.Length; ++j)
                        {
                            if (!colliders[j].isTrigger)
                            {
                                isAble          = true;
                                break;
                            }
                        }
                    }
                    
                    if (!isAble)
                    {
                        Collider2D[] colliders  = Physics2D.OverlapCircleAll(new Vector2(_pos.x + (capCol.size.x * 0.5f - capCol.size.y * 0.5f), _pos.y), capCol.size.y * 0.5f);
                        for (int j = 0; j < colliders.Length; ++j)
                        {
                            if (!colliders[j].isTrigger)
                            {
                                isAble          = true;
                                break;
                            }
                        }
                    }

                    if (isAble)
                    {
                        widthPos                = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                        heightPos               = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                        fPosX                   = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                        fPosY                   = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

                        _pos.x                  = fPosX + capCol.offset.x;
                        _pos.y                  = fPosY + capCol.offset.y;

                        continue;
                    }

                    // Monsters go under the Object node of their own map and are added to that
                    // stage's list, which FixedUpdate moves and updates while the stage is
                    // current.
                    GameObject monster          = Instantiate(resObj, new Vector3(fPosX, fPosY, fPosY * 0.1f), Quaternion.identity) as GameObject;
                    monster.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));
                    monster.GetComponent<Monster>().SetId(monsterId);
                    monster.GetComponent<Monster>().SetPlayScene(this);
                    monster.GetComponent<Monster>().m_isBoss  = false;
                    monster.GetComponent<Monster>().m_lBuffList = new List<Buff>();

                    stage.m_pMonsters.Add(monster.GetComponent<Monster>());

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Places one boss using the same capsule test as normal monsters, with m_isBoss true. It is
    /// added to the stage's monster list, so it counts in the monster label. If no cell is found,
    /// m_isMonsterBreak is set and no boss appears.
    /// </summary>
    void RandomSituateBossMonster(Stage stage, int monsterId)
    {
        UnityEngine.Object resObj   = ResourcesManager.GetInst().GetMonsterResources(MonsterManager.GetInst().GetMonsterData(monsterId).m_strResName) as GameObject;
        CapsuleCollider2D capCol    = (resObj as GameObject).GetComponent<CapsuleCollider2D>();

        int widthPos        = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
        int heightPos       = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

        float fPosX         = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
        float fPosY         = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

        Vector2 _pos           = new Vector2(fPosX + capCol.offset.x, fPosY + capCol.offset.y);

        //보스 생성 체크 break 걸기
        int safeCnt = 0;

        while (true)
        {
            if (safeCnt > 1000)
            {
                m_isMonsterBreak = true;
                break;
            }

            safeCnt += 1;
            bool isAble = false;

            //collider  체크
            if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                {
                    isAble = true;
                }
            }

            if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[1].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                {
                    isAble = true;
                }
            }

            if (!isAble && stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTileData(widthPos, heightPos) != PlayScene_MapGenerator.EMPTY_BLOCK)
            {
                if (stage.m_pMapGenerator.m_pMap.Tilemaps[2].GetTile(widthPos, heightPos).collData.type != CreativeSpore.SuperTilemapEditor.eTileCollider.None)
                {
                    isAble = true;
                }
            }

            if (!isAble)
            {
                Collider2D[] colliders = Physics2D.OverlapBoxAll(_pos, new Vector2(capCol.size.x - capCol.size.y, capCol.size.y), 0f);
                for (int j = 0; j < colliders.Length; ++j)
                {
                    if (!colliders[j].isTrigger)
                    {
                        isAble = true;
                        break;
                    }
                }
            }

            if (!isAble)
            {
                Collider2D[] colliders = Physics2D.OverlapCircleAll(new Vector2(_pos.x - (capCol.size.x * 0.5f - capCol.size.y * 0.5f), _pos.y), capCol.size.y * 0.5f);
                for (int j = 0; j < colliders.Length; ++j)
                {
                    if (!colliders[j].isTrigger)
                    {
                        isAble = true;
                        break;
                    }
                }
            }

            if (!isAble)
            {
                Collider2D[] colliders = Physics2D.OverlapCircleAll(new Vector2(_pos.x + (capCol.size.x * 0.5f - capCol.size.y * 0.5f), _pos.y), capCol.size.y * 0.5f);
                for (int j = 0; j < colliders.Length; ++j)
                {
                    if (!colliders[j].isTrigger)
                    {
                        isAble = true;
                        break;
                    }
                }
            }

            if (isAble)
            {
                widthPos = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapWidthSellSzie);
                heightPos = UnityEngine.Random.Range(0, stage.m_pMapGenerator.m_iMapHeightSellSize);

                fPosX = widthPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x * 0.5f;
                fPosY = heightPos * stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y + stage.m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y * 0.5f;

                _pos.x = fPosX + capCol.offset.x;
                _pos.y = fPosY + capCol.offset.y;

                continue;
            }

            GameObject monster              = Instantiate(resObj, new Vector3(fPosX, fPosY, fPosY * 0.1f), Quaternion.identity) as GameObject;
            monster.transform.SetParent(stage.m_pMapGenerator.m_pMap.transform.Find("Object"));
            monster.GetComponent<Monster>().SetId(monsterId);
            monster.GetComponent<Monster>().SetPlayScene(this);
            monster.GetComponent<Monster>().m_isBoss        = true;
            monster.GetComponent<Monster>().m_lBuffList     = new List<Buff>();

            stage.m_pMonsters.Add(monster.GetComponent<Monster>());

            break;
        }
    }

    //루비 드랍
    public void DropRuby(Transform trans)
    {
        // Decides and places one ruby drop near trans. Range(1, 1001) gives 1..1000, compared with
        // m_fRubyRate * 10, so the rate is a percent in steps of 0.1: a rate of 2.5 passes 25
        // times in 1000.
        int _random = UnityEngine.Random.Range(1, 1001);

        if (_random <= StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_fRubyRate * 10)
        {
            // The amount runs from m_iMinRuby to m_iMaxRuby - 1, because the int Range leaves out
            // its maximum; equal bounds give the minimum.
            int rubyCnt                 = UnityEngine.Random.Range(StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iMinRuby, StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iMaxRuby);

            //drop 체크 break 걸기
            int safeCnt                 = 0;

            // Tries up to 101 random directions at 0.8 to 1 unit. A direction is rejected if the
            // ray toward it hits an Untagged collider or a NextPos or PrevPos marker. If all fail,
            // it logs and drops nothing.
            while (true)
            {
                if (safeCnt > 100)
                {
                    SubUtill.ShowLog("drop ruby break");
                    break;
                }

                safeCnt += 1;

                Ray2D ray               = new Ray2D(trans.position, Vector2.zero);
                Vector2 _pos            = trans.position;
                Vector2 _dir            = _pos + SubUtill.GetRandomMoveDir() * UnityEngine.Random.Range(0.8f, 1.0f);

                Vector3 _m_vec          = _dir - (Vector2)trans.position;
                // The relative move also shifts z by a tenth of the y change, which keeps the
                // depth rule z = y * 0.1 at the landing point.
                _m_vec.z                = _m_vec.y * 0.1f;

                RaycastHit2D[] hits     = Physics2D.RaycastAll(ray.origin, _dir - _pos, Vector2.Distance(_dir, _pos));
                bool isAble             = false;

                for (int n = 0; n < hits.Length; ++n)
                {
                    if (hits[n].collider.CompareTag("Untagged") || hits[n].collider.CompareTag("NextPos") || hits[n].collider.CompareTag("PrevPos"))
                    {
                        isAble          = true;
                        break;
                    }
                }

                if (!isAble)
                {
                    GameObject rubyObj  = Instantiate(m_pInGameItem, trans.position, Quaternion.identity);
                    // The pickup's collider stays off while it flies out and grows from half size
                    // over 0.5 s, so it cannot be collected in mid-flight.
                    rubyObj.GetComponent<BoxCollider2D>().enabled   = false;
                    rubyObj.transform.SetParent(m_pNowStage.m_pMap.transform);
                    rubyObj.transform.localScale    = new Vector3(0.5f, 0.5f, 0.5f);
                    rubyObj.transform.DOScale(Vector3.one, 0.5f);
                    rubyObj.transform.DOMove(_m_vec, 0.5f).SetRelative().OnComplete(() =>
                    {
                        rubyObj.GetComponent<BoxCollider2D>().enabled       = true;
                    });
                    ItemObj pItemObj                                        = rubyObj.GetComponent<ItemObj>();
                    ItemObj.Item item                                       = new ItemObj.Item();
                    item.m_iType                                            = ItemObj.Type.Ruby;
                    item.m_iRefId                                           = 0;
                    item.m_iRef                                             = rubyCnt;
                    pItemObj.Init(item);

                    break;
                }
            }
        }
    }

    //돈 드랍
    public void DropGold(Transform trans)
    {
        // Decides and places one gold drop near trans. Range(1, 101) gives 1..100, so m_iGoldRate
        // is a plain percent; the amount runs from m_iMinGold to m_iMaxGold - 1.
        int _random = UnityEngine.Random.Range(1, 101);

        if (_random <= StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iGoldRate)
        {
            int goldCnt                 = UnityEngine.Random.Range(StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iMinGold, StageManager.GetInst().GetStageById(m_pNowStage.m_iId).m_iMaxGold);

            //drop 체크 break 걸기
            bool isNextSituate          = true;
            Vector2 _pos                = Vector2.zero;
            Vector2 _dir                = Vector2.zero;
            Vector3 _m_vec              = Vector3.zero;
            int safeCnt                 = 0;

            // The same direction search as DropRuby; the loop ends as soon as a direction is
            // accepted and the gold is placed.
            while (isNextSituate)
            {
                if (safeCnt > 100)
                {
                    SubUtill.ShowLog("drop gold break");
                    break;
                }

                safeCnt                 += 1;

                Ray2D ray               = new Ray2D(trans.position, Vector2.zero);
                _pos                    = trans.position;
                _dir                    = _pos + SubUtill.GetRandomMoveDir() * UnityEngine.Random.Range(0.8f, 1.0f);

                _m_vec                  = _dir - (Vector2)trans.position;
                _m_vec.z                = _m_vec.y * 0.1f;

                RaycastHit2D[] hits     = Physics2D.RaycastAll(ray.origin, _dir - _pos, Vector2.Distance(_dir, _pos));
                isNextSituate           = false;

                for (int n = 0; n < hits.Length; ++n)
                {
                    if (hits[n].collider.CompareTag("Untagged") || hits[n].collider.CompareTag("NextPos") || hits[n].collider.CompareTag("PrevPos"))
                    {
                        isNextSituate   = true;
                        break;
                    }
                }

                if (!isNextSituate)
                {
                    GameObject goldObj  = Instantiate(m_pInGameItem, trans.position, Quaternion.identity);
                    goldObj.GetComponent<BoxCollider2D>().enabled   = false;
                    goldObj.transform.SetParent(m_pNowStage.m_pMap.transform);
                    goldObj.transform.localScale    = new Vector3(0.5f, 0.5f, 0.5f);
                    goldObj.transform.DOScale(Vector3.one, 0.5f);
                    goldObj.transform.DOMove(_m_vec, 0.5f).SetRelative().OnComplete(() =>
                    {
                        goldObj.GetComponent<BoxCollider2D>().enabled       = true;
                    });
                    ItemObj pItemObj                                        = goldObj.GetComponent<ItemObj>();
                    ItemObj.Item item                                       = new ItemObj.Item();
                    item.m_iType                                            = ItemObj.Type.Gold;
                    item.m_iRefId                                           = 0;
                    item.m_iRef                                             = goldCnt;
                    pItemObj.Init(item);
                }
            }
        }
    }

    //아이템 셋 드랍
    public void DropItemSet(Transform trans, int[,] cntRate, int[,] setRate)
    {
        // Draws a count from cntRate and then an item id from setRate for each one, dropping one
        // pickup per draw; the same id can be dropped more than once.
        int cnt                     = SubUtill.GetTwoArrayRandomValue(cntRate);

        for (int i = 0; i < cnt; ++i)
        {
            int id                  = SubUtill.GetTwoArrayRandomValue(setRate);

            DropItem(trans, id);
        }
    }

    //?개 아이템 drop
    public void DropItem(Transform trans, int id)
    {
        // Drops one pickup of the given item id with count 1, using the same direction search and
        // fly-out as gold.
        ItemManager.ItemData pItemData  = ItemManager.GetInst().GetItemData(id);

        //drop 체크 break 걸기
        bool                isNextSituate       = true;
        Vector2             _pos                = Vector2.zero;
        Vector2             _dir                = Vector2.zero;
        Vector3             _m_vec              = Vector3.zero;
        int                 safeCnt             = 0;

        while (isNextSituate)
        {
            if (safeCnt > 100)
            {
                SubUtill.ShowLog("drop item break");
                break;
            }

            safeCnt += 1;

            Ray2D ray           = new Ray2D(trans.position, Vector2.zero);
            _pos                = trans.position;
            _dir                = _pos + SubUtill.GetRandomMoveDir() * UnityEngine.Random.Range(0.8f, 1.0f);

            _m_vec              = _dir - (Vector2)trans.position;
            _m_vec.z            = _m_vec.y * 0.1f;

            RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, _dir - _pos, Vector2.Distance(_dir, _pos));
            isNextSituate       = false;

            for (int n = 0; n < hits.Length; ++n)
            {
                if (hits[n].collider.CompareTag("Untagged") || hits[n].collider.CompareTag("NextPos") || hits[n].collider.CompareTag("PrevPos"))
                {
                    isNextSituate = true;
                    break;
                }
            }

            if (!isNextSituate)
            {
                GameObject itemObj  = Instantiate(m_pInGameItem, trans.position, Quaternion.identity);
                itemObj.GetComponent<BoxCollider2D>().enabled   = false;
                itemObj.transform.SetParent(m_pNowStage.m_pMap.transform);
                itemObj.transform.localScale    = new Vector3(0.5f, 0.5f, 0.5f);
                itemObj.transform.DOScale(Vector3.one, 0.5f);
                itemObj.transform.DOMove(_m_vec, 0.5f).SetRelative().OnComplete(() =>
                {
                    itemObj.GetComponent<BoxCollider2D>().enabled           = true;
                });
                ItemObj pItemObj    = itemObj.GetComponent<ItemObj>();
                ItemObj.Item item   = new ItemObj.Item();
                item.m_iType        = ItemObj.Type.Items;
                item.m_iRefId       = pItemData.m_iId;
                item.m_iRef         = 1;
                pItemObj.Init(item);
            }
        }
    }

    //버프 셋 드랍
    public void DropBuffSet(Transform trans, int[,] cntRate, int[,] setRate)
    {
        // Draws a count from cntRate and a buff pack id from setRate for each, dropping one buff
        // pickup per draw.
        int cnt                     = SubUtill.GetTwoArrayRandomValue(cntRate);

        for (int i = 0; i < cnt; ++i)
        {
            int id                  = SubUtill.GetTwoArrayRandomValue(setRate);

            DropBuff(trans, id);
        }
    }

    //버프 셋 drop
    public void DropBuff(Transform trans, int id)
    {
        // Drops one buff pickup with the same direction search. It grows to 0.9 scale, matching
        // placed buffs, and is set up with the given id.
        BuffManager.BuffSetData pBuffPack   = BuffManager.GetInst().GetBuffPackData(id);

        //drop 체크 break 걸기
        bool                isNextSituate   = true;
        Vector2             _pos            = Vector2.zero;
        Vector2             _dir            = Vector2.zero;
        Vector3             _m_vec          = Vector3.zero;
        int                 safeCnt         = 0;

        while (isNextSituate)
        {
            if (safeCnt > 100)
            {
                SubUtill.ShowLog("drop buff break");
                break;
            }

            safeCnt += 1;

            Ray2D ray           = new Ray2D(trans.position, Vector2.zero);
            _pos                = trans.position;
            _dir                = _pos + SubUtill.GetRandomMoveDir() * UnityEngine.Random.Range(0.8f, 1.0f);

            _m_vec              = _dir - (Vector2)trans.position;
            _m_vec.z            = _m_vec.y * 0.1f;

            RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, _dir - _pos, Vector2.Distance(_dir, _pos));
            isNextSituate       = false;

            for (int n = 0; n < hits.Length; ++n)
            {
                if (hits[n].collider.CompareTag("Untagged") || hits[n].collider.CompareTag("NextPos") || hits[n].collider.CompareTag("PrevPos"))
                {
                    isNextSituate = true;
                    break;
                }
            }

            if (!isNextSituate)
            {
                GameObject BuffObj = Instantiate(m_pInGameBuff, trans.position, Quaternion.identity);
                BuffObj.GetComponent<BoxCollider2D>().enabled   = false;
                BuffObj.transform.SetParent(m_pNowStage.m_pMap.transform);
                BuffObj.transform.localScale    = new Vector3(0.5f, 0.5f, 0.5f);
                BuffObj.transform.DOScale(Vector3.one * 0.9f, 0.5f);
                BuffObj.transform.DOMove(_m_vec, 0.5f).SetRelative().OnComplete(() =>
                {
                    BuffObj.GetComponent<BoxCollider2D>().enabled       = true;
                });
                BuffObj.GetComponent<global::BuffObj>().Init(id);
            }
        }
    }

    /// <summary>
    /// The feedback panel is turned on before each dialog, so a dialog can open even while the
    /// panel is hidden.
    /// </summary>
    public void OpenOkPanel(string str, UI_Ok.State state)
    {
        m_pFeedBackPanel.gameObject.SetActive(true);
        m_pFeedBackPanel.OpenOkPanel(str, state);
    }

    public void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg, ChemiJson.JsonObjectCollection jsonData = null)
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

    /// <summary>
    /// Skips on the spot when the tutorial is already recorded as cleared; otherwise the web
    /// request component clears it first.
    /// </summary>
    public void TutorialSkip()
    {
        if (PlayerManager.GetInst().m_isClearTutorial)
        {
            TutorialManager.Instance.SkipTutorial();
        }
        else
        {
            m_pPlayWebRequest.ClearTutorial(true);
        }
    }

    public Dictionary<int, Stage> GetStageMap()
    {
        return m_dStageMap;
    }

    public Stage GetNowStage()
    {
        return m_pNowStage;
    }

    /// <summary>
    /// 1-based key of the current stage in the map returned by GetStageMap.
    /// </summary>
    public int GetNowStageNum()
    {
        return m_iNowStage;
    }
}
