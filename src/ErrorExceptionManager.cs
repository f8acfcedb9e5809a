/*
 * Listens to every message Unity logs and turns the first error or exception that has both text
 * and a stack trace into a game-exit dialog. One instance lives across scene loads. Instance
 * creates it on demand, and Awake registers whichever instance wakes. OnEnable and OnDisable
 * attach HandleProcess to Application.logMessageReceived. HandleProcess shows the Error object
 * under FeedbackPanel, then has the scene controller close its loading panel and open an OK panel
 * in the GameExit state. The m_isError flag makes this run once, and nothing in this class clears
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorExceptionManager : MonoBehaviour
{
    private static ErrorExceptionManager m_pInst;
    /// <summary>
    /// Set before any UI is touched, so an error logged while the dialog is being built re-enters
    /// HandleProcess, sees true and is ignored.
    /// </summary>
    public bool   m_isError;   //Error process Lock

    public GameObject m_pTempPanel;

    public static ErrorExceptionManager Instance
    {
        get
        {
            if (m_pInst == null)
            {
                // AddComponent runs Awake at once, which already stores the new instance and keeps
                // it across scene loads; this assignment sets the same reference again.
                m_pInst = new GameObject("ErrorExceptionHandler").AddComponent<ErrorExceptionManager>();
            }
            return m_pInst;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
        // Registering here lets an instance placed in a scene become the shared one, replacing any
        // reference held before.
        m_pInst = this;
        m_pTempPanel = Resources.Load("TempPanel") as GameObject;
    }

    public static void Destroy()
    {
        // Destroying the GameObject disables the component and so unhooks HandleProcess; the next
        // Instance access builds a fresh one with m_isError false.
        if (m_pInst != null)
            Object.Destroy(m_pInst.gameObject);
        m_pInst = null;
    }

    public void InitHandler()
    {

    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so each enable adds one subscription and each
        // disable removes it.
        Application.logMessageReceived += HandleProcess;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleProcess;
    }

    /// <summary>
    /// Receives the text, stack trace and level of each log message; only LogType.Error and
    /// LogType.Exception act, while Warning, Log and Assert fall past the switch.
    /// </summary>
    public void HandleProcess(string condition, string stackTrace, LogType type)
    {
        if (m_isError == false)
        {
            // Both the condition and the stack trace must be non-empty, or the message is skipped.
            if (!condition.Equals(string.Empty) && !stackTrace.Equals(string.Empty))
            {
                string str = string.Empty;
                // The dialog text is built before the switch for any log type that passes the
                // checks; the localized ERROR_EXCEPTION text is requested with the player's
                // nickname as its second argument.
                str = @"35" + " (86)\n" + LanguageManager.GetInst().GetText("ERROR_EXCEPTION", PlayerManager.GetInst().GetNickName());

                switch (type)
                {
                    case LogType.Exception:
                        {
                            m_isError = true;
                            GameObject.Find("UI Root").transform.Find("FeedbackPanel").Find("Error").gameObject.SetActive(true);

                            // Controllers are tried in the order Login, Lobby, Play, Invasion, and
                            // only the first found on SceneController is used; its loading panel
                            // is closed before the OK panel opens.
                            if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
                            {
                                GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().CloseLoadingPanel();
                                GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().OpenOkPanel(str, UI_Ok.State.GameExit);
                            }
                            else if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                            {
                                GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().CloseLoadingPanel();
                                GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(str, UI_Ok.State.GameExit);
                            }
                            else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                            {
                                GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().CloseLoadingPanel();
                                GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(str, UI_Ok.State.GameExit);
                            }
                            else if (GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>() != null)
                            {
                                GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().CloseLoadingPanel();
                                GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().OpenOkPanel(str, UI_Ok.State.GameExit);
                            }
                            break;
                        }
                    case LogType.Error:
                        {
                            // Handled exactly like an exception: flag first, then the Error object
                            // and the exit dialog.
                            m_isError = true;
                            GameObject.Find("UI Root").transform.Find("FeedbackPanel").Find("Error").gameObject.SetActive(true);

                            if (GameObject.Find("SceneController").GetComponent<LoginScene_Controller>() != null)
                            {
                                GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().CloseLoadingPanel();
                                GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().OpenOkPanel(str, UI_Ok.State.GameExit);
                            }
                            else if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                            {
                                GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().CloseLoadingPanel();
                                GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(str, UI_Ok.State.GameExit);
                            }
                            else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                            {
                                GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().CloseLoadingPanel();
                                GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(str, UI_Ok.State.GameExit);
                            }
                            else if (GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>() != null)
                            {
                                GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().CloseLoadingPanel();
                                GameObject.Find("SceneController").GetComponent<InvasionScene_Controller>().OpenOkPanel(str, UI_Ok.State.GameExit);
                            }
                            break;
                        }
                }
            }
        }
    }
}
