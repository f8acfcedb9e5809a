/*
 * Drives the login scene end to end through the shell against an in-process game server. Each test
 * starts the scene, advances frames or calls controller methods by name, reads the rendered tree
 * with Show and then checks the manager singletons and PlayerPrefs. The helpers called unqualified
 * come from the GameSession base: Start, AcceptTerms, GuestToRegister, Register, Dialog and
 * FEEDBACK. With them most tests begin at the terms screen or the register panel. One test runs
 * the shell over a whole script and reads its printed output, and the theory breaks the server so
 * that the web error dialog appears.
 */
using System;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The login scene's jobs, run through the start's scene registration and the shell against
/// the game server stand-in, started in-process on a free port for each test.</summary>
public class LoginSceneTests : GameSession
{
    /// <summary>
    /// After 120 frames the logo still covers the root panel, and the main panel has not yet been
    /// built.
    /// </summary>
    [Fact]
    public void TheMainPanelFollowsTheLogoThenTheVersionCheckAndTablesLeadToTheTerms()
    {
        Start();
        Shell.Execute("frames 120");
        string logo = Show();
        Assert.Contains("SceneController/m_pRootPanel", logo);
        Assert.Contains("SceneController/m_pLogo", logo);
        Assert.DoesNotContain("SceneController/m_pMain", logo);

        // 480 more frames, 600 in all, leave time for the logo, the version check and the table
        // downloads to finish.
        Shell.Execute("frames 480");

        string screen = Show("SceneController/m_pMain");
        Assert.Contains("SceneController/m_pMain/Version  label \"Shipping2 Ver.1.3.5 (181004)\"", screen);
        // The expected text is built from the language tables (AGREE with USE_RULE as its
        // argument), so the check holds whatever wording the tables carry.
        Assert.Contains("SceneController/m_pMain/ProvisionBack/UseRule  label \"" + LanguageManager.GetInst().GetText("AGREE", LanguageManager.GetInst().GetText("USE_RULE")) + "\"", screen);
        Assert.DoesNotContain("m_pLogo", Show());
        Assert.DoesNotContain("m_pLoadingPanel", Show());
        // The client version and the map list come from the server's answers, which shows that the
        // check and the tables really arrived.
        Assert.Equal(35, PlayerManager.GetInst().m_iClientVer);
        Assert.NotEmpty(MapManager.GetInst().m_lMapDataList);
    }

    /// <summary>
    /// OK with no toggle, then with only the first toggle, must both leave the terms on screen;
    /// only both toggles together open the login type choice.
    /// </summary>
    [Fact]
    public void TheTermsNeedBothTogglesThenTheLoginTypeChoiceOpens()
    {
        Start();
        Shell.Execute("frames 600");
        Shell.Execute("call LoginScene_Controller.ProvisionOkBtn");
        Shell.Execute("tap SceneController/m_pMain/ProvisionBack/Provision1");
        Shell.Execute("call LoginScene_Controller.ProvisionOkBtn");
        Assert.Contains("SceneController/m_pMain/ProvisionBack/Provision2  toggle off", Show());
        Assert.DoesNotContain("m_pSelectLoginTypePanel", Show());

        Shell.Execute("tap SceneController/m_pMain/ProvisionBack/Provision2");
        Shell.Execute("call LoginScene_Controller.ProvisionOkBtn");
        string screen = Show();
        Assert.DoesNotContain("ProvisionBack", screen);
        Assert.Contains("SceneController/m_pSelectLoginTypePanel/SocialBtn  sprite login_google", screen);
        // Accepting the terms is stored in PlayerPrefs as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("Provision"));
    }

