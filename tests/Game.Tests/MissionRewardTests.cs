/*
 * Checks the mission and reward managers without a scene. Answer wraps JSON in the object shape
 * the server answers with, and Login resets the singletons, adds a five-row mission table and
 * opens the chosen missions from such an answer. Held reads the player's copy of a mission, which
 * is where progress is counted. Progress is reported through IncreaseActiveMissionData or
 * SetActiveMissionData with a map id, and the checked-progress and checked-complete queries show
 * what is reported next. Rewards resets the managers a reward answer touches before
 * ParseRewardData runs.
 */
using ChemiJson;
using StandIn;
using UnityEngine;
using Xunit;
using Type = MissionManager.MissionType;

/// <summary>Mission progress, completion and open conditions, and the rewards of a server answer.</summary>
public class MissionRewardTests
{
    /// <summary>
    /// For example, field "missions" and json "[1]" parse {"missions":[1]} and return the array
    /// under that field.
    /// </summary>
    static JsonArrayCollection Answer(string field, string json)
    {
        return (JsonArrayCollection)((JsonObjectCollection)new JsonTextParser().Parse("{\"" + field + "\":" + json + "}"))[field];
    }

    /// <summary>
    /// questId binds a mission to one map, where 0 means any map; goal is the count that completes
    /// it.
    /// </summary>
    static MissionManager.MissionData Row(int id, Type type, int refId, int questId, int goal, bool isLobby)
    {
        return new MissionManager.MissionData { m_iId = id, m_eMissionType = type, m_iMissionRefId = refId, m_iQuestId = questId, m_iMissionRef = goal, m_isLobbyMission = isLobby };
    }

    /// <summary>The mission table, and a login whose answer opens the missions listed.</summary>
    static MissionManager Login(string openIds, bool keepPrefs = false)
    {
        // keepPrefs leaves saved progress in place, so a second Login acts like the next login on
        // the same device.
        Player.Reset();
        if (!keepPrefs) PlayerPrefs.DeleteAll();
        PlayerManager.GetInst().Destroy();
        MissionManager.GetInst().Destroy();
        MissionManager missions = MissionManager.GetInst();
        missions.AddMission(Row(1, Type.SellItem, 0, 0, 5, true));
        missions.AddMission(Row(2, Type.AccDistance, 0, 100, 3, false));
        missions.AddMission(Row(3, Type.AccDistance, 0, 0, 10, false));
        missions.AddMission(Row(4, Type.SpecificStructure, 7, 0, 1, true));
        missions.AddMission(Row(5, Type.BestDistance, 0, 100, 100, false));
        // For example, "1,2" becomes [{"missionId":1},{"missionId":2}].
        missions.ParseMissionData(Answer("missions", "[" + string.Join(",", System.Array.ConvertAll(openIds.Split(','), id => "{\"missionId\":" + id + "}")) + "]"));
        return missions;
    }

    static MissionManager.MissionData Held(int id)
    {
        // Null when the mission was not opened.
        return PlayerManager.GetInst().m_pMissionList.Find(m => m.m_iId == id);
    }

    /// <summary>
    /// With no missions held, Update and both checks must answer null, not throw.
    /// </summary>
    [Fact]
    public void WithNothingToReportTheFrameChecksAnswerNull()
    {
        MissionManager.GetInst().Destroy();
        PlayerManager.GetInst().Destroy();
        MissionManager.GetInst().Update(1f / 60f);
        Assert.Null(MissionManager.GetInst().GetCheckedMissionComplete());
        Assert.Null(MissionManager.GetInst().GetCheckedMissionProgress());
    }

