/*
 * Forwards the invasion scene's OK-message and loading-panel requests to its feedback panel.
 */
using UnityEngine;

public class InvasionScene_Controller : MonoBehaviour
{
    public UI_FeedbackPanel m_pFeedBackPanel;

    public void OpenOkPanel(string str, UI_Ok.State state)
    {
        // The panel's object is switched on first, so the message can show even if the panel was
        // hidden.
        m_pFeedBackPanel.gameObject.SetActive(true);
        m_pFeedBackPanel.OpenOkPanel(str, state);
    }

    public void CloseLoadingPanel()
    {
        m_pFeedBackPanel.CloseLoadingPanel();
    }
}
