/*
 * Builds small hand-made level, con, happiness, desire, item and room tables in the process-wide
 * managers, then checks the character manager's derived stats and its handlers for server answers
 * against them. Every test starts with Tables, which resets Player, deletes PlayerPrefs and calls
 * Destroy on six managers before filling them. Citizen makes a grade 2, job 4 character carrying
 * the equipment ids given, and Json parses answer text into the collection the handlers take. The
 * later tests pass a parsed answer and a request-parameter dictionary to a Parse method. They then
 * inspect the player manager's character, explore-wait and waiting lists and the floors' work
 * slots.
 */
using System.Collections.Generic;
using ChemiJson;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The character rules the lobby and exploration jobs rest on, and the server answers that change characters.</summary>
public class CharacterRulesTests
{
    // Levels 1..3 end at 100, 250 and 500 exp; a suit (item 20) adds con 2 and rp 3, a mask (item 30) rp 1.
    static CharacterManager Tables()
    {
        // The resets run before any table is filled, because the managers are reached through
        // GetInst and keep their lists between tests; without the Destroy calls each test's rows
        // would pile onto the rows of the tests before it.
        Player.Reset();
        PlayerPrefs.DeleteAll();
        new GameObject("SceneController");
        CharacterManager.GetInst().Destroy();
        PlayerManager.GetInst().Destroy();
        RoomManager.GetInst().Destroy();
        ItemManager.GetInst().Destroy();
        InventoryManager.GetInst().Destroy();
        GlobalManager.GetInst().Destroy();

        // Global constants are kept as strings. The sums asserted below start from these three:
        // 100 max HP, 10 max RP and 50 happiness.
        GlobalManager.GetInst().m_dGlobalMap["DEFAULT_MAX_HP"] = "100";
        GlobalManager.GetInst().m_dGlobalMap["DEFAULT_MAX_RP"] = "10";
        GlobalManager.GetInst().m_dGlobalMap["BASIC_HAPPINESS"] = "50";

        CharacterManager characters = CharacterManager.GetInst();
        int[] nextExp = { 100, 250, 500 };
        for (int i = 0; i < nextExp.Length; i++)
        {
            // Level i+1 ends at nextExp[i] and adds i*10 HP and i RP. Level 1 adds nothing, level
            // 2 adds 10 HP and 1 RP, and level 3 adds 20 HP and 2 RP.
            characters.m_lCitizenLevelDataList.Add(new CharacterManager.CitizenLevelData { m_iLevel = i + 1, m_iNextExp = nextExp[i], m_iPlusHp = i * 10, m_iPlusRp = i });
        }
        for (int con = 0; con <= 10; con++)
        {
            // There is one row per con value from 0 to 10, each adding five HP per point, so con 5
            // adds 25 HP.
            characters.m_lAbilityConDataList.Add(new CharacterManager.AbilityConData { m_iValue = con, m_iPlusHp = con * 5 });
        }
        // The happiness bands by HP are minus 20 from 0 HP, nothing from 50 and plus 10 from 100.
        // A citizen at 10 HP falls in the first band.
        characters.m_lCitizenHpPlusHappiness.Add(new CharacterManager.CitizenHpPlusHappiness { m_iHp = 0, m_iHappinessBonus = -20 });
        characters.m_lCitizenHpPlusHappiness.Add(new CharacterManager.CitizenHpPlusHappiness { m_iHp = 50, m_iHappinessBonus = 0 });
        characters.m_lCitizenHpPlusHappiness.Add(new CharacterManager.CitizenHpPlusHappiness { m_iHp = 100, m_iHappinessBonus = 10 });
        // Desire 7 asks for two level ups and takes 15 happiness while it is held.
        characters.m_lHappinessDesire.Add(new CharacterManager.HappinessDesire { m_iId = 7, m_eDesireType = CharacterManager.DesireType.eLevelUp, m_iDesireRef = 2, m_iPlusHappiness = -15 });

        ItemManager items = ItemManager.GetInst();
        // The item rows give ids 20 and 30 their types, and the suit and mask rows below attach
        // the con and RP bonuses to those ids.
        items.m_lItemDataList.Add(new ItemManager.ItemData { m_iId = 20, m_iType = 2 });
        items.m_lItemDataList.Add(new ItemManager.ItemData { m_iId = 30, m_iType = 3 });
        items.m_lItemSuitDataList.Add(new ItemManager.ItemSuitData { m_iSuitItemId = 20, m_iCon = 2, m_iPlusRp = 3 });
        items.m_lItemMaskDataList.Add(new ItemManager.ItemMaskData { m_iMaskItemId = 30, m_iPlusRp = 1 });

        // Floor 11 is a living room (type 1) for job 4, floor 12 the cure room (type 3).
        RoomManager rooms = RoomManager.GetInst();
        // Room 1 is tied to job 4, the job every Citizen gets. Seating such a citizen on floor 11
        // therefore adds the room's 10 happiness and its level 1 row's 5.
        rooms.m_lRoomsData.Add(new RoomManager.RoomsData { m_iId = 1, m_iType = 1, m_iRelationJobId = 4, m_iPlusHappiness = 10 });
        rooms.m_lRoomsData.Add(new RoomManager.RoomsData { m_iId = 3, m_iType = 3 });
        rooms.m_dRoomLevelData.Add(1, new List<RoomManager.RoomLevelData> { new RoomManager.RoomLevelData { m_iLevel = 1, m_iPlusHappiness = 5 } });
        // Each floor starts with an empty work-slot dictionary keyed by slot number. The tests and
        // the parsers seat characters into it, and the parsers also clear them from it.
        rooms.m_lRoomFloorData.Add(new RoomManager.RoomFloorData { m_iId = 11, m_iShelterRoomId = 1, m_iLevel = 1, m_dWorkSlotList = new Dictionary<int, CharacterManager.CharacterOwn>() });
        rooms.m_lRoomFloorData.Add(new RoomManager.RoomFloorData { m_iId = 12, m_iShelterRoomId = 3, m_iLevel = 1, m_dWorkSlotList = new Dictionary<int, CharacterManager.CharacterOwn>() });
        return characters;
    }

