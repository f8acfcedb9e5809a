/*
 * Rebuilds a scrollable list with one row per entry in GuideManager's guide list each time it
 * opens. On close it hides itself and reopens the lobby panel it was opened from, which the stored
 * PanelState selects.
 */
using UnityEngine;

public class LobbyScene_GuideListPanel : MonoBehaviour {

    public UIGrid               m_pGrid;
    public GameObject           m_pGuideListContent;
    private PanelState          m_ePanelState;

    public enum PanelState
    {
        Option,CitizenInfo,RoomList,UnlockRoom,MapSelect,PvP
    }

    /// <summary>
    /// Destroys the old rows first, always taking index 0 as they are removed. Then it adds one row
    /// per guide, repositions the grid and scrolls to the start.
    /// </summary>
    public void OpenPanel(PanelState state)
    {
        gameObject.SetActive(true);

        m_ePanelState = state;

        // 리스트 재생성 전 초기화
        int iChildCount = m_pGrid.transform.childCount;
        for (int i = 0; i < iChildCount; i++)
        {
            Transform trChild = m_pGrid.transform.GetChild(0);
            DestroyImmediate(trChild.gameObject);
        }

        // 가이드 리스트 생성
        for (int i = 0; i < GuideManager.GetInst().m_lGuideList.Count; i++)
        {
            GameObject objParent    = m_pGrid.gameObject;
            GameObject objChild     = NGUITools.AddChild(objParent, m_pGuideListContent);

            objChild.GetComponent<LobbyScene_GuideListContent>().Init(GuideManager.GetInst().m_lGuideList[i]);
        }

        // 리스트 정렬
        m_pGrid.GetComponent<UIGrid>().Reposition();

        m_pGrid.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0.0f, 0.0f, false);
    }

    /// <summary>
    /// The controller is looked up by object name on each close. CitizenInfo and RoomList reopen
    /// with those panels' own current states, so they return in the same mode.
    /// </summary>
    public void ClosePanel()
    {
        // 먼저 로비 매니저를 찾는다.
        LobbyScene_Controller pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        pLobbyScene.m_pBlackBG.SetActive(false);

        gameObject.SetActive(false);

        if (m_ePanelState == PanelState.Option)
        {
            pLobbyScene.OpenSettingPanel();
        }
        else if(m_ePanelState == PanelState.CitizenInfo)
        {
            pLobbyScene.OpenCitizenInfoPanel(pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState());
        }
        else if (m_ePanelState == PanelState.RoomList)
        {
            pLobbyScene.OpenRoomPanel(pLobbyScene.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().GetPanelState());
        }
        else if (m_ePanelState == PanelState.UnlockRoom)
        {
            pLobbyScene.OpenUnLockRoomPanel();
        }
        else if (m_ePanelState == PanelState.MapSelect)
        {
            pLobbyScene.OpenMapSelectPanel();
        }
        else if (m_ePanelState == PanelState.PvP)
        {
            pLobbyScene.m_pLobbyPvP.OpenPvPPanel();
        }
    }

    /// <summary>
    /// LobbyScene_GuidePanel reads this when going back to the list, so the list can again return
    /// to its own origin.
    /// </summary>
    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }
}
