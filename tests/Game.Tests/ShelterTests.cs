using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The shelter's jobs in the lobby: gold production, floors and rooms, the workshop, the cure room,
/// citizens and arrivals, RP and HP cures, explore returns, the gate and the lobby's events. A job's state
/// (more citizens, items, open floors) is given to the user on the server, and the same guest logs in again.</summary>
public class ShelterTests : GameSession
{
    /// <summary>
    /// Scene paths as the shell prints them; rooms are looked up under ROOMS by their object names.
    /// </summary>
    const string ROOMS = "SceneController/m_pRooms/";
    const string ROOM_PANEL = "SceneController/m_pRoomPanel";
    const string LIST = "SceneController/m_pCitizenListPanel/m_pReuseGrid";

    static LobbyScene_Controller Lobby() { return GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>(); }

    /// <summary>
    /// The server user behind the client's current session id, so it follows whichever login is
    /// current.
    /// </summary>
    GameServer.User Me() { return m_pServer.Users.FindBySession(PlayerManager.GetInst().m_strSessionId); }

    /// <summary>
    /// The server's clock, in whole seconds.
    /// </summary>
    static int Now() { return GameServer.Users.Now(); }

    /// <summary>A new guest in the lobby whose server state the setup changes; then its next login.</summary>
    void Lobby(Action<GameServer.User> setup)
    {
        ToLobby();
        setup(Me());
        ToLobby(true);
    }

    /// <summary>
    /// Each id is opened at level 1 and nothing is checked, so an id given twice is added twice.
    /// </summary>
    static void Floors(GameServer.User user, params int[] ids)
    {
        foreach (int id in ids) user.m_pData["shelterFloors"].AsArray().Add(new JsonObject { ["shelterFloorId"] = id, ["level"] = 1 });
    }

    /// <summary>
    /// The JSON node added to the server's characters is returned itself, so edits made to it
    /// during setup still reach the server before the second login.
    /// </summary>
    JsonObject Citizen(GameServer.User user, string name, int jobId = 1)
    {
        JsonObject c = m_pServer.Users.NewCitizen(1, 1);
        c["name"] = name;
        c["jobId"] = jobId;
        user.m_pData["characters"].AsArray().Add(c);
        return c;
    }

    /// <summary>
    /// Grade 1 and a pollution level, left outside, so the citizen waits among the mutants.
    /// </summary>
    JsonObject Mutant(GameServer.User user, string name, int pollutionLevel)
    {
        JsonObject c = Citizen(user, name);
        c["grade"] = 1;
        c["pollutionLevel"] = pollutionLevel;
        c["isInside"] = false;
        return c;
    }

    /// <summary>
    /// A characterSrl of 0 puts the item in the inventory; a citizen's srl puts it on that citizen,
    /// as an explorer carries it.
    /// </summary>
    static void Item(GameServer.User user, int itemId, int cnt, int characterSrl = 0)
    {
        user.m_pData["items"].AsArray().Add(new JsonObject { ["characterSrl"] = characterSrl, ["itemId"] = itemId, ["cnt"] = cnt });
    }

    /// <summary>
    /// Sets the server fields for a seat: the floor, the room slot and the time the task began.
    /// </summary>
    static void Seat(JsonObject c, int floorId, int slot, int startTs)
    {
        c["shelterFloorId"] = floorId;
        c["shelterRoomSlot"] = slot;
        c["shelterRoomTaskStartTs"] = startTs;
    }

    /// <summary>
    /// Searches the citizens inside and the waiting ones alike; First throws if the srl is in
    /// neither list.
    /// </summary>
    static CharacterManager.CharacterOwn Own(int srl) { return PlayerManager.GetInst().m_lCharacterList.Concat(PlayerManager.GetInst().m_lWaitCharacterList).First(c => c.m_iId == srl); }

    JsonObject OnServer(int srl) { return Me().m_pData["characters"].AsArray().First(c => (int)c["srl"] == srl).AsObject(); }

    /// <summary>The citizen list's row of the character.</summary>
    static string RowOf(int srl)
    {
        // Only active rows are searched, because the reuse grid also keeps inactive rows.
        return Shell.PathOf(Lobby().m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid.transform.Cast<Transform>()
            .First(t => t.gameObject.activeSelf && t.GetComponent<LobbyScene_CitizenListContent>().GetCharacterOwn().m_iId == srl).gameObject);
    }

    /// <summary>
    /// Sets the lobby's selected character, which is the one the info panel opens on when called
    /// with ListSelect.
    /// </summary>
    static void Select(JsonObject c) { Lobby().m_pSelectCharacter = Own((int)c["srl"]); }

    static string Room(int floorId) { return ROOMS + Lobby().GetRoomById(floorId).name; }

    /// <summary>
    /// Formats a line as Show prints it: Line("A", "label", 5) gives A, two spaces, label, then "5"
    /// in quotes.
    /// </summary>
    static string Line(string path, string kind, object text) { return path + "  " + kind + " \"" + text + "\""; }

    /// <summary>
    /// Confirms the open OK/Cancel dialog and gives the reply five frames to arrive.
    /// </summary>
    static void Ok() { Shell.Execute("call UI_OkCancel.OkBtn"); Shell.Execute("frames 5"); }

