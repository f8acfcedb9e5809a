/*
 * Keeps the guide entries and the lobby tutorial steps already completed in a lazily created
 * singleton; Destroy drops it, so the next GetInst starts with empty lists.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using ChemiJson;


using UnityEngine.UI;

public class GuideManager
{
    public enum LobbySceneStep
    {
        None = 0,
        ExploreStart,
        ExploreReturn,
        HpCure,
        MutationGet,
        CreateGoldOpen
    }

    public LobbySceneStep m_iNowLobbySceneStep;
    public List<LobbySceneStep> m_lCompleteLobbySceneStep;
    public List<GuideData> m_lGuideList;

    private static GuideManager m_pInst;

    public GuideManager()
    {
        m_lCompleteLobbySceneStep = new List<LobbySceneStep>();
        m_lGuideList = new List<GuideData>();
    }

    public static GuideManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new GuideManager();
        }
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    /// <summary>
    /// Linear search by id; returns the first entry with that id, or null when none matches.
    /// </summary>
    public GuideData GetGuideData(int id)
    {
        for (int i = 0; i < m_lGuideList.Count; i++)
        {
            if (m_lGuideList[i].m_iId == id)
            {
                return m_lGuideList[i];
            }
        }
        return null;
    }

    public void EndStep(LobbySceneStep step)
    {
        // The Contains check keeps each step in the list at most once, so repeated EndStep calls
        // for the same step change nothing.
        if (m_lCompleteLobbySceneStep.Contains(step) == false)
        {
            m_lCompleteLobbySceneStep.Add(step);
        }
    }

    public class GuideData
    {
        public int m_iId;
        public string m_strImgName;

        public GuideData()
        {

        }
    }
}
