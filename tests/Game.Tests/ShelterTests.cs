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
    const string ROOMS = "SceneController/m_pRooms/";
    const string ROOM_PANEL = "SceneController/m_pRoomPanel";
    const string LIST = "SceneController/m_pCitizenListPanel/m_pReuseGrid";

    static LobbyScene_Controller Lobby() { return GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>(); }

    GameServer.User Me() { return m_pServer.Users.FindBySession(PlayerManager.GetInst().m_strSessionId); }

    static int Now() { return GameServer.Users.Now(); }

    /// <summary>A new guest in the lobby whose server state the setup changes; then its next login.</summary>
    void Lobby(Action<GameServer.User> setup)
    {
        ToLobby();
        setup(Me());
        ToLobby(true);
    }

    static void Floors(GameServer.User user, params int[] ids)
    {
        foreach (int id in ids) user.m_pData["shelterFloors"].AsArray().Add(new JsonObject { ["shelterFloorId"] = id, ["level"] = 1 });
    }

    JsonObject Citizen(GameServer.User user, string name, int jobId = 1)
    {
        JsonObject c = m_pServer.Users.NewCitizen(1, 1);
        c["name"] = name;
        c["jobId"] = jobId;
        user.m_pData["characters"].AsArray().Add(c);
        return c;
    }

    JsonObject Mutant(GameServer.User user, string name, int pollutionLevel)
    {
        JsonObject c = Citizen(user, name);
        c["grade"] = 1;
        c["pollutionLevel"] = pollutionLevel;
        c["isInside"] = false;
        return c;
    }

    static void Item(GameServer.User user, int itemId, int cnt, int characterSrl = 0)
    {
        user.m_pData["items"].AsArray().Add(new JsonObject { ["characterSrl"] = characterSrl, ["itemId"] = itemId, ["cnt"] = cnt });
    }

    static void Seat(JsonObject c, int floorId, int slot, int startTs)
    {
        c["shelterFloorId"] = floorId;
        c["shelterRoomSlot"] = slot;
        c["shelterRoomTaskStartTs"] = startTs;
    }

    static CharacterManager.CharacterOwn Own(int srl) { return PlayerManager.GetInst().m_lCharacterList.Concat(PlayerManager.GetInst().m_lWaitCharacterList).First(c => c.m_iId == srl); }

    static void Select(JsonObject c) { Lobby().m_pSelectCharacter = Own((int)c["srl"]); }

    static string Room(int floorId) { return ROOMS + Lobby().GetRoomById(floorId).name; }

    static string Line(string path, string kind, object text) { return path + "  " + kind + " \"" + text + "\""; }

    static void Ok() { Shell.Execute("call UI_OkCancel.OkBtn"); Shell.Execute("frames 5"); }

    [Fact]
    public void ProducedGoldIsCollectedAndTheGoldLabelCountsUp()
    {
        Lobby(user =>
        {
            Floors(user, 3, 4);
            Seat(Citizen(user, "Kai"), 4, 1, Now());
            Seat(Citizen(user, "Mio", 2), 4, 2, Now());
            user.Info["lastProductTs"] = Now() - 100;
        });
        Shell.Execute("frames 70");
        int amount = RoomManager.GetInst().GetTotalProductionAmount();
        int gold = PlayerManager.GetInst().GetGold();
        Assert.Contains(Line("SceneController/m_pCreateBtn/Create/Gold", "label", amount), Show("SceneController/m_pCreateBtn"));

        Shell.Execute("call LobbyScene_Controller.CreateGold");
        Shell.Execute("wait 4");
        Assert.Equal(gold + amount, (int)Me().Info["gold"]);
        Assert.Contains(Line("SceneController/m_pGoldLabel", "label", gold + amount), Show("SceneController/m_pGoldLabel"));
        Assert.Contains("SceneController/m_pCreateBtn/RemainTime", Show("SceneController/m_pCreateBtn"));

        // Too soon for the next production: the server refuses it.
        Lobby().m_pLobbyWebRequest.CreateGold();
        Shell.Execute("frames 3");
        Assert.Equal(gold + amount, PlayerManager.GetInst().GetGold());
    }

    [Fact]
    public void TheUnlockPanelListsTheConditionsAndAFloorOpensOnlyWhenTheyHold()
    {
        Lobby(user => { Floors(user, 3, 4, 5); user.Info["gold"] = 1000; user.m_pData["characters"][0]["jobId"] = 2; });
        Shell.Execute("touch " + Room(6));
        Shell.Execute("frames 2");
        string panel = Show("SceneController/m_pUnLockRoomPanel");
        Assert.Contains(Line("SceneController/m_pUnLockRoomPanel/OpenBtn/Gold", "label", 800), panel);
        Assert.Contains("m_pJobConditionGrid/m_pJobConditionContent(Clone)/Count  label \"(0/1)\"", panel);
        Assert.Contains("m_pItemConditionGrid/m_pItemConditionContent(Clone)/Count  label \"0/3\"", panel);

        // Without the conditions the server refuses it too.
        Lobby().m_pLobbyWebRequest.UnlockFloor(6);
        Shell.Execute("frames 3");
        Assert.Contains(SubUtill.GetApiCode("shelterFloor/unlock") + "\\n" + LanguageManager.GetInst().GetText("ROOM_UNLOCK_ERROR_2"), Show(FEEDBACK + "/m_pOkPanel"));
        Assert.True(RoomManager.GetInst().GetRoomFloorData(6).m_isLock);

        ToLobby(true);
        Citizen(Me(), "Kai");
        Item(Me(), 1001, 3);
        ToLobby(true);
        Shell.Execute("touch " + Room(6));
        Shell.Execute("call LobbyScene_UnlockFloorPanel.UnLockFloorBtn");
        Shell.Execute("wait 2");
        Assert.False(RoomManager.GetInst().GetRoomFloorData(6).m_isLock);
        Assert.Contains(Line("SceneController/m_pGoldLabel", "label", 200), Show("SceneController/m_pGoldLabel"));
        Assert.Empty(InventoryManager.GetInst().m_lItemInventory);
        Assert.Empty(Me().m_pData["items"].AsArray());
        Assert.Equal(7, Lobby().m_pRooms.transform.childCount);
        Assert.False(Lobby().GetRoomById(6).m_pLockObj.activeSelf);

        // Upgrading the gate raises its level and the gate's HP.
        Shell.Execute("touch " + Room(1));
        Shell.Execute("call LobbyScene_RoomPanel.UpgradeFloor");
        Shell.Execute("frames 3");
        int hp = RoomManager.GetInst().m_lRoomFloorData.Where(f => !f.m_isLock).Sum(f => RoomManager.GetInst().GetRoomNowLevelData(f).m_iHp);
        Assert.Equal(2, RoomManager.GetInst().GetRoomFloorData(1).m_iLevel);
        Assert.Equal(hp, SceneTransManager.GetInst().GetGateHp());
        Assert.Contains(Line(Room(1) + "/m_pLevelText", "text", "Lv.2"), Show(Room(1)));
        Assert.Equal(0, (int)Me().Info["gold"]);
    }
}
