/*
 * Drives a newly registered user through the lobby tutorial with shell commands. After each action
 * it checks the step number that TutorialManager reports, which page is showing, and which object
 * the cursor sprite is parented under. The tests cover the whole run through an exploration and
 * back, skipping from the lobby, skipping from inside the exploration, and the guide steps
 * recorded in PlayerPrefs "GuideStep" after the tutorial. The tests share helpers: one accepts the
 * tutorial, one runs a command and checks the step after two frames, and one places the explorer
 * directly on a position. Each test starts from its own session setup.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The tutorial a new user is offered in the lobby, its skip, and the guide steps after it.</summary>
public class TutorialTests : GameSession
{
    /// <summary>
    /// Appended to a parent's path, this matches the line Show prints when the tutorial cursor
    /// clone sits under that object.
    /// </summary>
    const string CURSOR = "/NguiTutorialCursor(Clone)  sprite -";

    /// <summary>
    /// Looked up on each call because a scene change replaces SceneController, so a kept reference
    /// would go stale.
    /// </summary>
    static LobbyScene_Controller Lobby() { return GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>(); }

    /// <summary>A new user, registered, who goes to the lobby and accepts the tutorial; the lobby comes again with the tutorial's shelter.</summary>
    static void AcceptTutorial()
    {
        Shell.Execute("call LoginScene_Controller.GameStart");
        Shell.Execute("frames 60");
        // Pressing OK on the dialog that follows GameStart accepts the tutorial, and the 60 frames
        // let the lobby come up again.
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("frames 60");
    }

    /// <summary>Runs the user's command and checks the step the tutorial reached.</summary>
    static void Step(string command, int step)
    {
        // Commands starting with "touch " go to TouchOnly with the prefix removed, and all others
        // go to the shell.
        if (command.StartsWith("touch ")) TouchOnly(command.Substring(6));
        else Shell.Execute(command);
        // Two frames give the tutorial time to react before its step is read.
        Shell.Execute("frames 2");
        Assert.Equal(step, TutorialManager.Instance.GetNowStep());
    }

    /// <summary>
    /// Each tutorial page is a TutorialBack_&lt;id&gt; clone, so finding its "1 / 1" counter means
    /// that page is showing.
    /// </summary>
    static string Page(string id) { return "TutorialPanel/TutorialBack_" + id + "(Clone)/m_pContentNum  label \"1 / 1\""; }

    [Fact]
    public void ANewUserAcceptsTheTutorialAndItLeadsThroughTheLobbyTheExplorationAndBack()
    {
        List<string> errors = new List<string>();
        // Collects every exception logged during the run, and the list must be empty at the end.
        Application.LogCallback log = (condition, stack, type) => { if (type == LogType.Exception) errors.Add(condition); };
        Application.logMessageReceived += log;
        GuestToRegister();
        Register("Hana");
        // The player's gold and only citizen are kept so they can be compared once the tutorial's
        // shelter is swapped back.
        int gold = PlayerManager.GetInst().GetGold();
        CharacterManager.CharacterOwn own = PlayerManager.GetInst().m_lCharacterList.Single();
        AcceptTutorial();
        Assert.True(TutorialManager.Instance.isEnable);
        // The tutorial's shelter has one citizen with id 0, no gold, and missions 721 to 724 plus
        // the walking mission 10000.
        Assert.Equal(100, TutorialManager.Instance.GetNowStep());
        CharacterManager.CharacterOwn citizen = Assert.Single(PlayerManager.GetInst().m_lCharacterList);
        Assert.Equal(0, citizen.m_iId);
        Assert.Equal(0, PlayerManager.GetInst().GetGold());
        Assert.Equal(new[] { 721, 722, 723, 724, 10000 }, PlayerManager.GetInst().m_pMissionList.Select(m => m.m_iId).OrderBy(i => i));
        // The skip button stays hidden until the first page has been passed.
        Assert.False(Shell.Find("SceneController/m_pTutorialPanel/TutorialSkipBtn").activeSelf);

        // Three seconds in the lobby move the step from 100 to 150 and show page 1.
        Step("wait 3", 150);
        Assert.Contains(Page("1"), Show("TutorialPanel"));
        Step("call Tutorial_PagePanel.NextContent", 200);
        Assert.DoesNotContain("TutorialBack_1", Show("TutorialPanel"));
        Assert.True(Shell.Find("SceneController/m_pTutorialPanel/TutorialSkipBtn").activeSelf);
        // The cursor first marks the menu button, then moves to the map button once the menu
        // opens.
        Assert.Contains("UI Root/BasicPanel/BelowMenus/MenuPopupBtn" + CURSOR, Show("UI Root"));
        Step("call LobbyScene_Controller.MenuShowToggle", 300);
        Assert.Contains("UI Root/BasicPanel/BelowMenus/MenuGrid/MapSelectBtn" + CURSOR, Show("UI Root"));
        Assert.DoesNotContain("MenuPopupBtn" + CURSOR, Show("UI Root"));
        Step("call LobbyScene_Controller.OpenMapSelectPanel", 400);
        Assert.Contains(Page("2"), Show("TutorialPanel"));
        Step("call Tutorial_PagePanel.NextContent", 500);
        Step("call LobbyScene_MapSelectPanel.ShowCitizenList", 600);
        // The tutorial's exploration uses map 100.
        Assert.Equal(100, MapManager.GetInst().GetNowSelectMap().m_iId);
        Assert.Contains(Page("3"), Show("TutorialPanel"));
        Step("call Tutorial_PagePanel.NextContent", 700);
        Step("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent", 800);
        Assert.Contains(Page("4"), Show("TutorialPanel"));
        Step("call Tutorial_PagePanel.NextContent", 900);

        // The start's answer is the tutorial's own: the citizen goes out exploring the tutorial's map.
        Step("call LobbyScene_CitizenInfoPanel.GameStartBtn", 950);
        // The citizen becomes the only entry waiting to explore, with wait type 2.
        Assert.Equal(2, citizen.m_iExploreWaitType);
        Assert.Same(citizen, Assert.Single(PlayerManager.GetInst().m_lExploreWaitList));
        Shell.Execute("frames 90");
        Assert.Equal("PlayScene", Shell.Execute("scene").Trim());

        // The exploration: three of the boxes and citizens the cursors mark, then back to the start tile.
        PlayScene_Controller play = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
        Assert.Equal(1000, TutorialManager.Instance.GetNowStep());
        Step("wait 3", 1050);
        Assert.Contains(Page("5"), Show("TutorialPanel"));
        Step("call Tutorial_PagePanel.NextContent", 1225);
        PlayScene_Controller.Stage stage = play.GetNowStage();
        // Each item box and each citizen on the stage carries its own cursor clone.
        Assert.All(stage.m_pItemBoxObjs.Select(b => b.transform).Concat(stage.m_pCharacterObjs.Select(c => c.transform)), t => Assert.NotNull(t.Find("SpriteCursor(Clone)")));
        // Walking toward the map's middle and a little back, off the start tile, fills the tutorial's walking mission.
        MissionManager.MissionData walk = TutorialManager.Instance.GetMissionData(10000);
        // The direction from the explorer toward the map's middle, in cells, is scaled to 100
        // screen pixels and used as a drag offset from the point (360, 640).
        Vector2 dir = (new Vector2(stage.m_pMapGenerator.m_iMapWidthSellSzie, stage.m_pMapGenerator.m_iMapHeightSellSize) / 2 - (Vector2)play.m_pChar.transform.position).normalized * 100;
        Shell.Execute("mouse down 360 640");
        // Even passes drag toward the middle for one second and odd passes drag back for half a
        // second, for up to twelve passes or until progress reaches the mission's target. For
        // example, with dir (60, 80), i = 0 moves to (420, 720) and i = 1 moves to (300, 560).
        for (int i = 0; i < 12 && walk.m_iProgress < walk.m_iMissionRef; i++)
        {
            int sign = i % 2 == 0 ? 1 : -1;
            Shell.Execute("mouse move " + (360 + sign * dir.x) + " " + (640 + sign * dir.y));
            Shell.Execute(sign > 0 ? "wait 1" : "wait 0.5");
        }
        Shell.Execute("mouse up 360 640");
        Assert.Equal(10, walk.m_iProgress);
        // Monsters are hidden and removed from the stage's list, so only the three targets are
        // left on the stage.
        foreach (Monster monster in stage.m_pMonsters) monster.gameObject.SetActive(false);
        stage.m_pMonsters.Clear();
        // The tutorial's stage holds just the three it asks for, one of them a mutant of pollution level 1.
        Transform[] targets = stage.m_pItemBoxObjs.Select(b => b.transform).Concat(stage.m_pCharacterObjs.Select(c => c.transform)).ToArray();
        Assert.Equal(3, targets.Length);
        Assert.Equal(1, stage.m_pCharacterObjs.Single(c => c.m_pTempCharacterOwn.m_pData.m_iGrade == 1).m_pTempCharacterOwn.m_pData.m_iStartPollutionLevel);
        // Each target is reached by placing the explorer on it, and 3.5 seconds are allowed for it
        // to be taken.
        foreach (Transform target in targets)
        {
            MoveTo(play, target.position);
            Shell.Execute("wait 3.5");
        }
        Assert.True(TutorialManager.Instance.CheckCondition());
        // Moving off the start tile leaves the step at 1225, and only arriving back on the start
        // tile after the condition is met advances it to 1600.
        MoveTo(play, new Vector3(5, 5, 0));
        Shell.Execute("frames 2");
        Step("frames 0", 1225);
        MoveTo(play, stage.m_pMapGenerator.m_pStartTile.transform.position);
        Shell.Execute("frames 2");
        Assert.Equal(1600, TutorialManager.Instance.GetNowStep());
        Assert.Contains(Page("6"), Show("TutorialPanel"));
        Step("call Tutorial_PagePanel.NextContent", 1700);
        // ResultOk moves the step from 1700 to 1750, and after the return to the lobby the step is
        // 1800.
        Step("call PlayScene_Controller.ResultOk", 1750);
        Shell.Execute("frames 120");
        Assert.Equal("LobbyScene", Shell.Execute("scene").Trim());
        Assert.Equal(1800, TutorialManager.Instance.GetNowStep());
        Step("wait 3", 1850);
        Step("call Tutorial_PagePanel.NextContent", 1900);
        Step("call LobbyScene_AlarmContent.SelectAlarm", 1950);
        Step("call Tutorial_PagePanel.NextContent", 2000);
        Step("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent", 2100);
        Step("call LobbyScene_ExploreReturnPanel.ExploreReturnBtn", 2200);
        Shell.Execute("wait 1");
        Assert.Contains(Page("9"), Show("TutorialPanel"));
        Step("call Tutorial_PagePanel.NextContent", 2300);
        Step("call LobbyScene_AlarmContent.SelectAlarm", 2400);
        Step("call LobbyScene_MissionContent.OnClickComplete", 2500);
        Shell.Execute("wait 1");
        Step("call Tutorial_PagePanel.NextContent", 2600);
        Step("call LobbyScene_AlarmContent.SelectAlarm", 2650);
        Step("call Tutorial_PagePanel.NextContent", 2700);
        Step("call LobbyScene_MutationListContent.InRoom", 2800);
        Step("call Tutorial_PagePanel.NextContent", 2900);
        Step("call UI_Ok.OkBtn", 3000);
        Step("call LobbyScene_MutationListPanel.ClosePanel", 3100);
        // The same room is touched twice: first to unlock its floor (3200), and later to open the
        // room itself (3500).
        Step("touch SceneController/m_pRooms/Shelter_Room_3_1(Clone)", 3200);
        Step("call LobbyScene_UnlockFloorPanel.UnLockFloorBtn", 3300);
        Step("call Tutorial_PagePanel.NextContent", 3400);
        Step("touch SceneController/m_pRooms/Shelter_Room_3_1(Clone)", 3500);
        Step("tap SceneController/m_pRoomPanel/m_pMutationReuseGrid/LobbyScene_MutationListContent", 3600);
        Step("call Tutorial_PagePanel.NextContent", 3700);
        Step("tap SceneController/m_pMutationListPanel/m_pReuseGrid/LobbyScene_MutationListContent", 3750);
        Step("call Tutorial_PagePanel.NextContent", 3800);
        Step("call LobbyScene_MutationListContent.RubyCure", 3900);
        // After the ruby cure, the mutant's pollution label reads "0 / 1".
        Assert.Contains("m_pMutationReuseGrid/LobbyScene_MutationListContent/PollutionLabel  label \"0 / 1\"", Show("SceneController/m_pRoomPanel"));
        Step("call Tutorial_PagePanel.NextContent", 4000);
        Step("call LobbyScene_MutationListContent.Cure", 4100);
        Step("call Tutorial_PagePanel.NextContent", 4200);
        Step("call LobbyScene_CitizenInfoPanel.CitizenCureCompleteBtn", 4300);
        Step("call Tutorial_PagePanel.NextContent", 4400);
        // The cured citizen is read from the waiting list before InComeRoom moves it into the
        // shelter's citizen list.
        CharacterManager.CharacterOwn cured = PlayerManager.GetInst().m_lWaitCharacterList.Single();
        Step("call LobbyScene_CitizenListContent.InComeRoom", 4450);
        Assert.Contains(cured, PlayerManager.GetInst().m_lCharacterList);
        Step("wait 3", 4500);
        Assert.Contains(Page("19"), Show("TutorialPanel"));

        // The last page clears the tutorial on the server and brings back the player's own shelter.
        Step("call Tutorial_PagePanel.NextContent", 4600);
        Shell.Execute("frames 60");
        Assert.False(TutorialManager.Instance.isEnable);
        Assert.True(PlayerManager.GetInst().m_isClearTutorial);
        Assert.Equal("LobbyScene", Shell.Execute("scene").Trim());
        Assert.False(Lobby().m_pTutorialPanel.activeSelf);
        // The player's own citizen object and gold are back once the tutorial's shelter is gone.
        Assert.Same(own, PlayerManager.GetInst().m_lCharacterList.Single());
        Assert.Contains("SceneController/m_pGoldLabel  label \"" + gold + "\"", Show());
        // The first clear gives the lobby's ad box.
        Assert.NotNull(Lobby().m_pLobbyRandomAdBoxObj);
        Application.logMessageReceived -= log;
        Assert.Empty(errors);
        // Logging in again must still report the tutorial as cleared.
        ToLobby(true);
        Assert.True(PlayerManager.GetInst().m_isClearTutorial);
    }

    static void MoveTo(PlayScene_Controller play, Vector3 pos)
    {
        // Sets the position directly instead of walking, then calls SetStart(true); callers run
        // frames afterwards so the stage can react.
        play.m_pChar.transform.position = pos;
        play.SetStart(true);
    }

    [Fact]
    public void SkippingTheTutorialInTheLobbyClearsItAndBringsBackThePlayersShelter()
    {
        GuestToRegister();
        Register("Hana");
        int gold = PlayerManager.GetInst().GetGold();
        CharacterManager.CharacterOwn citizen = PlayerManager.GetInst().m_lCharacterList.Single();
        AcceptTutorial();
        // Passing the first page is needed because the skip button only appears after it.
        Shell.Execute("wait 3");
        Shell.Execute("call Tutorial_PagePanel.NextContent");

        Shell.Execute("call LobbyScene_Controller.TutorialSkip");
        Shell.Execute("frames 60");
        Assert.False(TutorialManager.Instance.isEnable);
        Assert.True(PlayerManager.GetInst().m_isClearTutorial);
        Assert.Equal("LobbyScene", Shell.Execute("scene").Trim());
        Assert.False(Lobby().m_pTutorialPanel.activeSelf);
        Assert.Same(citizen, PlayerManager.GetInst().m_lCharacterList.Single());
        Assert.Contains("SceneController/m_pGoldLabel  label \"" + gold + "\"", Show());
        // The skip must not offer the TUTORIAL_FIRST dialog again, and unlike a full clear it
        // gives no ad box.
        Assert.DoesNotContain(Dialog("OkCancelBack", "TUTORIAL_FIRST"), Show(FEEDBACK));
        Assert.Null(Lobby().m_pLobbyRandomAdBoxObj);

        // The server recorded it: the next login is not offered the tutorial.
        ToLobby(true);
        Assert.True(PlayerManager.GetInst().m_isClearTutorial);
    }

    [Fact]
    public void SkippingTheTutorialInTheExplorationClearsItAndReturnsToThePlayersShelter()
    {
        GuestToRegister();
        Register("Hana");
        CharacterManager.CharacterOwn citizen = PlayerManager.GetInst().m_lCharacterList.Single();
        AcceptTutorial();
        // Replays the first test's path without checks, up to step 1050 inside the exploration.
        foreach (string command in new[] { "wait 3", "call Tutorial_PagePanel.NextContent", "call LobbyScene_Controller.MenuShowToggle",
            "call LobbyScene_Controller.OpenMapSelectPanel", "call Tutorial_PagePanel.NextContent", "call LobbyScene_MapSelectPanel.ShowCitizenList",
            "call Tutorial_PagePanel.NextContent", "tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent",
            "call Tutorial_PagePanel.NextContent", "call LobbyScene_CitizenInfoPanel.GameStartBtn", "frames 90", "wait 3" })
            Shell.Execute(command);
        Assert.Equal("PlayScene", Shell.Execute("scene").Trim());
        Assert.Equal(1050, TutorialManager.Instance.GetNowStep());

        Shell.Execute("call PlayScene_Controller.TutorialSkip");
        Shell.Execute("frames 120");
        Assert.False(TutorialManager.Instance.isEnable);
        Assert.True(PlayerManager.GetInst().m_isClearTutorial);
        Assert.Equal("LobbyScene", Shell.Execute("scene").Trim());
        Assert.Same(citizen, PlayerManager.GetInst().m_lCharacterList.Single());
        // Skipping from inside the exploration also leaves no citizen waiting to explore.
        Assert.Empty(PlayerManager.GetInst().m_lExploreWaitList);
    }

    [Fact]
    public void AfterTheTutorialTheGuideStepsFocusTheWayToAnExplorationAndItsReturn()
    {
        ToLobby();
        // After the tutorial, the cursor moves from the menu button to the map button, then to the
        // map's start button and the info panel's start button.
        Assert.Contains("SceneController/m_pBelowMenus/MenuPopupBtn" + CURSOR, Show("SceneController/m_pBelowMenus"));
        Shell.Execute("call LobbyScene_Controller.MenuShowToggle");
        string menus = Show("SceneController/m_pBelowMenus");
        Assert.Contains("SceneController/m_pBelowMenus/MenuGrid/MapSelectBtn" + CURSOR, menus);
        Assert.DoesNotContain("MenuPopupBtn" + CURSOR, menus);

        Shell.Execute("call LobbyScene_Controller.OpenMapSelectPanel");
        Shell.Execute("call LobbyScene_MapSelectPanel.SelectToggle");
        Assert.Contains("SceneController/m_pMapSelectPanel/Start/StartBtn" + CURSOR, Show("SceneController/m_pMapSelectPanel/Start"));
        Shell.Execute("call LobbyScene_MapSelectPanel.ShowCitizenList");
        Shell.Execute("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent");
        Assert.Contains("SceneController/m_pCitizenInfoPanel/m_pExploreBack/StartBtn" + CURSOR, Show("SceneController/m_pCitizenInfoPanel/m_pExploreBack"));
        // GuideStep reads 1, or is unset and defaults to 1, until an exploration actually starts.
        Assert.Equal(1, PlayerPrefs.GetInt("GuideStep", 1));

        // The exploration started, the next step points at the explorer's alarm once it is back, then at its return.
        Shell.Execute("call LobbyScene_CitizenInfoPanel.GameStartBtn");
        Shell.Execute("frames 120");
        Assert.Equal(2, PlayerPrefs.GetInt("GuideStep", 1));
        // The exploration is ended the same way as in the tutorial: off the start tile and then
        // back onto it.
        Shell.Execute("call PlayScene_Controller.OkCheckMission");
        PlayScene_Controller play = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
        MoveTo(play, new Vector3(5, 5, 0));
        Shell.Execute("frames 2");
        MoveTo(play, play.GetNowStage().m_pMapGenerator.m_pStartTile.transform.position);
        Shell.Execute("frames 2");
        Shell.Execute("call PlayScene_Controller.ResultOk");
        Shell.Execute("frames 120");
        Assert.Contains("SceneController/m_pLobbyAlarm/m_pAlarmGrid/m_pAlarmContent(Clone)" + CURSOR, Show("SceneController/m_pLobbyAlarm"));
        Shell.Execute("call LobbyScene_AlarmContent.SelectAlarm");
        Shell.Execute("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent");
        Assert.Contains("SceneController/m_pExploreReturnPanel/ReturnBtn" + CURSOR, Show("SceneController/m_pExploreReturnPanel"));
        Shell.Execute("call LobbyScene_ExploreReturnPanel.ExploreReturnBtn");
        Shell.Execute("frames 2");
        // The return moves GuideStep to 3, and no cursor is left on the lobby's alarms.
        Assert.Equal(3, PlayerPrefs.GetInt("GuideStep", 1));
        Assert.DoesNotContain(CURSOR, Show("SceneController/m_pLobbyAlarm"));
    }
}