    /// <summary>
    /// Builds an owned character with the given id, exp and base con and a grade 2, job 4 base, and
    /// adds one item of count 1 for each equipment id.
    /// </summary>
    static CharacterManager.CharacterOwn Citizen(int srl, int exp, int con, params int[] equipIds)
    {
        CharacterManager.CharacterOwn citizen = new CharacterManager.CharacterOwn { m_iId = srl, m_iExp = exp, m_iCon = con };
        citizen.m_pData = new CharacterManager.CharacterBase { m_iGrade = 2, m_iJobId = 4 };
        foreach (int id in equipIds)
        {
            citizen.m_lEquipItem.Add(new ItemManager.Item { m_iId = id, m_iCount = 1 });
        }
        return citizen;
    }

    static JsonObjectCollection Json(string text)
    {
        // Parses the text and casts the result to an object collection; a nested array is read by
        // indexing that collection and casting, as the login test does.
        return (JsonObjectCollection)new JsonTextParser().Parse(text);
    }

    [Fact]
    public void TheLevelFollowsTheExpUpToTheLastLevelWhichIsMaxOnceFilled()
    {
        CharacterManager characters = Tables();
        // With level ends at 100, 250 and 500, exp 99 is still level 1 and exp 100 reaches level
        // 2. Any exp past the last end stays at level 3.
        Assert.Equal(1, characters.GetCitizenLevelByExp(99));
        Assert.Equal(2, characters.GetCitizenLevelByExp(100));
        Assert.Equal(3, characters.GetCitizenLevelByExp(9999));

        // IsLastLevel turns true once exp reaches level 2's end of 250, putting the citizen on the
        // last level. IsMaxLevel turns true only when that level's 500 is filled.
        Assert.False(characters.IsLastLevel(249));
        Assert.True(characters.IsLastLevel(250));
        Assert.False(characters.IsMaxLevel(499));
        Assert.True(characters.IsMaxLevel(500));

        // The exp a room adds stops at the end of the level.
        CharacterManager.CharacterOwn citizen = Citizen(1, 120, 0);
        // From 120 exp, adding 100 gives 220, still under level 2's end of 250. Adding 500 would
        // give 620, and the result is held at 250.
        citizen.m_iPlusExp = 100;
        Assert.Equal(220, characters.GetNowExp(citizen));
        citizen.m_iPlusExp = 500;
        Assert.Equal(250, characters.GetNowExp(citizen));
    }

