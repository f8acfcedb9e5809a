/*
 * Loads the shipped CSV tables the same way the game does, then checks that the managers hold the
 * rows the game needs. It also checks that every id a row refers to resolves in the manager that
 * owns it. Each test calls Load first, which resets the player and destroys every manager
 * singleton before reading the tables again. That keeps one test's data from leaking into the
 * next. Most checks go through each manager's public getters and assert that they return non-null.
 * Many tables store rows of {id, rate, ...}, and the Column helper pulls out just the ids.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The shipped tables, loaded as the game loads them, fill the managers with ids that meet.</summary>
public class TableTests
{
    /// <summary>
    /// Every singleton is destroyed before the CSV resources are assigned and read. CsvFileRead
    /// then fills the fresh managers, so its results depend only on the shipped tables.
    /// </summary>
    static void Load()
    {
        Player.Reset();
        CsvManager.GetInst().Destroy(); LanguageManager.GetInst().Destroy(); GlobalManager.GetInst().Destroy();
        MapManager.GetInst().Destroy(); StageManager.GetInst().Destroy(); MonsterManager.GetInst().Destroy();
        RoomManager.GetInst().Destroy(); ItemManager.GetInst().Destroy(); CharacterManager.GetInst().Destroy();
        BuffManager.GetInst().Destroy(); MissileManager.GetInst().Destroy(); MissionManager.GetInst().Destroy();
        InventoryManager.GetInst().Destroy(); RewardManager.GetInst().Destroy(); MarketManager.GetInst().Destroy();
        GuideManager.GetInst().Destroy(); InvasionManager.GetInst().Destroy();
        CsvManager.GetInst().m_pCsvs = Resources.LoadAll("Csv");
        CsvManager.GetInst().CsvFileRead();
    }

    /// <summary>
    /// Lazily yields one column of a two-dimensional table. For rows {{101,30},{102,70}}, column 0
    /// gives 101 then 102.
    /// </summary>
    static IEnumerable<int> Column(int[,] rows, int column)
    {
        for (int i = 0; i < rows.GetLength(0); i++) yield return rows[i, column];
    }

    [Fact]
    public void ItemsCoverEveryTypeAndGradeAndMeetTheirGradesRecipesAndEquipment()
    {
        Load();
        ItemManager items = ItemManager.GetInst();
        // Every ItemType enum value must have at least one item row. A new enum member therefore
        // needs table data, or this test fails.
        foreach (ItemManager.ItemType type in Enum.GetValues(typeof(ItemManager.ItemType)))
            Assert.Contains(items.m_lItemDataList, d => d.m_iType == (int)type);
        // Clothing must exist at the base grade 1 and at the Rare and Unique grades.
        foreach (int grade in new[] { 1, (int)ItemManager.Grade.Rare, (int)ItemManager.Grade.Unique })
            Assert.Contains(items.m_lItemDataList, d => d.m_iGrade == grade && d.m_iType == (int)ItemManager.ItemType.CLOTHING);
        // Each item's (type, grade, grade level) triple must resolve to a grade row, because price
        // data such as sell fuel is read from that row.
        Assert.All(items.m_lItemDataList, d => Assert.NotNull(items.GetItemGrade(d.m_iType, d.m_iGrade, d.m_iGradeLevel)));
        Assert.True(items.GetItemGrade(1, 3, 1).m_iSellFuel > 0);
        // Recipes start locked, and the product, the recipe item and each needed item id in column
        // 0 of m_aNeedItems must all be real items.
        Assert.All(items.m_lItemRecipeDataList, r =>
        {
            Assert.True(r.m_isLock);
            Assert.NotNull(items.GetItemData(r.m_iProductItemId));
            Assert.NotNull(items.GetItemData(r.m_iRecipeIemId));
            Assert.All(Column(r.m_aNeedItems, 0), id => Assert.NotNull(items.GetItemData(id)));
        });
        // Clothing items need suit data and mask items need mask data, looked up by the same item
        // id.
        Assert.All(items.m_lItemDataList.Where(d => d.m_iType == (int)ItemManager.ItemType.CLOTHING), d => Assert.NotNull(items.GetSuitItemDataByItemId(d.m_iId)));
        Assert.All(items.m_lItemDataList.Where(d => d.m_iType == (int)ItemManager.ItemType.MASK), d => Assert.NotNull(items.GetMaskItemDataByItemId(d.m_iId)));
        // Each bot entry must point at an item of type PET and at a loaded missile, so
        // MissileManager must be filled by the same load.
        Assert.All(items.m_lItemBotDataList, b =>
        {
            Assert.Equal((int)ItemManager.ItemType.PET, items.GetItemData(b.m_iBotItemId).m_iType);
            Assert.NotNull(MissileManager.GetInst().GetMissileData(b.m_iMissileId));
        });
        Assert.Contains(items.m_lItemSuitDataList, s => !s.m_isSexSharing);
    }

    [Fact]
    public void FloorsHoldEveryRoomKindWithLevelsSlotsAndUnlockConditions()
    {
        Load();
        RoomManager rooms = RoomManager.GetInst();
        // Each room kind must appear through the shelter room of at least one floor.
        foreach (int type in new[] { RoomManager.ROOM_TYPE.BASIC, RoomManager.ROOM_TYPE.FACILITIES, RoomManager.ROOM_TYPE.SHELTER, RoomManager.ROOM_TYPE.BUNKER, RoomManager.ROOM_TYPE.WORKSHOP })
            Assert.Contains(rooms.m_lRoomFloorData, f => rooms.GetRoomData(f.m_iShelterRoomId).m_iType == type);
        // Floors must be numbered 1, 2, 3 and so on, in the same order as the list, with no gaps.
        Assert.Equal(Enumerable.Range(1, rooms.m_lRoomFloorData.Count), rooms.m_lRoomFloorData.Select(f => f.m_iNowFloor));
        Assert.Equal(rooms.m_lRoomFloorData.Count, TutorialManager.Instance.m_lTutoRoomFloorData.Count);
        foreach (RoomManager.RoomFloorData floor in rooms.m_lRoomFloorData)
        {
            // Every floor starts locked after a load, and its current level must resolve.
            Assert.True(floor.m_isLock);
            Assert.NotNull(rooms.GetRoomNowLevelData(floor));
            // The maximum level must equal the number of level rows, so levels are expected to run
            // without gaps.
            Assert.Equal(rooms.GetRoomLevelData(floor.m_iShelterRoomId).Count, rooms.GetRoomMaxLevel(floor.m_iShelterRoomId));
            // Each slot used at the top level must have slot data whose position holds exactly two
            // values.
            Assert.All(rooms.GetRoomLastLevelData(floor.m_iShelterRoomId).m_aSlot,
                slot => Assert.Contains(rooms.GetRoomSlotData(floor.m_iShelterRoomId), s => s.m_iSlot == slot && s.m_aPosition.Length == 2));
            Assert.All(floor.m_aUnlockConditionId, id => Assert.NotNull(rooms.GetFloorUnlockCondition(id)));
        }
        Assert.Contains(rooms.m_lFloorUnlockConditionData, c => c.m_iType == 2 && ItemManager.GetInst().GetItemData(c.m_iRefId) != null);
        Assert.Equal(300, rooms.GetRoomLastLevelData(1).m_iHp);
        Assert.Equal(30, rooms.GetCreateGoldTime(0));
    }

    [Fact]
    public void CitizenAndMutantGenerationMeetsLooksItemsLevelsAndAbilities()
    {
        Load();
        CharacterManager chars = CharacterManager.GetInst();
        ItemManager items = ItemManager.GetInst();
        // The registration gacha id is read from the global constants as text and parsed. A
        // non-numeric value would throw here.
        CharacterManager.CitizenGachaData regist = chars.GetCitizenGachaData(int.Parse(GlobalManager.GetInst().GetConstValue("REGIST_CITIZEN_GEN_ID")));
        Assert.All(chars.m_lCitizenGachaDataList, g =>
        {
            Assert.All(Column(g.m_aDefaultGenIds, 0), id => Assert.NotNull(chars.GetDefaultGenData(id)));
            Assert.All(Column(g.m_aCitizenGenIds, 0), id => Assert.NotNull(chars.GetCitizenGenData(id)));
        });
        Assert.NotNull(regist);
        int max = int.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX"));
        // The ability tables must cover every value from 0 up to ABILITY_CON_MAX inclusive. A max
        // of 10 needs 11 rows in each of the four tables.
        Assert.All(Enumerable.Range(0, max + 1), v =>
        {
            Assert.NotNull(chars.GetConData(v));
            Assert.NotNull(chars.GetDexData(v));
            Assert.NotNull(chars.GetStrData(v));
            Assert.NotNull(chars.GetLuckData(v));
        });
        Assert.All(chars.m_lCitizenGenDataList, g =>
        {
            Assert.Equal(2, g.m_aConPotentialRange.Length);
            Assert.All(g.m_aSuitId.Concat(g.m_aMaskId).Concat(g.m_aBotId), id => Assert.NotNull(items.GetItemData(id)));
            Assert.True(g.m_aConPotentialRange[1] + 2 <= max); // a suit and a mask add at most 1 each
        });
        Assert.All(chars.m_lCitizenNamedDataList, n =>
        {
            Assert.NotNull(chars.GetHairData(n.m_iHairId));
            Assert.NotNull(chars.GetFaceData(n.m_iFaceId));
            Assert.NotNull(items.GetSuitItemDataByItemId(n.m_iSuitItemId));
            Assert.All(n.m_aBuffIds, id => Assert.NotNull(BuffManager.GetInst().GetBuffData(id)));
        });
        foreach (int sex in new[] { 1, 2 })
        {
            Assert.Contains(chars.m_lHairDataList, h => h.m_iSexType == sex);
            Assert.Contains(chars.m_lFaceDataList, f => f.m_iSexType == sex);
        }
        Assert.Equal("Ann", chars.m_lFirstNameList[0]);
        Assert.Equal("Kim", chars.m_lLastNameList[0]);
        // Each starting pollution level of a mutation gene needs a cure row, and the citizen gene
        // ids on that pollution level must all resolve.
        Assert.All(chars.m_lMutationGenDataList, g => Assert.All(Column(g.m_aStartPollutionLevel, 0), level =>
        {
            Assert.NotNull(chars.GetMutationCureData(level));
            Assert.All(chars.GetPollutionLevelData(level).m_aCitizenGenIds, id => Assert.NotNull(chars.GetCitizenGenData(id)));
        }));
        List<CharacterManager.CitizenLevelData> levels = chars.m_lCitizenLevelDataList;
        // Level rows must be numbered consecutively from 1, with strictly rising exp. For example,
        // levels[1] must be level 2 and need more exp than levels[0].
        Assert.All(Enumerable.Range(1, levels.Count - 1), i => Assert.True(levels[i].m_iNextExp > levels[i - 1].m_iNextExp && levels[i].m_iLevel == i + 1));
        Assert.Contains(chars.m_lHappinessDesire, d => d.m_eDesireType == CharacterManager.DesireType.eLevelUp);
        Assert.Contains(chars.m_lHappinessDesire, d => d.m_eDesireType == CharacterManager.DesireType.eExploreTime);
        Assert.Equal(20, chars.m_lHappinessCreate.Last().m_iGold);
    }

    [Fact]
    public void MapsChainFromTheFirstMapThroughStagesToMonstersBoxesAndBuffs()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a device whose decimal separator is a comma
        Load();
        MapManager maps = MapManager.GetInst();
        Assert.True(maps.m_lMapDataList.Count >= 2);
        Assert.Equal(maps.m_lMapDataList.Count, TutorialManager.Instance.m_lTutoMapData.Count);
        // Follows the map chain from map 100 through m_iNextId until a lookup returns null, and
        // requires every map on the way to have stages.
        for (MapManager.MapData map = maps.GetMapData(100); map != null; map = maps.GetMapData(map.m_iNextId))
            Assert.NotEmpty(map.m_aStageData);
        Assert.NotNull(maps.GetMapData(int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"))));
        foreach (MapManager.MapData map in maps.m_lMapDataList)
        {
            Assert.All(map.m_aUnlockCondition, id => Assert.NotNull(maps.GetUnlockConditionData(id)));
            Assert.All(Column(map.m_aFirstClearItemSetRate, 0), id => Assert.NotNull(ItemManager.GetInst().GetItemData(id)));
            // A boss id is only checked when the map's boss rate is nonzero.
            if (map.m_iBossRate != 0) Assert.NotNull(MonsterManager.GetInst().GetMonsterData(map.m_iBossId));
            foreach (int stageId in map.m_aStageData)
            {
                StageManager.StageData stage = StageManager.GetInst().GetStageById(stageId);
                Assert.NotEmpty(maps.GetMapThemaData(stage.m_iThemaId).m_aItemBoxIds);
                // Monster set ids come from column 0 of the stage rates, and each set's own column
                // 0 holds monster ids. Both levels must resolve.
                Assert.All(Column(stage.m_aMonsterSetRate, 0), set => Assert.All(Column(MonsterManager.GetInst().GetMonsterSetData(set).m_aSet, 0),
                    id => Assert.NotNull(MonsterManager.GetInst().GetMonsterData(id))));
                Assert.All(Column(stage.m_aBoxItemSetRate, 0).Concat(Column(stage.m_aMonsterItemSetRate, 0)), id => Assert.NotNull(ItemManager.GetInst().GetItemData(id)));
                Assert.All(Column(stage.m_aBuffSetRate, 0).Concat(Column(stage.m_aBoxBuffSetRate, 0)), id =>
                    Assert.All(BuffManager.GetInst().GetBuffPackData(id).m_aBuffIds, b => Assert.NotNull(BuffManager.GetInst().GetBuffData(b))));
                Assert.All(Column(stage.m_aCitizenSetRate, 0), id => Assert.NotNull(CharacterManager.GetInst().GetCitizenGenData(id)));
                Assert.All(Column(stage.m_aCitizenDefault, 0).Concat(Column(stage.m_aMutationDefault, 0)), id => Assert.NotNull(CharacterManager.GetInst().GetDefaultGenData(id)));
                // Mutation set ids are matched by searching the gene list by id.
                Assert.All(Column(stage.m_aMutationSetRate, 0), id => Assert.Contains(CharacterManager.GetInst().m_lMutationGenDataList, g => g.m_iId == id));
                Assert.True(stage.m_iRevivalRuby > 0);
            }
        }
        Assert.All(MonsterManager.GetInst().m_lMonsterDataList.Where(m => m.m_iLongAttackMissileId != 0),
            m => Assert.NotNull(MissileManager.GetInst().GetMissileData(m.m_iLongAttackMissileId)));
        Assert.All(new[] { 1, 2, 3 }, id => Assert.NotNull(BuffManager.GetInst().GetBuffData(id)));
        // Under the comma-separated culture set above, these values must still read as 0.5 and
        // 1.5. A parse that followed the current culture would give other numbers or fail.
        Assert.Equal(0.5f, StageManager.GetInst().GetStageById(1001).m_fRubyRate);
        Assert.Equal(1.5f, StageManager.GetInst().GetStageById(1001).m_fBuffBoxOpenTime);
    }

    [Fact]
    public void MissionsOfSeveralTypesMeetTheirOpenConditionsMapsAndRooms()
    {
        Load();
        List<MissionManager.MissionData> missions = MissionManager.GetInst().m_lMissionDataList;
        // The missions must span at least ten distinct mission types.
        Assert.True(missions.Select(m => m.m_eMissionType).Distinct().Count() >= 10);
        Assert.All(new[] { 10000, 721, 722, 723, 724 }, id => Assert.NotNull(TutorialManager.Instance.GetMissionData(id)));
        // Default missions must exist both inside and outside the lobby.
        Assert.Contains(missions, m => m.m_isDefault && m.m_isLobbyMission);
        Assert.Contains(missions, m => m.m_isDefault && !m.m_isLobbyMission);
        Assert.All(missions.Where(m => m.m_iQuestId != 0), m => Assert.NotNull(MapManager.GetInst().GetMapData(m.m_iQuestId)));
        Assert.All(missions.Where(m => m.m_eMissionType == MissionManager.MissionType.SpecificStructure),
            m => Assert.NotNull(RoomManager.GetInst().GetRoomData(m.m_iMissionRefId)));
        Assert.NotEmpty(MissionManager.GetInst().m_pOpenCondiList);
        // Each open condition may only list mission ids that exist in the mission table.
        Assert.All(MissionManager.GetInst().m_pOpenCondiList, c =>
            Assert.All(c.m_aMissionIds, id => Assert.Contains(missions, m => m.m_iId == id)));
    }

    [Fact]
    public void RewardsMarketDailyAndPvPMeetTheirPackagesGachasAndItems()
    {
        Load();
        RewardManager rewards = RewardManager.GetInst();
        // Reward types are gathered from package rewards, daily rewards and market sales. Market
        // sales store the type as an int and are cast to the enum.
        List<RewardManager.Type> types = rewards.m_dPackageRewardDataList.Values.SelectMany(l => l).Select(r => r.m_eType)
            .Concat(rewards.m_lDailyRewardDataList.Select(d => d.m_eType))
            .Concat(MarketManager.GetInst().m_lMarketSaleDataList.Select(s => (RewardManager.Type)s.m_iRewardType)).ToList();
        // Every reward type except Character must be used by at least one of those sources.
        foreach (RewardManager.Type type in Enum.GetValues(typeof(RewardManager.Type)))
            if (type != RewardManager.Type.Character) Assert.Contains(type, types);
        // Returns whether refId resolves in the table that the type names. Types not listed here
        // always pass.
        Func<RewardManager.Type, int, bool> meets = (type, refId) =>
            type == RewardManager.Type.Package ? rewards.m_dPackageRewardDataList.ContainsKey(refId)
            : type == RewardManager.Type.Gacha ? rewards.m_lGachaDataList.Any(g => g.m_iId == refId)
            : type == RewardManager.Type.Item ? ItemManager.GetInst().GetItemData(refId) != null
            : type == RewardManager.Type.CitizenGacha ? CharacterManager.GetInst().GetCitizenGachaData(refId) != null
            : type == RewardManager.Type.MutationGacha ? CharacterManager.GetInst().m_lMutationGachaDataList.Any(g => g.m_iId == refId)
            : type == RewardManager.Type.NamedCitizenGacha ? CharacterManager.GetInst().m_lCitizenNamedGachaDataList.Any(g => g.m_iId == refId)
            : true;
        // A package reward's m_strRef must parse as a positive integer.
        Assert.All(rewards.m_dPackageRewardDataList.Values.SelectMany(l => l), r => Assert.True(meets(r.m_eType, r.m_iRefId) && int.Parse(r.m_strRef) > 0));
        Assert.All(rewards.m_lDailyRewardDataList, d => Assert.True(meets(d.m_eType, d.m_iRefId)));
        Assert.All(MarketManager.GetInst().m_lMarketSaleDataList, s => Assert.True(meets((RewardManager.Type)s.m_iRewardType, s.m_iRewardRefId)));
        // Daily rewards must cover days 1 to 7, in order.
        Assert.Equal(Enumerable.Range(1, 7), rewards.m_lDailyRewardDataList.Select(d => d.m_iDay));
        Assert.Contains(MarketManager.GetInst().m_lMarketSaleDataList, s => s.m_iBuyType == (int)MarketManager.BuyType.InApp && s.m_strInAppName != "");
        Assert.Contains(MarketManager.GetInst().m_lMarketSaleDataList, s => !s.m_isActive);
        Assert.Contains(rewards.m_lGachaDataList, g => g.m_iId == MapManager.GetInst().GetMapData(2).m_iBossClearGachaId);
        // Column 0 holds a reward type, checked with refId 0, so listed types pass only if id 0
        // resolves in their table. Type value 0 is rejected.
        Assert.All(rewards.m_lPvPRankRewardDataList, p => Assert.All(Column(p.m_aRewards, 0), t => Assert.True(meets((RewardManager.Type)t, 0) && t != 0)));
        // Row 1, column 2 of the first rank's rewards must be 10000.
        Assert.Equal(10000, rewards.m_lPvPRankRewardDataList[0].m_aRewards[1, 2]);
    }

    [Fact]
    public void OccupationsMeetTheirGensMasksSuitsAndRewards()
    {
        Load();
        Assert.True(InvasionManager.GetInst().m_lOccupationDataList.Count >= 2);
        Assert.All(InvasionManager.GetInst().m_lOccupationDataList, o =>
        {
            // Occupations start uncleared, and column 2 of each reward row, the amount, must be
            // positive.
            Assert.False(o.m_isClear);
            Assert.All(o.m_aDefaultGenIds, id => Assert.NotNull(CharacterManager.GetInst().GetDefaultGenData(id)));
            Assert.All(o.m_aMaskIds, id => Assert.NotNull(ItemManager.GetInst().GetMaskItemDataByItemId(id)));
            Assert.All(o.m_aSuitIds, id => Assert.NotNull(ItemManager.GetInst().GetSuitItemDataByItemId(id)));
            Assert.All(Column(o.m_aRewards, 2), amount => Assert.True(amount > 0));
        });
        Assert.Contains(InvasionManager.GetInst().m_lOccupationDataList, o => o.m_isUniq && o.m_iBackGroundId == 2);
        Assert.Equal("guide_shelter", GuideManager.GetInst().GetGuideData(1).m_strImgName);
        Assert.Equal(3, InventoryManager.GetInst().GetMaxLevel());
        Assert.Equal(30, InventoryManager.GetInst().GetInventoryData(1).m_iCount);
    }

    [Fact]
    public void LanguageTablesNameEveryItemMonsterAndMapAndTheGlobalsAreNumbers()
    {
        Load();
        LanguageManager lang = LanguageManager.GetInst();
        // GetText must return something other than the key itself, which shows that a translated
        // name exists for each item, monster and map.
        Assert.All(ItemManager.GetInst().m_lItemDataList, d => Assert.NotEqual("ITEM_" + d.m_iId, lang.GetText("ITEM_" + d.m_iId)));
        Assert.All(MonsterManager.GetInst().m_lMonsterDataList, d => Assert.NotEqual("MONSTER_" + d.m_iId, lang.GetText("MONSTER_" + d.m_iId)));
        Assert.All(MapManager.GetInst().m_lMapDataList, d => Assert.NotEqual("MAP_" + d.m_iId, lang.GetText("MAP_" + d.m_iId)));
        Assert.Equal("宿舎", lang.GetText("SHELTER_ROOM_NAME_2"));
        Assert.True(lang.ProhibitLanguageCheck("MyAdminName"));
        // Every global constant must round-trip through int.Parse. A value such as "050" or "+5"
        // parses but prints differently, so it fails.
        Assert.All(GlobalManager.GetInst().GetConstMap(), pair => Assert.Equal(pair.Value, int.Parse(pair.Value).ToString()));
        Assert.Equal("50", GlobalManager.GetInst().GetConstValue("BASIC_HAPPINESS"));
    }
}