    [Fact]
    public void ProducedGoldIsCollectedAndTheGoldLabelCountsUp()
    {
        Lobby(user =>
        {
            // Two workers are seated in floor 4, and the last production was 100 s ago, so gold is
            // ready to collect.
            Floors(user, 3, 4);
            Seat(Citizen(user, "Kai"), 4, 1, Now());
            Seat(Citizen(user, "Mio", 2), 4, 2, Now());
            user.Info["lastProductTs"] = Now() - 100;
        });
        // The frames let the create button's label update with the amount.
        Shell.Execute("frames 70");
        int amount = RoomManager.GetInst().GetTotalProductionAmount();
        int gold = PlayerManager.GetInst().GetGold();
        Assert.Contains(Line("SceneController/m_pCreateBtn/Create/Gold", "label", amount), Show("SceneController/m_pCreateBtn"));

        Shell.Execute("call LobbyScene_Controller.CreateGold");
        Shell.Execute("wait 4");
        // The server's gold rose by exactly the amount the button showed.
        Assert.Equal(gold + amount, (int)Me().Info["gold"]);
        Assert.Contains(Line("SceneController/m_pGoldLabel", "label", gold + amount), Show("SceneController/m_pGoldLabel"));
        Assert.Contains("SceneController/m_pCreateBtn/RemainTime", Show("SceneController/m_pCreateBtn"));

        // Too soon for the next production: the server refuses it.
        Lobby().m_pLobbyWebRequest.CreateGold();
        Shell.Execute("frames 3");
        Assert.Equal(gold + amount, PlayerManager.GetInst().GetGold());
    }

    [Fact]
    public void AFarmWorkersRowAndGoldInfoPredictWhatTheFarmPays()
    {
        // The farm's related ability is con; Kai's str differs from it.
        Lobby(user =>
        {
            Floors(user, 3, 4);
            JsonObject kai = Citizen(user, "Kai");
            kai["con"] = 8;
            kai["str"] = 1;
            Seat(kai, 4, 1, Now());
            user.Info["lastProductTs"] = Now() - 100;
        });
        // Touching room 4 alone opens its room panel.
        TouchOnly(Room(4));
        Shell.Execute("call LobbyScene_CitizenListContent.OpenGoldProductInfo");
        string panel = Show(ROOM_PANEL);
        Assert.Contains(Line(ROOM_PANEL + "/AbilityType/Label", "label", "con"), panel);
        // Single also asserts that exactly one row shows a gold button label.
        string row = panel.Split('\n').Single(l => l.Contains("/Create/GoldBtn/Label"));
        // Split('"')[1] takes the text between the first pair of quotes; for a line ending label
        // "+12" it is +12, and the total label must show that same text.
        Assert.Contains(Line(ROOM_PANEL + "/m_pProductGoldInfoBack/TotalGold/Label", "label", row.Split('"')[1]), panel);

        int gold = PlayerManager.GetInst().GetGold();
        Shell.Execute("call LobbyScene_Controller.CreateGold");
        Shell.Execute("wait 4");
        // What the room paid, minus its level's base m_iCreateGold, leaves the worker's share,
        // which the row had predicted.
        int paid = (int)Me().Info["gold"] - gold - RoomManager.GetInst().GetRoomNowLevelData(RoomManager.GetInst().GetRoomFloorData(4)).m_iCreateGold;
        Assert.EndsWith("label \"+" + paid + "\"", row);
    }

    [Fact]
    public void TheUnlockPanelListsTheConditionsAndAFloorOpensOnlyWhenTheyHold()
    {
        // The starting citizen is moved to job 2, so the job condition below counts none of the
        // one citizen it needs.
        Lobby(user => { Floors(user, 3, 4, 5); user.Info["gold"] = 1000; user.m_pData["characters"][0]["jobId"] = 2; });
        TouchOnly(Room(6));
        Shell.Execute("frames 2");
        string panel = Show("SceneController/m_pUnLockRoomPanel");
        // Opening floor 6 costs 800 gold, leaving 200 of the 1000.
        Assert.Contains(Line("SceneController/m_pUnLockRoomPanel/OpenBtn/Gold", "label", 800), panel);
        Assert.Contains("m_pJobConditionGrid/m_pJobConditionContent(Clone)/Count  label \"(0/1)\"", panel);
        Assert.Contains("m_pItemConditionGrid/m_pItemConditionContent(Clone)/Count  label \"0/3\"", panel);

        // Without the conditions the server refuses it too.
        Lobby().m_pLobbyWebRequest.UnlockFloor(6);
        Shell.Execute("frames 3");
        // The dialog shows the API's code, a line break, then the unlock error text.
        Assert.Contains(SubUtill.GetApiCode("shelterFloor/unlock") + "\\n" + LanguageManager.GetInst().GetText("ROOM_UNLOCK_ERROR_2"), Show(FEEDBACK + "/OkBack"));
        Assert.True(RoomManager.GetInst().GetRoomFloorData(6).m_isLock);

        // Between the two logins a citizen of the default job 1 and three of item 1001 are added
        // on the server.
        ToLobby(true);
        Citizen(Me(), "Kai");
        Item(Me(), 1001, 3);
        ToLobby(true);
        TouchOnly(Room(6));
        Shell.Execute("call LobbyScene_UnlockFloorPanel.UnLockFloorBtn");
        Shell.Execute("wait 2");
        Assert.False(RoomManager.GetInst().GetRoomFloorData(6).m_isLock);
        Assert.Contains(Line("SceneController/m_pGoldLabel", "label", 200), Show("SceneController/m_pGoldLabel"));
        // The three items the condition used up are gone on both the client and the server.
        Assert.Empty(InventoryManager.GetInst().m_lItemInventory);
        Assert.Empty(Me().m_pData["items"].AsArray());
        Assert.Equal(7, Lobby().m_pRooms.transform.childCount);
        Assert.False(Lobby().GetRoomById(6).m_pLockObj.activeSelf);

        // Upgrading the gate raises its level and the gate's HP.
        TouchOnly(Room(1));
        Shell.Execute("call LobbyScene_RoomPanel.UpgradeFloor");
        Shell.Execute("frames 3");
        // The expected gate HP is the sum of m_iHp over every unlocked floor's current level data.
        int hp = RoomManager.GetInst().m_lRoomFloorData.Where(f => !f.m_isLock).Sum(f => RoomManager.GetInst().GetRoomNowLevelData(f).m_iHp);
        Assert.Equal(2, RoomManager.GetInst().GetRoomFloorData(1).m_iLevel);
        Assert.Equal(hp, SceneTransManager.GetInst().GetGateHp());
        Assert.Contains(Line(Room(1) + "/m_pLevelText", "text", "Lv.2"), Show(Room(1)));
        // The upgrade took the remaining 200 gold.
        Assert.Equal(0, (int)Me().Info["gold"]);
    }