    [Fact]
    public void ProgressCountsOnTheMatchingMissionsUpToTheGoalAndReportsCompletionOnce()
    {
        // Traced: mission 1 gets 3 + 4 = 7, capped at its goal 5. Mission 2 ignores a count on map
        // 200. Mission 3 takes it. Mission 4 wants room 7, not 8.
        MissionManager missions = Login("1,2,3,4");

        missions.IncreaseActiveMissionData(Type.SellItem, 0, 3, 0);
        missions.IncreaseActiveMissionData(Type.SellItem, 0, 4, 0);
        missions.IncreaseActiveMissionData(Type.AccDistance, 0, 1, 200);
        missions.IncreaseActiveMissionData(Type.SpecificStructure, 8, 1, 0);

        Assert.Equal(5, Held(1).m_iProgress);
        Assert.Equal(0, Held(2).m_iProgress); // bound to map 100
        Assert.Equal(1, Held(3).m_iProgress); // on no map: counts anywhere
        Assert.Equal(0, Held(4).m_iProgress); // another room
        Assert.Equal("5/5", missions.GetMissionProgressText(Held(1)));
        // The mission text fills #1 with the goal and #2 with the room's name, giving "Lab x1".
        LanguageManager.GetInst().Destroy();
        LanguageManager.GetInst().m_dKorean.Add("MISSION_9", "-");
        LanguageManager.GetInst().m_dJapanese.Add("MISSION_9", "#2 x#1");
        LanguageManager.GetInst().m_dKorean.Add("SHELTER_ROOM_NAME_7", "-");
        LanguageManager.GetInst().m_dJapanese.Add("SHELTER_ROOM_NAME_7", "Lab");
        Assert.Equal("Lab x1", missions.GetMissionText(Held(4)));

        // the exploration's missions are reported to the play scene, the lobby's are not
        Assert.Same(Held(3), missions.GetCheckedMissionProgress());
        // A mission flagged as reported is no longer offered.
        Held(3).m_bCheckedProg = true;
        Assert.Null(missions.GetCheckedMissionProgress());

        // Mission 1 is the one completed, and it is a lobby mission, so it is still reported as a
        // completion.
        Assert.Same(Held(1), missions.GetCheckedMissionComplete());
        Held(1).m_bCheckedComp = true;
        // With its flags set, Update empties both report lists.
        missions.Update(1f / 60f);
        Assert.Empty(missions.m_pMissionCompleteList);
        Assert.Empty(missions.m_pMissionProgressList);
        // More progress on a completed mission must not report it again.
        missions.IncreaseActiveMissionData(Type.SellItem, 0, 1, 0);
        Assert.Null(missions.GetCheckedMissionComplete());
    }

    [Fact]
    public void ABestRecordOnlyRaisesProgress()
    {
        // SetActiveMissionData keeps the highest value: 40, then 25, leaves 40; 130 is capped at
        // the goal 100 and completes the mission.
        MissionManager missions = Login("5");

        missions.SetActiveMissionData(Type.BestDistance, 40, 0, 100);
        missions.SetActiveMissionData(Type.BestDistance, 25, 0, 100);

        Assert.Equal(40, Held(5).m_iProgress);
        missions.SetActiveMissionData(Type.BestDistance, 130, 0, 100);
        Assert.Equal(100, Held(5).m_iProgress);
        Assert.Same(Held(5), missions.GetCheckedMissionComplete());
    }

    [Fact]
    public void LobbyProgressIsKeptAtOnceAndAnExplorationsOnlyAfterItEnds()
    {
        // Mission 1 (lobby) gets 2, and mission 2 (exploration, map 100) gets 1.
        MissionManager missions = Login("1,2");
        missions.IncreaseActiveMissionData(Type.SellItem, 0, 2, 0);
        missions.IncreaseActiveMissionData(Type.AccDistance, 0, 1, 100);

        // At the next login mission 1 has kept its 2, while mission 2's count, never saved, is
        // lost.
        Login("1,2", true);
        Assert.Equal(2, Held(1).m_iProgress);
        Assert.Equal(0, Held(2).m_iProgress);

        MissionManager.GetInst().IncreaseActiveMissionData(Type.AccDistance, 0, 1, 100);
        // Saving after the exploration makes mission 2's new count last. Mission 3 was not held,
        // so it starts at 0.
        MissionManager.GetInst().SaveMissionProgressAfterExplore();
        Login("2,3", true);
        Assert.Equal(1, Held(2).m_iProgress);
        Assert.Equal(0, Held(3).m_iProgress);
    }

