/*
 * Fills one guide's detail view from a GuideData: the title, summary and explanation text come
 * from keys built from the guide id, and the image from its sprite name. It then lays out the
 * text, refits the background collider and resets the scroll. ClosePanel returns to whichever
 * panel opened it, as the stored PanelState says.
 */
using UnityEngine;

public class LobbyScene_GuidePanel : MonoBehaviour {

    public UIScrollBar          m_pScrollBar;
    public UIGrid               m_pGuideGrid;
    public GameObject           m_pGuideBack;

    public PanelState           m_ePanelState;

    public enum PanelState
    {
        CitizenInfo,OccupationList,OccupationCitizenList,GuideList
    }

    /// <summary>
    /// Text keys use the guide id as a suffix, so guide 7 reads GUIDE_TITLE_7, GUIDE_SUMMARY_7 and
    /// GUIDE_EXPLAIN_7.
    /// </summary>
    public void OpenPanel(GuideManager.GuideData data, PanelState state)
    {
        gameObject.SetActive(true);

        m_ePanelState = state;

        // 제목
        transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GUIDE_TITLE_" + data.m_iId);

        // 이미지
        m_pGuideGrid.transform.Find("GuideInfo/Sprite").GetComponent<UISprite>().spriteName = data.m_strImgName;

        // 설명, 내용
        m_pGuideGrid.transform.Find("GuideInfo/Summary").GetComponent<UILabel>().text       = LanguageManager.GetInst().GetText("GUIDE_SUMMARY_" + data.m_iId);
        m_pGuideGrid.transform.Find("GuideInfo/Explain").GetComponent<UILabel>().text       = LanguageManager.GetInst().GetText("GUIDE_EXPLAIN_" + data.m_iId);

        // 포지션 재설정
        Vector2 vSummaryPos = m_pGuideGrid.transform.Find("GuideInfo/Summary").localPosition;
        Vector2 vExplainPos = m_pGuideGrid.transform.Find("GuideInfo/Explain").localPosition;

        // The summary's height changes with its text, so the explanation is placed 50 units below
        // the summary's bottom. For example, summary y -100 and height 80 put the explanation at
        // -230.
        m_pGuideGrid.transform.Find("GuideInfo/Explain").localPosition = new Vector3(vExplainPos.x, vSummaryPos.y - m_pGuideGrid.transform.Find("GuideInfo/Summary").GetComponent<UILabel>().height - 50.0f);

        // 백그라운드 콜라이더 재설정
        NGUITools.UpdateWidgetCollider(m_pGuideBack);

        // 그 후 콜라이더 Y 값 적용
        Vector2 vPos = m_pGuideBack.GetComponent<BoxCollider>().center;
        Vector2 vSize = m_pGuideBack.GetComponent<BoxCollider>().size;

        // After the collider is refit to the widgets, only its y centre and height are kept. The x
        // centre is forced to 0, the width to 590, and z is zeroed.
        m_pGuideBack.GetComponent<BoxCollider>().center = new Vector3(0.0f , vPos.y, 0.0f);
        m_pGuideBack.GetComponent<BoxCollider>().size = new Vector3(590.0f, vSize.y, 0.0f);

        // Every guide opens scrolled to the start.
        m_pGuideGrid.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0.0f, 0.0f, false);
    }

    /// <summary>
    /// GuideList reopens the list with that panel's stored state, so closing the list later still
    /// leads back to the original panel. OccupationList reopens without a state.
    /// </summary>
    public void ClosePanel()
    {
        // 먼저 로비 매니저를 찾는다.
        LobbyScene_Controller pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        pLobbyScene.m_pBlackBG.SetActive(false);

        gameObject.SetActive(false);

        if (m_ePanelState == PanelState.GuideList)
        {
            pLobbyScene.OpenGuideListPanel(pLobbyScene.m_pGuideListPanel.GetComponent<LobbyScene_GuideListPanel>().GetPanelState());
        }
        else if(m_ePanelState == PanelState.CitizenInfo)
        {
            pLobbyScene.OpenCitizenInfoPanel(pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState());
        }
        else if(m_ePanelState == PanelState.OccupationCitizenList)
        {
            pLobbyScene.OpenOccuatpionCitizenListPanel(pLobbyScene.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().GetPanelState());
        }
        else if(m_ePanelState == PanelState.OccupationList)
        {
            pLobbyScene.OpenOccupationPanel();
        }
    }
}