    [Fact]
    public void MaxHpAndRpAddTheLevelTheConAndTheEquippedItems()
    {
        CharacterManager characters = Tables();
        CharacterManager.CharacterOwn citizen = Citizen(1, 100, 3, 20, 30);

        // Base con 3 plus the suit's 2 gives 5.
        Assert.Equal(5, citizen.GetCon());
        // Exp 100 is level 2, which adds 10 HP, and con 5 adds 25 through the con table. RP is the
        // base 10 plus level 2's 1, the suit's 3 and the mask's 1.
        Assert.Equal(100 + 10 + 25, characters.GetMaxHp(citizen));
        Assert.Equal(10 + 1 + 3 + 1, characters.GetMaxRp(citizen));

        // The hp the living room cures since the slot started stops at the max.
        citizen.m_iHp = 100;
        // At 100 HP, a cure of 20 gives 120, under the 135 max. A cure of 90 would give 190 and is
        // held at 135.
        citizen.m_iPlusHp = 20;
        Assert.Equal(120, characters.GetNowHp(citizen));
        citizen.m_iPlusHp = 90;
        Assert.Equal(135, characters.GetNowHp(citizen));
    }

    [Fact]
    public void HappinessAddsTheRoomTheJobAndTheHpAndLosesTheDesire()
    {
        CharacterManager characters = Tables();
        CharacterManager.CharacterOwn citizen = Citizen(1, 0, 0);
        citizen.m_iHp = 50;

        // The citizen is not seated in any room, and at 50 HP it sits in the band that adds 0.
        // With no desire set, only the base 50 remains.
        Assert.Equal(50 + 0, characters.GetNowHappinessRate(citizen));

        // Seated on floor 11, the room and its level add 10 and 5, 100 HP adds 10, and the held
        // desire 7 takes 15, for 60 in all.
        RoomManager.GetInst().GetRoomFloorData(11).m_dWorkSlotList.Add(0, citizen);
        citizen.m_iHp = 100;
        citizen.m_iDesireId = 7;
        Assert.Equal(50 + 10 + 5 + 10 - 15, characters.GetNowHappinessRate(citizen));

        citizen.m_iHp = 10;
        // At 10 HP the citizen is below the 50 threshold, so the 0 band's minus 20 applies.
        Assert.Equal(-20, characters.GetPlusHappinessByHp(citizen));
    }

    [Fact]
    public void ADesireOfTheSameKindIsMetWhenItsCountIsReached()
    {
        Tables();
        CharacterManager.CharacterOwn citizen = Citizen(1, 0, 0);
        citizen.m_iDesireId = 7;

        // An eExploreTime condition leaves the count alone; only eLevelUp, desire 7's kind,
        // counts. Reaching its count of 2 resets both the id and the count to 0.
        citizen.IncreaseDesireCondition(CharacterManager.DesireType.eExploreTime);
        citizen.IncreaseDesireCondition(CharacterManager.DesireType.eLevelUp);
        Assert.Equal(7, citizen.m_iDesireId);
        Assert.Equal(1, citizen.m_iDesireCnt);

        citizen.IncreaseDesireCondition(CharacterManager.DesireType.eLevelUp);
        Assert.Equal(0, citizen.m_iDesireId);
        Assert.Equal(0, citizen.m_iDesireCnt);
    }

    /// <summary>
    /// Builds one login character's JSON with fixed stats (hp 60, exp 120, con 3, suit 20, desire 7
    /// at count 1, task start 1000) plus the place fields passed in, which decide the lists it
    /// lands in.
    /// </summary>
    static string Character(int srl, string place)
    {
        return "{\"srl\":" + srl + ",\"name\":\"C" + srl + "\",\"grade\":2,\"rareType\":1,\"sexType\":1,\"skinColorId\":1,\"hairId\":1,"
            + "\"faceId\":1,\"jobId\":4,\"pollutionLevel\":0,\"hp\":60,\"rp\":5,\"exp\":120,\"con\":3,\"dex\":1,\"str\":1,\"luck\":1,"
            + "\"itemSuitId\":20,\"itemMaskId\":0,\"itemBotId\":0,\"namedId\":0,\"desireId\":7,\"desireCnt\":1,\"cureCnt\":0,"
            + "\"shelterRoomTaskStartTs\":1000,\"itemRecipeId\":0," + place + "}";
    }