    [Fact]
    public void OpenConditionsReadFloorsUpgradesClearedMissionsAndMaps()
    {
        // Room 7 sits on unlocked floor 1 and room 8 on locked floor 2; map 100 is open and 200 is
        // locked; there are 2 upgrades and 4 missions cleared.
        RoomManager.GetInst().Destroy();
        MapManager.GetInst().Destroy();
        PlayerManager.GetInst().Destroy();
        RoomManager.GetInst().m_lRoomFloorData.Add(new RoomManager.RoomFloorData { m_iId = 1, m_iShelterRoomId = 7 });
        RoomManager.GetInst().m_lRoomFloorData.Add(new RoomManager.RoomFloorData { m_iId = 2, m_iShelterRoomId = 8, m_isLock = true });
        MapManager.GetInst().m_lMapDataList.Add(new MapManager.MapData { m_iId = 100 });
        MapManager.GetInst().m_lMapDataList.Add(new MapManager.MapData { m_iId = 200, m_isLock = true });
        PlayerManager.GetInst().m_iShelterUpgradeCnt = 2;
        PlayerManager.GetInst().m_iMissionClearCnt = 4;
        MissionManager missions = MissionManager.GetInst();

        Assert.True(missions.CheckOpenTypeCondition(MissionManager.MissionOpenType.FloorUnlock, 7, 1));
        Assert.False(missions.CheckOpenTypeCondition(MissionManager.MissionOpenType.FloorUnlock, 8, 1));
        // Floor 2 is locked, so its condition fails.
        Assert.False(missions.CheckOpenTypeCondition(MissionManager.MissionOpenType.FloorUnlock, 0, 2));
        Assert.True(missions.CheckOpenTypeCondition(MissionManager.MissionOpenType.ShelterUpgrade, 0, 2));
        // 4 clears do not meet a condition of 5.
        Assert.False(missions.CheckOpenTypeCondition(MissionManager.MissionOpenType.MissionClear, 0, 5));
        Assert.True(missions.CheckOpenTypeCondition(MissionManager.MissionOpenType.MapOpen, 100, 0));
        Assert.False(missions.CheckOpenTypeCondition(MissionManager.MissionOpenType.MapOpen, 200, 0));
    }

