using System.Collections.Generic;
using UnityEngine;

public class LoginScene_WebRequest : MonoBehaviour
{
    public LoginScene_Controller m_pLoginScene;

    public void Login()
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>();

        int platformType = 1;

#if UNITY_ANDROID
        platformType = 1;
#elif UNITY_IOS
        platformType = 2;
#endif

        jsonData.Add("platformType", platformType);

        List<object> contents = new List<object>();
        contents.Add(PlayerManager.GetInst().ChannelType);
        contents.Add(PlayerManager.GetInst().ChannelId);
        jsonData.Add("channel", contents);
        jsonData.Add("clientVer", "35");
        jsonData.Add("assetBundleVer", PlayerManager.GetInst().m_iAssetBundleVer);
        jsonData.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
        jsonData.Add("email", PlayerManager.GetInst().ChannelEmail);

        WebServer.Instance.StartWebRequest(
            "login",
            jsonData,
            true,
            WebServer.RequestData.Type.Auth);
    }

    public void LoginComplete()
    {
        m_pLoginScene.NationCheck();
    }

    public void LoginFail(int failType)
    {
        if (failType == 1)
        {
            m_pLoginScene.OpenRegistPanel();
        }
        else
        {
            string errorStr = SubUtill.GetApiCode("login") + "\n" + failType;
            m_pLoginScene.OpenOkPanel(errorStr, UI_Ok.State.Normal);
        }
    }

    public void Regist(string nickName)
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>();

        int platformType = 1;

#if UNITY_ANDROID
        platformType = 1;
#elif UNITY_IOS
        platformType = 2;
#endif

        jsonData.Add("platformType", platformType);

        List<object> contents = new List<object>();
        contents.Add(PlayerManager.GetInst().ChannelType);

        if (PlayerManager.GetInst().ChannelId.Equals(string.Empty))
        {
            contents.Add(null);
        }
        else
        {
            contents.Add(PlayerManager.GetInst().ChannelId);
        }

        jsonData.Add("channel", contents);
        jsonData.Add("clientVer", "35");
        jsonData.Add("assetBundleVer", PlayerManager.GetInst().m_iAssetBundleVer);
        jsonData.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
        jsonData.Add("name", nickName);
        jsonData.Add("email", PlayerManager.GetInst().ChannelEmail);

        WebServer.Instance.StartWebRequest(
            "regist",
            jsonData,
            true,
            WebServer.RequestData.Type.Auth);
    }

    public void RegistComplete()
    {
        m_pLoginScene.m_pRegistPanel.SetActive(false);
        PlayerPrefs.SetInt("LastSelectMapId", 1);
        m_pLoginScene.NationCheck();
    }

    public void RegistFail(int failType)
    {
        if (failType == 1)
        {
            m_pLoginScene.OpenOkPanel(LanguageManager.GetInst().GetText("REGIST_ERROR_1"), UI_Ok.State.Normal);
        }
        else if (failType == 2)
        {
            m_pLoginScene.OpenOkPanel(LanguageManager.GetInst().GetText("REGIST_ERROR_2"), UI_Ok.State.Normal);
        }
        else
        {
            string errorStr = SubUtill.GetApiCode("regist") + "\n" + failType;
            m_pLoginScene.OpenOkPanel(errorStr, UI_Ok.State.Normal);
        }
    }

    public void GetNationCode()
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>();

        WebServer.Instance.StartWebRequest(
            "getCountryCode",
            jsonData,
            true,
            WebServer.RequestData.Type.Auth);
    }

    public void GetNationCodeComplete()
    {
        if (PlayerManager.GetInst().m_strNationCode.Equals(string.Empty))
        {
            m_pLoginScene.GameStartTouchUnlock();
        }
        else
        {
            SetNationCode();
        }
    }

    public void GetNationCodeFail(int failType)
    {
        string str = SubUtill.GetApiCode("getCountryCode") + "\n" + failType;
        m_pLoginScene.OpenOkPanel(str, UI_Ok.State.Normal);
    }

    void SetNationCode()
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>();
        jsonData.Add("countryCode", PlayerManager.GetInst().m_strNationCode);

        WebServer.Instance.StartWebRequest(
            "user/updateCountryCode",
            jsonData,
            true,
            WebServer.RequestData.Type.Play);
    }

    public void SetNationCodeComplete()
    {
        m_pLoginScene.GameStartTouchUnlock();
    }

    public void SetNationCodeFail(int failType)
    {
        string str = SubUtill.GetApiCode("user/updateCountryCode") + "\n" + failType;
        m_pLoginScene.OpenOkPanel(str, UI_Ok.State.Normal);
    }

    public void GetAssetBundleVer()
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>();

        WebServer.Instance.StartWebRequest(
            "getClientSync",
            jsonData,
            true,
            WebServer.RequestData.Type.Open);
    }

    public void GetAssetBundleVerComplete()
    {
        if (PlayerManager.GetInst().m_iClientVer > int.Parse("35"))
        {
            m_pLoginScene.OpenOkPanel(LanguageManager.GetInst().GetText("WEB_SERVER_ERROR_96"), UI_Ok.State.Update);
        }
        else
        {
            DownAssetBundle();
        }
    }

    public void GetAssetBundleVerFail(int failType)
    {
        string str = SubUtill.GetApiCode("getClientSync") + "\n" + failType;
        m_pLoginScene.OpenOkPanel(str, UI_Ok.State.Normal);
    }

    public void DownAssetBundle()
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>();

        WebServer.Instance.StartWebRequest(
            "downAssetBundle",
            jsonData,
            true,
            WebServer.RequestData.Type.Auth);
    }

    public void DownAssetBundleComplete()
    {
        m_pLoginScene.Login();
    }
}
