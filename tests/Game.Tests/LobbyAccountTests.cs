/*
 * Checks the lobby's account jobs end to end. Each test enters the lobby through ToLobby, drives
 * the panels with Shell commands, then compares the screen text from Show, the device's
 * PlayerPrefs and the in-process server's users. A second GuestToRegister inside a test plays
 * another device: it clears PlayerPrefs and logs in a fresh guest against the same server.
 */
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The lobby's jobs of the account: the settings, the guides, leaving the game, the promotion code,
/// the id/password mapping and the total rank.</summary>
public class LobbyAccountTests : GameSession
{
    /// <summary>
    /// Path prefix of the settings panel, shared by the taps and the Show checks of the setting
    /// test.
    /// </summary>
    const string SETTING = "SceneController/m_pSettingPanel";

    GameServer.Users ServerUsers()
    {
        // Gives a test the server's own user store, so it can check what leaving did to the
        // accounts or edit a user's record before a rank request.
        return m_pServer.Users;
    }

    [Fact]
    public void TheSoundAndPushTogglesAreKeptAndALanguageChangeReloadsTheLobbyInIt()
    {
        ToLobby();
        Shell.Execute("call LobbyScene_Controller.OpenSettingPanel");
        // Each tap is followed by a call of SelectToggle, so the panel acts on the toggle just
        // tapped: first the background music, then the push.
        Shell.Execute("tap " + SETTING + "/MenuGrid1/BgmSound/Btn");
        Shell.Execute("call LobbyScene_SettingPanel.SelectToggle");
        Shell.Execute("tap " + SETTING + "/MenuGrid1/Push/Btn");
        Shell.Execute("call LobbyScene_SettingPanel.SelectToggle");
        Assert.Contains(SETTING + "/MenuGrid1/Push/Btn/Off", Show(SETTING));
        // The two toggled settings are saved as 0, while the untouched effect sound stays 1.
        Assert.Equal(0, PlayerPrefs.GetInt("bgmSound"));
        Assert.Equal(0, PlayerPrefs.GetInt("push"));
        Assert.Equal(1, PlayerPrefs.GetInt("effectSound"));

        Shell.Execute("call LobbyScene_SettingPanel.LanguageBtn");
        Shell.Execute("call LobbyScene_LanguagePanel.KoreanBtn");
        // The language change reloads the scene, so the wait gives it time before the scene and
        // the panel are read again.
        Shell.Execute("wait 3");
        Assert.Equal("LobbyScene", Shell.Execute("scene"));
        Shell.Execute("call LobbyScene_Controller.OpenSettingPanel");
        Assert.Contains("m_pMyNickName  label \"Hana님의 쉘터", Show(SETTING));
        Assert.Contains(SETTING + "/MenuGrid1/BgmSound/Btn  toggle off", Show(SETTING));
    }

    [Fact]
    public void AGuideOfTheListOpensItsPages()
    {
        ToLobby();
        Shell.Execute("call LobbyScene_Controller.OpenGuideListPanel Option");
        // Opens the first guide of the list; its three labels are checked against the keys of
        // guide 1, and the list panel must be hidden behind it.
        Shell.Execute("call LobbyScene_GuideListContent.OpenGuide");
        string screen = Show("SceneController/m_pGuidePanel");
        Assert.Contains("m_pGuidePanel/Title  label \"GUIDE_TITLE_1\"", screen);
        Assert.Contains("GuideInfo/Summary  label \"GUIDE_SUMMARY_1\"", screen);
        Assert.Contains("GuideInfo/Explain  label \"GUIDE_EXPLAIN_1\"", screen);
        Assert.False(GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pGuideListPanel.activeSelf);
    }

    [Fact]
    public void LeavingTheGameAfterItsDialogEndsOnTheLoginScene()
    {
        ToLobby();
        Shell.Execute("call LobbyScene_Controller.OpenSettingPanel");
        Shell.Execute("call LobbyScene_SettingPanel.DropOutBtn");
        // The leave dialog must be showing, with the localized DROPOUT_POPUP text, before its OK
        // is called.
        Assert.Contains(Dialog("OkCancelBack", "DROPOUT_POPUP"), Show(FEEDBACK));
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("wait 3");
        Assert.Equal("LoginScene", Shell.Execute("scene"));
        // Leaving clears the saved guest id; this test registered just one user, so an empty store
        // means that user's account is gone from the server.
        Assert.Equal(string.Empty, PlayerPrefs.GetString("GuestLoginID"));
        Assert.Empty(ServerUsers().All);
    }

    [Fact]
    public void APromotionCodeIsTakenOnceAndItsMailCounted()
    {
        ToLobby();
        Shell.Execute("call LobbyScene_Controller.OpenPromoCodeInputPanel");
        Shell.Execute("input SceneController/m_pPromoCodeInputPanel/PromoCode CODE42");
        Shell.Execute("call LobbyScene_Controller.PromoCodeOk");
        Shell.Execute("frames 2");
        Assert.Contains(Dialog("OkBack", "CHEMI_PROMO_COMPLETE"), Show(FEEDBACK));
        // The storage button's counter is read right after the code is taken, to show that the
        // code's mail was counted in.
        Assert.Contains("SceneController/m_pStorageBtn/Count  label \"2\"", Show("SceneController/m_pStorageBtn"));

        Shell.Execute("call LobbyScene_Controller.OpenPromoCodeInputPanel");
        Shell.Execute("input SceneController/m_pPromoCodeInputPanel/PromoCode CHEMI43");
        Shell.Execute("call LobbyScene_Controller.PromoCodeOk");
        Shell.Execute("frames 2");
        // A second code on the same account is refused, and the ok panel shows the PROMO_ERROR_1
        // key's text.
        Assert.Contains("PROMO_ERROR_1", Show(FEEDBACK + "/OkBack"));
    }

