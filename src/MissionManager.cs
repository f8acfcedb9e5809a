/*
 * Holds the mission table (missions.csv) and its open conditions (missions_open_condition.csv),
 * and the state of the player's missions: those whose progress or completion the scenes have not
 * shown yet, the one picked for a change, and when the last free change was made. The player's
 * own missions are PlayerManager.m_pMissionList.
 */
using System.Collections.Generic;
using ChemiJson;
using UnityEngine;

public class MissionManager
{
    /// <summary>
    /// What a mission counts (missions.csv missionType).
    /// </summary>
    public enum MissionType
    {
        AccDistance = 1,
        BestDistance = 2,
        AccExploreTime = 3,
        BestTime = 4,
        ExploreGetGold = 5,
        TotalCitizenLvUp = 6,
        ProductionGold = 7,
        TotalStructure = 8,
        SpecificStructure = 9,
        MakeItem = 10,
        MakeCloth = 11,
        MakeMask = 12,
        MakeBot = 13,
        DecomItem = 14,
        DecomCloth = 15,
        DecomMask = 16,
        DecomBot = 17,
        SellItem = 18,
        SellMaterial = 19,
        SellCloth = 20,
        SellMask = 21,
        SellBot = 22,
    }

    /// <summary>
    /// The condition under which a group of missions may be picked (missions_open_condition.csv
    /// openType, with openRef1 and openRef2 as its values).
    /// </summary>
    public enum MissionOpenType
    {
        FloorUnlock = 1, // openRef2 floors of room openRef1 (0: any room) unlocked
        ShelterUpgrade = 2, // openRef2 shelter upgrades made
        MissionClear = 3, // openRef2 missions cleared
        MapOpen = 4, // map openRef1 unlocked
    }

    public class MissionData
    {
        public int m_iId;
        public MissionType m_eMissionType;
        public int m_iMissionRefId; // the counted thing's id (a room id for SpecificStructure)
        public int m_iQuestId; // the map the mission is played on, 0 for none
        public int m_iMissionRef; // the goal: complete when m_iProgress reaches it
        public RewardManager.Type m_eRewardType;
        public int m_iRewardRefId;
        public int m_iRewardRef; // the reward's amount
        public bool m_isLobbyMission;
        public int m_iServerType;
        public bool m_isDefault;

        public int m_iProgress;
        public bool m_bCheckedProg; // its progress has been shown
        public bool m_bCheckedComp; // its completion has been shown
    }

    public class MissionOpenCondition
    {
        public MissionOpenType m_eOpenType;
        public int m_iOpenRef1;
        public int m_iOpenRef2;
        public int[] m_aMissionIds;
    }

    private static MissionManager m_pInst;

    public List<MissionData> m_lMissionDataList;
    public List<MissionOpenCondition> m_pOpenCondiList;

    /// <summary>
    /// Missions whose progress changed and not yet shown.
    /// </summary>
    public List<MissionData> m_pMissionProgressList;
    /// <summary>
    /// Missions completed and not yet shown.
    /// </summary>
    public List<MissionData> m_pMissionCompleteList;

    public MissionData m_pSelectMissionData;
    public int m_iLastFreeMissionChangeTs;

    public MissionManager()
    {
        m_lMissionDataList = new List<MissionData>();
        m_pOpenCondiList = new List<MissionOpenCondition>();
        m_pMissionProgressList = new List<MissionData>();
        m_pMissionCompleteList = new List<MissionData>();
    }

