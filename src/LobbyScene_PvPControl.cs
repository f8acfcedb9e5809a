/*
 * The lobby's PvP side (the object "PvPController"): the PvP panel, the season reward panel, the
 * battle units and the replay of a battle from a post message.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;

public class LobbyScene_PvPControl : MonoBehaviour
{
    /// <summary>Seconds between two blows of a striker at the gate.</summary>
    const float ATTACK_INTERVAL = 1.0f;

    public GameObject m_pPvPPanel;
    public GameObject m_pPvPRewardPanel;   // 지난 시즌 순위 보상
    public GameObject m_pPvPResultPanel;   // 전투 결과
    public UIGrid m_pRankRewardGrid;
    public GameObject m_pRankRewardContent;  // 순위 보상 항목 프리팹

    private LobbyScene_Controller m_pLobbyScene;
    private bool m_isBattle;  // BattleCreation에서 전투 끝까지

    /// <summary>Sets up the battle that an attacker's or defender's view of the lobby shows; the player's own view has none.</summary>
    public void BattleCreation()
    {
        if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.ePlayerView)
        {
            return;
        }

        // 전투 유닛: 게이트로 달려가 공격한다
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        m_isBattle = true;
        List<CharacterManager.CharacterOwn> lBattleUnitList = SceneTransManager.GetInst().GetBattleUnitList();
        for (int i = 0; i < lBattleUnitList.Count; i++)
        {
            LobbyScene_CharacterUnit pUnit = Instantiate(m_pLobbyScene.m_pCharacterUnitRes).GetComponent<LobbyScene_CharacterUnit>();
            pUnit.Init(lBattleUnitList[i], m_pLobbyScene);
            pUnit.SetStartState();
            m_pLobbyScene.m_lCharacterUnitList.Add(pUnit);
        }
    }

    /// <summary>Closes the open PvP panels; false when none was open.</summary>
    public bool CloseAllPanel()
    {
        if (m_pPvPResultPanel.activeSelf)
        {
            ResultOkBtn();
        }
        else if (m_pPvPRewardPanel.activeSelf)
        {
            PvPRewardOkBtn();
        }
        else if (m_pPvPPanel.activeSelf)
        {
            ClosePvPPanel();
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>The player's BP, record and weekly rank, the rank rewards, and the enemy once a match found one.</summary>
    public void OpenPvPPanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        m_pLobbyScene.OpenPanelAnimation(m_pPvPPanel);
        m_pPvPPanel.SetActive(true);
        m_pPvPResultPanel.SetActive(false);
        m_pPvPRewardPanel.SetActive(false);

        m_pPvPPanel.transform.Find("Bp").GetComponent<UILabel>().text = "BP " + PlayerManager.GetInst().m_iPvPBP;
        m_pPvPPanel.transform.Find("Record").GetComponent<UILabel>().text = PlayerManager.GetInst().m_iPvPWin + "W " + PlayerManager.GetInst().m_iPvPLose + "L";
        m_pPvPPanel.transform.Find("Rank").GetComponent<UILabel>().text = PvPManager.GetInst().m_iWeeklyRank.ToString();
        m_pPvPPanel.transform.Find("Enemy").gameObject.SetActive(false);
        m_pPvPPanel.transform.Find("BattleBtn").gameObject.SetActive(false);

        for (int i = m_pRankRewardGrid.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(m_pRankRewardGrid.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < RewardManager.GetInst().m_lPvPRankRewardDataList.Count; i++)
        {
            RewardManager.PvPRankRewardData pData = RewardManager.GetInst().m_lPvPRankRewardDataList[i];
            GameObject pContent = NGUITools.AddChild(m_pRankRewardGrid.gameObject, m_pRankRewardContent);
            pContent.transform.Find("Rank").GetComponent<UILabel>().text = pData.m_iRank.ToString();
            SetRewards(pContent.transform.Find("Rewards"), pData.m_aRewards);
        }
        m_pRankRewardGrid.Reposition();
    }

    /// <summary>Closes the PvP panel; in a battle's view it also goes home to the player's own shelter.</summary>
    public void ClosePvPPanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        m_pPvPPanel.SetActive(false);
        if (SceneTransManager.GetInst().GetLobbyViewPoint() != SceneTransManager.ViewPoint.ePlayerView)
        {
            SceneTransManager.GetInst().GoToLobbyScene(SceneTransManager.ViewPoint.ePlayerView, RoomManager.GetInst().m_lRoomFloorData, PlayerManager.GetInst().m_lCharacterList, null, PlayerManager.GetInst().m_iGateHP);
        }
    }

    /// <summary>The last season's rank and its rewards (PvPManager's m_pPrevSeasonRankData).</summary>
    public void OpenPvPRewardPanel()
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        m_pLobbyScene.OpenPanelAnimation(m_pPvPRewardPanel);
        m_pPvPRewardPanel.SetActive(true);

        JsonObjectCollection pPrevSeason = PvPManager.GetInst().m_pPrevSeasonRankData;
        m_pPvPRewardPanel.transform.Find("Rank").GetComponent<UILabel>().text = pPrevSeason["rank"].GetValue().ToString();
        JsonArrayCollection pRewards = (JsonArrayCollection)pPrevSeason["rewards"];
        int[,] aRewards = new int[pRewards.Count, 3];
        for (int i = 0; i < pRewards.Count; i++)
        {
            JsonObjectCollection pReward = (JsonObjectCollection)pRewards[i];
            aRewards[i, 0] = int.Parse(pReward["type"].GetValue().ToString());
            aRewards[i, 1] = int.Parse(pReward["refId"].GetValue().ToString());
            aRewards[i, 2] = int.Parse(pReward["ref"].GetValue().ToString());
        }
        SetRewards(m_pPvPRewardPanel.transform.Find("Rewards"), aRewards);
    }

    /// <summary>The season reward panel's OK: the rewards are revealed, then the PvP panel opens.</summary>
    public void PvPRewardOkBtn()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        m_pPvPRewardPanel.SetActive(false);
        RewardManager.GetInst().ParseRewardData((JsonArrayCollection)PvPManager.GetInst().m_pPrevSeasonRankData["rewards"]);
        PvPManager.GetInst().m_pPrevSeasonRankData = null;
        m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.PvPRankReward, LobbyScene_RewardResultPanel.BoxType.Default);
    }

    /// <summary>pvp/match found an enemy (PvPManager's m_pEnemyData): its name, BP and gate, and the battle button.</summary>
    public void MatchComplete()
    {
        JsonObjectCollection pEnemyUser = (JsonObjectCollection)PvPManager.GetInst().m_pEnemyData["user"];
        Transform pEnemy = m_pPvPPanel.transform.Find("Enemy");
        pEnemy.gameObject.SetActive(true);
        pEnemy.Find("Name").GetComponent<UILabel>().text = pEnemyUser["name"].GetValue().ToString();
        pEnemy.Find("Bp").GetComponent<UILabel>().text = "BP " + pEnemyUser["bp"].GetValue();
        pEnemy.Find("GateHp").GetComponent<UILabel>().text = GetGateHp(GetEnemyFloorList()).ToString();
        m_pPvPPanel.transform.Find("BattleBtn").gameObject.SetActive(true);
    }

    /// <summary>The battle button: the citizen list opens to choose the strikers (LobbyScene_CitizenListContent fills m_pSelectCharacterList).</summary>
    public void BattleBtn()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        m_pPvPPanel.SetActive(false);
        m_pLobbyScene.m_pSelectCharacterList.Clear();
        m_pLobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.PvP, true);
    }

    /// <summary>pvp/battleStart took the strikers (PvPManager's m_pMyStrikers): the battle runs on a new seed in the enemy's shelter.</summary>
    public void BattleStartComplete()
    {
        PvPManager.GetInst().SetSeed(Random.Range(0, int.MaxValue));
        GoToBattle(SceneTransManager.ViewPoint.eAttackerView);
    }

    /// <summary>Replays the battle that a PvP result post message (StorageManager's m_jRef) records.</summary>
    public void PvPReplayByPostMsg(JsonObjectCollection jData)
    {
        PvPManager.GetInst().SetSeed(int.Parse(jData["randomSeed"].GetValue().ToString()));
        PvPManager.GetInst().m_pMyStrikers = (JsonObjectCollection)jData["striker"];
        PvPManager.GetInst().m_pEnemyData = (JsonObjectCollection)jData["enemy"];
        GoToBattle(SceneTransManager.ViewPoint.eDefenderView);
    }

    /// <summary>pvp/battleEnd took the report: the result and its rewards show.</summary>
    public void BattleEndComplete()
    {
        m_pPvPResultPanel.SetActive(true);
        m_pPvPResultPanel.transform.Find("Result").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText(PvPManager.GetInst().m_isWin ? "PVP_WIN" : "PVP_LOSE");
        m_pPvPResultPanel.transform.Find("Bp").GetComponent<UILabel>().text = "BP " + PlayerManager.GetInst().m_iPvPBP;
        List<RewardManager.RewardData> lRewards = RewardManager.GetInst().m_lParseRewardDataList;
        int[,] aRewards = new int[lRewards.Count, 3];
        for (int i = 0; i < lRewards.Count; i++)
        {
            aRewards[i, 0] = (int)lRewards[i].m_eType;
            aRewards[i, 1] = lRewards[i].m_iRefId;
            aRewards[i, 2] = int.Parse(lRewards[i].m_strRef);
        }
        SetRewards(m_pPvPResultPanel.transform.Find("Rewards"), aRewards);
    }

    /// <summary>The result panel's OK: the PvP panel opens. The rewards the panel showed are the player's already
    /// (the answer's goods), so they are not revealed, which would credit them again.</summary>
    public void ResultOkBtn()
    {
        m_pPvPResultPanel.SetActive(false);
        RewardManager.GetInst().m_lParseRewardDataList.Clear();
        OpenPvPPanel();
    }

    /// <summary>
    /// The battle in a battle's view: each striker at the gate strikes it every ATTACK_INTERVAL for
    /// its AP (double on a critical hit by its LUCK) at 1 RP a blow, and the gate's defenders strike
    /// back for their summed AP unless the striker avoids it by its DEX. A broken gate wins; when
    /// no striker has HP and RP left, the battle is lost. Every roll comes from PvPManager's seed.
    /// </summary>
    void Update()
    {
        if (!m_isBattle)
        {
            return;
        }

        bool isStrikerLeft = false;
        for (int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            LobbyScene_CharacterUnit pUnit = m_pLobbyScene.m_lCharacterUnitList[i];
            CharacterManager.CharacterOwn pOwn = pUnit.m_pCharacterOwn;
            if (!pOwn.m_isBattleEnb || pOwn.m_iHp <= 0 || pOwn.m_iRp <= 0)
            {
                continue;
            }
            isStrikerLeft = true;
            if (pUnit.m_iBattleStep != 2)
            {
                continue;
            }
            pUnit.m_fBattleTimer += Time.deltaTime;
            if (pUnit.m_fBattleTimer < ATTACK_INTERVAL)
            {
                continue;
            }
            pUnit.m_fBattleTimer -= ATTACK_INTERVAL;

            int iDamage = CharacterManager.GetInst().GetCharacterAp(pOwn);
            if (PvPManager.GetInst().RandomRange(1, 100) <= CharacterManager.GetInst().GetLuckData(pOwn.GetLuck()).m_iInvasionCriticalRate)
            {
                iDamage *= 2;
            }
            pOwn.m_iRp--;
            bool isBroken = SceneTransManager.GetInst().OffsetGateHp(-iDamage);
            m_pLobbyScene.UpdateGateRoom();
            if (isBroken)
            {
                EndBattle(true);
                return;
            }

            if (PvPManager.GetInst().RandomRange(1, 100) > CharacterManager.GetInst().GetDexData(pOwn.GetDex()).m_iInvasionAvoidRate)
            {
                pOwn.m_iHp = System.Math.Max(0, pOwn.m_iHp - GetGateDefenceAp());
            }
            pUnit.RefreshHPBar();
            if (pOwn.m_iHp <= 0 || pOwn.m_iRp <= 0)
            {
                pUnit.gameObject.SetActive(false);
            }
        }

        if (!isStrikerLeft)
        {
            EndBattle(false);
        }
    }

    void EndBattle(bool isWin)
    {
        m_isBattle = false;
        PvPManager.GetInst().m_isWin = isWin;
        if (SceneTransManager.GetInst().GetLobbyViewPoint() == SceneTransManager.ViewPoint.eAttackerView)
        {
            m_pLobbyScene.m_pLobbyWebRequest.PvPBattleEnd();
        }
        else
        {
            // 다시보기는 결과만 보여 준다: 메일의 isWin 처럼 방어자의 결과
            PvPManager.GetInst().m_isWin = !isWin;
            RewardManager.GetInst().m_lParseRewardDataList.Clear();
            BattleEndComplete();
        }
    }

    /// <summary>The strikers (PvPManager's m_pMyStrikers) go to the enemy's shelter (m_pEnemyData) in the given view.</summary>
    void GoToBattle(SceneTransManager.ViewPoint eViewPoint)
    {
        JsonArrayCollection pStrikers = (JsonArrayCollection)PvPManager.GetInst().m_pMyStrikers["characters"];
        List<CharacterManager.CharacterOwn> lBattleUnitList = new List<CharacterManager.CharacterOwn>();
        for (int i = 0; i < pStrikers.Count; i++)
        {
            CharacterManager.CharacterOwn pOwn = CharacterManager.GetInst().CreateCharacterOwn((JsonObjectCollection)pStrikers[i]);
            pOwn.m_isBattleEnb = true;
            pOwn.m_iBattleIndex = i;
            lBattleUnitList.Add(pOwn);
        }
        PvPManager.GetInst().m_lBattleUnitList = lBattleUnitList;

        List<RoomManager.RoomFloorData> lFloorList = GetEnemyFloorList();
        List<CharacterManager.CharacterOwn> lCharacterList = new List<CharacterManager.CharacterOwn>();
        List<CharacterManager.CharacterOwn> lOutsideList = new List<CharacterManager.CharacterOwn>();
        CharacterManager.GetInst().ParseCharacterData((JsonArrayCollection)PvPManager.GetInst().m_pEnemyData["characters"], lCharacterList, new List<CharacterManager.CharacterOwn>(), lOutsideList, lFloorList);
        SceneTransManager.GetInst().GoToLobbyScene(eViewPoint, lFloorList, lCharacterList, lBattleUnitList, GetGateHp(lFloorList));
    }

    /// <summary>The enemy's floors (m_pEnemyData's shelterFloors) on the shelter's floor table.</summary>
    List<RoomManager.RoomFloorData> GetEnemyFloorList()
    {
        List<RoomManager.RoomFloorData> lFloorList = new List<RoomManager.RoomFloorData>();
        foreach (RoomManager.RoomFloorData pOriginal in RoomManager.GetInst().m_lOriginalRoomFloorData)
        {
            RoomManager.RoomFloorData pFloor = new RoomManager.RoomFloorData();
            pFloor.m_iId = pOriginal.m_iId;
            pFloor.m_iNowFloor = pOriginal.m_iNowFloor;
            pFloor.m_iShelterRoomId = pOriginal.m_iShelterRoomId;
            pFloor.m_iUnlockGold = pOriginal.m_iUnlockGold;
            pFloor.m_aUnlockConditionId = pOriginal.m_aUnlockConditionId;
            pFloor.m_iLevel = 1;
            pFloor.m_isLock = true;
            pFloor.m_dWorkSlotList = new Dictionary<int, CharacterManager.CharacterOwn>();
            lFloorList.Add(pFloor);
        }
        RoomManager.GetInst().ParseRoomsData((JsonArrayCollection)PvPManager.GetInst().m_pEnemyData["shelterFloors"], lFloorList);
        return lFloorList;
    }

    /// <summary>The gate's HP as PlayerManager counts the player's: the HP of every open floor's level.</summary>
    public int GetGateHp(List<RoomManager.RoomFloorData> lFloorList)
    {
        int iHp = 0;
        foreach (RoomManager.RoomFloorData pFloor in lFloorList)
        {
            if (!pFloor.m_isLock)
            {
                iHp += RoomManager.GetInst().GetRoomLevelDataByLevel(pFloor.m_iShelterRoomId, pFloor.m_iLevel).m_iHp;
            }
        }
        return iHp;
    }

    /// <summary>The summed AP of the citizens working in the shown shelter's gate room.</summary>
    int GetGateDefenceAp()
    {
        int iAp = 0;
        foreach (RoomManager.RoomFloorData pFloor in SceneTransManager.GetInst().GetRoomFloorDataList())
        {
            if (RoomManager.GetInst().GetRoomData(pFloor.m_iShelterRoomId).m_iType == RoomManager.ROOM_TYPE.BUNKER)
            {
                foreach (CharacterManager.CharacterOwn pOwn in pFloor.m_dWorkSlotList.Values)
                {
                    iAp += CharacterManager.GetInst().GetCharacterAp(pOwn);
                }
            }
        }
        return iAp;
    }

    /// <summary>One LobbyScene_PvPRewardContent per reward row (type, refId, ref) under the parent.</summary>
    void SetRewards(Transform pParent, int[,] aRewards)
    {
        for (int i = 0; i < pParent.childCount; i++)
        {
            pParent.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < aRewards.GetLength(0); i++)
        {
            pParent.GetChild(i).gameObject.SetActive(true);
            pParent.GetChild(i).GetComponent<LobbyScene_PvPRewardContent>().Init(aRewards[i, 0], aRewards[i, 1], aRewards[i, 2]);
        }
    }
}
