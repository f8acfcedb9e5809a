/*
 * Settings popup for the lobby that shows the nickname, client version and channel id, and shows
 * account buttons according to sign-in state. It also has five toggles backed by PlayerPrefs.
 * OpenPanel copies the stored values into the toggles and then calls UpdatePanel, which, like
 * SelectToggle on each toggle change, writes the toggles back to PlayerPrefs. UpdatePanel also
 * shows the matching On/Off child and applies the sound and push effects. Most other buttons close
 * the panel and ask the lobby controller to open another one; OpenPanel must run first because it
 * sets the controller reference.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using ChemiJson;

public class LobbyScene_SettingPanel : MonoBehaviour
{
	LobbyScene_Controller m_pLobbyScene;

	public UILabel		m_pMyNickName;

	public void OpenPanel()
	{
		m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
		gameObject.SetActive(true);

		m_pMyNickName.text = LanguageManager.GetInst().GetText("MY_SHELTER_NICKNAME", PlayerManager.GetInst().GetNickName() );
		transform.Find("ClientVer").GetComponent<UILabel>().text = SubUtill.GetClientVer();

		// Leaderboard and achievement buttons appear only for a signed-in social user; the mapping
		// button appears only when not signed in.
		transform.Find("LeaderboardBtn").gameObject.SetActive(false);
		transform.Find("AchievementBtn").gameObject.SetActive(false);
		transform.Find("MenuGrid2/MappingBtn").gameObject.SetActive(false);

		if ( Social.localUser.authenticated)
		{
			transform.Find("LeaderboardBtn").gameObject.SetActive(true);
			transform.Find("AchievementBtn").gameObject.SetActive(true);
		}
		else
		{
			transform.Find("MenuGrid2/MappingBtn").gameObject.SetActive(true);
		}
		transform.Find("ChannelId").GetComponent<UILabel>().text = "ChannelId : " + PlayerManager.GetInst().ChannelId;

		// Every key defaults to 1 when absent, so on first run all toggles start on except
		// FixJoyStick.
		if( PlayerPrefs.GetInt("bgmSound", 1) == 1)
		{
			transform.Find("MenuGrid1/BgmSound/Btn").GetComponent<UIToggle>().value = true;
		}
		else
		{
			transform.Find("MenuGrid1/BgmSound/Btn").GetComponent<UIToggle>().value = false;
		}

		if( PlayerPrefs.GetInt("effectSound", 1) == 1)
		{
			transform.Find("MenuGrid1/EffectSound/Btn").GetComponent<UIToggle>().value = true;
		}
		else
		{
			transform.Find("MenuGrid1/EffectSound/Btn").GetComponent<UIToggle>().value = false;
		}

		if( PlayerPrefs.GetInt("push", 1) == 1)
		{
			transform.Find("MenuGrid1/Push/Btn").GetComponent<UIToggle>().value = true;
		}
		else
		{
			transform.Find("MenuGrid1/Push/Btn").GetComponent<UIToggle>().value = false;
		}

		if( PlayerPrefs.GetInt("InGameUI", 1) == 1)
		{
			transform.Find("MenuGrid1/InGameUI/Btn").GetComponent<UIToggle>().value = true;
		}
		else
		{
			transform.Find("MenuGrid1/InGameUI/Btn").GetComponent<UIToggle>().value = false;
		}

		// FixJoyStick is stored inverted: 0 means the toggle is on, and the default 1 means it is
		// off.
		if( PlayerPrefs.GetInt("FixJoyStick", 1) == 0)
		{
			transform.Find("MenuGrid1/FixJoyStick/Btn").GetComponent<UIToggle>().value = true;
		}
		else
		{
			transform.Find("MenuGrid1/FixJoyStick/Btn").GetComponent<UIToggle>().value = false;
		}

		UpdatePanel();
	}

	/// <summary>
	/// Hides both children of each toggle, then shows the one matching its value and writes that
	/// value back. Because the stored prefs are overwritten from the toggles, OpenPanel must load
	/// them into the toggles before calling this.
	/// </summary>
	public void UpdatePanel()
	{
		transform.Find("MenuGrid1/BgmSound/Btn/On").gameObject.SetActive(false);
		transform.Find("MenuGrid1/BgmSound/Btn/Off").gameObject.SetActive(false);
		transform.Find("MenuGrid1/EffectSound/Btn/On").gameObject.SetActive(false);
		transform.Find("MenuGrid1/EffectSound/Btn/Off").gameObject.SetActive(false);
		transform.Find("MenuGrid1/Push/Btn/On").gameObject.SetActive(false);
		transform.Find("MenuGrid1/Push/Btn/Off").gameObject.SetActive(false);
		transform.Find("MenuGrid1/InGameUI/Btn/Right").gameObject.SetActive(false);
		transform.Find("MenuGrid1/InGameUI/Btn/Left").gameObject.SetActive(false);
		transform.Find("MenuGrid1/FixJoyStick/Btn/On").gameObject.SetActive(false);
		transform.Find("MenuGrid1/FixJoyStick/Btn/Off").gameObject.SetActive(false);

		if ( transform.Find("MenuGrid1/BgmSound/Btn").GetComponent<UIToggle>().value)
		{
			transform.Find("MenuGrid1/BgmSound/Btn/On").gameObject.SetActive(true);
			PlayerPrefs.SetInt("bgmSound", 1);
			// Play is called on every update while BGM is on, including updates caused by another
			// toggle.
			SoundManager.Instance.Play("uw_main", 0, true);
		}
		else
		{
			transform.Find("MenuGrid1/BgmSound/Btn/Off").gameObject.SetActive(true);
			PlayerPrefs.SetInt("bgmSound", 0);
			SoundManager.Instance.Stop("uw_main");
		}

		if ( transform.Find("MenuGrid1/EffectSound/Btn").GetComponent<UIToggle>().value)
		{
			transform.Find("MenuGrid1/EffectSound/Btn/On").gameObject.SetActive(true);
			PlayerPrefs.SetInt("effectSound", 1);
		}
		else
		{
			transform.Find("MenuGrid1/EffectSound/Btn/Off").gameObject.SetActive(true);
			PlayerPrefs.SetInt("effectSound", 0);
		}

		if ( transform.Find("MenuGrid1/Push/Btn").GetComponent<UIToggle>().value)
		{
			transform.Find("MenuGrid1/Push/Btn/On").gameObject.SetActive(true);
			PlayerPrefs.SetInt("push", 1);
			// Turning push on or off also enables or disables the push service.
			IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.enableService( true );
		}
		else
		{
			transform.Find("MenuGrid1/Push/Btn/Off").gameObject.SetActive(true);
			PlayerPrefs.SetInt("push", 0);
			IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.enableService( false );
		}

		// InGameUI on shows the Left child and stores 1; off shows Right and stores 0.
		if ( transform.Find("MenuGrid1/InGameUI/Btn").GetComponent<UIToggle>().value)
		{
			transform.Find("MenuGrid1/InGameUI/Btn/Left").gameObject.SetActive(true);
			PlayerPrefs.SetInt("InGameUI", 1);
		}
		else
		{
			transform.Find("MenuGrid1/InGameUI/Btn/Right").gameObject.SetActive(true);
			PlayerPrefs.SetInt("InGameUI", 0);
		}

		if ( transform.Find("MenuGrid1/FixJoyStick/Btn").GetComponent<UIToggle>().value)
		{
			transform.Find("MenuGrid1/FixJoyStick/Btn/On").gameObject.SetActive(true);
			// Stored inverted, matching the read in OpenPanel.
			PlayerPrefs.SetInt("FixJoyStick", 0);
		}
		else
		{
			transform.Find("MenuGrid1/FixJoyStick/Btn/Off").gameObject.SetActive(true);
			PlayerPrefs.SetInt("FixJoyStick", 1);
		}
	}

	/// <summary>
	/// Signs out of Play Games only when signed in, then clears the stored login type and returns
	/// to the login scene.
	/// </summary>
	public void GoogleLogout()
	{
		if ( Social.localUser.authenticated)
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		}
		PlayerPrefs.SetString("LoginType", string.Empty);
		AutoFade.LoadLevel("LoginScene");
	}

	public void DropOutBtn()
	{
		m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText("DROPOUT_POPUP"), UI_OkCancel.State.DropOut, true, null);
	}

	public void TutorialBtn()
	{
		TutorialManager.Instance.StartTutorial();
	}

	/// <summary>
	/// Sends all five toggles through UpdatePanel, not only the one that changed.
	/// </summary>
	public void SelectToggle()
	{
		UpdatePanel();
	}

	public void PromoBtn()
	{
		ClosePanel();
		m_pLobbyScene.OpenPromoCodeInputPanel();
	}

	public void CreditsBtn()
	{
		ClosePanel();
		m_pLobbyScene.OpenCreditsPanel();
	}

	public void CafeBtn()
	{
		Application.OpenURL("https://studio.example/pr");
	}

	public void GuideBtn()
	{
		ClosePanel();
		m_pLobbyScene.OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState.Option);
	}

	/// <summary>
	/// Shows the loading panel, then authenticates only when not already signed in. On success it
	/// requests the user by the social id; on failure it closes the loading panel and shows an
	/// error.
	/// </summary>
	public void MappingBtn()
	{
		m_pLobbyScene.OpenLoadingPanel(string.Empty);
		if ( !Social.localUser.authenticated)
		{
			Social.localUser.Authenticate ((bool success, string reasen) =>
			{
				if (success)
				{
					m_pLobbyScene.m_pLobbyWebRequest.GetUser(1, Social.localUser.id);
				}
				else
				{
					m_pLobbyScene.CloseLoadingPanel();
					m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("GOOGLE_LOGIN_FAIL"), UI_Ok.State.Normal);
				}
			});
		}
	}

	public void LanguageBtn()
	{
		ClosePanel();
		m_pLobbyScene.OpenLanguagePanel();
	}

	public void DailyRewardBtn()
	{
		ClosePanel();
		m_pLobbyScene.OpenDailyRewardPanel(true);
	}

	public void ClosePanel()
	{
		m_pLobbyScene.m_pBlackBG.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// An empty mapping id opens registration; an existing one opens a confirm panel that shows it.
	/// </summary>
	public void MappingRegistBtn()
	{
		if( PlayerManager.GetInst().m_strMappingId.Equals(string.Empty))
		{
			ClosePanel();
			m_pLobbyScene.OpenMappingRegistPanel();
		}
		else
		{
			m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MAPPING_ID_ALLREADY_EXIST", PlayerManager.GetInst().m_strMappingId), UI_OkCancel.State.MappingIdAllready, true, null);
		}
	}

	public void MappingLoginBtn()
	{
		ClosePanel();
		m_pLobbyScene.OpenMappingLoginPanel();
	}

	public void InQuireBtn()
	{
		SubUtill.InQuireOpen();
	}

	public void BuyInfoBtn()
	{
		ClosePanel();
		m_pLobbyScene.OpenBuyInfoPanel();
	}

	public void NoticesBtn()
	{
		// Opens the push service's popup under the NoticeOption key.
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("NoticeOption");
	}

	public void UseRuleBtn()
	{
	}

	public void ClaimMarkBtn()
	{
	}
}