    [Fact]
    public void OnlyTheGatesLevelsCarryTheGatesHp()
    {
        ToLobby();
        // A new guest's gate starts at 100 of 100.
        Assert.Contains(Line(Room(1) + "/m_pGateHpText", "text", "100/100"), Show(Room(1)));
        TouchOnly(Room(2));
        // The room 2 panel has no gate HP text.
        Assert.DoesNotContain(LanguageManager.GetInst().GetText("GATE_HP"), Show(ROOM_PANEL));
    }

    static T Row<T>(string path) where T : Component { return Shell.Find(path).GetComponent<T>(); }

    /// <summary>
    /// Same-named siblings are printed with a suffix after the first: Slot(1) is the plain name and
    /// Slot(2) ends in #2.
    /// </summary>
    static string Slot(int n) { return ROOM_PANEL + "/m_pCitizenReuseGrid/LobbyScene_CitizenListContent" + (n > 1 ? "#" + n : ""); }

    [Fact]
    public void ARoomShowsItsInfoTakesACitizenInAndOutAndTheExpRoomLevelsUp()
    {
        JsonObject kai = null, mio = null, rin = null;
        Lobby(user =>
        {
            Floors(user, 3, 4);
            kai = Citizen(user, "Kai");
            kai["hp"] = 40;
            mio = Citizen(user, "Mio");
            mio["hp"] = 50;
            // Mio sits in slot 2 of floor 2 from 60 s ago; Rin works in floor 4 with 90 exp,
            // seated 200 s ago.
            Seat(mio, 2, 2, Now() - 60);
            rin = Citizen(user, "Rin");
            rin["exp"] = 90;
            Seat(rin, 4, 1, Now() - 200);
        });
        TouchOnly(Room(2));
        string panel = Show(ROOM_PANEL);
        Assert.Contains(Line(ROOM_PANEL + "/m_pNowLevelGrid/m_pRoomInfoContent(Clone)/Label", "label", "SLOT : 2"), panel);
        Assert.Contains(Line(ROOM_PANEL + "/m_pNextLevelGrid/m_pRoomInfoContent(Clone)#2/Label", "label", "PLUS_POPULATION : 6"), panel);
        Assert.Contains(Line(Slot(2) + "/Name", "label", "Mio"), panel);

        // Kai, hurt, takes the free slot 1 of the treatment room.
        Shell.Execute("tap " + Slot(1));
        Assert.Contains(Line(LIST + "/LobbyScene_CitizenListContent/Name", "label", "Kai"), Show(LIST));
        Shell.Execute("tap " + LIST + "/LobbyScene_CitizenListContent");
        Shell.Execute("frames 3");
        // The server records Kai on floor 2 once the seat is taken.
        Assert.Equal(2, (int)Me().m_pData["characters"].AsArray().First(c => (string)c["name"] == "Kai")["shelterFloorId"]);
        Assert.True(Own((int)kai["srl"]).m_isSlotStart);

        // Mio leaves at once for the ruby the slot shows; Kai leaves with the hp healed so far.
        TouchOnly(Room(2));
        // The price is read from the slot's button, so the test follows whatever the game shows.
        int price = int.Parse(Row<UILabel>(Slot(2) + "/SlotState/Live/RubyCureBtn/Label").text);
        int ruby = PlayerManager.GetInst().GetRuby();
        Row<LobbyScene_CitizenListContent>(Slot(2)).RubyHpCure();
        Ok();
        Assert.Equal(ruby - price, PlayerManager.GetInst().GetRuby());
        // The ruby cure fills Mio's hp to her maximum and frees her slot at once.
        Assert.Equal(CharacterManager.GetInst().GetMaxHp(Own((int)mio["srl"])), Own((int)mio["srl"]).m_iHp);
        Assert.Null(RoomManager.GetInst().GetIsCharacterFloorData((int)mio["srl"]));
        Row<LobbyScene_CitizenListContent>(Slot(1)).SlotCancel();
        Shell.Execute("frames 3");
        // Kai was seated only frames ago, so his hp is still 40 when he leaves.
        Assert.Equal(40, Own((int)kai["srl"]).m_iHp);
        Assert.Null(RoomManager.GetInst().GetIsCharacterFloorData((int)kai["srl"]));
        Assert.Contains(Line(Slot(1) + "/SlotState/EmptySlot/Label", "label", "LIVE_EMPTY_SLOT"), Show(ROOM_PANEL));

        // Rin's exp filled level 1 in the production room: touching her takes her to level 2.
        LobbyScene_CharacterUnit rinUnit = Lobby().m_lCharacterUnitList.First(u => u.m_pCharacterOwn.m_iId == (int)rin["srl"]);
        rinUnit.m_isRandomEvent = false;    // the lobby's luck roll found no gold on her this time
        string unit = Shell.PathOf(rinUnit.gameObject);
        // Touching Rin's unit while it holds no random gold turns her full exp into the next
        // level.
        TouchOnly(unit, rinUnit);
        Shell.Execute("frames 3");
        Assert.Equal(100, Own((int)rin["srl"]).GetExp());
        Assert.Equal(2, CharacterManager.GetInst().GetCitizenLevelByExp(Own((int)rin["srl"]).GetExp()));
        Assert.Contains(Line(unit + "/m_pTextMesh", "text", "Lv.2"), Show(unit));
    }

