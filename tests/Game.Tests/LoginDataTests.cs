/*
 * Checks that parsing a login answer fills the player and each manager. Tables resets the player,
 * PlayerPrefs and the managers, then loads small tables in which every floor, map and recipe
 * starts locked, so anything found unlocked or marked afterwards came from the answer. The test
 * builds the answer as JSON text, parses it with ChemiJson, hands the result to ParseLoginData,
 * and then follows each field to where it lands.
 */
using System.Collections.Generic;
using ChemiJson;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The login answer, as WebServer parses it, put into the managers.</summary>
public class LoginDataTests
{
    /// <summary>
    /// The fields the asserts follow are gold 1500, ruby 20 plus pay_ruby 5, fuel 40,
    /// lastRefreshMissionTs 300, prepareBuffCntPerId giving buff 2 a count of 5, and channelRefId.
    /// </summary>
    const string User = "{\"srl\":\"17\",\"channelType\":0,\"channelRefId\":\"guest-1\",\"lastProductTs\":100,\"lastDesireTs\":200,"
        + "\"productCnt\":3,\"isSkipAdMovie\":false,\"isSkipAdForward\":true,\"lastRefreshMissionTs\":300,\"inventoryLevel\":2,"
        + "\"name\":\"Ann\",\"gold\":1500,\"ruby\":20,\"pay_ruby\":5,\"fuel\":40,\"lobbyAdCnt\":1,\"lastLobbyAdTs\":0,"
        + "\"isMatchAllow\":true,\"pvpWinCnt\":2,\"pvpLoseCnt\":1,\"bp\":1000,\"expireProtectTs\":0,\"missionClearCnt\":4,"
        + "\"shelterUpgradeCnt\":6,\"tutorialProcType\":1,\"lastProcDailyRewardDay\":3,\"countryCode\":null,\"id\":\"\",\"pw\":\"\","
        + "\"prepareBuffCntPerId\":{\"2\":5},\"lastLobbyRandomAdTs\":0}";

    /// <summary>
    /// Builds one character record. isInside together with shelterFloorId and shelterRoomSlot
    /// decides whether the parsed character is placed on a floor or waits outside.
    /// </summary>
    static string Character(int srl, bool isInside, int floorId, int slot)
    {
        return "{\"srl\":" + srl + ",\"name\":\"C" + srl + "\",\"grade\":2,\"rareType\":1,\"sexType\":1,\"skinColorId\":1,\"hairId\":1,"
            + "\"faceId\":1,\"jobId\":1,\"pollutionLevel\":0,\"hp\":50,\"rp\":20,\"exp\":0,\"con\":1,\"dex\":1,\"str\":1,\"luck\":1,"
            + "\"itemSuitId\":0,\"itemMaskId\":0,\"itemBotId\":0,\"namedId\":0,\"desireId\":0,\"desireCnt\":0,\"cureCnt\":0,"
            + "\"shelterRoomTaskStartTs\":0,\"itemRecipeId\":0,\"isInside\":" + (isInside ? "true" : "false") + ",\"isExplore\":false,"
            + "\"shelterFloorId\":" + floorId + ",\"shelterRoomSlot\":" + slot + "}";
    }

    static void Tables()
    {
        // The state is reset first, so that values from an earlier test do not leak into this
        // parse.
        Player.Reset();
        PlayerPrefs.DeleteAll();
        new GameObject("SceneController");
        PlayerManager.GetInst().Destroy();
        RoomManager.GetInst().Destroy();
        CharacterManager.GetInst().Destroy();
        MissionManager.GetInst().Destroy();
        MapManager.GetInst().Destroy();
        InventoryManager.GetInst().Destroy();
        ItemManager.GetInst().Destroy();
        MonsterManager.GetInst().Destroy();
        InvasionManager.GetInst().Destroy();
        MarketManager.GetInst().Destroy();
        BuffManager.GetInst().Destroy();

        // All three floors use room 1, whose level 1 has hp 100 and level 2 has hp 150; the gate
        // HP check further down is built on these two numbers.
        RoomManager rooms = RoomManager.GetInst();
        rooms.m_lRoomsData.Add(new RoomManager.RoomsData { m_iId = 1, m_iType = 1 });
        rooms.m_dRoomLevelData.Add(1, new List<RoomManager.RoomLevelData> { new RoomManager.RoomLevelData { m_iLevel = 1, m_iHp = 100 }, new RoomManager.RoomLevelData { m_iLevel = 2, m_iHp = 150 } });
        for (int id = 1; id <= 3; id++)
        {
            // Every floor starts locked with an empty slot map, so only floors named in the answer
            // should become open and only answer characters should fill slots.
            rooms.m_lRoomFloorData.Add(new RoomManager.RoomFloorData { m_iId = id, m_iNowFloor = id, m_iShelterRoomId = 1, m_iLevel = 1, m_isLock = true, m_dWorkSlotList = new Dictionary<int, CharacterManager.CharacterOwn>() });
        }
        MissionManager.GetInst().AddMission(new MissionManager.MissionData { m_iId = 11, m_eMissionType = MissionManager.MissionType.SellItem, m_iMissionRef = 5 });
        MapManager.GetInst().m_lMapDataList.Add(new MapManager.MapData { m_iId = 100, m_isLock = true });
        MapManager.GetInst().m_lMapDataList.Add(new MapManager.MapData { m_iId = 200, m_isLock = true });
        ItemManager.GetInst().m_lItemDataList.Add(new ItemManager.ItemData { m_iId = 40 });
        ItemManager.GetInst().m_lItemRecipeDataList.Add(new ItemManager.ItemRecipeData { m_iId = 8, m_isLock = true });
        MonsterManager.GetInst().m_lMonsterDataList.Add(new MonsterManager.MonsterData { m_iId = 70 });
        CharacterManager.GetInst().m_lCitizenNamedDataList.Add(new CharacterManager.CitizenNamedData { m_iId = 5 });
        InvasionManager.GetInst().m_lOccupationDataList.Add(new InvasionManager.OccupationData { m_iId = 1 });
        MarketManager.GetInst().m_lMarketSaleDataList.Add(new MarketManager.MarketSaleData { m_iId = 30 });
    }

