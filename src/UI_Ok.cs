/*
 * Shows a one-button message dialog and, on OK, runs a follow-up action picked by the state given
 * to Show. OK first closes the dialog and the parent UI_FeedbackPanel's backdrop, may advance the
 * tutorial, then quits, reloads the login scene, opens the store link, requests an ad reward from
 * the lobby, or opens an image notice.
 */
using UnityEngine;

public class UI_Ok : MonoBehaviour 
{
	public enum State
	{
		Normal,
		GameExit,
		ReStart,
		Update,
		VideoEndExplore,
		LobbyRandomAdBox,
		UnlockOccupation,
	}

	State m_pState;

	public void Show(string str, State state)
	{
		this.gameObject.SetActive(true);
		m_pState = state;
		transform.Find("Label").GetComponent<UILabel>().text = str;
	}	
	
	public void OkBtn()
	{
		ClosePanel();
		
		// Only while the tutorial is enabled and at step 2900 does OK also move it on, whatever
		// the state.
		if(TutorialManager.Instance.isEnable && TutorialManager.Instance.GetNowStep() == 2900)
		{
			TutorialManager.Instance.NextStep();
		}

		switch(m_pState)
		{
			case State.GameExit:
			Application.Quit();
			break;
			
			case State.ReStart:
			AutoFade.LoadLevel("LoginScene");
			break;

			case State.Update:
			Application.OpenURL(SubUtill.GetGameMarketLink());
			break;
			
			case State.VideoEndExplore:
			// If SceneController has no LobbyScene_Controller, these lobby-only states do nothing.
			if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
				GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.RewardAd(3);			
			break;
			
			case State.LobbyRandomAdBox:
			if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
				GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.RewardAd(1);
			break;

			case State.UnlockOccupation:
			// Shown only when the PvP match flag is set; because this dialog has already closed,
			// the image dialog turns the backdrop back on.
			if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null && PlayerManager.GetInst().m_isPvPMatch)
			{
				LobbyScene_Controller lobbyController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
				lobbyController.m_pFeedBackPanel.OpenImgOkPanel(LanguageManager.GetInst().GetText("PVP_UNLOCK_SHOW"), LanguageManager.GetInst().GetText("PVP_UNLCOK_SHOW2"), "lobby_1_caution_4", UI_ImgOk.State.Normal);
			}
			break;
		}
	}	
	
	public void ClosePanel()
	{
		this.gameObject.SetActive(false);	
		transform.parent.GetComponent<UI_FeedbackPanel>().m_pBlackBack.SetActive(false);
	}
	
}