    [Fact]
    public void TheMappingRefusesABadIdRegistersAGoodPairAndItsLoginSwitchesAnotherDeviceToThatAccount()
    {
        ToLobby();
        Shell.Execute("call LobbyScene_Controller.OpenMappingRegistPanel");
        Shell.Execute("input SceneController/m_pMappingRegistPanel/m_pIdInput ab");
        Shell.Execute("input SceneController/m_pMappingRegistPanel/m_pPw1Input pass01");
        Shell.Execute("input SceneController/m_pMappingRegistPanel/m_pPw2Input pass01");
        Shell.Execute("call LobbyScene_MappingRegistPanel.OkBtn");
        // The two-letter id is refused without running any frames, so the refusal comes before any
        // server reply.
        Assert.Contains(Dialog("OkBack", "MAPPING_REGIST_ERROR"), Show(FEEDBACK));

        Shell.Execute("input SceneController/m_pMappingRegistPanel/m_pIdInput hana01");
        Shell.Execute("input SceneController/m_pMappingRegistPanel/m_pPw1Input pass01");
        Shell.Execute("input SceneController/m_pMappingRegistPanel/m_pPw2Input pass01");
        Shell.Execute("call LobbyScene_MappingRegistPanel.OkBtn");
        Shell.Execute("frames 2");
        // The success text has its #1 mark replaced by the id, and the client keeps that id as its
        // mapping id.
        Assert.Contains(Dialog("OkBack", "MAPPING_REGIST_SUCCESS").Replace("#1", "hana01"), Show(FEEDBACK));
        Assert.Equal("hana01", PlayerManager.GetInst().m_strMappingId);

        // Another device's new guest logs in Hana's account by its id and password.
        GuestToRegister();
        Register("Mio");
        Shell.Execute("call LoginScene_Controller.GameStart");
        Shell.Execute("frames 60");
        Shell.Execute("call LobbyScene_Controller.OpenMappingLoginPanel");
        Shell.Execute("input SceneController/m_pMappingLoginPanel/m_pIdInput hana01");
        Shell.Execute("input SceneController/m_pMappingLoginPanel/m_pPwInput wrong1");
        Shell.Execute("call LobbyScene_MappingLoginPanel.OkBtn");
        Shell.Execute("frames 2");
        // A wrong password for a mapped id is answered with USER_MAPPING_GET_ACCOUNT_1.
        Assert.Contains("USER_MAPPING_GET_ACCOUNT_1", Show(FEEDBACK + "/OkBack"));

        Shell.Execute("input SceneController/m_pMappingLoginPanel/m_pPwInput pass01");
        Shell.Execute("call LobbyScene_MappingLoginPanel.OkBtn");
        Shell.Execute("frames 2");
        // With the right password, the confirm dialog names the account's nickname, Hana; its OK
        // sends this device back to the login scene.
        Assert.Contains("Label  label \"" + LanguageManager.GetInst().GetText("MAPPING_GET_SUCCESS", "Hana"), Show(FEEDBACK + "/OkCancelBack"));
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("wait 3");
        Assert.Equal("LoginScene", Shell.Execute("scene"));
        // The login scene's 600 frames pass before GameStart, as in a later start, and the lobby
        // then comes up as Hana on the device that was Mio's.
        Shell.Execute("frames 600");
        Shell.Execute("call LoginScene_Controller.GameStart");
        Shell.Execute("frames 60");
        Assert.Equal("LobbyScene", Shell.Execute("scene"));
        Assert.Equal("Hana", PlayerManager.GetInst().GetNickName());
    }

    [Fact]
    public void TheTotalRankListsTheTopUsersByBattlePointsAndThePlayersOwnPlace()
    {
        GuestToRegister();
        Register("Hana");
        // Hana is the only user at this point, so All[0] is her record; her battle points are
        // raised on the server alone before Mio registers.
        ServerUsers().All[0].Info["bp"] = 120;
        GuestToRegister();
        Register("Mio");
        Shell.Execute("call LoginScene_Controller.GameStart");
        Shell.Execute("frames 60");
        Shell.Execute("call LobbyScene_Controller.RequestTotalRank");
        Shell.Execute("frames 2");
        string screen = Show("SceneController/m_pTotalRankPanel");
        // Hana, with 120 points, fills the first rank row and Mio the second (the #2 clone), and
        // the player's own row gives Mio rank 2.
        Assert.Contains("m_pRankInfoContent(Clone)/Name  label \"Hana\"", screen);
        Assert.Contains("m_pRankInfoContent(Clone)/Value  label \"120\"", screen);
        Assert.Contains("m_pRankInfoContent(Clone)#2/Name  label \"Mio\"", screen);
        Assert.Contains("MyRankInfo/Rank  label \"2\"", screen);
        Assert.Contains("MyRankInfo/Name  label \"Mio\"", screen);
    }
}