    [Fact]
    public void TheLoginCharactersAreSortedIntoTheirListsAndSeated()
    {
        CharacterManager characters = Tables();
        // Character 1 is inside and seated on floor 11, slot 2. Character 2 is inside but
        // exploring, and character 3 is outside.
        string answer = "{\"characters\":["
            + Character(1, "\"isInside\":true,\"isExplore\":false,\"shelterFloorId\":11,\"shelterRoomSlot\":2") + ","
            + Character(2, "\"isInside\":true,\"isExplore\":true,\"shelterFloorId\":0,\"shelterRoomSlot\":0") + ","
            + Character(3, "\"isInside\":false,\"isExplore\":false,\"shelterFloorId\":0,\"shelterRoomSlot\":0") + "]}";
        PlayerManager player = PlayerManager.GetInst();

        // The parser fills the lists it is given: the player's character, explore-wait and waiting
        // lists, and the room floors it seats into.
        characters.ParseCharacterData((JsonArrayCollection)Json(answer)["characters"], player.m_lCharacterList, player.m_lExploreWaitList, player.m_lWaitCharacterList, RoomManager.GetInst().m_lRoomFloorData);

        // Both inside characters land in the character list in answer order. The outside one goes
        // only to the waiting list.
        Assert.Equal(new[] { 1, 2 }, player.m_lCharacterList.ConvertAll(c => c.m_iId));
        CharacterManager.CharacterOwn seated = player.m_lCharacterList[0];
        // The seated character is the same object as the one in floor 11's slot 2. Its slot start
        // time comes from shelterRoomTaskStartTs.
        Assert.Same(seated, RoomManager.GetInst().GetRoomFloorData(11).m_dWorkSlotList[2]);
        Assert.True(seated.m_isSlotStart);
        Assert.Equal(1000, seated.m_iSlotStartTime);
        Assert.Equal("C1", seated.m_pData.m_strName);
        Assert.Equal(4, seated.m_pData.m_iJobId);
        Assert.Equal(60, seated.m_iHp);
        // Con reads 5: the answer's 3 plus the bonus of suit 20, found through itemSuitId and the
        // tables.
        Assert.Equal(120, seated.GetExp());
        Assert.Equal(5, seated.GetCon());
        Assert.Equal(20, Assert.Single(seated.m_lEquipItem).m_iId);
        Assert.Equal(7, seated.m_iDesireId);

        // The exploring character is also put in the explore-wait list as the same object held in
        // the character list, with wait type 1.
        CharacterManager.CharacterOwn explorer = Assert.Single(player.m_lExploreWaitList);
        Assert.Same(player.m_lCharacterList[1], explorer);
        Assert.Equal(1, explorer.m_iExploreWaitType);
        Assert.Equal(3, Assert.Single(player.m_lWaitCharacterList).m_iId);
    }

    [Fact]
    public void AnExplorerLeavesItsRoomAndReportsItsItemsAndRescuesBack()
    {
        CharacterManager characters = Tables();
        PlayerManager player = PlayerManager.GetInst();
        CharacterManager.CharacterOwn citizen = Citizen(5, 0, 0);
        citizen.m_iPlusHp = 7;
        player.m_lCharacterList.Add(citizen);
        RoomManager.GetInst().GetRoomFloorData(11).m_dWorkSlotList.Add(0, citizen);

        // The answer holds only hp, isExplore and the last map, and the request parameters name
        // the citizen by characterSrl 5.
        characters.ParseExploreStart(Json("{\"character\":{\"hp\":80,\"isExplore\":true,\"lastExploreMapId\":100}}"), new Dictionary<string, object> { { "characterSrl", 5 } });

        // The start frees the living-room slot. GetNowHp gives the answer's 80 even though
        // m_iPlusHp was 7, so the room's cure is no longer added. Wait type 2, the explore-wait
        // list and the player's selection all point at the explorer.
        Assert.Empty(RoomManager.GetInst().GetRoomFloorData(11).m_dWorkSlotList);
        Assert.Equal(80, characters.GetNowHp(citizen));
        Assert.Equal(2, citizen.m_iExploreWaitType);
        Assert.Same(citizen, Assert.Single(player.m_lExploreWaitList));
        Assert.Same(citizen, player.m_pSelectCharacter);

        // Back from the exploration with an item, a quest item teaching recipe 8 and a rescued mutant.
        ItemManager.GetInst().m_lItemDataList.Add(new ItemManager.ItemData { m_iId = 40, m_iType = 1 });
        ItemManager.GetInst().m_lItemDataList.Add(new ItemManager.ItemData { m_iId = 60, m_iType = (int)ItemManager.ItemType.Quest });
        ItemManager.GetInst().m_lItemRecipeDataList.Add(new ItemManager.ItemRecipeData { m_iId = 8, m_iRecipeIemId = 60, m_isLock = true });
        // Item 40 is a plain item. Item 60 is of the Quest type and is the recipe item of locked
        // recipe 8.
        citizen.AddHaveItem(40, 3);
        citizen.AddHaveItem(60, 1);
        CharacterManager.CharacterOwn mutant = Citizen(9, 0, 0);
        citizen.m_lRescueCharacter.Add(mutant);

        // The answer body is empty, so the report works from what the citizen itself carries,
        // found by srl 5.
        characters.ParseReportExploreData(Json("{}"), new Dictionary<string, object> { { "srl", 5 } });

        // After the report the citizen leaves the explore-wait list with wait type 0. The plain
        // items go to the inventory as one stack of 3. The quest item is not stored; instead it
        // unlocks recipe 8 and lists it as new. The rescued mutant joins the waiting list, and the
        // citizen's carried items and rescued list are emptied.
        Assert.Empty(player.m_lExploreWaitList);
        Assert.Equal(0, citizen.m_iExploreWaitType);
        ItemManager.Item stored = Assert.Single(InventoryManager.GetInst().m_lItemInventory);
        Assert.Equal(40, stored.m_iId);
        Assert.Equal(3, stored.m_iCount);
        Assert.False(ItemManager.GetInst().GetItemRecipeData(8).m_isLock);
        Assert.Equal(8, Assert.Single(ItemManager.GetInst().m_lNewItemRecipeDataList).m_iId);
        Assert.Same(mutant, Assert.Single(player.m_lWaitCharacterList));
        Assert.Empty(citizen.m_lHaveItem);
        Assert.Empty(citizen.m_lRescueCharacter);
    }

