using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The login scene's jobs, run through the start's scene registration and the shell.</summary>
public class LoginSceneTests
{
    static void Start()
    {
        Player.Reset();
        PlayerPrefs.DeleteAll();
        Program.RegisterScenes();
        Player.LoadScene("LoginScene");
    }

    [Fact]
    public void TheMainPanelFollowsTheLogoAndWarningWithTheVersion()
    {
        Start();
        Shell.Execute("frames 120");
        string logo = Shell.Execute("show");
        Assert.Contains("SceneController/m_pRootPanel", logo);
        Assert.Contains("SceneController/m_pLogo", logo);
        Assert.DoesNotContain("SceneController/m_pMain", logo);

        Shell.Execute("frames 480");

        string screen = Shell.Execute("show SceneController/m_pMain");
        Assert.Contains("SceneController/m_pMain/Version  label \"Shipping2 Ver.1.3.5 (181004)\"", screen);
        Assert.DoesNotContain("m_pLogo", Shell.Execute("show"));
    }
}
