/*
 * Keeps the occupation entries, the entry selected for the current battle and a flag set when a
 * battle returns rewards, all in a lazily created singleton. ParseOccupationEndData applies a
 * finished battle. It marks the selected entry cleared or not and hands any rewards to
 * RewardManager. On a loss it sets listed grade 2 characters to 1 HP and 0 RP.
 */
using ChemiJson;
using System.Collections.Generic;
using UnityEngine;

public class InvasionManager
{
    public class OccupationData
    {
        public int m_iId;
        public int m_iGold;
        public int m_iFuel;
        public int m_iTotalDp;
        public int m_iAp;
        public int m_iUnitCount;
        public int m_iAvoidRate;
        public int m_iCriticalRate;

        public int[] m_aDefaultGenIds;
        public int[] m_aMaskIds;
        public int[] m_aSuitIds;
        public int[,] m_aRewards;

        public bool m_isClear;
        public bool m_isUniq;

        public int m_iBackGroundId;

        public OccupationData()
        {

        }
    }

    public List<OccupationData> m_lOccupationDataList;

    public OccupationData m_pNowSelectOccupation;
    public bool m_isInvasionGetReward;

    private static InvasionManager m_pInst;

    public InvasionManager()
    {
        m_lOccupationDataList = new List<OccupationData>();
    }

    public static InvasionManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new InvasionManager();
        }
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    public OccupationData GetOccupationData(int id)
    {
        for (int i = 0; i < m_lOccupationDataList.Count; i++)
        {
            if (m_lOccupationDataList[i].m_iId == id)
            {
                return m_lOccupationDataList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the id of the last cleared entry in list order plus one, not the largest id.
    /// Example: entries 1, 2, 3 with 1 and 2 cleared give 3; none cleared gives 1.
    /// </summary>
    public int GetNowActiveOccupation()
    {
        int iCount = 0;
        for (int i = 0; i < m_lOccupationDataList.Count; i++)
        {
            if (m_lOccupationDataList[i].m_isClear == true)
            {
                iCount = m_lOccupationDataList[i].m_iId;
            }
        }
        return iCount + 1;
    }

    public void ParseOccupationStartData()
    {

    }

    /// <summary>
    /// Requires m_pNowSelectOccupation to be set and present in the list. isClear is parsed from
    /// its text, so it must read true or false in any letter case, and penaltySrls must hold a
    /// List&lt;int&gt;.
    /// </summary>
    public void ParseOccupationEndData(JsonObjectCollection data, Dictionary<string, object> request)
    {
        GetOccupationData(m_pNowSelectOccupation.m_iId).m_isClear = bool.Parse(request["isClear"].ToString());
        if (data["rewards"] != null)
        {
            // Nothing in this class resets this flag, so it stays true after a rewarded battle.
            m_isInvasionGetReward = true;
            RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
        }

        if (bool.Parse(request["isClear"].ToString()) == false)
        {
            List<int> lPenaltyIdList = (List<int>)request["penaltySrls"];
            for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
            {
                // Only grade 2 characters are checked, and the inner loop stops at the first
                // matching id.
                if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
                {
                    for (int j = 0; j < lPenaltyIdList.Count; j++)
                    {
                        if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == lPenaltyIdList[j])
                        {
                            PlayerManager.GetInst().m_lCharacterList[i].m_iHp = 1;
                            PlayerManager.GetInst().m_lCharacterList[i].m_iRp = 0;
                            break;
                        }
                    }
                }
            }
        }
    }
}
