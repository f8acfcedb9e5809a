/*
 * Holds the reward tables (reward_packages.csv, reward_gachas.csv, daily_rewards.csv,
 * pvp_rank_rewards.csv) and the queue of rewards just received, which LobbyScene_RewardResultPanel
 * reveals one at a time.
 */
using System.Collections.Generic;
using ChemiJson;

public class RewardManager
{
    /// <summary>
    /// Reward kinds, as the tables and the server write them: 1 gold, 2 ruby, 4 package, 5 gacha
    /// box, 7 item, 11 entity (ad block, PvP shield), 12 fuel, 13 paid ruby are the ones the market
    /// and reward panels compare as numbers.
    /// </summary>
    public enum Type
    {
        Gold = 1,
        Ruby = 2,
        PrepareBuff = 3,
        Package = 4,
        Gacha = 5,
        Character = 6,
        Item = 7,
        CitizenGacha = 8,
        MutationGacha = 9,
        NamedCitizenGacha = 10,
        Entity = 11,
        Fuel = 12,
        PayRuby = 13,
    }

    public class RewardData
    {
        public Type m_eType;
        public int m_iRefId;
        public string m_strRef; // the amount, as text
    }

    public class DailyRewardData
    {
        public int m_iDay;
        public Type m_eType;
        public int m_iRefId;
        public int m_iRef;
    }

    public class Gacha
    {
        public int m_iId;
        public string m_strShowName;
    }

    public class PvPRankRewardData
    {
        public int m_iRank;
        public int[,] m_aRewards; // [i, 0]: type, [i, 1]: refId, [i, 2]: ref
    }

    private static RewardManager m_pInst;

    /// <summary>
    /// Package id to the rewards it holds, in table order.
    /// </summary>
    public Dictionary<int, List<RewardData>> m_dPackageRewardDataList;
    public List<Gacha> m_lGachaDataList;
    public List<DailyRewardData> m_lDailyRewardDataList;
    public List<PvPRankRewardData> m_lPvPRankRewardDataList;
    /// <summary>
    /// Rewards received and not yet revealed.
    /// </summary>
    public List<RewardData> m_lParseRewardDataList;

    public RewardManager()
    {
        m_dPackageRewardDataList = new Dictionary<int, List<RewardData>>();
        m_lGachaDataList = new List<Gacha>();
        m_lDailyRewardDataList = new List<DailyRewardData>();
        m_lPvPRankRewardDataList = new List<PvPRankRewardData>();
        m_lParseRewardDataList = new List<RewardData>();
    }

    public static RewardManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new RewardManager();
        }

        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// Queues the answer's rewards ({"type", "refId", "ref"}; a character's ref is its object) for
    /// the reveal and hands over what the reveal does not: gold and ruby are added when
    /// LobbyScene_RewardResultPanel shows them.
    /// </summary>
    public void ParseRewardData(JsonArrayCollection data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            JsonObjectCollection reward = (JsonObjectCollection)data[i];

            RewardData rewardData = new RewardData();
            rewardData.m_eType = (Type)int.Parse(reward["type"].GetValue().ToString());
            rewardData.m_iRefId = int.Parse(reward["refId"].GetValue().ToString());
            rewardData.m_strRef = reward["ref"].GetValue().ToString();

            switch (rewardData.m_eType)
            {
                case Type.PrepareBuff:
                    BuffManager.GetInst().AddPrepareBuff(rewardData.m_iRefId, int.Parse(rewardData.m_strRef));
                    break;
                case Type.Character:
                    PlayerManager.GetInst().m_lWaitCharacterList.Add(CharacterManager.GetInst().CreateCharacterOwn((JsonObjectCollection)reward["ref"]));
                    break;
                case Type.Item:
                    InventoryManager.GetInst().AddItems(rewardData.m_iRefId, int.Parse(rewardData.m_strRef));
                    ItemManager.GetInst().GetItemData(rewardData.m_iRefId).m_isCollect = true;
                    break;
                case Type.Entity:
                    if (rewardData.m_iRefId == (int)BaseEntity.Type.NORMAL_AD_BLOCK)
                    {
                        PlayerManager.GetInst().m_isSkipAdFront = true;
                    }
                    else if (rewardData.m_iRefId == (int)BaseEntity.Type.VIDEO_AD_BLOCK)
                    {
                        PlayerManager.GetInst().m_isSkipAdVideo = true;
                    }
                    else
                    {
                        // a PvP shield of ref seconds, from now or from the end of the running one
                        PlayerManager.GetInst().m_iProtectTime = System.Math.Max(PlayerManager.GetInst().m_iProtectTime, SubUtill.GetServerTime()) + int.Parse(rewardData.m_strRef);
                    }
                    break;
                case Type.Fuel:
                    PlayerManager.GetInst().SetFuel(PlayerManager.GetInst().GetFuel() + int.Parse(rewardData.m_strRef));
                    break;
            }

            m_lParseRewardDataList.Add(rewardData);
        }
    }

    /// <summary>
    /// The rewards of the package, or null for an unknown id.
    /// </summary>
    public List<RewardData> GetRewardPackgeComponent(int iPackageId)
    {
        foreach (KeyValuePair<int, List<RewardData>> pair in m_dPackageRewardDataList)
        {
            if (pair.Key == iPackageId)
            {
                return pair.Value;
            }
        }
        return null;
    }
}
