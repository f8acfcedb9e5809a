/*
 * A lobby pop-up that shows the reward box on offer and handles the player's confirm and close
 * presses according to where the box came from. OpenPanel must run first. It activates the panel,
 * finds the scene controller and stores the state that OkBtn, ClosePanel and GetPanelState later
 * read. The random-box states play an ad on confirm, while the boss and invasion states swap this
 * panel for the reward result panel.
 */
using UnityEngine;

public class LobbyScene_BoxRewardInfoPanel : MonoBehaviour {

    #region PanelState
    /// <summary>
    /// BossClear and OccupationClear show the basic box sprite with no close button, while
    /// ExploreGetRandomBox and LobbyRandomBox show the ad box sprite and a close button.
    /// </summary>
    public enum PanelState
    {
        BossClear,              
        OccupationClear,        
        ExploreGetRandomBox,    
        LobbyRandomBox,	           
    }

    /// <summary>
    /// This is set only by OpenPanel and is BossClear until then.
    /// </summary>
    PanelState m_ePanelState;
   
    #endregion


    #region UnityObjects
    /// <summary>
    /// This is looked up by name on every OpenPanel call, so OkBtn and both close methods throw if
    /// they run before the panel was ever opened.
    /// </summary>
    LobbyScene_Controller m_pLobbyScene;
    #endregion

	public void OpenPanel(PanelState state)
    {
		
		#region Get objects
		this.gameObject.SetActive(true);

        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        #endregion

        m_ePanelState = state;

        // 상태 보기
        transform.Find("CloseBtn").gameObject.SetActive(false);
        // The close button was hidden just above and is shown again only for the ad states, so
        // reopening in a boss or invasion state never leaves it visible from a previous opening.
        if (m_ePanelState == PanelState.ExploreGetRandomBox || m_ePanelState == PanelState.LobbyRandomBox)
        {
            transform.Find("CloseBtn").gameObject.SetActive(true);
            transform.Find("Box").GetComponent<UISprite>().spriteName = "lobby_adbox";
            transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AD_SHOW_GET_REWARD");
        }
        else if (m_ePanelState == PanelState.BossClear)
        {
            transform.Find("Box").GetComponent<UISprite>().spriteName = "lobby_basicbox";
            transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BOSS_CLEAR_REWARD");
        }
        else if (m_ePanelState == PanelState.OccupationClear)
        {
            transform.Find("Box").GetComponent<UISprite>().spriteName = "lobby_basicbox";
            transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_REWARD");
        }
    }
    public void OkBtn()
    {
        // In the two ad states the panel stays open here, and only the ad is started.
        if(m_ePanelState == PanelState.ExploreGetRandomBox)
        {
            AdManager.Instance.PlayAd(AdManager.State.VideoEndExplore);
        }
        else if (m_ePanelState == PanelState.BossClear)
        {
            // The panel and black background are hidden first, without the step check, because the
            // result panel takes over next.
            CloseOnlyPanel();
            m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.BossReward,LobbyScene_RewardResultPanel.BoxType.Default);
        }
        else if (m_ePanelState == PanelState.OccupationClear)
        {
            CloseOnlyPanel();
            m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.InvasionReward, LobbyScene_RewardResultPanel.BoxType.Default);
        }
        else if (m_ePanelState == PanelState.LobbyRandomBox)
        {
            AdManager.Instance.PlayAd(AdManager.State.VideoRandom);
        }
    }

    /// <summary>
    /// Every state ends with LobbySceneStepCheck.
    /// </summary>
    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
        if (m_ePanelState == PanelState.ExploreGetRandomBox)
        {
            m_pLobbyScene.LobbySceneStepCheck();
        }
        else if (m_ePanelState == PanelState.BossClear)
        {
            m_pLobbyScene.LobbySceneStepCheck();
        }
        else if (m_ePanelState == PanelState.OccupationClear)
        {
            m_pLobbyScene.LobbySceneStepCheck();
        }
        else if (m_ePanelState == PanelState.LobbyRandomBox)
        {
            // The lobby's random ad box object is destroyed only when it still exists.
            if(m_pLobbyScene.m_pLobbyRandomAdBoxObj != null)
            {
                DestroyImmediate(m_pLobbyScene.m_pLobbyRandomAdBoxObj);
            }
            m_pLobbyScene.LobbySceneStepCheck();
        }
    }

    /// <summary>
    /// This hides the panel without calling LobbySceneStepCheck, unlike ClosePanel.
    /// </summary>
    public void CloseOnlyPanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }
}