    /// <summary>
    /// A guest the server does not know gets a warning first; confirming it makes the login fail
    /// and leads to registration, with no session kept.
    /// </summary>
    [Fact]
    public void AnUnknownGuestIsWarnedThenFailsWithOneAndGetsTheRegisterPanel()
    {
        Start();
        AcceptTerms();
        Shell.Execute("call LoginScene_Controller.SelectLoginTypeGuest");
        Assert.Contains(Dialog("OkCancelBack", "GUEST_LOGIN_WARNING"), Show(FEEDBACK));

        Shell.Execute("call UI_OkCancel.OkBtn");
        // Two frames let the login request's answer arrive and be handled.
        Shell.Execute("frames 2");
        string screen = Show();
        Assert.Contains("SceneController/m_pRegistPanel", screen);
        Assert.DoesNotContain("m_pSelectLoginTypePanel", screen);
        Assert.DoesNotContain("OkCancelBack", screen);
        Assert.Null(PlayerManager.GetInst().m_strSessionId);
    }

    /// <summary>
    /// Each bad nickname (empty, with a symbol, or holding a prohibited word) answers with its own
    /// dialog and no request; a good one creates the user on the server.
    /// </summary>
    [Fact]
    public void RegisteringChecksTheNameThenTheServerMakesTheUser()
    {
        GuestToRegister();
        Register(string.Empty);
        Assert.Contains(Dialog("OkBack", "INPUT_NICKNAME"), Show(FEEDBACK));
        Register("bad$name");
        Assert.Contains(Dialog("OkBack", "INPUT_NICKNAME_ERROR"), Show(FEEDBACK));
        // The prohibited word is wrapped in other letters, so the check must find it inside the
        // name.
        Register("xx" + LanguageManager.GetInst().m_lProhibitLanguage[0] + "xx");
        Assert.Contains(Dialog("OkBack", "INPUT_NICKNAME_ERROR"), Show(FEEDBACK));
        // The last error dialog is closed before the good name is tried, so the screen check below
        // sees no stale dialog.
        Shell.Execute("call UI_Ok.OkBtn");

        Register("Hana");
        string screen = Show();
        Assert.Contains("SceneController/m_pStateLabel  label \"" + LanguageManager.GetInst().GetText("TOUCH_SCREEN") + "\"", screen);
        Assert.DoesNotContain("m_pRegistPanel", screen);
        Assert.DoesNotContain("OkBack", screen);
        Assert.Equal("Hana", PlayerManager.GetInst().GetNickName());
        Assert.Equal("GUEST", PlayerPrefs.GetString("LoginType"));
        // A new user starts with one character and at least one unlocked floor, both taken from
        // the register answer.
        Assert.Single(PlayerManager.GetInst().m_lCharacterList);
        Assert.Contains(RoomManager.GetInst().m_lRoomFloorData, floor => !floor.m_isLock);

        // A second registration with a name already taken answers with the server's first register
        // error.
        GuestToRegister();
        Register("Hana");
        Assert.Contains(Dialog("OkBack", "REGIST_ERROR_1"), Show(FEEDBACK));
    }

    [Fact]
    public void ASecondStartLogsTheSameGuestIn()
    {
        GuestToRegister();
        Register("Hana");
        string guestId = PlayerPrefs.GetString("GuestLoginID");

        // The restart keeps the saved guest id, so the login goes straight to the touch screen as
        // the same user.
        Start(true);
        Shell.Execute("frames 600");
        Assert.Contains("SceneController/m_pStateLabel  label \"" + LanguageManager.GetInst().GetText("TOUCH_SCREEN") + "\"", Show());
        Assert.DoesNotContain("m_pRegistPanel", Show());
        Assert.Equal("Hana", PlayerManager.GetInst().GetNickName());
        Assert.Equal(guestId, PlayerManager.GetInst().ChannelId);
    }

    [Fact]
    public void PlayRequestsCarryTheSessionSoTheServerKeepsTheCountryCode()
    {
        GuestToRegister();
        Register("Hana");
        // The nation code request stores the code on the server under this session; the restarted
        // login then reads it back.
        Shell.Execute("call LoginScene_WebRequest.GetNationCode");
        Shell.Execute("frames 3");

        Start(true);
        Shell.Execute("frames 600");
        Assert.Equal("JP", PlayerManager.GetInst().m_strNationCode);
    }

