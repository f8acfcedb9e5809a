/*
 * Keeps one persistent component that sets up a marketing plugin and its live-ops popups, then
 * moves the login scene on once popup resources arrive. Awake registers the component, adds the
 * iOS plugin components and installs the Android callbacks. IgaworksSetting either requests popup
 * resources or, if they have already loaded, shows the maintenance popup at once. Each successful
 * path resets the player's popup index, shows the maintenance popup and asks the login scene's web
 * request for the asset bundle version. An Android failure opens a game-exit OK panel instead.
 */
using UnityEngine;

public class AdbrixManager : MonoBehaviour {

	static private AdbrixManager m_Instance = null;

	private bool m_isPopupResourceLoad;

	public static AdbrixManager Instance
    {
        get
        {
			if(m_Instance == null)
			{
				// Adding the component runs Awake, which also stores this same component in
				// m_Instance.
				m_Instance = new GameObject("AdbrixHandler").AddComponent<AdbrixManager>();
			}

            return m_Instance;
        }
    }

	public void Init()
	{
	}

	void Awake() 
	{
		// Keeps the handler alive across scene loads, so callbacks that arrive later still have a
		// target.
		DontDestroyOnLoad(this);
		m_Instance = this;

		gameObject.AddComponent<IgaworksCorePluginIOS>();
		gameObject.AddComponent<AdBrixPluginIOS>();
		gameObject.AddComponent<LiveOpsPluginIOS>();

		m_isPopupResourceLoad = false;

		IgaworksInit();
	}

	//2018-05-02 adbrix no.2
	public void IgaworksInit()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.setLiveOpsPopupEventListener ();
		IgaworksUnityAOS.IgaworksUnityPluginAOS.OnLiveOpsCancelPopupBtnClick = mOnAndroidLiveOpsPopupCancel;
		IgaworksUnityAOS.IgaworksUnityPluginAOS.OnRequestPopupResource = mOnAndroidLiveOpsPopupRequest;
	}

	public void mOnIOSLiveOpsPopupCancel(string result)
	{
	}

	public void mOnAndroidLiveOpsPopupCancel()
	{
	}

	public void mOnIOSLiveOpsPopupRequest()
	{
		SubUtill.ShowLog("popup request callback");
		m_isPopupResourceLoad = true;
		PlayerManager.GetInst().m_iLiveOpsPopUpIndex = 0;

		LiveOpsPluginIOS.LiveOpsPopupShowPopups("maintenance");

		// Needs an object named SceneController that carries a LoginScene_Controller in the
		// current scene.
		LoginScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LoginScene_Controller>();
		sceneController.m_pLoginWebRequest.GetAssetBundleVer();
	}

	//2018-05-02 adbrix no.6 CALLBACK
	public void mOnAndroidLiveOpsPopupRequest(bool isSuccess)
	{
		if(isSuccess) {
			SubUtill.ShowLog("popup request callback");
			m_isPopupResourceLoad = true;
			PlayerManager.GetInst().m_iLiveOpsPopUpIndex = 0;

			IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp ("maintenance");

			LoginScene_Controller sceneController = GameObject.Find ("SceneController").GetComponent<LoginScene_Controller> ();
			sceneController.m_pLoginWebRequest.GetAssetBundleVer ();
		} else {
			GameObject pUiManager = GameObject.Find("SceneController");
			LoginScene_Controller Login_Controller = (LoginScene_Controller)pUiManager.GetComponent(typeof(LoginScene_Controller));
			Login_Controller.OpenOkPanel(LanguageManager.GetInst().GetText("ERROR_EXCEPTION", PlayerManager.GetInst().GetNickName()), UI_Ok.State.GameExit);
		}
	}

	//2018-05-02 adbrix no.3
	public void IgaworksSetting()
	{
		LoginScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LoginScene_Controller>();

		// Only the request callbacks set this flag, so a repeat call skips setup and goes straight
		// to the popup.
		if(m_isPopupResourceLoad)
		{
			SubUtill.ShowLog("adbrix setting load2");
			PlayerManager.GetInst().m_iLiveOpsPopUpIndex = 0;
			
			IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp ("maintenance");

			sceneController.m_pLoginWebRequest.GetAssetBundleVer();

			return;
		}
		
		SubUtill.ShowLog("adbrix setting load1");

		// The user is identified by device id, and push is enabled when the stored "push"
		// preference is 1, which is also its default.
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.setUserId(SystemInfo.deviceUniqueIdentifier);
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.initialize();
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.enableService (PlayerPrefs.GetInt("push",1)==1);
		// The result comes back through OnRequestPopupResource, which points to
		// mOnAndroidLiveOpsPopupRequest.
		IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.requestPopupResource();
	}
}
