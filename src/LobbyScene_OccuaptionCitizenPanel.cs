/*
 * The list of citizens to pick from for an occupation (invasion): the player's group info on top
 * and the citizen cards (LobbyScene_OccuaptionCitizenContent) below, sorted by the chosen sort type.
 * A tapped card closes the list (OnlyClosePanel) and shows the citizen's info; when the info panel
 * closes, the list opens again and the citizen joins the group, or leaves it if it was in it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyScene_OccuaptionCitizenPanel : MonoBehaviour
{
    public enum SortType
    {
        Level,
        Ap,
        Dp,
        Hp,
        Rp,
    }

    public enum PanelState
    {
        Normal,
    }

    /// <summary>The most citizens a group takes.</summary>
    const int MAX_GROUP_COUNT = 5;

    public UIGrid m_pCitizenGrid;
    public GameObject m_pCitizenContent;  // 시민 카드 프리팹
    public GameObject m_pSortTypeList;
    public GameObject m_pMyGroupInfo;

    PanelState m_ePanelState;
    SortType m_eSortType;
    LobbyScene_Controller m_pLobbyScene;
    bool m_isCitizenPicked;  // 카드를 눌러 정보 패널이 열려 있는 동안
    List<CharacterManager.CharacterOwn> m_lMyGroupList = new List<CharacterManager.CharacterOwn>();

    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }

    public void OpenPanel(PanelState state)
    {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        gameObject.SetActive(true);
        m_ePanelState = state;
        m_pSortTypeList.SetActive(false);

        if (m_isCitizenPicked)
        {
            m_isCitizenPicked = false;
            if (m_lMyGroupList.Contains(m_pLobbyScene.m_pSelectCharacter))
            {
                m_lMyGroupList.Remove(m_pLobbyScene.m_pSelectCharacter);
            }
            else if (m_lMyGroupList.Count < MAX_GROUP_COUNT)
            {
                m_lMyGroupList.Add(m_pLobbyScene.m_pSelectCharacter);
            }
        }

        // 점거할 곳이 정해졌을 때만 출발
        transform.Find("StartBtn").gameObject.SetActive(InvasionManager.GetInst().m_pNowSelectOccupation != null);

        UpdateMyGroupInfo();
        UpdateCitizenList();
    }

    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        if (InvasionManager.GetInst().m_pNowSelectOccupation != null)
        {
            m_pLobbyScene.OpenOccupationInfoPanel();
        }
    }

    /// <summary>Closes the list without leaving the occupation flow (a citizen was picked).</summary>
    public void OnlyClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
        m_isCitizenPicked = true;
    }

    public void SetSortType(SortType sortType)
    {
        m_eSortType = sortType;
        UpdateCitizenList();
    }

    /// <summary>Opens or closes the sort type list.</summary>
    public void SortTypeBtn()
    {
        m_pSortTypeList.SetActive(!m_pSortTypeList.activeSelf);
    }

    /// <summary>The start button: sends the group to take the selected occupation.</summary>
    public void StartBtn()
    {
        if (m_lMyGroupList.Count == 0)
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("INVASION_GROUP_EMPTY"), UI_Ok.State.Normal);
            return;
        }
        m_pLobbyScene.m_pLobbyWebRequest.InvasionStart(InvasionManager.GetInst().m_pNowSelectOccupation.m_iId);
    }

    /// <summary>The citizens living in the shelter (not exploring), largest value of the sort type first.</summary>
    public void UpdateCitizenList()
    {
        transform.Find("SortType").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_CITIZEN_SORT_" + m_eSortType.ToString().ToUpper());

        List<CharacterManager.CharacterOwn> lCitizenList = new List<CharacterManager.CharacterOwn>();
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2 && PlayerManager.GetInst().m_lCharacterList[i].m_iExploreWaitType == 0)
            {
                lCitizenList.Add(PlayerManager.GetInst().m_lCharacterList[i]);
            }
        }
        lCitizenList.Sort((A, B) => GetSortValue(B).CompareTo(GetSortValue(A)));

        for (int i = m_pCitizenGrid.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(m_pCitizenGrid.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < lCitizenList.Count; i++)
        {
            GameObject pContent = NGUITools.AddChild(m_pCitizenGrid.gameObject, m_pCitizenContent);
            pContent.GetComponent<LobbyScene_OccuaptionCitizenContent>().Init(lCitizenList[i]);
            pContent.transform.Find("Selected").gameObject.SetActive(m_lMyGroupList.Contains(lCitizenList[i]));
        }
        m_pCitizenGrid.Reposition();
    }

    /// <summary>The group's size and its summed AP and DP.</summary>
    public void UpdateMyGroupInfo()
    {
        int iAp = 0;
        int iDp = 0;
        for (int i = 0; i < m_lMyGroupList.Count; i++)
        {
            iAp += CharacterManager.GetInst().GetCharacterAp(m_lMyGroupList[i]);
            iDp += CharacterManager.GetInst().GetCharacterNowDp(m_lMyGroupList[i]);
        }
        m_pMyGroupInfo.transform.Find("Count").GetComponent<UILabel>().text = m_lMyGroupList.Count + "/" + MAX_GROUP_COUNT;
        m_pMyGroupInfo.transform.Find("Ap").GetComponent<UILabel>().text = "AP " + iAp;
        m_pMyGroupInfo.transform.Find("Dp").GetComponent<UILabel>().text = "DP " + iDp;
    }

    int GetSortValue(CharacterManager.CharacterOwn characterOwn)
    {
        switch (m_eSortType)
        {
            case SortType.Ap: return CharacterManager.GetInst().GetCharacterAp(characterOwn);
            case SortType.Dp: return CharacterManager.GetInst().GetCharacterNowDp(characterOwn);
            case SortType.Hp: return CharacterManager.GetInst().GetNowHp(characterOwn);
            case SortType.Rp: return CharacterManager.GetInst().GetNowRp(characterOwn);
            default: return characterOwn.GetExp();
        }
    }
}
