/*
 * Plays interstitial ads through the AppLovin SDK and turns a finished ad into a reward for
 * whichever scene is active. PlayAd records the purpose in m_eAdState and shows a preloaded
 * interstitial. When the SDK later reports the ad hidden, onAppLovinEventReceived calls EndAd,
 * which reads that same m_eAdState to pick the reward, and then preloads the next ad. Scene UI is
 * reached through the "SceneController" object, using its LobbyScene_Controller if present and
 * otherwise its PlayScene_Controller. Init must run before PlayAd so that an interstitial has been
 * requested.
 */
using UnityEngine;


public class AdManager : MonoBehaviour {
	/// <summary>
	/// EndAd passes these numeric values to RewardAd as integers, so VideoLobby arrives as 2.
	/// </summary>
	public enum State
	{
		VideoRandom = 1,
		VideoLobby = 2,
		VideoEndExplore = 3,
		AdRevival = 4
	}
	private static AdManager m_Instance = null;
	/// <summary>
	/// Created on first access as a new GameObject named "AdvertisementHandler". Awake also assigns
	/// m_Instance, so a component already placed in a scene becomes the instance once it wakes.
	/// </summary>
	public static AdManager Instance
	{
		get{
			if(m_Instance == null)
			{
				m_Instance = (new GameObject("AdvertisementHandler")).AddComponent<AdManager>();
			}
			return m_Instance;
		}
	}

	public State m_eAdState;

	public void Init()
	{
		AppLovin.InitializeSdk();
		AppLovin.PreloadInterstitial();
		// The listener name matches the GameObject name that Instance creates.
		AppLovin.SetUnityAdListener("AdvertisementHandler");
	}
	void Awake()
	{
		DontDestroyOnLoad(this);
		m_Instance = this;
	}

	/// <summary>
	/// The lobby controller is preferred. If the object has neither controller, nothing is shown.
	/// </summary>
	void OpenOkPanel(string str, UI_Ok.State state)
	{
		if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>()!=null)
		{
			GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(str, state);
		}
		else if(GameObject.Find("SceneController").GetComponent<PlayScene_Controller>()!=null)
		{
			GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(str, state);
		}
	}

	void OpenLoadingPanel(string str)
	{
		if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>()!=null)
		{
			GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenLoadingPanel(str);
		}
		else if(GameObject.Find("SceneController").GetComponent<PlayScene_Controller>()!=null)
		{
			GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenLoadingPanel(str);
		}
	}

	void CloseLoadingPanel()
	{
		if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>()!=null)
		{
			GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().CloseLoadingPanel();
		}
		else if(GameObject.Find("SceneController").GetComponent<PlayScene_Controller>()!=null)
		{
			GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().CloseLoadingPanel();
		}
	}

	/// <summary>
	/// Runs when an ad closes, or straight from PlayAd when ads are skipped. The lobby states are
	/// rewarded only while a LobbyScene_Controller is present. AdRevival instead hides the result
	/// panel and revives the character at full HP and RP.
	/// </summary>
	public void EndAd()
	{
		CloseLoadingPanel();
		switch(m_eAdState)
		{
		case State.VideoEndExplore:
			if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>())
			{
				GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.RewardAd((int)State.VideoEndExplore);
			}
			break;
		case AdManager.State.VideoLobby:
			if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>())
			{
				GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.RewardAd((int)State.VideoLobby);
			}
			break;
		case AdManager.State.VideoRandom:
			if(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>())
			{
				GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.RewardAd((int)State.VideoRandom);
			}
			break;
		case AdManager.State.AdRevival:
			if(GameObject.Find("SceneController").GetComponent<PlayScene_Controller>())
			{
				PlayScene_Controller pController = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
				pController.m_isAdRevival = false;
				pController.m_pResultPanel.SetActive(false);
				pController.m_pChar.StartRevival(pController.m_pChar.GetMaxHp(), pController.m_pChar.GetMaxRp());
			}
			break;
		}
	}

	public void PlayAd(State state)
	{
		m_eAdState = state;

		OpenLoadingPanel(LanguageManager.GetInst().GetText("AD_REQUEST"));
		// With the skip flag set, no ad is shown and the reward is granted at once.
		if(PlayerManager.GetInst().m_isSkipAdVideo == false)
		{
			if(AppLovin.HasPreloadedInterstitial())
			{
				AppLovin.ShowInterstitial();
			}
			else
			{
				// No ad is loaded, so a message replaces the loading panel. The two reward-box
				// states get AD_LACK with their own panel state, and every other state gets
				// AD_ERROR.
				CloseLoadingPanel();
				if(m_eAdState == State.VideoEndExplore)
				{
					OpenOkPanel(LanguageManager.GetInst().GetText("AD_LACK"), UI_Ok.State.VideoEndExplore);
				}
				else if(m_eAdState == State.VideoRandom)
				{
					OpenOkPanel(LanguageManager.GetInst().GetText("AD_LACK"), UI_Ok.State.LobbyRandomAdBox);
				}
				else
				{
					OpenOkPanel(LanguageManager.GetInst().GetText("AD_ERROR"), UI_Ok.State.Normal);
				}
			}
		}
		else
		{
			EndAd();
		}
	}

	public bool IsReady()
	{
		if(AppLovin.HasPreloadedInterstitial())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only the hidden event has an effect. Displayed, loaded and failed events are ignored, so a
	/// failed load leaves no ad until the next PreloadInterstitial.
	/// </summary>
	void onAppLovinEventReceived(string ev)
	{
		if ( ev.Contains( "DISPLAYEDINTER" ) )
		{
		}
		else if ( ev.Contains( "HIDDENINTER" ) )
		{
			// The ad was closed: grant the reward and preload the next one.
			EndAd();
			AppLovin.PreloadInterstitial();
		}
		else if ( ev.Contains( "LOADEDINTER" ) || ev.Equals( "LOADEDINTER" ) )
		{
		}
		else if ( ev.Contains( "LOADINTERFAILED" ) || ev.Equals( "LOADINTERFAILED" ) )
		{
		}
	}
}