    [Fact]
    public void AFailedSocialSignInSaysSoAndReturnsToTheLoginChoice()
    {
        Start();
        AcceptTerms();
        // Social sign-in cannot succeed here, so the fail dialog shows, the choice panel stays and
        // no login type is saved.
        Shell.Execute("call LoginScene_Controller.SelectLoginTypeSocial");
        Shell.Execute("frames 2");
        string screen = Show();
        Assert.Contains(Dialog("OkBack", "GOOGLE_LOGIN_FAIL"), screen);
        Assert.Contains("SceneController/m_pSelectLoginTypePanel/SocialBtn", screen);
        Assert.Equal(string.Empty, PlayerPrefs.GetString("LoginType"));
    }

    [Fact]
    public void GameStartHandsTheShelterToTheLobby()
    {
        GuestToRegister();
        Register("Hana");
        Shell.Execute("call LoginScene_Controller.GameStart");
        Shell.Execute("frames 60");

        // GameStart loads the lobby; 60 frames cover the scene change.
        Assert.Equal("LobbyScene", Shell.Execute("scene"));
        // Assert.Same requires that the transfer manager hold the very list objects the managers
        // own, not copies.
        Assert.Same(RoomManager.GetInst().m_lRoomFloorData, SceneTransManager.GetInst().GetRoomFloorDataList());
        Assert.Same(PlayerManager.GetInst().m_lCharacterList, SceneTransManager.GetInst().GetCharacterOwnList());
        Assert.True(SceneTransManager.GetInst().GetGateHp() > 0);
        Assert.Equal(PlayerManager.GetInst().m_iGateHP, SceneTransManager.GetInst().GetGateHp());
    }

    [Fact]
    public void TheBackKeyAsksToExitAndOkQuitsAndTheInquiryOpensTheMailLink()
    {
        // The start's own shell, whose replies and the game's lines (OpenURL, Quit) are what a user reads.
        string prefs = Path.Combine(Environment.CurrentDirectory, "playerprefs.json");
        File.Delete(prefs);
        Player.Reset();
        Program.RegisterScenes();
        StringWriter output = new StringWriter();
        // The script waits out loading, presses the inquiry button, sends escape, shows the exit
        // dialog, confirms it and shows the tree again; each reply goes to output.
        Shell.Run(new StringReader("frames 600\ncall LoginScene_Controller.InQuireBtn\nkey escape\n" +
            "show " + FEEDBACK + "/OkCancelBack\ncall UI_OkCancel.OkBtn\nshow\n"), output, "LoginScene");
        // The file is detached from PlayerPrefs before it is deleted.
        PlayerPrefs.UseFile(null);
        File.Delete(prefs);

        string text = output.ToString();
        Assert.Contains("OpenURL mailto:mobile.support@tortero.com?subject=", text);
        Assert.Contains(Dialog("OkCancelBack", "EXIT"), text);
        // Quit must be the last line printed: after OK nothing else runs.
        Assert.EndsWith("Quit" + Environment.NewLine, text);
        Assert.True(Player.QuitRequested);
    }

    /// <summary>
    /// Case null stops the server so no answer comes back (code 0); a path points the game at a URL
    /// the server answers with 404.
    /// </summary>
    [Theory]
    [InlineData(null, 0)]           // the stand-in stopped: nothing answers
    [InlineData("/no/such", 404)]   // an answer that is not the game's
    public void WithoutAUsableAnswerTheWebErrorShowsAndTheLoadingPanelCloses(string path, int code)
    {
        // This happens before Start, so the very first request meets the broken server.
        if (path == null) m_pServer.Stop();
        else Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_pServer.Url + path);
        Start();
        Shell.Execute("frames 600");

        string screen = Show();
        Assert.Contains(Dialog("OkBack", "WEB_SERVER_ERROR_" + code), screen);
        Assert.DoesNotContain("m_pLoadingPanel", screen);
        // After the failure no request may be left pending.
        Assert.False(WebServer.Instance.GetIsRequesting());
    }
}
