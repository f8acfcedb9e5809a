/*
 * Returns display text for a string id from the Korean or Japanese table according to the chosen
 * base language, turning '@' into a line break and filling #1 to #3 placeholders. It also checks
 * input against a list of banned words. The base language is written to PlayerPrefs under
 * "localLanguage" whenever it is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageManager
{
    private static LanguageManager m_pInst;

    private string m_strBaseLanguage;

    public Dictionary<string, string> m_dKorean;
    public Dictionary<string, string> m_dJapanese;

    public List<string> m_lProhibitLanguage;
    
	// Use this for initialization
	public LanguageManager()
	{
        // Construction already writes "Japanese" to PlayerPrefs, replacing any saved choice.
        this.SetBaseLanguage("Japanese");
        m_dKorean = new Dictionary<string, string>();
        m_dJapanese = new Dictionary<string, string>();

        m_lProhibitLanguage = new List<string>();

       
	}

    public static LanguageManager GetInst()
    {
        if(m_pInst == null) m_pInst = new LanguageManager();
        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    public void SetBaseLanguage(string strLang)
    {
        m_strBaseLanguage = strLang;
        PlayerPrefs.SetString("localLanguage", strLang);
    }
    public string GetBaseLanguage()
    {
        return m_strBaseLanguage;
    }

    //문자를 가져오기
    public string GetText(string strId, string strCustomArg1, string strCustomArg2, string strCustomArg3)
    {
        // Key presence is checked only in the Korean table, so a Japanese lookup needs the same
        // key there or the indexer throws KeyNotFoundException; any other base language leaves the
        // text empty. Example: "Get #1@now" with "50" gives "Get 50", a newline and "now". An
        // empty argument leaves its placeholder as written, and an unknown id comes back
        // unchanged.
        string strResult = string.Empty;
        if (m_dKorean.ContainsKey(strId))
        {
            if (m_strBaseLanguage.Equals("Korean"))
            {
                strResult = m_dKorean[strId];
            }
            else if (m_strBaseLanguage.Equals("Japanese"))
            {
                strResult = m_dJapanese[strId];
            }
                    
            //돌려쓰기....
            strResult = strResult.Replace('@', '\n');
            if (strCustomArg1 != string.Empty)
            {
                strResult = strResult.Replace("#1", strCustomArg1);
            }

            if (strCustomArg2 != string.Empty)
            {
                strResult = strResult.Replace("#2", strCustomArg2);
            }

            if (strCustomArg3 != string.Empty)
            {
                strResult = strResult.Replace("#3", strCustomArg3);
            }
        }
        else
        {
            strResult = strId;
        }

        return strResult;
    }

    /// <summary>
    /// Same steps as the three-argument form, without #3.
    /// </summary>
    public string GetText(string strId, string strCustomArg1, string strCustomArg2)
    {
        string strResult = string.Empty;
        if (m_dKorean.ContainsKey(strId))
        {
            if (m_strBaseLanguage.Equals("Korean"))
            {
                strResult = m_dKorean[strId];
            }
            else if (m_strBaseLanguage.Equals("Japanese"))
            {
                strResult = m_dJapanese[strId];
            }
                    
            //돌려쓰기....
            strResult = strResult.Replace('@', '\n');
            if (strCustomArg1 != string.Empty)
            {
                strResult = strResult.Replace("#1", strCustomArg1);
            }

            if (strCustomArg2 != string.Empty)
            {
                strResult = strResult.Replace("#2", strCustomArg2);
            }
        }
        else
        {
            strResult = strId;
        }

        return strResult;
    }

    /// <summary>
    /// Only #1 is filled; "#2" and "#3" stay as written.
    /// </summary>
    public string GetText(string strId, string strCustomArg)
    {
        string strResult = string.Empty;
        if (m_dKorean.ContainsKey(strId))
        {
            if (m_strBaseLanguage.Equals("Korean"))
            {
                strResult = m_dKorean[strId];
            }
            else if (m_strBaseLanguage.Equals("Japanese"))
            {
                strResult = m_dJapanese[strId];
            }
                    
            //돌려쓰기....
            strResult = strResult.Replace('@', '\n');
            if (strCustomArg != string.Empty)
            {
                strResult = strResult.Replace("#1", strCustomArg);
            }
        }
        else
        {
            strResult = strId;
        }

        return strResult;
    }

    /// <summary>
    /// Passes an empty argument, so no placeholder is replaced.
    /// </summary>
    public string GetText(string strId)
    {
        return GetText(strId, string.Empty);
    }

    //금지언어 체크
    public bool ProhibitLanguageCheck(string str)
    {
        // Both sides are lowered, so "BadWord" in the input matches a listed "badword"; returns
        // true on the first contained entry and false for an empty list.
        str = str.ToLower();
        for(int i=0; i<m_lProhibitLanguage.Count; i++)
        {
            if(str.Contains(m_lProhibitLanguage[i].ToLower())) return true;
        }

        return false;
    }
}
