/*
 * Drives the lobby through the shared session helpers: each test logs in with ToLobby, acts by
 * sending commands such as call, key and frames to Shell, and then checks the text Show returns or
 * the lobby's live objects. Units and Lobby read the scene directly, returning the active citizen
 * units and the controller on the SceneController object. Several checks depend on the order of
 * steps: panels are opened before the back key is pressed, and frames or RunSeconds run before
 * anything animated is measured.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The lobby's jobs from the login: the shelter view, the tutorial's offer, the menus and the panels.</summary>
public class LobbySceneTests : GameSession
{
    /// <summary>
    /// Filters on activeInHierarchy, so units whose own object or a parent is inactive are not
    /// counted by the Single checks below.
    /// </summary>
    static System.Collections.Generic.IEnumerable<LobbyScene_CharacterUnit> Units() { return Player.LiveComponents().OfType<LobbyScene_CharacterUnit>().Where(u => u.gameObject.activeInHierarchy); }

    static LobbyScene_Controller Lobby() { return GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>(); }

    [Fact]
    public void TheLobbyShowsTheLoginAnswersShelterAndItsCitizensWalk()
    {
        // Every check below depends on the state that ToLobby's login leaves behind, which here is
        // one citizen and one reward mail.
        ToLobby();
        string screen = Show();
        Assert.Contains("SceneController/m_pGoldLabel  label \"" + PlayerManager.GetInst().GetGold() + "\"", screen);
        Assert.Contains("SceneController/m_pRubyLabel  label \"" + PlayerManager.GetInst().GetRuby() + "\"", screen);
        Assert.Contains("SceneController/m_pCitizenCountLabel  label \"1 / " + RoomManager.GetInst().GetCitizenMaxCount() + "\"", screen);
        Assert.Contains("SceneController/m_pStorageBtn/Count  label \"1\"", screen);   // the first day's reward mail
        Assert.Contains("SceneController/m_pCreateBtn/RemainTime/Label", screen);

        // One room per open floor and the next locked one, in floor order, the locked one covered.
        Transform rooms = Lobby().m_pRooms.transform;
        List<RoomManager.RoomFloorData> floors = RoomManager.GetInst().m_lRoomFloorData;
        int open = floors.Count(f => !f.m_isLock);
        Assert.Equal(open + 1, rooms.childCount);
        for (int i = 0; i < rooms.childCount; i++)
        {
            LobbyScene_Room room = rooms.GetChild(i).GetComponent<LobbyScene_Room>();
            // Children are expected in floor order, so child i shows floor i + 1.
            Assert.Equal(i + 1, room.m_pFloorData.m_iNowFloor);
            // The lock cover's visibility must match the floor's lock flag, which holds for the
            // open rooms and for the locked one alike.
            Assert.Equal(room.m_pFloorData.m_isLock, room.m_pLockObj.activeSelf);
        }
        Assert.True(rooms.GetChild(open).GetComponent<LobbyScene_Room>().m_pFloorData.m_isLock);

        LobbyScene_CharacterUnit unit = Assert.Single(Units());
        // The single unit on screen must wrap the very first owned character object, not a copy of
        // it.
        Assert.Same(PlayerManager.GetInst().m_lCharacterList[0], unit.m_pCharacterOwn);
        Vector3 start = unit.transform.localPosition;
        // RunSeconds must return an empty collection over twenty seconds of play, and in that time
        // the citizen must have left its starting spot.
        Assert.Empty(RunSeconds(20));
        Assert.NotEqual(start, unit.transform.localPosition);
    }

    [Fact]
    public void TheBackKeyClosesADialogThenEachOpenPanelThenAsksToExitWhoseOkQuits()
    {
        ToLobby();
        Assert.Contains("SceneController/m_pDailyRewardPanel", Show());   // the first day's reward, which the lobby opened
        // The panels are stacked in this order so that each escape below can be seen to close the
        // most recent one first.
        Shell.Execute("call LobbyScene_Controller.OpenMissionPanel");
        Shell.Execute("call LobbyScene_Controller.OpenOkPanel Hi Normal");

        // The first escape must close only the OK dialog and leave the mission panel beneath it
        // open.
        Shell.Execute("key escape");
        string screen = Show();
        Assert.DoesNotContain(FEEDBACK + "/OkBack", screen);
        Assert.Contains("SceneController/m_pMissionPanel", screen);
        Shell.Execute("key escape");
        // Thirty frames run before the next Show, so the mission panel's close has time to finish
        // before it is checked.
        Shell.Execute("frames 30");
        screen = Show();
        Assert.DoesNotContain("SceneController/m_pMissionPanel", screen);
        Assert.Contains("SceneController/m_pDailyRewardPanel", screen);
        Shell.Execute("key escape");
        Assert.DoesNotContain("SceneController/m_pDailyRewardPanel", Show());

        // With no panel left open, escape brings up the exit question instead of closing anything.
        Shell.Execute("key escape");
        Assert.Contains(Dialog("OkCancelBack", "EXIT"), Show(FEEDBACK));
        Shell.Execute("call UI_OkCancel.OkBtn");
        Assert.True(Player.QuitRequested);
    }

    [Fact]
    public void ACitizenBoundForAnotherFloorRidesTheElevatorThere()
    {
        ToLobby();
        LobbyScene_CharacterUnit unit = Units().Single();
        // Picks the first unlocked floor other than the citizen's current one, so this test needs
        // at least two open floors after login.
        int other = RoomManager.GetInst().m_lRoomFloorData.First(f => !f.m_isLock && f.m_iNowFloor != unit.m_iNowFloor).m_iNowFloor;
        LobbyScene_CharacterUnit.NextPos pos = new LobbyScene_CharacterUnit.NextPos();
        pos.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.FreeMove;
        pos.m_iFloor = other;
        // The target height is taken from the destination room's walk line, so the citizen is sent
        // to a point it can stand on.
        pos.m_vPos = new Vector2(1f, Lobby().GetRoomByNowFloor(other).GetWalkYPos());
        unit.SetNextPos(pos);

        // Fifteen seconds must be enough for the citizen to ride up or down and arrive.
        Assert.Empty(RunSeconds(15));
        Assert.Equal(other, unit.m_iNowFloor);
        // On arrival the unit must be re-parented under the destination room, not only have its
        // floor number changed.
        Assert.Same(Lobby().GetRoomByNowFloor(other).transform, unit.transform.parent);
    }

    [Fact]
    public void DecliningTheTutorialClearsItOnTheServerAndTheNextLoginKeepsTheLobbyPlain()
    {
        GuestToRegister();
        Register("Hana");
        // Sixty frames are run after GameStart before the tutorial offer is looked for.
        Shell.Execute("call LoginScene_Controller.GameStart");
        Shell.Execute("frames 60");
        Assert.Contains(Dialog("OkCancelBack", "TUTORIAL_FIRST"), Show(FEEDBACK));

        Shell.Execute("call UI_OkCancel.CancelBtn");
        Shell.Execute("frames 2");
        Assert.Contains(Dialog("OkBack", "TUTORIAL_FIRST_CANCEL"), Show(FEEDBACK));
        // Declining sets the clear flag in the player's data and turns the tutorial off, as both
        // asserts require.
        Assert.True(PlayerManager.GetInst().m_isClearTutorial);
        Assert.False(TutorialManager.Instance.isEnable);

        // The decline notice is hidden by hand so that the later check sees only what the second
        // login shows.
        Shell.Find(FEEDBACK + "/OkCancelBack").SetActive(false);
        ToLobby(true);
        // After logging in again, the flag is still set and the first-login offer does not come
        // back.
        Assert.True(PlayerManager.GetInst().m_isClearTutorial);
        Assert.DoesNotContain(Dialog("OkCancelBack", "TUTORIAL_FIRST"), Show(FEEDBACK));
    }

    [Fact]
    public void TheMenuToggleMovesTheMenusAndTheEyeButtonFlipsTheCitizensTouch()
    {
        ToLobby();
        Transform menus = Lobby().m_pBelowMenus.transform;
        Shell.Execute("call LobbyScene_Controller.MenuShowToggle");
        Shell.Execute("frames 30");
        // The first toggle moves the menus to y 100 and the second returns them to y -137, and
        // both are checked after thirty frames with a precision of three decimal places.
        Assert.Equal(100f, menus.localPosition.y, 3);
        Shell.Execute("call LobbyScene_Controller.MenuShowToggle");
        Shell.Execute("frames 30");
        Assert.Equal(-137f, menus.localPosition.y, 3);

        LobbyScene_CharacterUnit unit = Units().Single();
        UIButton eye = Shell.Find("SceneController/m_pBasicPanel/CitizenTouchAbleBtn").GetComponent<UIButton>();
        // One press turns touch off: the eye sprite shows off, the stored preference becomes 1,
        // the citizen is drawn at half alpha and its collider is disabled so it cannot be tapped.
        Shell.Execute("call LobbyScene_Controller.CitizenTouchAbleBtn");
        Assert.Equal("lobby_btn_eye_off", eye.normalSprite);
        Assert.Equal(1, PlayerPrefs.GetInt("CitizenTouchAble"));
        Assert.Equal(0.5f, unit.m_pSkeletonAnim.Skeleton.A);
        Assert.False(unit.GetComponent<BoxCollider2D>().enabled);
        // A second press restores the on sprite and the collider.
        Shell.Execute("call LobbyScene_Controller.CitizenTouchAbleBtn");
        Assert.Equal("lobby_btn_eye_on", eye.normalSprite);
        Assert.True(unit.GetComponent<BoxCollider2D>().enabled);
    }

    /// <summary>
    /// Each row gives the open call with its arguments, the matching close call, the panel's path
    /// and a line of text that must appear when that panel is shown.
    /// </summary>
    [Theory]
    [InlineData("OpenCitizenListPanel AllShow true", "CloseCitizenListPanel", "SceneController/m_pCitizenListPanel", "LobbyScene_CitizenListContent/Name  label \"")]
    [InlineData("OpenInventoryPanel", "CloseItemListPanel", "SceneController/m_pItemListPanel", "ShowGrid/TotalBtn  toggle on")]
    [InlineData("OpenMarketPanel", "CloseMarketPanel", "SceneController/m_pMarketBackPanel/MarketListBack(Clone)", "m_pPackageContent(Clone)/GradeBack/Name  label \"MARKET_PRODUCT_1\"")]
    [InlineData("OpenMissionPanel", "CloseMissionPanel", "SceneController/m_pMissionPanel", "MissionContent/ProgressBar/Label  label \"0/100\"")]
    [InlineData("OpenSettingPanel", "CloseSettingPanel", "SceneController/m_pSettingPanel", "ClientVer  label \"1.3.5\"")]
    [InlineData("OpenMapSelectPanel", "CloseMapSelectPanel", "SceneController/m_pMapSelectPanel", "MapThemaContent/Maps/MapSelectContent  toggle on")]
    [InlineData("OpenColletionPanel", "CloseCollectionPanel", "SceneController/m_pCollectionPanel", "NamedCitizenBtn  toggle on")]
    [InlineData("OpenStorageListPanel", "CloseStorageListPanel", "SceneController/m_pStorageListPanel", "m_pStorageListTable")]
    [InlineData("OpenGuideListPanel Option", "CloseGuideListPanel", "SceneController/m_pGuideListPanel", "m_pGuideListContent(Clone)/Label  label \"GUIDE_TITLE_1\"")]
    [InlineData("OpenLanguagePanel", "CloseLanguagePanel", "SceneController/m_pLanguagePanel", "Grid/JapaneseBtn")]
    [InlineData("OpenTotalRankPanel 1", "CloseTotalRankPanel", "SceneController/m_pTotalRankPanel", "RankTypeLabel  label \"PVP_BATTLE_POINT\"")]
    [InlineData("OpenBuyInfoPanel", "CloseBuyInfoPanel", "SceneController/m_pBuyInfoPanel", "Free  label \"50\"")]
    [InlineData("OpenCreditsPanel", "CloseCreditsPanel", "SceneController/m_pCreditsPanel", "SceneController/m_pCreditsPanel")]
    [InlineData("OpenPromoCodeInputPanel", "ClosePromoCodeInputPanel", "SceneController/m_pPromoCodeInputPanel", "PromoCode  input \"\"")]
    public void EachMenuPanelOpensWithItsContentAndCloses(string open, string close, string panel, string content)
    {
        ToLobby();
        Shell.Execute("call LobbyScene_Controller." + open);
        Shell.Execute("frames 30");
        Assert.Contains(content, Show(panel));

        Shell.Execute("call LobbyScene_Controller." + close);
        Shell.Execute("frames 30");
        // Passes when the panel is gone entirely or is still present but inactive; if Find returns
        // null, the && stops before activeInHierarchy is read.
        Assert.False(Shell.Find(panel) != null && Shell.Find(panel).activeInHierarchy);
    }
}
