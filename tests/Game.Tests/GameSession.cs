using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using StandIn;
using UnityEngine;

/// <summary>The base of the scenes' job tests: the game server stand-in, started in-process on a free
/// port for each test, the start's scene registration, and the way from a first run to the lobby.</summary>
public abstract class GameSession : IDisposable
{
    protected const string FEEDBACK = "SceneController/m_pFeedBackPanel";
    protected readonly GameServer.Server m_pServer;

    protected GameSession()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        m_pServer = new GameServer.Server(port);
        m_pServer.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_pServer.Url);
    }

    public void Dispose()
    {
        m_pServer.Stop();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
    }

    /// <summary>A first run (no PlayerPrefs), or with keepPrefs a later start of the same device.</summary>
    protected static void Start(bool keepPrefs = false)
    {
        Player.Reset();
        if (!keepPrefs) PlayerPrefs.DeleteAll();
        Program.RegisterScenes();
        Player.LoadScene("LoginScene");
    }

    /// <summary>Runs the seconds of game time and answers the exceptions the callbacks threw meanwhile.</summary>
    protected static List<string> RunSeconds(float seconds)
    {
        List<string> errors = new List<string>();
        Application.LogCallback log = (condition, stack, type) => { if (type == LogType.Exception) errors.Add(condition); };
        Application.logMessageReceived += log;
        Shell.Execute("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Application.logMessageReceived -= log;
        return errors;
    }

    /// <summary>Touches the lobby's object at path; of the citizens that walk in front of it, only unit (if given) can take the touch.</summary>
    protected static void TouchOnly(string path, LobbyScene_CharacterUnit unit = null)
    {
        List<BoxCollider2D> others = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_lCharacterUnitList
            .Where(u => u != unit).Select(u => u.GetComponent<BoxCollider2D>()).Where(c => c.enabled).ToList();
        others.ForEach(c => c.enabled = false);
        Shell.Execute("touch " + path);
        others.ForEach(c => c.enabled = true);
    }

    protected static string Show(string path = null) { return Shell.Execute(path == null ? "show" : "show " + path); }

    /// <summary>The show line of the dialog's label holding the text of the key.</summary>
    protected static string Dialog(string panel, string key)
    {
        return FEEDBACK + "/" + panel + "/Label  label \"" + LanguageManager.GetInst().GetText(key).Replace("\n", "\\n") + "\"";
    }

    /// <summary>Through the terms (both toggles on) to the login type choice.</summary>
    protected static void AcceptTerms()
    {
        Shell.Execute("frames 600");
        Shell.Execute("call LoginScene_Controller.ProvisionOkBtn");
        Shell.Execute("tap SceneController/m_pMain/ProvisionBack/Provision1");
        Shell.Execute("call LoginScene_Controller.ProvisionOkBtn");
        Shell.Execute("tap SceneController/m_pMain/ProvisionBack/Provision2");
        Shell.Execute("call LoginScene_Controller.ProvisionOkBtn");
    }

    /// <summary>A first run's guest login up to the register panel.</summary>
    protected static void GuestToRegister()
    {
        Start();
        AcceptTerms();
        Shell.Execute("call LoginScene_Controller.SelectLoginTypeGuest");
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("frames 2");
    }

    protected static void Register(string name)
    {
        Shell.Execute("input SceneController/m_pNickNameInput " + name);
        Shell.Execute("call LoginScene_Controller.RegistUser");
        Shell.Execute("frames 2");
    }

    /// <summary>A new guest registered and in the lobby, the tutorial's offer declined and its answer closed;
    /// with keepPrefs, the same guest's next start into the lobby.</summary>
    protected static void ToLobby(bool keepPrefs = false)
    {
        if (keepPrefs)
        {
            Start(true);
            Shell.Execute("frames 600");
        }
        else
        {
            GuestToRegister();
            Register("Hana");
        }
        Shell.Execute("call LoginScene_Controller.GameStart");
        Shell.Execute("frames 60");
        if (!PlayerManager.GetInst().m_isClearTutorial)
        {
            Shell.Execute("call UI_OkCancel.CancelBtn");
            Shell.Execute("frames 2");
            Shell.Execute("call UI_Ok.OkBtn");
        }
    }
}
