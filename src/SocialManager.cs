/*
 * Maps internal achievement and leaderboard names to platform ids and reports progress and scores
 * through Unity's Social API. Both report methods look names up in m_dAndroidMap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialManager
{
    #region 싱글톤
    private static SocialManager m_pInst = null;

    /// <summary>
    /// Name-to-id table filled in the constructor; names that are not in it are never reported.
    /// </summary>
    public Dictionary<string, string> m_dAndroidMap = null;
    public Dictionary<string, string> m_dIOSMap = null;

    public SocialManager()
    {
        m_dAndroidMap = new Dictionary<string, string>();
        m_dIOSMap = new Dictionary<string, string>();

        m_dAndroidMap.Add("Achievement_1", "ACHIEVEMENT_1_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Achievement_2", "ACHIEVEMENT_2_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Achievement_3", "ACHIEVEMENT_3_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Achievement_4", "ACHIEVEMENT_4_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Achievement_5", "ACHIEVEMENT_5_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Achievement_6", "ACHIEVEMENT_6_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Achievement_7", "ACHIEVEMENT_7_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Achievement_8", "ACHIEVEMENT_8_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Achievement_9", "ACHIEVEMENT_9_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Achievement_10", "ACHIEVEMENT_10_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Leaderboard_1", "LEADERBOARD_1_ID_PLACEHOLDER");
        m_dAndroidMap.Add("Leaderboard_2", "LEADERBOARD_2_ID_PLACEHOLDER");
    }

    public static SocialManager GetInst()
    {
        if(m_pInst==null)
        {
            m_pInst = new SocialManager();
        }
        return m_pInst;
    }

    #endregion

    /// <summary>
    /// Reports only when the local user is authenticated and the name is known; otherwise nothing
    /// is sent and callback is never invoked.
    /// </summary>
    public void ReportProgress(string name, float progress, Action<bool> callback)
    {
        if (Social.localUser.authenticated == true && m_dAndroidMap.ContainsKey(name))
        {
            Social.ReportProgress(m_dAndroidMap[name], progress, callback);
        }
    }

    /// <summary>
    /// Uses the same guard as ReportProgress, then sends the score to the mapped leaderboard id.
    /// </summary>
    public void ReportScore(long score, string name, Action<bool> callback)
    {
        if(Social.localUser.authenticated == true && m_dAndroidMap.ContainsKey(name))
        {
            Social.ReportScore(score, m_dAndroidMap[name], callback);
        }
    }
}
