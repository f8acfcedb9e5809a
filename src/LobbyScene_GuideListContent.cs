/*
 * Guide list row: Init stores the guide data and shows its localized title, and OpenGuide hides
 * the list panel and opens that guide.
 */
using UnityEngine;

public class LobbyScene_GuideListContent : MonoBehaviour
{
    GuideManager.GuideData m_pGuideData;

	public void Init(GuideManager.GuideData data)
    {
        m_pGuideData = data;

        transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GUIDE_TITLE_" + m_pGuideData.m_iId);
    }

	/// <summary>
	/// Passes GuideList as the panel state, which the guide panel receives along with the stored
	/// data.
	/// </summary>
	public void OpenGuide()
    {
        LobbyScene_Controller cScript = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        cScript.m_pGuideListPanel.SetActive(false);
        cScript.OpenGuidePanel(m_pGuideData, LobbyScene_GuidePanel.PanelState.GuideList);
    }
}
