/*
 * Drives the lobby's occupation map and its PvP battles from a real login, through the shell and
 * an in-process game server. A second guest, Rival, is registered on the server directly over HTTP
 * so that matching has someone to find. Me reads the player's record on the server, so tests can
 * check what the server stored as well as what the screen shows. BattleAgainstRival plays one
 * battle through; RivalToLobby then logs this device in as Rival to see the defender's side. A
 * test that restarts as Rival must call RegisterRival first, either on its own or through
 * BattleAgainstRival.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The lobby's occupation map and its PvP battles, from the login.</summary>
public class OccupationPvPTests : GameSession
{
    /// <summary>
    /// Shell paths of the panels the tests read.
    /// </summary>
    const string OCCUPATION = "SceneController/m_pOccupationSelectPanel";
    const string CITIZENS = "SceneController/m_pOccupationCitizenListPanel";
    const string PVP = "PvPController";
    const string REWARD = "SceneController/m_pRewardBackPanel/RewardResultBack(Clone)";

    /// <summary>
    /// Looks the controller up by name each time, since each start builds a new scene.
    /// </summary>
    static LobbyScene_Controller Lobby() { return GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>(); }

    /// <summary>The lobby with the map that opens invasions unlocked, as its unlock would leave it.</summary>
    static void ToLobbyWithInvasions()
    {
        ToLobby();
        // The map id comes from the constants table, so the unlock follows whatever map the table
        // names.
        MapManager.GetInst().GetMapData(int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"))).m_isLock = false;
    }

    [Fact]
    public void TheMapShowsEachTileByTheActiveOccupationAndALockedTilePreviewsItsRewards()
    {
        ToLobbyWithInvasions();
        Shell.Execute("call LobbyScene_Controller.OpenOccupationPanelBtn");
        string screen = Show(OCCUPATION);
        // The first tile is open and the second locked; the third has its own locked sprite, and
        // the trailing newline makes that match exact.
        Assert.Contains(OCCUPATION + "/m_pOccupationMap/GameObject  sprite invasion_map_open", screen);
        Assert.Contains(OCCUPATION + "/m_pOccupationMap/GameObject#2  sprite invasion_map_lock", screen);
        Assert.Contains(OCCUPATION + "/m_pOccupationMap/GameObject#3  sprite invasion_maph_lock\n", screen);

        // A locked tile previews its rewards: a single gold reward of 300, with no third entry.
        Shell.Execute("tap " + OCCUPATION + "/m_pOccupationMap/GameObject#2");
        screen = Show("SceneController/m_pOccupationRewardBack");
        Assert.Contains("Rewards/Reward/Name  label \"X 300\"", screen);
        Assert.Contains("Rewards/Reward/Sprite  sprite lobby_icon_gold", screen);
        Assert.DoesNotContain("Rewards/Reward#3", screen);

        Shell.Execute("call LobbyScene_Controller.OccupationRewardClose");
        // An open tile closes the map and opens the info panel for that occupation.
        Shell.Execute("tap " + OCCUPATION + "/m_pOccupationMap/GameObject");
        Assert.False(Lobby().m_pOccupationSelectPanel.activeSelf);
        screen = Show("SceneController/m_pOccupationInfoPanel");
        Assert.Contains("m_pOccupationInfoPanel/Dp  label \"DP 50\"", screen);
        Assert.Contains("m_pOccupationInfoPanel/Rewards/GameObject/Label  label \"NORMAL_GOODS x 100\"", screen);
    }

    [Fact]
    public void TheGroupPanelListsTheCitizensAddsATappedOneAndTheCaptureStartLoadsTheInvasion()
    {
        ToLobbyWithInvasions();
        Shell.Execute("call LobbyScene_Controller.OpenOccupationPanel");
        Shell.Execute("tap " + OCCUPATION + "/m_pOccupationMap/GameObject");
        Shell.Execute("call LobbyScene_OccupationInfoPanel.SelectCitizenBtn");

        CharacterManager.CharacterOwn citizen = PlayerManager.GetInst().m_lCharacterList[0];
        string card = CITIZENS + "/m_pCitizenGrid/m_pCitizenContent(Clone)";
        string screen = Show(CITIZENS);
        Assert.Contains(card + "/Ap  label \"AP " + CharacterManager.GetInst().GetCharacterAp(citizen) + "\"", screen);
        Assert.Contains(card + "/Dp  label \"DP " + CharacterManager.GetInst().GetCharacterNowDp(citizen) + "\"", screen);
        // A citizen at full HP shows a full slider.
        Assert.Equal(1f, Shell.Find(card + "/Hp/Slider").GetComponent<UISlider>().value);
        // The group starts empty, with room for five.
        Assert.Contains(CITIZENS + "/m_pMyGroupInfo/Count  label \"0/5\"", screen);

        // The sort label shows its key, as GetText answers a key its tables lack with the key
        // itself.
        Shell.Execute("call LobbyScene_OccuaptionCitizenPanel.SetSortType Rp");
        Assert.Contains(CITIZENS + "/SortType  label \"INVASION_CITIZEN_SORT_RP\"", Show(CITIZENS));

        // The card shows the citizen's info; back from it, the citizen is in the group.
        Shell.Execute("tap " + card);
        // Tapping a card opens that citizen's info.
        Assert.Same(citizen, Lobby().m_pSelectCharacter);
        Shell.Execute("call LobbyScene_CitizenInfoPanel.ClosePanel");
        screen = Show(CITIZENS);
        Assert.Contains(CITIZENS + "/m_pMyGroupInfo/Count  label \"1/5\"", screen);
        Assert.Contains(CITIZENS + "/m_pMyGroupInfo/Ap  label \"AP " + CharacterManager.GetInst().GetCharacterAp(citizen) + "\"", screen);

        // With one citizen in the group, the start loads the invasion scene within 60 frames.
        Shell.Execute("call LobbyScene_OccuaptionCitizenPanel.StartBtn");
        Shell.Execute("frames 60");
        Assert.Equal("InvasionScene", Shell.Execute("scene").Trim());
    }

    /// <summary>Rival: another guest on the server, for the player to be matched with.</summary>
    void RegisterRival()
    {
        // The guest id "rival" is the one RivalToLobby later saves; Result waits for the answer,
        // and EnsureSuccessStatusCode throws if the server refuses.
        using (HttpClient http = new HttpClient())
            http.PostAsync(m_pServer.Url + "/regist", new StringContent("{\"channel\":[0,\"rival\"],\"name\":\"Rival\"}", Encoding.UTF8)).Result.EnsureSuccessStatusCode();
    }

    /// <summary>
    /// The server's record for the session the client holds now.
    /// </summary>
    GameServer.User Me() { return m_pServer.Users.FindBySession(PlayerManager.GetInst().m_strSessionId); }

    /// <summary>The player's first citizen fights Rival's shelter to the end; strong, it breaks the gate at the first blow.</summary>
    void BattleAgainstRival(bool isStrong)
    {
        // Rival must exist before matching, and ToLobby comes after it so the player's login
        // happens last.
        RegisterRival();
        ToLobby();
        // The change goes straight into the server's record of the player's first citizen.
        if (isStrong) Me().m_pData["characters"][0]["str"] = 1000;
        // Rank, matching, the battle button, the first citizen in the list, the battle start, 80
        // frames for the scene and a wait that lasts until the battle ends.
        foreach (string command in new[] { "call LobbyScene_WebRequest.GetPvPRank", "frames 2", "call LobbyScene_WebRequest.PvPMatching", "frames 2",
            "call LobbyScene_PvPControl.BattleBtn", "tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent",
            "call LobbyScene_WebRequest.PvPBattleStart", "frames 80", "wait 120" })
            Shell.Execute(command);
    }

    /// <summary>From the battle's result back to the player's own lobby.</summary>
    static void GoHome()
    {
        // OK on the result, then closing PvP; 80 frames let the lobby come back.
        Shell.Execute("call LobbyScene_PvPControl.ResultOkBtn");
        Shell.Execute("call LobbyScene_PvPControl.ClosePvPPanel");
        Shell.Execute("frames 80");
    }

    /// <summary>Rival's start on this device, into the lobby.</summary>
    static void RivalToLobby()
    {
        // The saved guest id becomes Rival's, so the restart logs in as Rival.
        PlayerPrefs.SetString("GuestLoginID", "rival");
        ToLobby(true);
    }

    /// <summary>The storage's PvP result mail.</summary>
    static LobbyScene_StorageContent PvPMail()
    {
        // Single throws unless exactly one active storage entry is a PvP mail (type 3).
        return Lobby().m_pStorageListPanel.GetComponentsInChildren<LobbyScene_StorageContent>(false).Single(m => m.m_pStorageData.m_iStorageType == 3);
    }

    [Fact]
    public void APvPBattleFindsAnEnemyPlaysOutInItsShelterAndReportsItsEnd()
    {
        RegisterRival();
        ToLobby();

        Shell.Execute("call LobbyScene_WebRequest.GetPvPRank");
        Shell.Execute("frames 2");
        string screen = Show(PVP);
        // With only two users, the rank request puts the player first; one reward row is built for
        // each rank reward the table holds.
        Assert.Contains(PVP + "/m_pPvPPanel/Rank  label \"1\"", screen);
        Assert.Equal(RewardManager.GetInst().m_lPvPRankRewardDataList.Count, Lobby().m_pLobbyPvP.m_pRankRewardGrid.transform.childCount);
        Assert.Contains("m_pRankRewardContent(Clone)/Rewards/GameObject/Label  label \"SPECIAL_GOODS x 300\"", screen);

        Shell.Execute("call LobbyScene_WebRequest.PvPMatching");
        Shell.Execute("frames 2");
        Assert.Contains(PVP + "/m_pPvPPanel/Enemy/Name  label \"Rival\"", Show(PVP));

        Shell.Execute("call LobbyScene_PvPControl.BattleBtn");
        Shell.Execute("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent");
        Shell.Execute("call LobbyScene_WebRequest.PvPBattleStart");
        Shell.Execute("frames 80");
        // The attacker's view, with only the chosen citizen fighting.
        Assert.Equal(SceneTransManager.ViewPoint.eAttackerView, SceneTransManager.GetInst().GetLobbyViewPoint());
        LobbyScene_CharacterUnit striker = Lobby().m_lCharacterUnitList.Single(u => u.m_pCharacterOwn.m_isBattleEnb);
        Assert.Equal(PlayerManager.GetInst().m_lCharacterList[0].m_iId, striker.m_pCharacterOwn.m_iId);

        Shell.Execute("wait 120");
        string result = Show(PVP + "/m_pPvPResultPanel");
        // The outcome decides the result label and the BP: 10 for a win, 0 for a loss.
        Assert.Contains("/Result  label \"" + (PvPManager.GetInst().m_isWin ? "PVP_WIN" : "PVP_LOSE") + "\"", result);
        Assert.Contains("/Bp  label \"BP " + (PvPManager.GetInst().m_isWin ? 10 : 0) + "\"", result);
    }

    [Fact]
    public void AWonBattlesGoldIsTheLobbysOnce()
    {
        BattleAgainstRival(true);
        // The strong citizen wins, and the result panel shows 50 gold.
        Assert.Contains("/Rewards/GameObject/Label  label \"NORMAL_GOODS x 50\"", Show(PVP + "/m_pPvPResultPanel"));
        Shell.Execute("call LobbyScene_PvPControl.ResultOkBtn");
        Assert.Null(Shell.Find(REWARD));  // the gold is the answer's: no reveal credits it again
        Shell.Execute("call LobbyScene_PvPControl.ClosePvPPanel");
        Shell.Execute("frames 80");
        // The server's gold and the lobby label agree at 550, so the win is counted once.
        Assert.Equal(550, (int)Me().Info["gold"]);
        Assert.Contains("SceneController/m_pGoldLabel  label \"550\"", Show("SceneController/m_pGoldLabel"));
    }

    [Fact]
    public void TheDefendersStorageHoldsTheReportWhoseReplayEndsAsTheBattleDidUntilItIsDeleted()
    {
        // A weak battle may end either way; its gate HP and the striker's HP and RP are kept so
        // the replay can be compared with them.
        BattleAgainstRival(false);
        bool isWin = PvPManager.GetInst().m_isWin;
        int gateHp = SceneTransManager.GetInst().GetGateHp();
        CharacterManager.CharacterOwn striker = PvPManager.GetInst().m_lBattleUnitList.Single();
        int hp = striker.m_iHp, rp = striker.m_iRp;

        RivalToLobby();
        Shell.Execute("call LobbyScene_Controller.GetStorage");
        Shell.Execute("frames 2");
        string mail = Shell.PathOf(PvPMail().gameObject), screen = Show(mail);
        // The defender's icon is the opposite of the attacker's result, and the mail can be
        // deleted.
        Assert.Contains(mail + "/ItemImg/Img  sprite " + (isWin ? "lobby_icon_lose" : "lobby_icon_win"), screen);
        Assert.Contains(mail + "/DeleteBtn", screen);

        // Its OK replays the battle in Rival's shelter, from the same seed to the same end, whose result is the defender's, as the mail's.
        PvPMail().OkBtn();
        Shell.Execute("wait 122");
        Assert.Equal(SceneTransManager.ViewPoint.eDefenderView, SceneTransManager.GetInst().GetLobbyViewPoint());
        CharacterManager.CharacterOwn replayed = Assert.Single(PvPManager.GetInst().m_lBattleUnitList);
        Assert.Contains("/Result  label \"" + (isWin ? "PVP_LOSE" : "PVP_WIN") + "\"", Show(PVP + "/m_pPvPResultPanel"));
        // The replay must end where the battle did: the same gate HP and the same HP and RP for
        // the striker.
        Assert.Equal(gateHp, SceneTransManager.GetInst().GetGateHp());
        Assert.Equal(hp, replayed.m_iHp);
        Assert.Equal(rp, replayed.m_iRp);

        GoHome();
        Shell.Execute("call LobbyScene_Controller.GetStorage");
        // Deleting the mail and closing the storage removes the PvP post from the server's record.
        PvPMail().DeleteBtn();
        Shell.Execute("call LobbyScene_Controller.CloseStorageListPanel");
        Shell.Execute("frames 2");
        Assert.DoesNotContain(Me().m_pData["posts"].AsArray(), p => (int)p["type"] == 3);
    }

    [Fact]
    public void TheGateAFightBrokeIsRepairedForThePriceTheRoomPanelShows()
    {
        // The strong win broke the gate, so Rival's room shows it at 0/100.
        BattleAgainstRival(true);
        RivalToLobby();
        string gate = "SceneController/m_pRooms/" + Lobby().GetRoomById(1).name;
        Assert.Contains(gate + "/m_pGateHpText  text \"0/100\"", Show(gate));

        int gold = PlayerManager.GetInst().GetGold();
        TouchOnly(gate);
        Shell.Execute("call LobbyScene_RoomPanel.RepairGate");
        // The price shown in the confirmation is 200.
        Assert.Contains(LanguageManager.GetInst().GetText("GATE_REPAIR", "200"), Show(FEEDBACK + "/OkCancelBack"));
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("frames 5");
        Assert.Contains(gate + "/m_pGateHpText  text \"100/100\"", Show(gate));
        // The repair takes 200 from the gold on both the server and the client, and restores the
        // gate to full.
        Assert.Equal(gold - 200, (int)Me().Info["gold"]);
        Assert.Equal(gold - 200, PlayerManager.GetInst().GetGold());
    }

    [Fact]
    public void AfterASeasonTheFirstRankRequestHandsOutItsRankAndRewardsOnce()
    {
        // A two-second season, which has ended by the time the sleep below finishes.
        m_pServer.SeasonSeconds = 2;
        BattleAgainstRival(true);
        GoHome();
        Thread.Sleep(2000);
        int gold = PlayerManager.GetInst().GetGold(), ruby = PlayerManager.GetInst().GetRuby();

        Shell.Execute("call LobbyScene_WebRequest.GetPvPRank");
        Shell.Execute("frames 2");
        string screen = Show(PVP + "/m_pPvPRewardPanel");
        Assert.Contains(PVP + "/m_pPvPRewardPanel/Rank  label \"1\"", screen);
        Assert.Contains("/Rewards/GameObject/Label  label \"SPECIAL_GOODS x 300\"", screen);
        Assert.Contains("/Rewards/GameObject#2/Label  label \"NORMAL_GOODS x 10000\"", screen);
        Shell.Execute("call LobbyScene_PvPControl.PvPRewardOkBtn");
        // Gold and ruby are credited as each one is revealed, so the loop steps the reveal until
        // its object is gone.
        while (Shell.Find(REWARD) != null)
        {
            Shell.Execute("call LobbyScene_RewardResultPanel.UpdateRewardResult");
            Shell.Execute("wait 2");
        }
        // Rank 1's rewards, 10000 gold and 300 ruby, arrive once on the client and once on the
        // server.
        Assert.Equal(gold + 10000, PlayerManager.GetInst().GetGold());
        Assert.Equal(ruby + 300, PlayerManager.GetInst().GetRuby());
        Assert.Equal(gold + 10000, (int)Me().Info["gold"]);
        Assert.Equal(ruby + 300, (int)Me().Info["ruby"]);

        // A second rank request after the season reward opens the normal PvP panel, not the reward
        // panel again.
        Shell.Execute("call LobbyScene_WebRequest.GetPvPRank");
        Shell.Execute("frames 2");
        Assert.True(Lobby().m_pLobbyPvP.m_pPvPPanel.activeSelf);
        Assert.False(Lobby().m_pLobbyPvP.m_pPvPRewardPanel.activeSelf);
    }
}
