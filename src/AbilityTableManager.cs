/*
 * Holds one lazily created, shared list of per-level stat rows and finds a row by its level with a
 * linear scan.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityTableManager
{
	public List<AbilityData> m_lCitizenAbiliyDataList;

	static private AbilityTableManager m_pInst = null;

	public AbilityTableManager()
	{
		m_lCitizenAbiliyDataList = new List<AbilityData>();
	}

	static public AbilityTableManager GetInst()
	{
		if(m_pInst == null)
			m_pInst = new AbilityTableManager();

		return m_pInst;
	}

	public void Destroy()
	{
		// Clearing the instance makes the next GetInst build a fresh, empty list.
		m_pInst = null;
	}

	/// <summary>
	/// Scans in list order and returns the first row whose level matches, so a later duplicate is
	/// never reached; no match gives null.
	/// </summary>
	public AbilityData GetAbilityData(int level)
	{
		for(int iCount = 0; iCount < m_lCitizenAbiliyDataList.Count; ++iCount)
		{
			if(m_lCitizenAbiliyDataList[iCount].m_iLevel == level)
				return m_lCitizenAbiliyDataList[iCount];
		}

		return null;
	}

	public class AbilityData
	{
		public int m_iLevel;

		public int m_iCon;
		public int m_iStr;
		public int m_iDex;
		public int m_iLuck;
		public int m_iSpeed;
		public int m_iResist;
	}
}
