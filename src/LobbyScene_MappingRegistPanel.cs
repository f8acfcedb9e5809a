/*
 * Registers an id and password for account linking. OkBtn runs every check and fails if any one of
 * them fails; a failure clears all three inputs and shows a single generic error. Only a valid id
 * and password go to MappingRegist, and closing returns to the settings panel.
 */
using UnityEngine;

public class LobbyScene_MappingRegistPanel : MonoBehaviour {

	public UIInput	m_pIdInput;
	public UIInput	m_pPw1Input;
	public UIInput	m_pPw2Input;

	public void OpenPanel() {
		gameObject.SetActive(true);

		// The prompt text is set on the id and first password labels; the confirmation label keeps
		// its own text.
		m_pIdInput.label.text = LanguageManager.GetInst().GetText("MAPPING_REGIST_ID_INPUT");
		m_pPw1Input.label.text = LanguageManager.GetInst().GetText("MAPPING_REGIST_PASSWORD_INPUT");

		m_pIdInput.value = string.Empty;
		m_pPw1Input.value = string.Empty;
		m_pPw2Input.value = string.Empty;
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

		// Checks run in sequence without returning early: non-empty fields, id format, id length 5
		// to 10 inclusive, password format, password length 5 to 10 inclusive, and a matching
		// confirmation. For example, the id "abcd" fails on length alone.
		if(m_pIdInput.value.Equals(string.Empty) || m_pPw1Input.value.Equals(string.Empty) || m_pPw2Input.value.Equals(string.Empty)) {
			check = false;
		}

		if(!SubUtill.MappingIdCheck(m_pIdInput.value)){
			check = false;
		}

		if(m_pIdInput.value.Length > 10 || m_pIdInput.value.Length < 5) {
			check = false;
		}

		if(!SubUtill.MappingPasswordCheck(m_pPw1Input.value)) {
			check = false;
		}

		if(m_pPw1Input.value.Length > 10 || m_pPw1Input.value.Length < 5) {
			check = false;
		}

		if(!m_pPw1Input.value.Equals(m_pPw2Input.value)) {
			check = false;
		}

		if(!check) {
			m_pIdInput.value = string.Empty;
			m_pPw1Input.value = string.Empty;
			m_pPw2Input.value = string.Empty;
			lobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("MAPPING_REGIST_ERROR"), UI_Ok.State.Normal);
		}
		else {
			// Only the first password is sent; the second one served only for the match check.
			lobbyScene.m_pLobbyWebRequest.MappingRegist(m_pIdInput.value, m_pPw1Input.value);
		}
	}
	//////////////////////////////////////////////////////////////////////////////////////////////
}