    [Fact]
    public void TheLoginAnswerFillsThePlayerAndTheManagers()
    {
        Tables();
        // serverTime is sent in milliseconds and set to sixty seconds past the local clock, so the
        // stored server timestamp must come out near 60, with one second of slack each way.
        string answer = "{\"serverTime\":" + (SubUtill.DateTimeToSecondTime(System.DateTime.UtcNow) + 60) * 1000.0 + ",\"sessId\":\"s-1\",\"user\":" + User + ","
            + "\"shelterFloors\":[{\"shelterFloorId\":1,\"level\":2},{\"shelterFloorId\":2,\"level\":1}],"
            + "\"characters\":[" + Character(3, true, 1, 0) + "," + Character(4, false, 0, 0) + "],"
            + "\"missions\":[{\"missionId\":11}],\"maps\":[{\"mapId\":100,\"isClear\":true}],"
            + "\"items\":[{\"characterSrl\":0,\"itemId\":40,\"cnt\":2},{\"characterSrl\":3,\"itemId\":40,\"cnt\":1}],\"itemRecipeIds\":[8],"
            + "\"collections\":[{\"type\":1,\"refId\":40},{\"type\":2,\"refId\":70},{\"type\":3,\"refId\":5}],"
            + "\"occupations\":[{\"areaId\":1}],\"onceMarketSales\":[{\"marketSaleId\":30,\"cnt\":1,\"regTs\":500}]}";

        PlayerManager player = PlayerManager.GetInst();
        player.ParseLoginData((JsonObjectCollection)new JsonTextParser().Parse(answer), false);

        Assert.InRange(SubUtill.m_iServerTimeStamp, 59, 61);
        Assert.Equal("s-1", player.m_strSessionId);
        Assert.Equal("guest-1", PlayerPrefs.GetString("GuestLoginID"));
        Assert.Equal(1500, player.GetGold());
        // Ruby is expected to be the sum of ruby and pay_ruby: 20 + 5 = 25.
        Assert.Equal(25, player.GetRuby());
        Assert.Equal(40, player.GetFuel());
        Assert.Equal(300, MissionManager.GetInst().m_iLastFreeMissionChangeTs);
        Assert.Equal(5, BuffManager.GetInst().GetPrepareBuffData(2).m_iCount);

        Assert.False(RoomManager.GetInst().GetRoomFloorData(1).m_isLock);
        Assert.Equal(2, RoomManager.GetInst().GetRoomFloorData(1).m_iLevel);
        // Floor 3 is missing from shelterFloors, so it stays locked.
        Assert.True(RoomManager.GetInst().GetRoomFloorData(3).m_isLock);
        // Gate HP sums each open floor's hp at its level: floor 1 at level 2 gives 150 and floor 2
        // at level 1 gives 100, which makes 250.
        Assert.Equal(250, player.m_iGateHP);

        // Only character 3 has isInside true, so it alone joins the character list and fills floor
        // 1's slot 0, while character 4 goes to the wait list.
        CharacterManager.CharacterOwn inside = Assert.Single(player.m_lCharacterList);
        Assert.Equal(3, inside.m_iId);
        Assert.Same(inside, RoomManager.GetInst().GetRoomFloorData(1).m_dWorkSlotList[0]);
        Assert.Equal(4, Assert.Single(player.m_lWaitCharacterList).m_iId);
        // Items are split by characterSrl: the record with srl 3 goes to that character (count 1)
        // and the record with srl 0 goes to the inventory (count 2).
        Assert.Equal(1, Assert.Single(inside.m_lHaveItem).m_iCount);

        Assert.Equal(11, Assert.Single(player.m_pMissionList).m_iId);
        Assert.False(MapManager.GetInst().GetMapData(100).m_isLock);
        Assert.True(MapManager.GetInst().GetMapData(100).m_isClear);
        // Map 200 is not in the answer, so it stays locked, while map 100 is both unlocked and
        // marked clear.
        Assert.True(MapManager.GetInst().GetMapData(200).m_isLock);
        Assert.Equal(2, Assert.Single(InventoryManager.GetInst().m_lItemInventory).m_iCount);
        Assert.False(ItemManager.GetInst().GetItemRecipeData(8).m_isLock);
        // The collection types route by number: type 1 marks item 40, type 2 marks monster 70 and
        // type 3 marks named citizen 5.
        Assert.True(ItemManager.GetInst().GetItemData(40).m_isCollect);
        Assert.True(MonsterManager.GetInst().GetMonsterData(70).m_isKill);
        Assert.True(CharacterManager.GetInst().GetCitizenNamedData(5).m_isCollect);
        Assert.True(InvasionManager.GetInst().GetOccupationData(1).m_isClear);
        // The once-only sale takes its bought count from cnt and its refresh time from regTs.
        Assert.Equal(1, MarketManager.GetInst().GetMarketSaleData(30).m_iNowBuyCnt);
        Assert.Equal(500, MarketManager.GetInst().GetMarketSaleData(30).m_iRefreshTs);
    }
}