    [Fact]
    public void TheWorkshopCraftsWhenTheTimeIsUpOrForRubyAndACraftCanBeCancelled()
    {
        JsonObject sam = null;
        Lobby(user =>
        {
            // Floors up to 6 are opened, recipe 1 is known, and Sam sits in floor 6 with a start
            // time of 0.
            Floors(user, 3, 4, 5, 6);
            user.Info["gold"] = 1000;
            user.m_pData["itemRecipeIds"].AsArray().Add(1);
            Item(user, 1001, 9);
            Item(user, 1002, 3);
            sam = Citizen(user, "Sam");
            Seat(sam, 6, 1, 0);
        });
        CharacterManager.CharacterOwn own = Own((int)sam["srl"]);
        // Each craft costs 100 gold and three of item 1001. After craft 1 the checks expect 900
        // gold and 6 items, after craft 2 800 and 3, after craft 3 700 and 0.
        for (int craft = 1; craft <= 3; craft++)
        {
            TouchOnly(Room(6));
            Row<LobbyScene_CitizenListContent>(Slot(1)).SelectItemRecipe();
            Shell.Execute("call LobbyScene_ItemRecipeListContent.SelectRecipe");
            Shell.Execute("frames 3");
            Assert.Equal(1, own.m_iProductItemRecipeId);
            Assert.Equal(1000 - 100 * craft, PlayerManager.GetInst().GetGold());
            Assert.Equal(9 - 3 * craft, InventoryManager.GetInst().m_lItemInventory.Where(i => i.m_iId == 1001).Sum(i => i.m_iCount));
            TouchOnly(Room(6));
            if (craft == 1)
            {
                // The time is up (a minute passed on both sides): the item is made.
                OnServer(own.m_iId)["shelterRoomTaskStartTs"] = Now() - 61;
                own.m_iSlotStartTime = Now() - 61;
                Shell.Execute("frames 70");
                Assert.Contains(Line(Slot(1) + "/SlotState/Product/Item/RemainTime/Label", "label", LanguageManager.GetInst().GetText("COMPLETE")), Show(ROOM_PANEL));
                Row<LobbyScene_CitizenListContent>(Slot(1)).ProductComplete();
            }
            else if (craft == 2)
            {
                Shell.Execute("frames 70");
                // The 70 frames let the ruby price label update before it is read.
                int price = int.Parse(Row<UILabel>(Slot(1) + "/SlotState/Product/Item/RubyProductBtn/RubyCount").text);
                int ruby = PlayerManager.GetInst().GetRuby();
                Row<LobbyScene_CitizenListContent>(Slot(1)).RubyProduct();
                Ok();
                Assert.Equal(ruby - price, PlayerManager.GetInst().GetRuby());
            }
            else
            {
                // The third craft is cancelled, and the break skips the item checks, so two
                // crafted items remain.
                Row<LobbyScene_CitizenListContent>(Slot(1)).SlotCancel();
                Ok();
                Assert.Null(RoomManager.GetInst().GetIsCharacterFloorData(own.m_iId));
                Assert.Equal(0, (int)OnServer(own.m_iId)["itemRecipeId"]);
                break;
            }
            Shell.Execute("frames 3");
            // One item 2002 for each finished craft, with the recipe cleared from the citizen.
            Assert.Equal(craft, InventoryManager.GetInst().m_lItemInventory.Where(i => i.m_iId == 2002).Sum(i => i.m_iCount));
            Assert.Equal(0, own.m_iProductItemRecipeId);
        }
        // The server holds the same two crafted items.
        Assert.Equal(2, Me().m_pData["items"].AsArray().Where(i => (int)i["itemId"] == 2002).Sum(i => (int)i["cnt"]));
    }

    [Fact]
    public void AMutantIsCuredStepByStepIntoACitizenAndAnotherIsKicked()
    {
        JsonObject zed = null, yui = null;
        // Floor 3 holds the cure; Zed has pollution 2 and Yui has 1.
        Lobby(user => { Floors(user, 3); zed = Mutant(user, "Zed", 2); yui = Mutant(user, "Yui", 1); });
        Shell.Execute("call LobbyScene_Controller.OpenMutationListPanel InComeWait true");
        string mutants = "SceneController/m_pMutationListPanel/m_pReuseGrid/LobbyScene_MutationListContent";
        string list = Show("SceneController/m_pMutationListPanel/m_pReuseGrid");
        Assert.Contains("Zed", list);
        Assert.Contains("Yui", list);
        // The order of the rows is not fixed, so the row holding Zed is picked from the first two.
        LobbyScene_MutationListContent row = Shell.Find(mutants).GetComponent<LobbyScene_MutationListContent>().GetCellData().m_pCharacterOwn.m_iId == (int)zed["srl"]
            ? Row<LobbyScene_MutationListContent>(mutants) : Row<LobbyScene_MutationListContent>(mutants + "#2");
        row.InRoom();
        Shell.Execute("wait 4");     // the camera shows the first mutant to be cured
        CharacterManager.CharacterOwn own = Own((int)zed["srl"]);
        // Zed now holds work slot 1 of floor 3.
        Assert.Same(own, RoomManager.GetInst().GetRoomFloorData(3).m_dWorkSlotList[1]);

        // The first step is bought with ruby, the second waits its time out.
        TouchOnly(Room(3));
        string cure = ROOM_PANEL + "/m_pMutationReuseGrid/LobbyScene_MutationListContent";
        int price = int.Parse(Row<UILabel>(cure + "/SlotState/RubyCureBtn/RubyCount").text);
        int ruby = PlayerManager.GetInst().GetRuby();
        Row<LobbyScene_MutationListContent>(cure).RubyCure();
        Ok();
        Assert.Equal(ruby - price, PlayerManager.GetInst().GetRuby());
        // The ruby step counts as one cure.
        Assert.Equal(1, own.m_iCureCount);
        // Both clocks are moved back 121 s, so the second step's time is up on both sides.
        OnServer(own.m_iId)["shelterRoomTaskStartTs"] = Now() - 121;
        own.m_iSlotStartTime = Now() - 121;
        Row<LobbyScene_MutationListContent>(cure).Cure();
        Shell.Execute("frames 3");
        Assert.Equal(2, own.m_iCureCount);
        // With two cures done the third call ends the cure: Zed becomes grade 2, waits to come in,
        // and the info panel opens.
        Row<LobbyScene_MutationListContent>(cure).Cure();
        Shell.Execute("frames 3");
        Assert.Equal(2, own.m_pData.m_iGrade);
        Assert.Contains(own, PlayerManager.GetInst().m_lWaitCharacterList);
        Assert.True(Lobby().m_pCitizenInfoPanel.activeSelf);

        // Yui is sent away from the waiting mutants.
        Shell.Execute("call LobbyScene_Controller.OpenMutationListPanel InComeWait true");
        // Zed is no longer a mutant, so Yui's row is the first.
        Row<LobbyScene_MutationListContent>(mutants).RemoveWaitCharacter();
        Ok();
        Assert.DoesNotContain(PlayerManager.GetInst().m_lWaitCharacterList, c => c.m_iId == (int)yui["srl"]);
        // Yui is removed from the server's characters too.
        Assert.Null(m_pServer.Users.FindBySession(PlayerManager.GetInst().m_strSessionId).m_pData["characters"].AsArray().FirstOrDefault(c => (int)c["srl"] == (int)yui["srl"]));
    }

