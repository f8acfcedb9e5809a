/*
 * Holds missile definitions in one lazily created shared list and finds one by id with a linear
 * search.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;

public class MissileManager {
    public class MissileData{
        public int m_iId;
        public int m_iMoveType;
        public int m_iBuffId;
        public float m_fAttackRange;
        public float m_fSpeed;
        public int m_iExplosionId;
        public float m_fExplosionRange;
        public float m_fKnockbackPower;
        public string m_strResName;
    }

    private static MissileManager m_pInst;
    public List<MissileData> m_lMissileDataList;
    
    public MissileManager()
    {
        this.m_lMissileDataList = new List<MissileData>();
    }

    public static MissileManager GetInst()
    {
        if(m_pInst == null) m_pInst = new MissileManager();
        return m_pInst;
    }

    /// <summary>
    /// Drops the shared reference so the next GetInst starts with an empty list.
    /// </summary>
    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// Returns the first definition with this id, or null when none matches.
    /// </summary>
    public MissileData GetMissileData(int id)
    {
        for(int i=0; i<m_lMissileDataList.Count; i++)
        {
            if(m_lMissileDataList[i].m_iId == id)
            {
                return m_lMissileDataList[i];
            }
        }
        return null;
    }
}
