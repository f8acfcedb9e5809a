/*
 * Collects an id and password to link to an existing account. Empty fields clear both inputs and
 * show an error. Otherwise both values go to the lobby web request's MappingGet. Closing returns
 * to the settings panel.
 */
using UnityEngine;

public class LobbyScene_MappingLoginPanel : MonoBehaviour {


	public UIInput m_pIdInput;
	public UIInput m_pPwInput;

	public void OpenPanel() {
		gameObject.SetActive(true);

		// Both inputs are cleared on every open, so no earlier entry remains.
		m_pIdInput.value = string.Empty;
		m_pPwInput.value = string.Empty;
	}

	// Close Buttons /////////////////////////////////////////////////////////////////////////////
	public void ClosePanel() {
		LobbyScene_Controller controller = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

		gameObject.SetActive(false);
		controller.OpenSettingPanel();
	}
	//////////////////////////////////////////////////////////////////////////////////////////////

	// Ok Buttons ////////////////////////////////////////////////////////////////////////////////
	public void OkBtn() {
		LobbyScene_Controller		lobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		bool						check = true;

		// This is the only local check. Format and length rules apply only at registration.
		if(m_pIdInput.value.Equals(string.Empty) || m_pPwInput.value.Equals(string.Empty)) {
			check = false;
		}

		if(!check) {
			m_pIdInput.value = string.Empty;
			m_pPwInput.value = string.Empty;
			lobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("MAPPING_REGIST_ERROR"), UI_Ok.State.Normal);
		}
		else {
			// The typed values are sent as entered, with no trimming.
			lobbyScene.m_pLobbyWebRequest.MappingGet(m_pIdInput.value, m_pPwInput.value);
		}
	}
	//////////////////////////////////////////////////////////////////////////////////////////////
}