    [Fact]
    public void TheNextMissionComesFromAnOpenGroupAndIsNotOneHeld()
    {
        MissionManager missions = Login("1");
        // One clear meets the first group's condition of 0 but not the second's of 5, so only ids
        // 1 and 2 can be picked, and 1 is already held.
        PlayerManager.GetInst().m_iMissionClearCnt = 1;
        missions.AddMisisonOpenCondition(new MissionManager.MissionOpenCondition { m_eOpenType = MissionManager.MissionOpenType.MissionClear, m_iOpenRef2 = 0, m_aMissionIds = new[] { 1, 2 } });
        missions.AddMisisonOpenCondition(new MissionManager.MissionOpenCondition { m_eOpenType = MissionManager.MissionOpenType.MissionClear, m_iOpenRef2 = 5, m_aMissionIds = new[] { 3, 4 } });

        // Twenty picks make it likely that a random choice that could give 1 would show itself.
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal(2, missions.PickNextMission(1).m_iId);
        }
    }

    [Fact]
    public void AFreeChangeComesADayAfterTheLastOne()
    {
        MissionManager missions = Login("1");
        // A zero offset makes server time plain local time, so the test can set the last change
        // relative to it.
        SubUtill.m_iServerTimeStamp = 0;
        // Exactly 24 hours ago counts as a new free change; 60 seconds ago does not.
        missions.m_iLastFreeMissionChangeTs = SubUtill.GetServerTime() - 24 * 60 * 60;
        Assert.True(missions.IsFreeChangeMission());
        missions.m_iLastFreeMissionChangeTs = SubUtill.GetServerTime() - 60;
        Assert.False(missions.IsFreeChangeMission());
    }

    static RewardManager Rewards()
    {
        Player.Reset();
        // An object named SceneController exists, as in a running scene, before rewards are
        // parsed.
        new GameObject("SceneController");
        PlayerManager.GetInst().Destroy();
        InventoryManager.GetInst().Destroy();
        ItemManager.GetInst().Destroy();
        BuffManager.GetInst().Destroy();
        RewardManager.GetInst().Destroy();
        return RewardManager.GetInst();
    }

    [Fact]
    public void RewardsAreQueuedForTheRevealAndWhatItDoesNotCreditLandsAtOnce()
    {
        RewardManager rewards = Rewards();
        // The buff starts at 1 and item 40 has a table row, so the answer's buff and item rewards
        // have something to credit.
        BuffManager.GetInst().m_lPrepareBuffDataList.Add(new BuffManager.PrepareBuff { m_iId = 2, m_iCount = 1 });
        ItemManager.GetInst().m_lItemDataList.Add(new ItemManager.ItemData { m_iId = 40 });
        SubUtill.m_iServerTimeStamp = 0;

        // The answer mixes seven rewards; the assertions below read each one's effect by position
        // or by the manager it changes.
        rewards.ParseRewardData(Answer("rewards", "[{\"type\":1,\"refId\":0,\"ref\":100},{\"type\":2,\"refId\":0,\"ref\":5},"
            + "{\"type\":12,\"refId\":0,\"ref\":30},{\"type\":7,\"refId\":40,\"ref\":2},{\"type\":3,\"refId\":2,\"ref\":3},"
            + "{\"type\":11,\"refId\":1,\"ref\":1},{\"type\":11,\"refId\":3,\"ref\":600}]"));

        // All seven stay queued in answer order for the reveal, each with its ref kept as a
        // string.
        Assert.Equal(7, rewards.m_lParseRewardDataList.Count);
        Assert.Equal(RewardManager.Type.Gold, rewards.m_lParseRewardDataList[0].m_eType);
        Assert.Equal("100", rewards.m_lParseRewardDataList[0].m_strRef);
        Assert.Equal(40, rewards.m_lParseRewardDataList[3].m_iRefId);
        // gold and ruby are credited by LobbyScene_RewardResultPanel as it reveals them
        Assert.Equal(0, PlayerManager.GetInst().GetGold());
        Assert.Equal(0, PlayerManager.GetInst().GetRuby());
        // Fuel, the item, the buff, both ad flags and the protection time are credited at once,
        // unlike gold and ruby.
        Assert.Equal(30, PlayerManager.GetInst().GetFuel());
        ItemManager.Item item = Assert.Single(InventoryManager.GetInst().m_lItemInventory);
        Assert.Equal(40, item.m_iId);
        Assert.Equal(2, item.m_iCount);
        Assert.True(ItemManager.GetInst().GetItemData(40).m_isCollect);
        // 1 held + 3 rewarded = 4.
        Assert.Equal(4, BuffManager.GetInst().GetPrepareBuffData(2).m_iCount);
        Assert.True(PlayerManager.GetInst().m_isSkipAdFront);
        Assert.False(PlayerManager.GetInst().m_isSkipAdVideo);
        // Protection lasts 600 seconds from now; the range allows for the clock ticking over by
        // one second during the test.
        Assert.InRange(PlayerManager.GetInst().m_iProtectTime - SubUtill.GetServerTime(), 599, 600);
    }

    [Fact]
    public void ACharacterRewardWaitsOutsideAndKeepsItsObjectForTheReveal()
    {
        RewardManager rewards = Rewards();
        // One full character record, as the server sends it inside a reward.
        string character = "{\"srl\":9,\"name\":\"Bo\",\"grade\":1,\"rareType\":2,\"sexType\":1,\"skinColorId\":1,\"hairId\":1,\"faceId\":1,"
            + "\"jobId\":1,\"pollutionLevel\":2,\"hp\":10,\"rp\":5,\"exp\":0,\"con\":1,\"dex\":1,\"str\":1,\"luck\":1,\"itemSuitId\":0,"
            + "\"itemMaskId\":0,\"itemBotId\":0,\"namedId\":0,\"desireId\":0,\"desireCnt\":0,\"cureCnt\":0}";

        rewards.ParseRewardData(Answer("rewards", "[{\"type\":6,\"refId\":0,\"ref\":" + character + "}]"));

        // The character waits in the waiting list, not yet among the player's own.
        Assert.Equal(9, Assert.Single(PlayerManager.GetInst().m_lWaitCharacterList).m_iId);
        JsonObjectCollection shown = (JsonObjectCollection)new JsonTextParser().Parse(Assert.Single(rewards.m_lParseRewardDataList).m_strRef);
        // The queued ref keeps the whole JSON object, so the reveal can build the character again
        // from it.
        Assert.Equal("Bo", CharacterManager.GetInst().CreateCharacterOwn(shown).m_pData.m_strName);
    }

    [Fact]
    public void APackageListsItsRewardsInTableOrder()
    {
        RewardManager rewards = Rewards();
        RewardManager.RewardData gold = new RewardManager.RewardData { m_eType = RewardManager.Type.Gold, m_strRef = "500" };
        RewardManager.RewardData item = new RewardManager.RewardData { m_eType = RewardManager.Type.Item, m_iRefId = 40, m_strRef = "1" };
        rewards.m_dPackageRewardDataList.Add(7, new System.Collections.Generic.List<RewardManager.RewardData> { gold, item });

        // The list comes back in the order it was stored; an unknown package answers null.
        Assert.Equal(new[] { gold, item }, rewards.GetRewardPackgeComponent(7));
        Assert.Null(rewards.GetRewardPackgeComponent(9));
    }
}
