/*
 * Lets the player pick the base language. Each button stores the choice, clears the lobby
 * random-event check flag and reloads LobbyScene through AutoFade, so the scene is rebuilt under
 * the new language. Closing returns to the settings panel.
 */
using UnityEngine;

public class LobbyScene_LanguagePanel : MonoBehaviour {

	private LobbyScene_Controller			m_pLobbyScene;

	public void OpenPanel() {
		m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		gameObject.SetActive(true);

		// The Japanese option is switched on every time the panel opens.
		transform.Find("Grid/JapaneseBtn").gameObject.SetActive(true);
	}

	public void ClosePanel() {
		m_pLobbyScene.m_pBlackBG.SetActive(false);
		gameObject.SetActive(false);

		m_pLobbyScene.OpenSettingPanel();
	}

	public void KoreanBtn() {
		LanguageManager.GetInst().SetBaseLanguage("Korean");
		PlayerManager.GetInst().m_isLobbySceneRandomEventCheck = false;
		AutoFade.LoadLevel("LobbyScene");
	}

	public void ChineseBtn() {
		LanguageManager.GetInst().SetBaseLanguage("Chinese");
		PlayerManager.GetInst().m_isLobbySceneRandomEventCheck = false;
		AutoFade.LoadLevel("LobbyScene");
	}

	public void JapaneseBtn() {
		LanguageManager.GetInst().SetBaseLanguage("Japanese");
		PlayerManager.GetInst().m_isLobbySceneRandomEventCheck = false;
		AutoFade.LoadLevel("LobbyScene");
	}
}