    [Fact]
    public void AMutantIsCuredBecomesACitizenAndIsLetIn()
    {
        CharacterManager characters = Tables();
        // A single cure row is used, with count 1 and a time of 600 seconds.
        characters.m_lMutationCureDataList.Add(new CharacterManager.MutationCureData { m_iCureCnt = 1, m_iCureTime = 600 });
        PlayerManager player = PlayerManager.GetInst();
        CharacterManager.CharacterOwn mutant = Citizen(9, 0, 0);
        // Grade 1 and a start pollution level set this one apart as a mutant for the cure checks,
        // and it sits in the cure room on floor 12.
        mutant.m_pData.m_iGrade = 1;
        mutant.m_pData.m_iStartPollutionLevel = 1;
        player.m_lCharacterList.Add(mutant);
        RoomManager.GetInst().GetRoomFloorData(12).m_dWorkSlotList.Add(0, mutant);

        // The cure started exactly 600 seconds ago with no cure counted yet, so it is under way
        // but not complete. The second answer's cureCnt of 1 completes it.
        int started = SubUtill.GetServerTime() - 600;
        characters.ParseCureData(Json("{\"character\":{\"cureCnt\":0,\"shelterRoomTaskStartTs\":" + started + "}}"), new Dictionary<string, object> { { "characterSrl", 9 } });
        Assert.Equal(started, mutant.m_iSlotStartTime);
        Assert.True(characters.GetIsCure(mutant));
        Assert.False(characters.GetIsCureComplete(mutant));

        characters.ParseCureData(Json("{\"character\":{\"cureCnt\":1,\"shelterRoomTaskStartTs\":" + SubUtill.GetServerTime() + "}}"), new Dictionary<string, object> { { "characterSrl", 9 } });
        Assert.True(characters.GetIsCureComplete(mutant));

        // The change answer makes the mutant a grade 2 citizen with new stats, 130 HP and only the
        // mask equipped, since the suit and bot ids are 0.
        characters.ParseCitizenChanageData(Json("{\"character\":{\"grade\":2,\"rareType\":3,\"con\":4,\"dex\":5,\"str\":6,\"luck\":7,"
            + "\"itemMaskId\":30,\"itemSuitId\":0,\"itemBotId\":0,\"hp\":130,\"rp\":12}}"), new Dictionary<string, object> { { "characterSrl", 9 } });

        // The change frees the cure-room slot and moves the character from the character list to
        // the waiting list. ParseConvertInside with srl 9 then moves it back, where the STATE.IN
        // count finds it.
        Assert.Empty(RoomManager.GetInst().GetRoomFloorData(12).m_dWorkSlotList);
        Assert.Empty(player.m_lCharacterList);
        Assert.Same(mutant, Assert.Single(player.m_lWaitCharacterList));
        Assert.Equal(2, mutant.m_pData.m_iGrade);
        Assert.Equal(3, mutant.m_pData.m_iRareType);
        Assert.Equal(7, mutant.GetLuck());
        Assert.Equal(30, Assert.Single(mutant.m_lEquipItem).m_iId);
        Assert.Equal(130, mutant.m_iHp);

        characters.ParseConvertInside(new Dictionary<string, object> { { "srl", 9 } });

        Assert.Empty(player.m_lWaitCharacterList);
        Assert.Same(mutant, Assert.Single(player.m_lCharacterList));
        Assert.Equal(1, characters.GetNowCharacterCount((int)CharacterManager.STATE.IN));
    }
}
