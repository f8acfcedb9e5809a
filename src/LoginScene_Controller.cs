using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LoginScene_Controller : MonoBehaviour
{
    public GameObject m_pRootPanel;

    public GameObject m_pMain;
    public GameObject m_pRegistPanel;

    public GameObject m_pSelectLoginTypePanel;
    public GameObject m_pLogo;
    public GameObject m_pWarning;

    public UILabel m_pStateLabel;
    public UIInput m_pNickNameInput;

    public UI_FeedbackPanel m_pFeedBackPanel;
    public LoginScene_WebRequest m_pLoginWebRequest;

    public GameObject m_pAndroidPermissionCheckPanel;

    bool m_isLoginSceneLoading; //스타트 씬이 로딩 중이라는~
    float m_fLoginSceneTimer;
    int m_iLoginSceneCount;

    void Start()
    {
        AdbrixManager.Instance.Init();
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

#if UNITY_ANDROID
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();
#endif
        AdManager.Instance.Init();
        ErrorExceptionManager.Instance.InitHandler();
        LocalPushManager.Instance.InitLocalPush();

        m_pRootPanel.SetActive(false);

        m_pMain.SetActive(false);
        m_pMain.transform.Find("InquireBtn").gameObject.SetActive(false);


        //이지타이밍으로 인해 매니져 가비지 쓰레기 인스턴스 강재 제거
        //씬스크립트 소멸시간보다 매니져 매니져 인스턴스 체크 및 생성 시간이 빠를 경우
        //새로 생성이 아니라 유지 상태의 씬스크립트의 Start에 도달해버림
        AbilityTableManager.GetInst().Destroy();
        BuffManager.GetInst().Destroy();
        CharacterManager.GetInst().Destroy();
        CsvManager.GetInst().Destroy();
        GlobalManager.GetInst().Destroy();
        InventoryManager.GetInst().Destroy();
        ItemManager.GetInst().Destroy();
        LanguageManager.GetInst().Destroy();
        MapManager.GetInst().Destroy();
        MarketManager.GetInst().Destroy();
        MissileManager.GetInst().Destroy();
        MissionManager.GetInst().Destroy();
        MonsterManager.GetInst().Destroy();
        ObjPoolManager.GetInst().Destroy();
        PlayerManager.GetInst().Destroy();
        PvPManager.GetInst().Destroy();
        ResourcesManager.GetInst().Destroy();
        RewardManager.GetInst().Destroy();
        RoomManager.GetInst().Destroy();
        SceneTransManager.GetInst().Destroy();
        StageManager.GetInst().Destroy();
        StorageManager.GetInst().Destroy();

        m_pStateLabel.text = string.Empty;
        m_isLoginSceneLoading = true;
        m_fLoginSceneTimer = 0;
        m_iLoginSceneCount = 0;

        FixLanguageInit();
        WebErrorLanguageInit();

        if (LanguageManager.GetInst().GetBaseLanguage() == "Japanese")
        {
            m_pMain.transform.Find("Title").GetComponent<UISprite>().spriteName = "login_logo_jap";
        }
        else
        {
            m_pMain.transform.Find("Title").GetComponent<UISprite>().spriteName = "login_logo_eng";
        }

        m_pMain.transform.Find("Title").GetComponent<UISprite>().MakePixelPerfect();
        StartCoroutine(StartPanel());
    }

    void AndroidPermissionCheck()
    {
        AndroidRuntimePermissions.Permission check = AndroidRuntimePermissions.CheckPermission("android.permission.WRITE_EXTERNAL_STORAGE");

        if (check == AndroidRuntimePermissions.Permission.Granted)
        {
            AdbrixManager.Instance.IgaworksSetting();
        }
        else
        {
            m_pAndroidPermissionCheckPanel.SetActive(true);
        }
    }

    public void AndroidPermissionCheckOkBtn()
    {
        m_pAndroidPermissionCheckPanel.SetActive(false);
        AndroidRuntimePermissions.Permission result = AndroidRuntimePermissions.RequestPermission("android.permission.WRITE_EXTERNAL_STORAGE");

        if (result == AndroidRuntimePermissions.Permission.Granted)
        {
            AdbrixManager.Instance.IgaworksSetting();
        }
        else
        {
            AndroidPermissionCheck();
        }
    }

    public void InQuireBtn()
    {
        SubUtill.InQuireOpen();
    }

    //언어 데이터
    void FixLanguageInit()
    {
        TextAsset csv = (TextAsset)Resources.Load("Csv/language_fix");
        string[] lines = csv.text.Split('\n');
        Dictionary<string, int> header = SubUtill.SplitField(lines[0]);

        LanguageManager.GetInst().m_dKorean.Clear();
        LanguageManager.GetInst().m_dJapanese.Clear();

        for (int i = 1; i < lines.Length; i++)
        {
            string[] eachField = lines[i].Split(';');
            if (eachField.Length == 0 || eachField[0].CompareTo(string.Empty) == 0)
            {
                continue;
            }
            else if (eachField[eachField.Length - 1].Length > 0 && eachField[eachField.Length - 1][eachField[eachField.Length - 1].Length - 1] == '\r')
            {
                eachField[eachField.Length - 1] = eachField[eachField.Length - 1].Substring(0, eachField[eachField.Length - 1].Length - 1);
            }

            string id = eachField[header["id"]];
            LanguageManager.GetInst().m_dKorean.Add(id, eachField[header["korean"]]);
            LanguageManager.GetInst().m_dJapanese.Add(id, eachField[header["japanese"]]);
        }
    }

    void WebErrorLanguageInit()
    {
        TextAsset csv = (TextAsset)Resources.Load("Csv/language_web_error");
        string[] lines = csv.text.Split('\n');
        Dictionary<string, int> header = SubUtill.SplitField(lines[0]);

        for (int i = 1; i < lines.Length; i++)
        {
            string[] eachField = lines[i].Split(';');
            if (eachField.Length == 0 || eachField[0].CompareTo(string.Empty) == 0)
            {
                continue;
            }
            else if (eachField[eachField.Length - 1].Length > 0 && eachField[eachField.Length - 1][eachField[eachField.Length - 1].Length - 1] == '\r')
            {
                eachField[eachField.Length - 1] = eachField[eachField.Length - 1].Substring(0, eachField[eachField.Length - 1].Length - 1);
            }

            string id = eachField[header["id"]];
            LanguageManager.GetInst().m_dKorean.Add(id, eachField[header["korean"]]);
            LanguageManager.GetInst().m_dJapanese.Add(id, eachField[header["japanese"]]);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) == true && WebServer.Instance.GetIsRequesting() == false)
        {
            if (m_pFeedBackPanel.m_pOkCancelPanel.gameObject.activeSelf == true)
            {
                m_pFeedBackPanel.m_pOkCancelPanel.CancelBtn();
            }
            else if (m_pFeedBackPanel.m_pOkPanel.gameObject.activeSelf == true)
            {
                m_pFeedBackPanel.m_pOkPanel.ClosePanel();
            }
            else
            {
                OpenOkCancelPanel(LanguageManager.GetInst().GetText("EXIT"), UI_OkCancel.State.Exit, true);
            }
        }

        if (m_isLoginSceneLoading == true)
        {
            m_fLoginSceneTimer += Time.deltaTime;

            if (m_fLoginSceneTimer >= 0.05f)
            {
                m_iLoginSceneCount++;

                string str = string.Empty;

                for (int i = 0; i < m_iLoginSceneCount % 10; i++)
                {
                    str += ".";
                }

                m_fLoginSceneTimer = 0f;
                m_pStateLabel.GetComponent<UILabel>().text = str;
            }
        }
    }

    IEnumerator StartPanel()
    {
        yield return new WaitForEndOfFrame();
        Screen.SetResolution(1080, 1920, true);
        yield return new WaitForEndOfFrame();

        m_pRootPanel.SetActive(true);

        #region Logo
        m_pLogo.SetActive(true);
        float logoAlpha = 0f;
        Sequence seqLogo = DOTween.Sequence();

        seqLogo.Append(DOTween.To(() => logoAlpha, x => {
            logoAlpha = x;
            m_pLogo.transform.Find("Logo1").GetComponent<UISprite>().alpha = logoAlpha;
            m_pLogo.transform.Find("Logo2").GetComponent<UISprite>().alpha = logoAlpha;
        }, 1f, 1f).SetEase(Ease.Linear));

        seqLogo.Append(DOTween.To(() => logoAlpha, x => {
            logoAlpha = x;
            m_pLogo.transform.Find("Logo1").GetComponent<UISprite>().alpha = logoAlpha;
            m_pLogo.transform.Find("Logo2").GetComponent<UISprite>().alpha = logoAlpha;
        }, 1f, 1f).SetEase(Ease.Linear));

        seqLogo.Append(DOTween.To(() => logoAlpha, x => {
            logoAlpha = x;
            m_pLogo.transform.Find("Logo1").GetComponent<UISprite>().alpha = logoAlpha;
            m_pLogo.transform.Find("Logo2").GetComponent<UISprite>().alpha = logoAlpha;
        }, 0f, 1f).SetEase(Ease.Linear).OnComplete(() => {
            m_pLogo.SetActive(false);
            logoAlpha = 1f;

            m_pMain.SetActive(true);
            m_pWarning.SetActive(true);
        }));

        seqLogo.AppendInterval(2f);

        seqLogo.Append(DOTween.To(() => logoAlpha, x => {
            logoAlpha = x;
            m_pWarning.GetComponent<UISprite>().alpha = logoAlpha;
        }, 0f, 1f).SetEase(Ease.Linear)).OnComplete(() => {
            StartCoroutine(MainPanelOn());
        });
        #endregion
    }

    IEnumerator MainPanelOn()
    {
        AnalyticsManager.GetInst().FirstAppRunSuccess();
        yield return new WaitForEndOfFrame();

        string publisherVer = string.Empty;
        publisherVer = "Shipping" + 2;

        m_pMain.transform.Find("Version").GetComponent<UILabel>().text = publisherVer + " Ver." + SubUtill.GetClientVer() + " (181004)";

        SoundManager.Instance.Play("uw_main", 0, true);


        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OpenOkPanel("NetWork Not Connect", UI_Ok.State.GameExit);
        }
        else
        {
            WebServer.Instance.SetServerDomain("https://api-server.example:12000");

            AndroidPermissionCheck();
        }
    }

    public void ProvisionOkBtn()
    {
        if (
            m_pMain.transform.Find("ProvisionBack/Provision1").GetComponent<UIToggle>().value == true &&
            m_pMain.transform.Find("ProvisionBack/Provision2").GetComponent<UIToggle>().value == true)
        {
            m_pMain.transform.Find("ProvisionBack").gameObject.SetActive(false);
            PlayerPrefs.SetInt("Provision", 1); 
            Login();
        }
    }

    public void Login()
    {
        if (PlayerPrefs.GetInt("Provision", 0) == 0)
        {
            m_pMain.transform.Find("ProvisionBack").gameObject.SetActive(true);
            m_pMain.transform.Find("ProvisionBack/UseRule").GetComponent<UILabel>().text =
                LanguageManager.GetInst().GetText("AGREE", LanguageManager.GetInst().GetText("USE_RULE"));

            m_pMain.transform.Find("ProvisionBack/PersonalInfomation").GetComponent<UILabel>().text =
                LanguageManager.GetInst().GetText("AGREE", LanguageManager.GetInst().GetText("PERSONAL_INFOMATION_POLICY"));
        }
        else
        {
            string lastLoginType = PlayerPrefs.GetString("LoginType", string.Empty);

            if (lastLoginType.Equals(string.Empty))
            {
                OpenSelectLoginType();
            }
            else if (lastLoginType.Equals("GUEST"))
            {
                GuestLogin();
            }
            else if (lastLoginType.Equals("GOOGLE"))
            {
                GoogleLogin();
            }
            else if (lastLoginType.Equals("GAMECENTER"))
            {
                GameCenterLogin();
            }
        }
    }

    public void OpenSelectLoginType()
    {
        m_pSelectLoginTypePanel.SetActive(true);

#if UNITY_ANDROID
        m_pSelectLoginTypePanel.transform.Find("SocialBtn").GetComponent<UISprite>().spriteName = "login_google";
#else
        m_pSelectLoginTypePanel.transform.Find("SocialBtn").GetComponent<UISprite>().spriteName = "login_gamecenter";
#endif
    }

    public void SelectLoginTypeSocial()
    {
        SubUtill.ShowLog("Select Soical Login Btn");

#if UNITY_ANDROID
        SelectLoginTypeGoogle();
#else
        SelectLoginTypeGameCenter();
#endif
    }

    void SelectLoginTypeGoogle()
    {
        m_pSelectLoginTypePanel.SetActive(false);
        GoogleLogin();
    }

    void SelectLoginTypeGameCenter()
    {
        m_pSelectLoginTypePanel.SetActive(false);
        GameCenterLogin();
    }

    public void SelectLoginTypeGuest()
    {
        SubUtill.ShowLog("Select Guest Login Btn");
        OpenOkCancelPanel(LanguageManager.GetInst().GetText("GUEST_LOGIN_WARNING"), UI_OkCancel.State.GuestLoginWarning, true);
    }

    public void GuestLogin()
    {
        SubUtill.ShowLog("Guest Login");

        PlayerManager.GetInst().ChannelType = 0;
        PlayerManager.GetInst().ChannelId = PlayerPrefs.GetString("GuestLoginID", string.Empty);

        m_pLoginWebRequest.Login();
    }

    void GoogleLogin()
    {
        SubUtill.ShowLog("Google Login");

        if (Social.localUser.authenticated == false)
        {
            Social.localUser.Authenticate((bool success, string reasen) =>
            {
                if (success == true)
                {
                    SubUtill.ShowLog("Login Success");

                    PlayerManager.GetInst().ChannelType = 1;
                    PlayerManager.GetInst().ChannelId = Social.localUser.id;

                    m_pLoginWebRequest.Login();
                }
                else
                {
                    SubUtill.ShowLog("Login Fail");

                    string errorId = PlayerPrefs.GetString("GoogleLoginID", string.Empty);

                    if (errorId.Equals(string.Empty) == true)
                    {
                        SubUtill.ShowLog("Local Id Not Exist");
                        OpenOkPanel(LanguageManager.GetInst().GetText("GOOGLE_LOGIN_FAIL"), UI_Ok.State.Normal);
                        PlayerPrefs.SetString("LoginType", string.Empty);
                        Login();
                    }
                    else
                    {
                        SubUtill.ShowLog("Local Id Exist");

                        PlayerManager.GetInst().ChannelType = 1;
                        PlayerManager.GetInst().ChannelId = errorId;

                        m_pLoginWebRequest.Login();
                    }
                }
            });
        }
        else
        {
            SubUtill.ShowLog("AllReady Login");

            PlayerManager.GetInst().ChannelType = 1;
            PlayerManager.GetInst().ChannelId = Social.localUser.id;

            m_pLoginWebRequest.Login();
        }
    }

    void GameCenterLogin()
    {
        SubUtill.ShowLog("GameCenter Login");

        if (Social.localUser.authenticated == false)
        {
            Social.localUser.Authenticate((bool success, string reasen) =>
            {
                if (success == true)
                {
                    SubUtill.ShowLog("Login Success");

                    PlayerManager.GetInst().ChannelType = 2;
                    PlayerManager.GetInst().ChannelId = Social.localUser.id;

                    m_pLoginWebRequest.Login();
                }
                else
                {
                    SubUtill.ShowLog("Login Fail");

                    string errorId = PlayerPrefs.GetString("IosLoginId", string.Empty);

                    if (errorId.Equals(string.Empty) == true)
                    {
                        SubUtill.ShowLog("Local Id Not Exist");
                        OpenOkPanel(LanguageManager.GetInst().GetText("GAMECENTER_LOGIN_FAIL"), UI_Ok.State.Normal);
                        PlayerPrefs.SetString("LoginType", string.Empty);
                        Login();
                    }
                    else
                    {
                        SubUtill.ShowLog("Local Id Exist");

                        PlayerManager.GetInst().ChannelType = 2;
                        PlayerManager.GetInst().ChannelId = errorId;

                        m_pLoginWebRequest.Login();
                    }
                }
            });
        }
        else
        {
            SubUtill.ShowLog("AllReady Login");

            PlayerManager.GetInst().ChannelType = 2;
            PlayerManager.GetInst().ChannelId = Social.localUser.id;

            m_pLoginWebRequest.Login();
        }
    }

    public void OpenRegistPanel()
    {
        m_pRegistPanel.SetActive(true);
        m_pNickNameInput.label.text = LanguageManager.GetInst().GetText("INPUT_NICKNAME");
        m_pNickNameInput.value = string.Empty;
    }

    public void RegistUser()
    {
        if (m_pNickNameInput.value.Equals(string.Empty))
        {
            OpenOkPanel(LanguageManager.GetInst().GetText("INPUT_NICKNAME"), UI_Ok.State.Normal);
        }
        else
        {
            bool isRegistOn = true;

            if (SubUtill.NickNameCheck(m_pNickNameInput.value) == false)
            {
                isRegistOn = false;
            }

            if (LanguageManager.GetInst().ProhibitLanguageCheck(m_pNickNameInput.value) == true)
            {
                isRegistOn = false;
            }

            if (isRegistOn == true)
            {
                m_pLoginWebRequest.Regist(m_pNickNameInput.value);
            }
            else
            {
                OpenOkPanel(LanguageManager.GetInst().GetText("INPUT_NICKNAME_ERROR"), UI_Ok.State.Normal);
            }
        }
    }

    public void OnNickInputed()
    {
        while (true)
        {
            if (m_pNickNameInput.label.width > 256)
            {
                m_pNickNameInput.value = m_pNickNameInput.value.Substring(0, m_pNickNameInput.value.Length - 1);
            }
            else
            {
                break;
            }
        }
    }

    public void GameStart()
    {
        InAppManager.Instance.Init();
        SceneTransManager.GetInst().GoToLobbyScene(SceneTransManager.ViewPoint.ePlayerView, RoomManager.GetInst().m_lRoomFloorData, PlayerManager.GetInst().m_lCharacterList, null, PlayerManager.GetInst().m_iGateHP);
    }

    public void NationCheck()
    {
        GameStartTouchUnlock();
    }

    public void GameStartTouchUnlock()
    {
        m_pMain.transform.Find("InquireBtn").gameObject.SetActive(true);
        m_pMain.transform.Find("InquireBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INQUIRE");

        m_pMain.transform.Find("BackGround").GetComponent<BoxCollider>().enabled = true;
        m_isLoginSceneLoading = false;
        m_pStateLabel.text = LanguageManager.GetInst().GetText("TOUCH_SCREEN");
    }

    public void OpenOkPanel(string str, UI_Ok.State state)
    {
        m_pFeedBackPanel.gameObject.SetActive(true);
        m_pFeedBackPanel.OpenOkPanel(str, state);
    }

    public void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg)
    {
        m_pFeedBackPanel.gameObject.SetActive(true);
        m_pFeedBackPanel.OpenOkCancelPanel(str, state, isImg, null);
    }

    public void OpenLoadingPanel(string str)
    {
        m_pFeedBackPanel.gameObject.SetActive(true);
        m_pFeedBackPanel.OpenLoadingPanel(str);
    }

    public void CloseLoadingPanel()
    {
        m_pFeedBackPanel.CloseLoadingPanel();
    }
}