    public static MissionManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new MissionManager();
        }

        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    public void ClearMission()
    {
        m_lMissionDataList.Clear();
    }

    public void AddMission(MissionData data)
    {
        m_lMissionDataList.Add(data);
    }

    public void ClearMissionOpenCondi()
    {
        m_pOpenCondiList.Clear();
    }

    public void AddMisisonOpenCondition(MissionOpenCondition data)
    {
        m_pOpenCondiList.Add(data);
    }

    /// <summary>
    /// The login answer's open missions ({"missionId"}): the server knows only which are open, so
    /// their progress comes back from the copy SaveMissionProgress keeps in PlayerPrefs.
    /// </summary>
    public void ParseMissionData(JsonArrayCollection data)
    {
        Dictionary<int, int> dProgress = LoadMissionProgress();

        for (int i = 0; i < data.Count; i++)
        {
            JsonObjectCollection mission = (JsonObjectCollection)data[i];
            MissionData missionData = GetMissionData(int.Parse(mission["missionId"].GetValue().ToString()));

            missionData.m_iProgress = dProgress.ContainsKey(missionData.m_iId) ? dProgress[missionData.m_iId] : 0;
            PlayerManager.GetInst().m_pMissionList.Add(missionData);
        }
    }

    /// <summary>
    /// Drops from the two report lists the missions the scenes have shown.
    /// </summary>
    public void Update(float fDeltaTime)
    {
        m_pMissionProgressList.RemoveAll(data => data.m_bCheckedProg);
        m_pMissionCompleteList.RemoveAll(data => data.m_bCheckedComp);
    }

    /// <summary>
    /// Adds iValue to the player's unfinished missions of that type and ref id, on the quest iQuestId
    /// or on no quest.
    /// </summary>
    public void IncreaseActiveMissionData(MissionType eType, int iRefId, int iValue, int iQuestId)
    {
        for (int i = 0; i < PlayerManager.GetInst().m_pMissionList.Count; i++)
        {
            MissionData data = PlayerManager.GetInst().m_pMissionList[i];

            if (IsActiveMission(data, eType, iRefId, iQuestId))
            {
                SetProgress(data, data.m_iProgress + iValue);
            }
        }
    }

    /// <summary>
    /// For the best-record types: a record above the mission's progress becomes its progress.
    /// </summary>
    public void SetActiveMissionData(MissionType eType, int iValue, int iRefId, int iQuestId)
    {
        for (int i = 0; i < PlayerManager.GetInst().m_pMissionList.Count; i++)
        {
            MissionData data = PlayerManager.GetInst().m_pMissionList[i];

            if (IsActiveMission(data, eType, iRefId, iQuestId) && iValue > data.m_iProgress)
            {
                SetProgress(data, iValue);
            }
        }
    }

    public MissionData GetCheckedMissionProgress()
    {
        for (int i = 0; i < m_pMissionProgressList.Count; i++)
        {
            if (!m_pMissionProgressList[i].m_bCheckedProg)
            {
                return m_pMissionProgressList[i];
            }
        }
        return null;
    }

    public MissionData GetCheckedMissionComplete()
    {
        for (int i = 0; i < m_pMissionCompleteList.Count; i++)
        {
            if (!m_pMissionCompleteList[i].m_bCheckedComp)
            {
                return m_pMissionCompleteList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps the progress an exploration made, once the server has taken its end.
    /// </summary>
    public void SaveMissionProgressAfterExplore()
    {
        SaveMissionProgress();
    }

    /// <summary>
    /// MISSION_(type) with #1 the goal and, for SpecificStructure, #2 the room's name.
    /// </summary>
    public string GetMissionText(MissionData data)
    {
        string strRefName = string.Empty;
        if (data.m_eMissionType == MissionType.SpecificStructure)
        {
            strRefName = LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_" + data.m_iMissionRefId);
        }

        return LanguageManager.GetInst().GetText("MISSION_" + (int)data.m_eMissionType, data.m_iMissionRef.ToString(), strRefName);
    }

    public string GetMissionProgressText(MissionData data)
    {
        return data.m_iProgress + "/" + data.m_iMissionRef;
    }

    public bool CheckOpenTypeCondition(MissionOpenType eOpenType, int iOpenRef1, int iOpenRef2)
    {
        switch (eOpenType)
        {
            case MissionOpenType.FloorUnlock:
                return RoomManager.GetInst().GetFloorUnlockCount(iOpenRef1) >= iOpenRef2;
            case MissionOpenType.ShelterUpgrade:
                return PlayerManager.GetInst().m_iShelterUpgradeCnt >= iOpenRef2;
            case MissionOpenType.MissionClear:
                return PlayerManager.GetInst().m_iMissionClearCnt >= iOpenRef2;
            case MissionOpenType.MapOpen:
                return !MapManager.GetInst().GetMapData(iOpenRef1).m_isLock;
        }
        return false;
    }

    /// <summary>
    /// A random mission of the groups whose open condition holds, among those the player does not
    /// have (the closing one iCloseId is still among them).
    /// </summary>
    public MissionData PickNextMission(int iCloseId)
    {
        List<MissionData> pPickList = new List<MissionData>();

        foreach (MissionOpenCondition pConditionData in m_pOpenCondiList)
        {
            if (CheckOpenTypeCondition(pConditionData.m_eOpenType, pConditionData.m_iOpenRef1, pConditionData.m_iOpenRef2))
            {
                foreach (int iMissionId in pConditionData.m_aMissionIds)
                {
                    if (!PlayerManager.GetInst().m_pMissionList.Contains(GetMissionData(iMissionId)))
                    {
                        pPickList.Add(GetMissionData(iMissionId));
                    }
                }
            }
        }

        return pPickList[UnityEngine.Random.Range(0, pPickList.Count)];
    }

    /// <summary>
    /// One free change a day: free when the last one is 24 hours old.
    /// </summary>
    public bool IsFreeChangeMission()
    {
        return SubUtill.GetServerTime() - m_iLastFreeMissionChangeTs >= 24 * 60 * 60;
    }

    /// <summary>mission/change: the selected mission gives way to openId with no progress; a free change
    /// starts the next day's wait (lastRefreshMissionTs).</summary>
    public void ParseMissionChange(JsonObjectCollection data, Dictionary<string, object> request)
    {
        ReplaceMission((int)request["closeId"], (int)request["openId"]);
        m_iLastFreeMissionChangeTs = int.Parse(data["lastRefreshMissionTs"].GetValue().ToString());
    }

    /// <summary>mission/updates: each completed mission gives way to its open one and counts as cleared.</summary>
    public void ParseMissionComplete(Dictionary<string, object> request)
    {
        List<int> completeIds = (List<int>)request["completeIds"];
        List<int> openIds = (List<int>)request["openIds"];
        for (int i = 0; i < completeIds.Count; i++)
        {
            ReplaceMission(completeIds[i], openIds[i]);
            PlayerManager.GetInst().m_iMissionClearCnt++;
        }
    }

    private void ReplaceMission(int iCloseId, int iOpenId)
    {
        List<MissionData> lMission = PlayerManager.GetInst().m_pMissionList;
        int iIndex = lMission.IndexOf(GetMissionData(iCloseId));
        m_pMissionProgressList.Remove(lMission[iIndex]);
        m_pMissionCompleteList.Remove(lMission[iIndex]);

        MissionData pOpenData = GetMissionData(iOpenId);
        pOpenData.m_iProgress = 0;
        lMission[iIndex] = pOpenData;
        SaveMissionProgress();
    }

    private MissionData GetMissionData(int id)
    {
        for (int i = 0; i < m_lMissionDataList.Count; i++)
        {
            if (m_lMissionDataList[i].m_iId == id)
            {
                return m_lMissionDataList[i];
            }
        }
        return null;
    }

    private bool IsActiveMission(MissionData data, MissionType eType, int iRefId, int iQuestId)
    {
        return data.m_eMissionType == eType && data.m_iMissionRefId == iRefId
            && (data.m_iQuestId == 0 || data.m_iQuestId == iQuestId)
            && data.m_iProgress < data.m_iMissionRef;
    }

    /// <summary>
    /// Sets the progress (at most the goal) and reports it: an exploration's mission to the
    /// progress list, shown in the play scene and kept after the exploration; a lobby mission is
    /// kept at once. A finished mission goes to the complete list.
    /// </summary>
    private void SetProgress(MissionData data, int iProgress)
    {
        data.m_iProgress = System.Math.Min(iProgress, data.m_iMissionRef);

        if (data.m_isLobbyMission)
        {
            SaveMissionProgress();
        }
        else
        {
            data.m_bCheckedProg = false;
            if (!m_pMissionProgressList.Contains(data))
            {
                m_pMissionProgressList.Add(data);
            }
        }

        if (data.m_iProgress >= data.m_iMissionRef)
        {
            data.m_bCheckedComp = false;
            if (!m_pMissionCompleteList.Contains(data))
            {
                m_pMissionCompleteList.Add(data);
            }
        }
    }

    /// <summary>
    /// The player's missions' progress in PlayerPrefs "MissionProgress" as "id:progress,...".
    /// </summary>
    private void SaveMissionProgress()
    {
        List<string> lProgress = new List<string>();
        for (int i = 0; i < PlayerManager.GetInst().m_pMissionList.Count; i++)
        {
            lProgress.Add(PlayerManager.GetInst().m_pMissionList[i].m_iId + ":" + PlayerManager.GetInst().m_pMissionList[i].m_iProgress);
        }
        PlayerPrefs.SetString("MissionProgress", string.Join(",", lProgress));
    }

    private Dictionary<int, int> LoadMissionProgress()
    {
        Dictionary<int, int> dProgress = new Dictionary<int, int>();
        string strProgress = PlayerPrefs.GetString("MissionProgress", string.Empty);
        if (strProgress != string.Empty)
        {
            foreach (string strMission in strProgress.Split(','))
            {
                string[] aMission = strMission.Split(':');
                dProgress[int.Parse(aMission[0])] = int.Parse(aMission[1]);
            }
        }
        return dProgress;
    }
}
