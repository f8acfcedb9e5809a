/*
 * Lazily created singleton holding a string-to-string map of constant values; Destroy drops the
 * instance, so the next GetInst starts with an empty map.
 */
using ChemiJson;
using System.Collections.Generic;
using UnityEngine;

public class GlobalManager
{
    private static GlobalManager	m_pInst;
    public Dictionary<string, string> m_dGlobalMap;

    public GlobalManager()
    {
        m_dGlobalMap = new Dictionary<string, string>();
    }

    public static GlobalManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new GlobalManager();
        }
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    public string GetConstValue(string strKey)
    {
        // Uses the indexer, so an unknown key throws KeyNotFoundException.
        return m_dGlobalMap[strKey];
    }

    public Dictionary<string, string> GetConstMap()
    {
        return m_dGlobalMap;
    }
}
