using System.Linq;
using System.Net.Http;
using System.Text;
using ChemiJson;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The lobby's occupation map and its PvP battles, from the login.</summary>
public class OccupationPvPTests : GameSession
{
    const string OCCUPATION = "SceneController/m_pOccupationSelectPanel";
    const string CITIZENS = "SceneController/m_pOccupationCitizenListPanel";
    const string PVP = "PvPController";

    static LobbyScene_Controller Lobby() { return GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>(); }

    /// <summary>The lobby with the map that opens invasions unlocked, as its unlock would leave it.</summary>
    static void ToLobbyWithInvasions()
    {
        ToLobby();
        MapManager.GetInst().GetMapData(int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"))).m_isLock = false;
    }

    [Fact]
    public void TheMapShowsEachTileByTheActiveOccupationAndALockedTilePreviewsItsRewards()
    {
        ToLobbyWithInvasions();
        Shell.Execute("call LobbyScene_Controller.OpenOccupationPanelBtn");
        string screen = Show(OCCUPATION);
        Assert.Contains(OCCUPATION + "/m_pOccupationMap/GameObject  sprite invasion_map_open", screen);
        Assert.Contains(OCCUPATION + "/m_pOccupationMap/GameObject#2  sprite invasion_map_lock", screen);
        Assert.Contains(OCCUPATION + "/m_pOccupationMap/GameObject#3  sprite invasion_maph_lock ", screen);

        Shell.Execute("tap " + OCCUPATION + "/m_pOccupationMap/GameObject#2");
        screen = Show("SceneController/m_pOccupationRewardBack");
        Assert.Contains("Rewards/Reward/Name  label \"X 300\"", screen);
        Assert.Contains("Rewards/Reward/Sprite  sprite lobby_icon_gold", screen);
        Assert.DoesNotContain("Rewards/Reward#3", screen);

        Shell.Execute("call LobbyScene_Controller.OccupationRewardClose");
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
        Assert.Equal(1f, Shell.Find(card + "/Hp/Slider").GetComponent<UISlider>().value);
        Assert.Contains(CITIZENS + "/m_pMyGroupInfo/Count  label \"0/5\"", screen);

        Shell.Execute("call LobbyScene_OccuaptionCitizenPanel.SetSortType Rp");
        Assert.Contains(CITIZENS + "/SortType  label \"INVASION_CITIZEN_SORT_RP\"", Show(CITIZENS));

        // The card shows the citizen's info; back from it, the citizen is in the group.
        Shell.Execute("tap " + card);
        Assert.Same(citizen, Lobby().m_pSelectCharacter);
        Shell.Execute("call LobbyScene_CitizenInfoPanel.ClosePanel");
        screen = Show(CITIZENS);
        Assert.Contains(CITIZENS + "/m_pMyGroupInfo/Count  label \"1/5\"", screen);
        Assert.Contains(CITIZENS + "/m_pMyGroupInfo/Ap  label \"AP " + CharacterManager.GetInst().GetCharacterAp(citizen) + "\"", screen);

        Shell.Execute("call LobbyScene_OccuaptionCitizenPanel.StartBtn");
        Shell.Execute("frames 60");
        Assert.Equal("InvasionScene", Shell.Execute("scene").Trim());
    }

    [Fact]
    public void APvPBattleFindsAnEnemyPlaysOutInItsShelterReportsItsEndAndTheSameSeedGivesTheSameOutcome()
    {
        // Another player to be matched with.
        using (HttpClient http = new HttpClient())
            http.PostAsync(m_pServer.Url + "/regist", new StringContent("{\"channel\":[0,\"rival\"],\"name\":\"Rival\"}", Encoding.UTF8)).Result.EnsureSuccessStatusCode();
        ToLobby();

        Shell.Execute("call LobbyScene_WebRequest.GetPvPRank");
        Shell.Execute("frames 2");
        string screen = Show(PVP);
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
        Assert.Equal(SceneTransManager.ViewPoint.eAttackerView, SceneTransManager.GetInst().GetLobbyViewPoint());
        LobbyScene_CharacterUnit striker = Lobby().m_lCharacterUnitList.Single(u => u.m_pCharacterOwn.m_isBattleEnb);
        Assert.Equal(PlayerManager.GetInst().m_lCharacterList[0].m_iId, striker.m_pCharacterOwn.m_iId);

        Shell.Execute("wait 120");
        string result = Show(PVP + "/m_pPvPResultPanel");
        Assert.Contains("/Result  label \"" + (PvPManager.GetInst().m_isWin ? "PVP_WIN" : "PVP_LOSE") + "\"", result);
        Assert.Contains("/Bp  label \"BP " + (PvPManager.GetInst().m_isWin ? 10 : 0) + "\"", result);
        int gateHp = SceneTransManager.GetInst().GetGateHp();
        int hp = striker.m_pCharacterOwn.m_iHp, rp = striker.m_pCharacterOwn.m_iRp;
        bool isWin = PvPManager.GetInst().m_isWin;

        // The replay of the same seed, strikers and shelter ends the same way.
        string report = "{\"randomSeed\":" + PvPManager.GetInst().GetSeed() + ",\"striker\":" + PvPManager.GetInst().m_pMyStrikers
            + ",\"enemy\":" + PvPManager.GetInst().m_pEnemyData + "}";
        Lobby().m_pLobbyPvP.PvPReplayByPostMsg((JsonObjectCollection)new JsonTextParser().Parse(report));
        Shell.Execute("wait 122");
        Assert.Equal(SceneTransManager.ViewPoint.eDefenderView, SceneTransManager.GetInst().GetLobbyViewPoint());
        CharacterManager.CharacterOwn replayed = Assert.Single(PvPManager.GetInst().m_lBattleUnitList);
        Assert.Equal(isWin, PvPManager.GetInst().m_isWin);
        Assert.Equal(gateHp, SceneTransManager.GetInst().GetGateHp());
        Assert.Equal(hp, replayed.m_iHp);
        Assert.Equal(rp, replayed.m_iRp);
    }
}
