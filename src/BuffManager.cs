/*
 * Holds buff definitions, buff sets and prepare buffs in lists, along with the ids of selected
 * prepare buffs. Each lookup scans its list and returns the first entry with a matching id, or
 * null. Prepare buff counts change only for entries already in m_lPrepareBuffDataList.
 * ParsePrepareBuff feeds JSON name/value pairs into AddPrepareBuff, and MinusPrepareBuff lowers
 * counts without going below zero.
 */
using UnityEngine;
using System.Collections.Generic;
using ChemiJson;


public class BuffManager{

	public enum Type
	{
		HpPlus = 1,
		RpPlus = 2,
		PollutionStimulant = 3,
		FocusStimulant = 4,
		MagnetStimulant = 5,
		HpMinus = 6,
		RpMinus = 7,
		SpeedUp = 8,
		SpeedDown = 9,
		ControllReverse = 10,
		Stun = 11,
		AttackUp = 12,
		AttackSpeed = 13,
		AttackDelay = 14,
		AttackShield = 15,
		MissileMoveType = 16,
		MissilePlusCnt = 17,
		MissileBuffType = 18,
		Poison = 19,
		Knockback = 20,
		ExplosionRange = 21,
		Small = 22,
		HpRevival = 23,
		RpRevival = 24,
		HpPlusUp = 25,
		RpPlusUp = 26,
		DamageReflection = 27,
		DamageShield = 28,
		HpLessAddBuff = 29,
		RpLessAddBuff = 30,
		RescueHpPlusRate = 31,
		RescueRpPlusRate = 32,
		RescueExpPlusRate = 33,
		OpenBoxExpPlusRate = 34
	}

	public class buffData
	{
		public int m_iId;
		public Type m_eType;
		public int m_iConditionValue;
		public int m_iConsumeType;
		public int m_iConsumeValue;
		public int m_iConsumeAccrueType;
		public bool m_isValueAccrue;
		public float m_fValue;
		public bool m_isDebuff;
		public bool m_isGetEffectShow;
		public bool m_isActiveEffectShow;
		public string m_strResName;
		public bool m_isRevivalReAdd;
	}

	public class BuffSetData
	{
		public int m_iId;
		public int[] m_aBuffIds;
		public string m_strResName;
	}

	public class PrepareBuff
	{
		public int m_iId;
		public string m_strShowName;
		public string m_strExplain;
		public int m_iCount;
	}

	public List<buffData> m_lBuffDataList;
	public List<BuffSetData> m_lBuffPackDataList;
	public List<PrepareBuff> m_lPrepareBuffDataList;

	public List<int> m_lSelectPrepareBuffIds;
	private static BuffManager m_pInst;
	public BuffManager()
	{
		m_lBuffDataList = new List<buffData>();
		m_lBuffPackDataList = new List<BuffSetData>();
		m_lPrepareBuffDataList = new List<PrepareBuff>();
		m_lSelectPrepareBuffIds = new List<int>();
	}

	/// <summary>
	/// Created lazily. After Destroy, the next call returns an instance with empty lists, so the
	/// previous counts are gone.
	/// </summary>
	public static BuffManager GetInst() {
		if (m_pInst == null) {
			m_pInst = new BuffManager();
		}
		return m_pInst;
	}
	

	public void Destroy()
	{
		m_pInst = null;
	}

	/// <summary>
	/// A linear search, so the cost grows with the list. With duplicate ids, the earliest entry
	/// wins.
	/// </summary>
	public buffData GetBuffData(int id)
	{
		for(int i = 0 ; i < m_lBuffDataList.Count ; i++)
		{
			if(m_lBuffDataList[i].m_iId == id)
			{
				return m_lBuffDataList[i];
			}
		}
		return null;
	}

	public BuffSetData GetBuffPackData(int id)
	{
		for(int i = 0 ; i < m_lBuffPackDataList.Count ; i++)
		{
			if(m_lBuffPackDataList[i].m_iId == id)
			{
				return m_lBuffPackDataList[i];
			}
		}
		return null;
	}

	public PrepareBuff GetPrepareBuffData(int id)
	{
		for(int i = 0 ; i < m_lPrepareBuffDataList.Count ; i++)
		{
			if(m_lPrepareBuffDataList[i].m_iId == id)
			{
				return m_lPrepareBuffDataList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Each member's name is the prepare buff id and its value is the count, so {"5": 3} adds 3 to
	/// buff 5. A non-numeric name or value makes int.Parse throw, and members processed before it
	/// stay applied.
	/// </summary>
	public void ParsePrepareBuff(JsonObjectCollection datas)
	{
		for(int i = 0; i < datas.Count ; i++)
		{
			AddPrepareBuff(int.Parse(datas[i].GetName()), int.Parse(datas[i].GetValue().ToString()));
		}
	}

	/// <summary>
	/// Adds to an existing count. An id not already in the list is ignored rather than inserted.
	/// </summary>
	public void AddPrepareBuff(int id, int count)
	{
		for(int i = 0 ; i < m_lPrepareBuffDataList.Count ; i++)
		{
			if(m_lPrepareBuffDataList[i].m_iId == id)
			{
				m_lPrepareBuffDataList[i].m_iCount += count;
				break;
			}
		}
	}

	/// <summary>
	/// Clamps at zero, so a count of 3 minus 5 becomes 0 instead of -2. Unknown ids are ignored.
	/// </summary>
	public void MinusPrepareBuff(int id, int count)
	{
		for(int i = 0 ; i < m_lPrepareBuffDataList.Count ; i++)
		{
			if(m_lPrepareBuffDataList[i].m_iId == id)
			{
				m_lPrepareBuffDataList[i].m_iCount -= count;
				if(m_lPrepareBuffDataList[i].m_iCount < 0)
				{
					m_lPrepareBuffDataList[i].m_iCount = 0;
				}
				break;
			}
		}
	}
}
