/*
 * The game server client. StartWebRequest queues a request; a coroutine posts it to the server
 * domain, shows the scene's loading panel while the request asks for it, and hands the answer to
 * the managers' Parse methods and then to the scene's ...Complete or ...Fail(failType) method.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebServer : MonoBehaviour
{
    public class RequestData
    {
        /// <summary>Auth: login steps before a session exists; Open: needs no user; Play: sent with the session id.</summary>
        public enum Type
        {
            Auth,
            Open,
            Play,
        }

        public string m_strApi;
        public Dictionary<string, object> m_dRequest;
        public bool m_isLoading;
        public Type m_eType;
    }

    private static WebServer m_pInst;

    string m_strServerDomain = string.Empty;
    bool m_isRequesting;

    public static WebServer Instance
    {
        get
        {
            if (m_pInst == null)
            {
                m_pInst = new GameObject("WebServer").AddComponent<WebServer>();
            }
            return m_pInst;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
        m_pInst = this;
    }

    /// <summary>The environment variable GAME_SERVER_URL, when set, takes the place of the given domain.</summary>
    public void SetServerDomain(string domain)
    {
        string strEnvDomain = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        m_strServerDomain = string.IsNullOrEmpty(strEnvDomain) ? domain : strEnvDomain;
    }

    /// <summary>True from the moment a request is sent until its answer has been handled.</summary>
    public bool GetIsRequesting()
    {
        return m_isRequesting;
    }

    public void StartWebRequest(string api, Dictionary<string, object> data, bool isLoading, RequestData.Type type = RequestData.Type.Play)
    {
        throw new System.NotImplementedException();
    }
}
