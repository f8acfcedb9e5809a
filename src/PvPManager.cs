using System.Collections.Generic;
using ChemiJson;

/// <summary>
/// The PvP battle in progress (the units on the field, the two sides' data as the server sent
/// them, the result) and its seeded random numbers, which make a battle replayable.
/// </summary>
public class PvPManager{
    private static PvPManager m_pInst;

    public List<CharacterManager.CharacterOwn> m_lBattleUnitList;
    public JsonObjectCollection m_pMyStrikers;
    public JsonObjectCollection m_pEnemyData;
    public JsonObjectCollection m_pPrevSeasonRankData; // 지난 시즌 랭크, 없으면 null
    public bool m_isWin;
    public int m_iWeeklyRank; // 이번 주 순위

    private int m_iSeed;
    private System.Random m_pRandom; // m_iSeed에서 시작하는 난수

    public PvPManager()
    {
        this.m_lBattleUnitList = new List<CharacterManager.CharacterOwn>();
        this.m_iSeed = UnityEngine.Random.Range(0, int.MaxValue);
        this.m_pRandom = new System.Random(this.m_iSeed);
    }

    public static PvPManager GetInst()
    {
        if(m_pInst == null) m_pInst = new PvPManager();
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>The seed of the battle's random numbers: sent with the battle report, it replays the battle.</summary>
    public int GetSeed()
    {
        return m_iSeed;
    }

    /// <summary>Starts the random numbers again from the seed: a new battle's, or a recorded one's to replay it.</summary>
    public void SetSeed(int seed)
    {
        m_iSeed = seed;
        m_pRandom = new System.Random(m_iSeed);
    }

    /// <summary>The pvp/getWeeklyRank answer: this week's rank and, once after a season ends, the last season's ({rank, rewards}).</summary>
    public void ParseWeeklyRankData(JsonObjectCollection data)
    {
        m_iWeeklyRank = int.Parse(data["rank"].GetValue().ToString());
        m_pPrevSeasonRankData = data["prevSeasonRank"] as JsonObjectCollection;
    }

    /// <summary>The pvp/battleEnd answer: the player's goods, BP and battle counts after the battle, and its rewards.</summary>
    public void ParseBattleEndData(JsonObjectCollection data)
    {
        PlayerManager.GetInst().ParseGoodsData(data);
        PlayerManager.GetInst().m_iPvPBP = int.Parse(data["bp"].GetValue().ToString());
        PlayerManager.GetInst().m_iPvPWin = int.Parse(data["pvpWinCnt"].GetValue().ToString());
        PlayerManager.GetInst().m_iPvPLose = int.Parse(data["pvpLoseCnt"].GetValue().ToString());
        RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
    }

    /// <summary>The next number from the seed, min and max both included (the attack pick takes 0 to 2 for three attacks).</summary>
    public int RandomRange(int min, int max)
    {
        return m_pRandom.Next(min, max + 1);
    }

    public float RandomRange(float min, float max)
    {
        return min + (float)m_pRandom.NextDouble() * (max - min);
    }
}