    /// <summary>
    /// Reads the Name label of each active child in grid order.
    /// </summary>
    static List<string> Names(string grid)
    {
        Transform t = Shell.Find(grid).transform;
        List<string> names = new List<string>();
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) names.Add(t.GetChild(i).Find("Name").GetComponent<UILabel>().text);
        return names;
    }

    [Fact]
    public void TheCitizenListSortsByEachFieldBothWays()
    {
        Lobby(user =>
        {
            // Bea walks, wishing for something; Cal, hurt, lies in the treatment room; Ann guards the gate.
            JsonObject bea = user.m_pData["characters"][0].AsObject();
            // Bea is the starting citizen, renamed; Ann gets job 3 and Cal job 2.
            JsonObject ann = Citizen(user, "Ann", 3), cal = Citizen(user, "Cal", 2);
            bea["name"] = "Bea";
            bea["jobId"] = 1;
            bea["desireId"] = 1;
            ann["exp"] = 350;
            ann["hp"] = 999;    // whole, whatever their con
            bea["hp"] = 999;
            cal["exp"] = 120;
            cal["hp"] = 10;
            Seat(cal, 2, 1, Now());
            Seat(ann, 1, 1, Now());
            // Con steps down by 4, giving Ann 9, Bea 5 and Cal 1, so the ability sums are 12, 8
            // and 4.
            int con = 9;
            foreach (JsonObject c in new[] { ann, bea, cal })
            {
                c["con"] = con;
                c["dex"] = 1;
                c["str"] = 1;
                c["luck"] = 1;
                con -= 4;
            }
        });
        Shell.Execute("call LobbyScene_Controller.OpenCitizenListPanel AllShow true");
        List<CharacterManager.CharacterOwn> all = PlayerManager.GetInst().m_lCharacterList;
        // Each expected order comes from the same getters and manager calls the game's data
        // offers.
        Dictionary<string, Func<CharacterManager.CharacterOwn, IComparable>> fields = new Dictionary<string, Func<CharacterManager.CharacterOwn, IComparable>>
        {
            ["Level"] = c => c.GetExp(),
            ["Name"] = c => c.m_pData.m_strName,
            ["Job"] = c => c.m_pData.m_iJobId,
            ["State"] = c => CharacterManager.GetInst().GetNowCharacterStateRank(c),
            ["Happiness"] = c => CharacterManager.GetInst().GetNowHappinessRate(c),
            ["Ability"] = c => c.GetCon() + c.GetDex() + c.GetStr() + c.GetLuck(),
        };
        foreach (KeyValuePair<string, Func<CharacterManager.CharacterOwn, IComparable>> field in fields)
        {
            Shell.Execute("call LobbyScene_CitizenListPanel.SetSortType " + field.Key);
            List<string> down = all.OrderBy(field.Value).Select(c => c.m_pData.m_strName).ToList();
            List<string> shown = Names(LIST);
            // The panel keeps the direction it had: Up shows the larger first.
            if (shown.SequenceEqual(down)) Shell.Execute("call LobbyScene_CitizenListPanel.UpdateSortRankBtn");
            // After at most one toggle the panel shows the larger first, the reverse of OrderBy's
            // ascending list; the next toggle turns it ascending.
            Assert.Equal(Enumerable.Reverse(down), Names(LIST));
            Shell.Execute("call LobbyScene_CitizenListPanel.UpdateSortRankBtn");
            Assert.Equal(down, Names(LIST));
        }
    }

    [Fact]
    public void TheInfoPanelRenamesLevelsUpResetsADesireLocksAndKicks()
    {
        JsonObject kai = null;
        Lobby(user => { kai = Citizen(user, "Kai"); kai["desireId"] = 1; });
        CharacterManager.CharacterOwn own = Own((int)kai["srl"]);
        Select(kai);
        Shell.Execute("call LobbyScene_Controller.OpenCitizenInfoPanel ListSelect");
        string info = "SceneController/m_pCitizenInfoPanel";

        Shell.Execute("call LobbyScene_CitizenInfoPanel.OpenChangeName");
        // An empty name gives error 1 and the refused word gives error 2, and in both cases the
        // name stays unchanged.
        foreach (string refused in new[] { "", "badword99" })
        {
            Shell.Find(info + "/m_pChangeNameBack/ChangeName").GetComponent<UIInput>().value = refused;
            Shell.Execute("call LobbyScene_CitizenInfoPanel.ChangeNameBtn");
            Shell.Execute("frames 3");
            Assert.Contains(LanguageManager.GetInst().GetText("CHANGE_NAME_ERROR_" + (refused == "" ? 1 : 2)), Show(FEEDBACK + "/OkBack"));
            Assert.Equal("Kai", own.m_pData.m_strName);
        }
        // The input command types the new name into the field.
        Shell.Execute("input " + info + "/m_pChangeNameBack/ChangeName Nova");
        Shell.Execute("call LobbyScene_CitizenInfoPanel.ChangeNameBtn");
        Shell.Execute("frames 3");
        Assert.Equal("Nova", own.m_pData.m_strName);
        Assert.Equal("Nova", (string)OnServer(own.m_iId)["name"]);
        Assert.False(Shell.Find(info + "/m_pChangeNameBack").activeSelf);

        // A level for the level's gold; ten failed tries before make this one sure.
        int gold = PlayerManager.GetInst().GetGold();
        Shell.Execute("call LobbyScene_CitizenInfoPanel.OpenLevelUp");
        PlayerManager.GetInst().m_iLevelUpFailCount = 10;
        Shell.Execute("call LobbyScene_CitizenInfoPanel.LevelUpBtn");
        Shell.Execute("frames 3");
        Assert.Equal(2, CharacterManager.GetInst().GetCitizenLevelByExp(own.GetExp()));
        // The level cost 100 gold, and success set the fail count back to 0.
        Assert.Equal(gold - 100, PlayerManager.GetInst().GetGold());
        Assert.Equal(0, PlayerManager.GetInst().m_iLevelUpFailCount);

        int ruby = PlayerManager.GetInst().GetRuby();
        Shell.Execute("call LobbyScene_CitizenInfoPanel.DesireClearBtn");
        Ok();
        Assert.Equal(0, own.m_iDesireId);
        // Clearing the desire costs desire 1's m_iAccelRuby.
        Assert.Equal(ruby - CharacterManager.GetInst().GetDesire(1).m_iAccelRuby, PlayerManager.GetInst().GetRuby());

        // Locked, Kai may not be kicked; unlocked, he is.
        Shell.Execute("call LobbyScene_CitizenInfoPanel.LockBtn");
        Shell.Execute("call LobbyScene_CitizenInfoPanel.KickBtn");
        Assert.Contains(Dialog("OkBack", "LOCK_CHARACTER"), Show(FEEDBACK));
        Shell.Execute("call UI_Ok.OkBtn");
        Shell.Execute("call LobbyScene_CitizenInfoPanel.LockBtn");
        Assert.False(CharacterManager.GetInst().isLockCitizen(own.m_iId));
        Shell.Execute("call LobbyScene_CitizenInfoPanel.KickBtn");
        Ok();
        Assert.DoesNotContain(own, PlayerManager.GetInst().m_lCharacterList);
        Assert.False(Lobby().m_pCitizenInfoPanel.activeSelf);
        // Only the starting citizen is left on the server.
        Assert.Single(Me().m_pData["characters"].AsArray());
    }

    [Fact]
    public void ArrivalsAreLetInOrSentAwayAndRemoveAllSparesTheLocked()
    {
        JsonObject ava = null, bo = null, dee = null;
        Lobby(user =>
        {
            ava = Citizen(user, "Ava");
            bo = Citizen(user, "Bo");
            dee = Citizen(user, "Dee");
            JsonObject eve = Citizen(user, "Eve");
            // Four arrivals wait outside, along with two mutants.
            foreach (JsonObject c in new[] { ava, bo, dee, eve }) c["isInside"] = false;
            Mutant(user, "Mu", 1);
            Mutant(user, "Mo", 2);
        });
        Shell.Execute("call LobbyScene_Controller.OpenCitizenListPanel InComeWait true");
        // Sorted, because the list's order is not fixed.
        Assert.Equal(new[] { "Ava", "Bo", "Dee", "Eve" }, Names(LIST).OrderBy(n => n));

        // Letting Ava in moves her to the citizens and gives her a unit in the lobby.
        Row<LobbyScene_CitizenListContent>(RowOf((int)ava["srl"])).InComeRoom();
        Shell.Execute("frames 3");
        Assert.Contains(Own((int)ava["srl"]), PlayerManager.GetInst().m_lCharacterList);
        Assert.Contains(Lobby().m_lCharacterUnitList, u => u.m_pCharacterOwn.m_iId == (int)ava["srl"]);
        Row<LobbyScene_CitizenListContent>(RowOf((int)bo["srl"])).RemoveWaitCharacter();
        Ok();
        Assert.DoesNotContain(PlayerManager.GetInst().m_lWaitCharacterList, c => c.m_iId == (int)bo["srl"]);
        Assert.Equal(new[] { "Dee", "Eve" }, Names(LIST).OrderBy(n => n));

        CharacterManager.GetInst().LockCitizen((int)dee["srl"]);
        Shell.Execute("call LobbyScene_CitizenListPanel.AllRemoveBtn");
        Ok();
        // With Dee locked, removing all leaves Dee as the only waiting citizen of grade 2.
        Assert.Equal(new[] { "Dee" }, PlayerManager.GetInst().m_lWaitCharacterList.Where(c => c.m_pData.m_iGrade == 2).Select(c => c.m_pData.m_strName));

        Shell.Execute("call LobbyScene_Controller.OpenMutationListPanel InComeWait true");
        Shell.Execute("call LobbyScene_MutationListPanel.AllRemoveBtn");
        Ok();
        Assert.DoesNotContain(PlayerManager.GetInst().m_lWaitCharacterList, c => c.m_pData.m_iGrade == 1);
        Assert.Equal(3, Me().m_pData["characters"].AsArray().Count);     // the first citizen, Ava and Dee
    }

    [Fact]
    public void RpIsCuredForOneCitizenFromItsInfoOrTheListAndForAll()
    {
        JsonObject kai = null, mio = null;
        // Kai starts at 40 rp and Mio at 60, with 2000 gold to pay for cures.
        Lobby(user => { user.Info["gold"] = 2000; kai = Citizen(user, "Kai"); kai["rp"] = 40; mio = Citizen(user, "Mio"); mio["rp"] = 60; });
        int perRp = int.Parse(GlobalManager.GetInst().GetConstValue("RP_CURE_BY_GOLD"));
        CharacterManager.CharacterOwn k = Own((int)kai["srl"]), m = Own((int)mio["srl"]);
        int gold = PlayerManager.GetInst().GetGold(), max = CharacterManager.GetInst().GetMaxRp(k);

        Select(kai);
        Shell.Execute("call LobbyScene_Controller.OpenCitizenInfoPanel ListSelect");
        Shell.Execute("call LobbyScene_CitizenInfoPanel.RpCureBtn");
        Ok();
        Assert.Equal(max, k.m_iRp);
        // Each missing rp costs perRp gold; gold -= keeps a running expectation for the steps that
        // follow.
        Assert.Equal(gold -= (max - 40) * perRp, PlayerManager.GetInst().GetGold());

        // Both the client and the server get the new rp, so the server prices the same cure the
        // client expects.
        k.m_iRp = 100;
        OnServer(k.m_iId)["rp"] = 100;
        m.m_iRp = 90;
        OnServer(m.m_iId)["rp"] = 90;
        // Called straight on the web request; the expected cost is the sum of both citizens'
        // missing rp.
        Lobby().m_pLobbyWebRequest.AllCitizenRpCure(1);
        Shell.Execute("frames 3");
        Assert.Equal(max, k.m_iRp);
        Assert.Equal(CharacterManager.GetInst().GetMaxRp(m), m.m_iRp);
        Assert.Equal(gold -= (max - 100 + CharacterManager.GetInst().GetMaxRp(m) - 90) * perRp, PlayerManager.GetInst().GetGold());

        m.m_iRp = 50;
        OnServer(m.m_iId)["rp"] = 50;
        Shell.Execute("call LobbyScene_Controller.OpenCitizenListPanel AllShow true");
        string row = RowOf(m.m_iId);
        Row<LobbyScene_CitizenListContent>(row).RpCureBtn();
        Ok();
        Assert.Contains(Line(row + "/Rp/Label", "label", CharacterManager.GetInst().GetMaxRp(m) + " / " + CharacterManager.GetInst().GetMaxRp(m)), Show(row));
        // The server's gold matches the running total minus Mio's cure from the list row.
        Assert.Equal(gold - (CharacterManager.GetInst().GetMaxRp(m) - 50) * perRp, (int)Me().Info["gold"]);
    }

    [Fact]
    public void AnExplorerBackShowsWhatItFoundAndCollectingBringsItIn()
    {
        JsonObject rex = null, mu = null, mo = null;
        Lobby(user =>
        {
            rex = Citizen(user, "Rex");
            // Rex is exploring with two of 1001 and one of 1002 on him. The two mutants are taken
            // out of the characters and carried as his rescued.
            rex["isExplore"] = true;
            Item(user, 1001, 2, (int)rex["srl"]);
            Item(user, 1002, 1, (int)rex["srl"]);
            // explore/exit keeps the rescued on the explorer until it reports.
            mu = Mutant(user, "Mu", 1);
            mo = Mutant(user, "Mo", 2);
            user.m_pData["characters"].AsArray().Remove(mu);
            user.m_pData["characters"].AsArray().Remove(mo);
            rex["rescueCharacters"] = new JsonArray(mu, mo);
        });
        Shell.Execute("call LobbyScene_Controller.OpenCitizenListPanel AllShow true");
        Shell.Execute("tap " + RowOf((int)rex["srl"]));
        string panel = "SceneController/m_pExploreReturnPanel";
        Transform table = Lobby().m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().m_pExploreReturnListTable.transform;
        // The return table lists an item row for each of the two ids and a row for each of the two
        // rescued.
        Assert.Equal(new[] { 1001, 1002 }, table.Cast<Transform>().Select(t => t.GetComponent<LobbyScene_ItemListContent>()).Where(c => c != null).Select(c => c.m_pItemOwn.m_iId).OrderBy(i => i));
        Assert.Equal(2, table.Cast<Transform>().Count(t => t.GetComponent<LobbyScene_MutationWaitListContent>() != null));

        // One of the two scraps is sold on the spot, for the grade's sell gold.
        int gold = PlayerManager.GetInst().GetGold();
        // Sell mode is opened, one 1001 is counted up, and the sale is confirmed, so one of the
        // two is sold.
        Shell.Execute("call LobbyScene_ExploreReturnPanel.BundleSellBtn");
        LobbyScene_ItemListContent scrap = table.Cast<Transform>().Select(t => t.GetComponent<LobbyScene_ItemListContent>()).First(c => c != null && c.m_pItemOwn.m_iId == 1001);
        scrap.BundleItemCountUp();
        Shell.Execute("call LobbyScene_ExploreReturnPanel.BundleSellOkBtn");
        Shell.Execute("wait 2");
        ItemManager.ItemData data = ItemManager.GetInst().GetItemData(1001);
        // The gold rose by the sell gold of item 1001's grade.
        Assert.Equal(gold + ItemManager.GetInst().GetItemGrade(data.m_iType, data.m_iGrade, data.m_iGradeLevel).m_iSellGold, PlayerManager.GetInst().GetGold());
        Assert.Equal(1, Own((int)rex["srl"]).m_lHaveItem.First(i => i.m_iId == 1001).m_iCount);

        // Mo (pollution 2) is left behind; the rest is collected.
        table.Cast<Transform>().First(t => t.GetComponent<LobbyScene_MutationWaitListContent>() != null && t.Find("PollutionLabel").GetComponent<UILabel>().text == "2 / 2")
            .GetComponent<LobbyScene_MutationWaitListContent>().Remove();
        Shell.Execute("frames 3");
        Assert.Single(table.Cast<Transform>(), t => t.GetComponent<LobbyScene_MutationWaitListContent>() != null);
        Shell.Execute("call LobbyScene_ExploreReturnPanel.ExploreReturnBtn");
        Shell.Execute("frames 3");
        Assert.False(Shell.Find(panel).activeSelf);
        Assert.Empty(PlayerManager.GetInst().m_lExploreWaitList);
        // Collecting moves one of each item into the inventory.
        Assert.Equal(new[] { 1, 1 }, new[] { 1001, 1002 }.Select(id => InventoryManager.GetInst().m_lItemInventory.Where(i => i.m_iId == id).Sum(i => i.m_iCount)));
        Assert.Equal(new[] { "Mu" }, PlayerManager.GetInst().m_lWaitCharacterList.Select(c => c.m_pData.m_strName));
        // On the server both items now belong to the inventory, srl 0.
        Assert.Equal(new[] { 0, 0 }, Me().m_pData["items"].AsArray().Select(i => (int)i["characterSrl"]));
        Assert.False((bool)OnServer((int)rex["srl"])["isExplore"]);
    }

    [Fact]
    public void ADesireComesAfterItsIntervalAndNoneWhenNoCitizenCanWish()
    {
        // The interval in seconds: 30 minutes is 1800.
        int interval = 30 * 60;
        // The client's clock may run a second behind the server's (both are read in whole seconds).
        Lobby(user => user.Info["lastDesireTs"] = Now() - interval - 2);
        Assert.Equal(interval, int.Parse(GlobalManager.GetInst().GetConstValue("DESIRE_INTERVAL")) * 60);
        // Two seconds run; the result must be empty, and a desire must have come to the one
        // citizen, matching on the server.
        Assert.Empty(RunSeconds(2));
        CharacterManager.CharacterOwn own = Assert.Single(PlayerManager.GetInst().m_lCharacterList);
        Assert.NotEqual(0, own.m_iDesireId);
        Assert.Equal(own.m_iDesireId, (int)OnServer(own.m_iId)["desireId"]);

        // Every citizen waits outside when the next interval has passed: the check finds no one and passes.
        Me().m_pData["characters"].AsArray().Clear();
        Mutant(Me(), "Yui", 1);
        ToLobby(true);
        PlayerManager.GetInst().m_iLastDesireTime = Now() - interval - 2;
        Assert.Empty(RunSeconds(2));
        // The check still moves the last desire time forward, to within one interval of now.
        Assert.True(Now() - PlayerManager.GetInst().m_iLastDesireTime <= interval);
    }

    [Fact]
    public void TheGateRepairTheRandomEventAndTheLobbyAdBoxPayWhatTheyShow()
    {
        JsonObject rin = null;
        Lobby(user =>
        {
            Floors(user, 3, 4);
            // The server gives the gate 50 hp.
            user.Info["gateHp"] = 50;
            rin = Citizen(user, "Rin");
            Seat(rin, 4, 1, Now());
        });

        // A fight left the gate at 50 of its 100.
        int gold = PlayerManager.GetInst().GetGold();
        TouchOnly(Room(1));
        Shell.Execute("call LobbyScene_RoomPanel.RepairGate");
        // The price is the 50 missing hp times the per-hp price.
        int price = 50 * int.Parse(GlobalManager.GetInst().GetConstValue("GATE_REPAIR_PRICE_PER_HP"));
        Assert.Contains(LanguageManager.GetInst().GetText("GATE_REPAIR", price.ToString()), Show(FEEDBACK + "/OkCancelBack"));
        Ok();
        // Repaired, the gate holds the sum of every unlocked floor's hp.
        int full = RoomManager.GetInst().m_lRoomFloorData.Where(f => !f.m_isLock).Sum(f => RoomManager.GetInst().GetRoomNowLevelData(f).m_iHp);
        Assert.Equal(full, SceneTransManager.GetInst().GetGateHp());
        Assert.Equal(gold -= price, PlayerManager.GetInst().GetGold());
        Assert.Contains(Line(Room(1) + "/m_pGateHpText", "text", full + "/" + full), Show(Room(1)));

        // Rin found gold at work: the room's production, shown over her head.
        LobbyScene_CharacterUnit unit = Lobby().m_lCharacterUnitList.First(u => u.m_pCharacterOwn.m_iId == (int)rin["srl"]);
        // The random event is forced, so touching Rin pays the room's production.
        unit.m_isRandomEvent = true;
        int amount = RoomManager.GetInst().GetProductionAmount(RoomManager.GetInst().GetRoomFloorData(4));
        TouchOnly(Shell.PathOf(unit.gameObject), unit);
        Shell.Execute("frames 3");
        Assert.Contains(Line(Shell.PathOf(unit.gameObject) + "/m_pTextMesh", "text", "+" + amount + "N"), Show(Shell.PathOf(unit.gameObject)));
        Shell.Execute("wait 3");
        // gold += amount keeps the running expected gold.
        Assert.Contains(Line("SceneController/m_pGoldLabel", "label", gold += amount), Show("SceneController/m_pGoldLabel"));

        // The lobby's ad box falls; touched and watched, it gives the item its reward shows.
        Lobby().m_pLobbyWebRequest.LobbyRandomAdReNew();
        Shell.Execute("wait 6");
        TouchOnly(Shell.PathOf(Lobby().m_pLobbyRandomAdBoxObj));
        Assert.Contains("SceneController/m_pBoxRewardInfoPanel/Box  sprite lobby_adbox", Show("SceneController/m_pBoxRewardInfoPanel"));
        Shell.Execute("call LobbyScene_BoxRewardInfoPanel.OkBtn");
        Shell.Execute("frames 5");
        // The result panel is updated, then the wait lets the reward arrive.
        Shell.Execute("call LobbyScene_RewardResultPanel.UpdateRewardResult");
        Shell.Execute("wait 3");
        // The ad gacha's item: what the reward shows is what the inventory holds.
        JsonNode item = Me().m_pData["items"].AsArray().Single();
        Assert.Contains("/m_pRewardContent/Name  label \"" + LanguageManager.GetInst().GetText("ITEM_" + (int)item["itemId"]) + "\"", Show(Shell.PathOf(Lobby().m_pRewardResultPanel)));
        Assert.Equal((int)item["itemId"], InventoryManager.GetInst().m_lItemInventory.Single().m_iId);
        // Watching the ad counted one lobby ad.
        Assert.Equal(1, (int)Me().Info["lobbyAdCnt"]);
    }
}
