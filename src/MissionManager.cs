/*
 * Holds the mission table (missions.csv) and its open conditions (missions_open_condition.csv),
 * and the state of the player's missions: those whose progress or completion the scenes have not
 * shown yet, the one picked for a change, and when the last free change was made. The player's
 * own missions are PlayerManager.m_pMissionList.
 */
using System.Collections.Generic;
using ChemiJson;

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

    public void ParseMissionData(JsonArrayCollection data)
    {
        throw new System.NotImplementedException();
    }

    public void Update(float fDeltaTime)
    {
        throw new System.NotImplementedException();
    }

    public void IncreaseActiveMissionData(MissionType eType, int iRefId, int iValue, int iQuestId)
    {
        throw new System.NotImplementedException();
    }

    public void SetActiveMissionData(MissionType eType, int iValue, int iRefId, int iQuestId)
    {
        throw new System.NotImplementedException();
    }

    public MissionData GetCheckedMissionProgress()
    {
        throw new System.NotImplementedException();
    }

    public MissionData GetCheckedMissionComplete()
    {
        throw new System.NotImplementedException();
    }

    public void SaveMissionProgressAfterExplore()
    {
        throw new System.NotImplementedException();
    }

    public string GetMissionText(MissionData data)
    {
        throw new System.NotImplementedException();
    }

    public string GetMissionProgressText(MissionData data)
    {
        throw new System.NotImplementedException();
    }

    public bool CheckOpenTypeCondition(MissionOpenType eOpenType, int iOpenRef1, int iOpenRef2)
    {
        throw new System.NotImplementedException();
    }

    public MissionData PickNextMission(int iCloseId)
    {
        throw new System.NotImplementedException();
    }

    public bool IsFreeChangeMission()
    {
        throw new System.NotImplementedException();
    }
}
