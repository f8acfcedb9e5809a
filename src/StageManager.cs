using System.Collections.Generic;

/// <summary>
/// Holds the exploration stage table that CsvManager fills from the map stage csv. A map's
/// m_aStageData lists the ids of its stages in play order.
/// </summary>
public class StageManager
{
    public class StageData
    {
        public int m_iId;
        public int m_iSizeX; // map width in cells
        public int m_iSizeY; // map height in cells

        // The int[,] rate tables are rows of [value, rate], drawn with SubUtill.GetTwoArrayRandomValue.
        public int[,] m_aMonsterSetRate; // [monster set id, rate]
        public int[,] m_aMonsterItemCntRate; // [items a monster drops, rate]
        public int[,] m_aMonsterItemSetRate; // [item id a monster drops, rate]

        public int m_iBuffBoxCnt; // buff boxes on the stage
        public int[,] m_aBoxBuffCntRate; // [buffs in a buff box, rate]
        public int[,] m_aBoxBuffSetRate; // [buff pack id in a buff box, rate]
        public int[,] m_aBuffCntRate; // [loose buffs on the stage, rate]
        public int[,] m_aBuffSetRate; // [loose buff pack id, rate]

        public int m_iItemBoxCnt; // item boxes on the stage
        public int[,] m_aBoxItemCntRate; // [items in an item box, rate]
        public int[,] m_aBoxItemSetRate; // [item id in an item box, rate]

        public int[,] m_aCitizenCntRate; // [citizens on the stage, rate]
        public int[,] m_aCitizenSetRate; // [citizen gen group id, rate]
        public int[,] m_aCitizenDefault; // [citizen default id, rate]
        public int[,] m_aMutationCntRate; // [mutations on the stage, rate]
        public int[,] m_aMutationSetRate; // [mutation gen group id, rate]
        public int[,] m_aMutationDefault; // [mutation default id, rate]

        public int m_iGoldRate; // gold drop chance in percent
        public int m_iMinGold;
        public int m_iMaxGold;
        public float m_fRubyRate; // ruby drop chance in percent, steps of 0.1
        public int m_iMinRuby;
        public int m_iMaxRuby;

        public int m_iThemaId; // MapManager.ThemaData id
        public int[] m_aMapPieces; // map piece ids

        public float m_fSufferDamageTime; // seconds between pollution ticks
        public float m_fSufferDamage; // RP lost per pollution tick
        public int m_iRescueExp; // exp for a rescue
        public int m_iBoxExp; // exp for opening a box
        public float m_fBuffBoxOpenTime; // seconds to open a buff box
        public float m_fItemBoxOpenTime; // seconds to open an item box
        public float m_fRescueTime; // seconds to rescue a citizen
        public int m_iRevivalRuby; // ruby added to the revival price
    }

    public List<StageData> m_lStageDataList;

    private static StageManager m_pInst;

    public StageManager()
    {
        m_lStageDataList = new List<StageData>();
    }

    public static StageManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new StageManager();
        }

        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    public StageData GetStageById(int id)
    {
        for (int i = 0; i < m_lStageDataList.Count; i++)
        {
            if (m_lStageDataList[i].m_iId == id)
            {
                return m_lStageDataList[i];
            }
        }

        return null;
    }
}
