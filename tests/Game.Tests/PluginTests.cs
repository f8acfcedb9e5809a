using System;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The plug-in managers' jobs through the stand-ins: push, analytics, the error handler.</summary>
public class PluginTests : GameSession
{
    const string TO_LOBBY = "frames 600\ncall LoginScene_Controller.ProvisionOkBtn\ntap SceneController/m_pMain/ProvisionBack/Provision1\n" +
        "call LoginScene_Controller.ProvisionOkBtn\ntap SceneController/m_pMain/ProvisionBack/Provision2\ncall LoginScene_Controller.ProvisionOkBtn\n" +
        "call LoginScene_Controller.SelectLoginTypeGuest\ncall UI_OkCancel.OkBtn\nframes 2\ninput SceneController/m_pNickNameInput Hana\n" +
        "call LoginScene_Controller.RegistUser\nframes 2\ncall LoginScene_Controller.GameStart\nframes 60\ncall UI_OkCancel.CancelBtn\nframes 2\n";

    /// <summary>The start's own shell from the login scene: what it prints, the game's lines included.</summary>
    static string RunShell(string commands)
    {
        string prefs = Path.Combine(Environment.CurrentDirectory, "playerprefs.json");
        File.Delete(prefs);
        Player.Reset();
        Program.RegisterScenes();
        StringWriter output = new StringWriter();
        Shell.Run(new StringReader(commands), output, "LoginScene");
        PlayerPrefs.UseFile(null);
        File.Delete(prefs);
        return output.ToString();
    }

    [Fact]
    public void LeavingTheGameSetsThePushesAsTheSettingSaysAndComingBackDeletesThem()
    {
        string text = RunShell(TO_LOBBY + "pause on\npause off\ncall LobbyScene_Controller.OpenSettingPanel\n" +
            "tap SceneController/m_pSettingPanel/MenuGrid1/Push/Btn\ncall LobbyScene_SettingPanel.SelectToggle\nshow SceneController/m_pSettingPanel/MenuGrid1/Push\npause on\nquit\n");

        // The analytics events of the way in reached the live-ops stand-in.
        Assert.Contains("Adbrix firstTimeExperience LoginSuccess", text);
        Assert.Contains("Adbrix retention TutorialComplete True", text);

        string pause = text.Substring(text.IndexOf("LiveOps push"));
        Assert.Contains("LiveOps push 2 in 86400s: " + LanguageManager.GetInst().GetText("LOCAL_PUSH_2"), pause);
        Assert.Contains("LiveOps push 4 in 604800s", pause);
        Assert.DoesNotContain("LiveOps push 1 in", pause);     // no production room: no gold to wait for
        Assert.Contains("LiveOps push 4 cancelled", pause);

        // Push switched off in the settings: the next pause sets none.
        string off = text.Substring(text.IndexOf("MenuGrid1/Push/Btn/Off"));
        Assert.DoesNotContain("LiveOps push", off);
        Assert.Equal(0, PlayerPrefs.GetInt("push"));
    }

    [Fact]
    public void AnExceptionInACallbackOpensTheErrorDialogWhoseOkQuits()
    {
        ToLobby();
        Shell.Find(FEEDBACK + "/m_pOkPanel").SetActive(false);
        Player.Guard(() => { throw new InvalidOperationException("broken"); });

        string dialog = Show(FEEDBACK + "/m_pOkPanel");
        Assert.Contains("35 (86)\\n" + LanguageManager.GetInst().GetText("ERROR_EXCEPTION", "Hana"), dialog);
        Assert.True(ErrorExceptionManager.Instance.m_isError);
        Shell.Execute("call UI_Ok.OkBtn");
        Assert.True(Player.QuitRequested);
    }
}
