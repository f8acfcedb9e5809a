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

    public PvPManager()
    {
        this.m_lBattleUnitList = new List<CharacterManager.CharacterOwn>();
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

    public int GetSeed()
    {
        throw new System.NotImplementedException();
    }

    public int RandomRange(int min, int max)
    {
        throw new System.NotImplementedException();
    }

    public float RandomRange(float min, float max)
    {
        throw new System.NotImplementedException();
    }
}
