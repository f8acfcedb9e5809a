/*
 * Drives the game through text commands to a shell (call, tap, frames, wait, mouse, scene) and
 * reads the screen back as lines of an object path followed by its properties. ToPlay carries a
 * new guest from the lobby through the map select and the citizen list into the first map's play
 * scene. The static helpers then place the player, hold the joystick or remove monsters, so each
 * test looks at one rule. The tests check the play controller's stages, HP, RP, items, buffs,
 * rescues, deaths, doors and results, and what the lobby shows once the results return there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The exploration's jobs from the lobby: the map select, the run on the chained maps, and
/// the results back to the lobby.</summary>
public class ExploreTests : GameSession
{
    /// <summary>
    /// This is the path of the first map's row in the map select. Adding #2 to its last segment
    /// reaches the second map's row, as the unlock test does.
    /// </summary>
    const string MAPS = "SceneController/m_pMapSelectPanel/m_pMapListTable/MapThemaContent";

    /// <summary>
    /// Finds the controller component on the SceneController object, which holds a play controller
    /// only once the play scene has loaded.
    /// </summary>
    static PlayScene_Controller Play() { return GameObject.Find("SceneController").GetComponent<PlayScene_Controller>(); }

    /// <summary>From the lobby, the map select's open map (the first one) and the citizen list's first
    /// citizen, up to the start button.</summary>
    static void SelectCitizen()
    {
        // Frames are run after each call and tap so that the panel and list building they start
        // has finished before the next command.
        Shell.Execute("call LobbyScene_Controller.OpenMapSelectPanel");
        Shell.Execute("frames 30");
        Shell.Execute("call LobbyScene_MapSelectPanel.ShowCitizenList");
        Shell.Execute("frames 10");
        Shell.Execute("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent");
        Shell.Execute("frames 10");
    }

    /// <summary>A new guest's exploration of the first map, its mission list closed.</summary>
    static PlayScene_Controller ToPlay()
    {
        ToLobby();
        SelectCitizen();
        // The 120 frames cover the load of the play scene before its mission list is closed and
        // the controller is looked up.
        Shell.Execute("call LobbyScene_CitizenInfoPanel.GameStartBtn");
        Shell.Execute("frames 120");
        Shell.Execute("call PlayScene_Controller.OkCheckMission");
        Shell.Execute("frames 2");
        return Play();
    }

    /// <summary>The show line of the object at the path.</summary>
    static string Line(string screen, string path)
    {
        // Matches a line equal to the path, or a line starting with the path and the two spaces
        // that come before the properties. A path that is only the start of a longer one is
        // therefore not matched. First throws when no line matches.
        return screen.Split('\n').First(l => l == path || l.StartsWith(path + "  "));
    }

    /// <summary>Takes the current stage's monsters but the first count off the map.</summary>
    static void KeepMonsters(PlayScene_Controller play, int count)
    {
        // Extra monsters are deactivated before they are cut from the list, so they leave both the
        // scene and the stage's count. A count of 0 empties the stage.
        List<Monster> monsters = play.GetNowStage().m_pMonsters;
        for (int i = count; i < monsters.Count; i++) monsters[i].gameObject.SetActive(false);
        monsters.RemoveRange(count, monsters.Count - count);
    }

    /// <summary>Puts the player at the point, and the run under way.</summary>
    static void MoveTo(PlayScene_Controller play, Vector3 pos)
    {
        // The position is set directly rather than walked, so whatever stands at the point acts on
        // it in the next frames or seconds run.
        play.m_pChar.transform.position = pos;
        play.SetStart(true);
    }

    /// <summary>A fresh press of the stick, held toward the direction.</summary>
    static void Hold(Vector2 dir)
    {
        // Releasing first ends any press still held from an earlier Hold, so the stick starts
        // again at 360,640. The move then offsets the press by 100 pixels along the direction.
        Shell.Execute("mouse up 360 640");
        Shell.Execute("mouse down 360 640");
        Shell.Execute("mouse move " + (360 + dir.x * 100) + " " + (640 + dir.y * 100));
    }

    /// <summary>From the current stage's start tile along its open middle row or column.</summary>
    static Vector2 Inward(PlayScene_Controller play)
    {
        // The target is the middle cell's centre: half the width, in integers, plus half a cell.
        // For a width of 11 that is 5 + 0.5 = 5.5. The vector from the start tile to it is
        // normalized for Hold.
        PlayScene_MapGenerator generator = play.GetNowStage().m_pMapGenerator;
        return (new Vector2(generator.m_iMapWidthSellSzie / 2 + 0.5f, generator.m_iMapHeightSellSize / 2 + 0.5f) - (Vector2)generator.m_pStartTile.transform.position).normalized;
    }

    [Fact]
    public void TheMapSelectShowsOpenAndLockedMapsUnlocksOneAndAWeakCitizenGetsTheHpWarning()
    {
        ToLobby();
        // Before any unlock, the first map's row shows the open stage icon and the second map's
        // row shows the locked icon.
        Shell.Execute("call LobbyScene_Controller.OpenMapSelectPanel");
        Shell.Execute("frames 30");
        Shell.Execute("call LobbyScene_MapSelectPanel.UpdatePanel");
        string screen = Show("SceneController/m_pMapSelectPanel");
        Assert.Contains("sprite lobby_map_stage_icon", Line(screen, MAPS + "/Maps/MapSelectContent"));
        Assert.Contains("sprite lobby_map_lockstage_icon", Line(screen, MAPS + "#2/Maps/MapSelectContent"));

        // The second map: the conditions the client checks met, its gold paid by the server.
        PlayerManager.GetInst().m_iMissionClearCnt = 1;
        // The mission clear count, the shelter upgrade count and the first three floors unlocked
        // meet the conditions the client checks. Reading the gold first lets the test check that
        // exactly the map's unlock price is taken.
        PlayerManager.GetInst().m_iShelterUpgradeCnt = 1;
        for (int i = 0; i < 3; i++) RoomManager.GetInst().m_lRoomFloorData[i].m_isLock = false;
        int gold = PlayerManager.GetInst().GetGold();
        // The tap picks the row, SelectToggle takes it as the chosen map and UnlockMap asks for
        // the unlock. The 30 frames cover the answer.
        Shell.Execute("tap " + MAPS + "#2/Maps/MapSelectContent");
        Shell.Execute("call LobbyScene_MapSelectPanel.SelectToggle");
        Shell.Execute("call LobbyScene_MapSelectPanel.UnlockMap");
        Shell.Execute("frames 30");
        Assert.False(MapManager.GetInst().GetMapData(2).m_isLock);
        Assert.Equal(gold - MapManager.GetInst().GetMapData(2).m_iUnlockGold, PlayerManager.GetInst().GetGold());
        Assert.Contains("sprite lobby_map_stage_icon", Line(Show("SceneController/m_pMapSelectPanel"), MAPS + "#2/Maps/MapSelectContent"));

        // The second map opens the invasion too.
        Assert.Contains(Dialog("OkBack", "INVASION_UNLOCK_SHOW"), Show(FEEDBACK));
        // The invasion dialog is closed so the next selection's dialog can be read on its own.
        Shell.Execute("call UI_Ok.OkBtn");

        // Short of half its HP, the citizen is not sent to the first map.
        Shell.Execute("tap " + MAPS + "/Maps/MapSelectContent");
        Shell.Execute("call LobbyScene_MapSelectPanel.SelectToggle");
        Shell.Execute("call LobbyScene_MapSelectPanel.ShowCitizenList");
        Shell.Execute("frames 10");
        // HP 1 is set after the list is built and before the row is tapped, so the tap's check
        // sees a citizen short of half its max HP. The warning dialog shows and the scene stays
        // the lobby.
        PlayerManager.GetInst().m_lCharacterList[0].m_iHp = 1;
        Shell.Execute("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent");
        Shell.Execute("frames 10");
        Assert.Contains(Dialog("ImgOkCancelBack", "WARNING_OK_CANCEL_1_MAIN"), Show(FEEDBACK));
        Assert.Equal("LobbyScene", Shell.Execute("scene").Trim());
    }

    [Fact]
    public void StartingBuildsTheChainedStagesFilledByTheirDataWithThePlayerOnTheStartTile()
    {
        // Starting sets the player's last quest id to the selected map's id.
        PlayScene_Controller play = ToPlay();
        Assert.Equal("PlayScene", Shell.Execute("scene").Trim());
        MapManager.MapData map = MapManager.GetInst().GetNowSelectMap();
        Assert.Equal(map.m_iId, PlayerManager.GetInst().m_iLastQuestId);

        // There is one stage per stage-data entry, keyed from 1. Each is built to its data's
        // width, holds one box per item box and buff box counted, has at least one monster, and
        // has different entry and exit sides.
        Dictionary<int, PlayScene_Controller.Stage> stages = play.GetStageMap();
        Assert.Equal(map.m_aStageData.Length, stages.Count);
        for (int i = 1; i <= stages.Count; i++)
        {
            PlayScene_Controller.Stage stage = stages[i];
            StageManager.StageData data = StageManager.GetInst().GetStageById(stage.m_iId);
            Assert.Equal(data.m_iSizeX, stage.m_pMapGenerator.m_iMapWidthSellSzie);
            Assert.Equal(data.m_iItemBoxCnt + data.m_iBuffBoxCnt, stage.m_pItemBoxObjs.Count);
            Assert.NotEmpty(stage.m_pMonsters);
            Assert.NotEqual(stage.m_pMapGenerator.m_ePrevEdgePos, stage.m_pMapGenerator.m_eNextEdgePos);
            if (i > 1)
            {
                // Leaving through one side arrives at the opposite side of the next map.
                PlayScene_MapGenerator.Direction exit = stages[i - 1].m_pMapGenerator.m_eNextEdgePos;
                // A top exit enters the next stage at its bottom, a bottom exit at its top and a
                // left exit at its right. Any other exit enters at the left.
                Assert.Equal(exit == PlayScene_MapGenerator.Direction.Top ? PlayScene_MapGenerator.Direction.Bottom :
                             exit == PlayScene_MapGenerator.Direction.Bottom ? PlayScene_MapGenerator.Direction.Top :
                             exit == PlayScene_MapGenerator.Direction.Left ? PlayScene_MapGenerator.Direction.Right : PlayScene_MapGenerator.Direction.Left,
                             stage.m_pMapGenerator.m_ePrevEdgePos);
            }
        }

        float x, y;
        // The player stands exactly on stage 1's start position, and that tile counts as safe.
        stages[1].GetStartPos(out x, out y);
        Assert.Equal(new Vector2(x, y), (Vector2)play.m_pChar.transform.position);
        Assert.Equal(Character.TileState.Safe, play.m_pChar.GetTileState());
        CharacterManager.CharacterOwn citizen = PlayerManager.GetInst().m_pSelectCharacter;
        int maxHp = CharacterManager.GetInst().GetMaxHp(citizen);
        string screen = Show();
        // The HP bar reads current HP over max HP. Gold starts at 0, items at 0 over the citizen's
        // carry limit, and kills at 0 over stage 1's monster count.
        Assert.Contains("SceneController/m_pHpBar/GameObject  label \"" + citizen.m_iHp + " / " + maxHp + "\"", screen);
        Assert.Contains("SceneController/m_pInGamePanel/ExploreInfo/NowGold/Label  label \": 0\"", screen);
        Assert.Contains("SceneController/m_pInGamePanel/ExploreInfo/NowItemCount  label \"0 / " + CharacterManager.GetInst().GetItemMaxCount(citizen) + "\"", screen);
        Assert.Contains("SceneController/m_pInGamePanel/ExploreInfo/NowMonster/Label  label \": 0 / " + stages[1].m_pMonsters.Count + "\"", screen);
    }

    [Fact]
    public void TheJoystickWalksThePlayerTheCameraFollowsAndPauseStopsIt()
    {
        PlayScene_Controller play = ToPlay();
        Vector3 start = play.m_pChar.transform.position;
        // Toward the map's middle, from its entry.
        PlayScene_MapGenerator generator = play.GetNowStage().m_pMapGenerator;
        Vector2 middle = new Vector2(generator.m_iMapWidthSellSzie / 2.0f, generator.m_iMapHeightSellSize / 2.0f);
        Vector2 dir = (middle - (Vector2)start).normalized;
        // Pressing and moving the mouse 100 pixels holds the stick toward the middle. One second
        // of walking must cover 3 to 4.5 units.
        Shell.Execute("mouse down 360 640");
        Shell.Execute("mouse move " + (360 + dir.x * 100) + " " + (640 + dir.y * 100));
        Assert.Empty(RunSeconds(1));
        float walked = Vector2.Distance(start, play.m_pChar.transform.position);
        Assert.InRange(walked, 3.0f, 4.5f);
        Assert.True(play.IsStart());
        // The navigator label starts with the walked distance rounded to whole units and a period.
        // The first camera stays within one unit of the player.
        Assert.Contains("SceneController/m_pNavigatorDistance  label \"" + string.Format("{0:0}.", walked), Show("SceneController/m_pNavigatorDistance"));
        Assert.InRange(Vector2.Distance(play.m_pCamera1.transform.position, play.m_pChar.transform.position), 0.0f, 1.0f);
        // The map's own walking mission counts each unit walked, and its toast shows.
        MissionManager.MissionData mission = PlayerManager.GetInst().m_pMissionList.First(m => m.m_eMissionType == MissionManager.MissionType.AccDistance && m.m_iQuestId == MapManager.GetInst().GetNowSelectMap().m_iId);
        // Progress counts whole units, so it may trail the walked distance by one.
        Assert.InRange(mission.m_iProgress, (int)walked - 1, (int)walked);

        // Each StopGame call toggles the pause. The first stops the player under the held stick
        // and shows the resume button, and the second lets him walk on.
        Shell.Execute("call PlayScene_Controller.StopGame");
        Vector3 paused = play.m_pChar.transform.position;
        Shell.Execute("wait 1");
        Assert.Equal(paused, play.m_pChar.transform.position);
        Assert.Contains("SceneController/m_pMissionList/ResumeBtn", Show("SceneController/m_pMissionList"));
        Shell.Execute("call PlayScene_Controller.StopGame");
        Shell.Execute("wait 0.5");
        Assert.NotEqual(paused, play.m_pChar.transform.position);

        // Releasing the stick stops the walk within two frames. The mission state line then shows
        // the walking mission's progress text.
        Shell.Execute("mouse up 360 640");
        Shell.Execute("frames 2");
        Vector3 still = play.m_pChar.transform.position;
        Shell.Execute("wait 0.5");
        Assert.Equal(still, play.m_pChar.transform.position);
        Assert.Contains("SceneController/m_pMissionStateTable/MissionState  label \"" + MissionManager.GetInst().GetMissionProgressText(mission) + "\"", Show());
    }

    [Fact]
    public void BoxesGiveItemsUpToTheLimitAndBuffsThatRunDownAndCitizensAreRescued()
    {
        PlayScene_Controller play = ToPlay();
        PlayScene_Controller.Stage stage = play.GetNowStage();
        StageManager.StageData data = StageManager.GetInst().GetStageById(stage.m_iId);
        // With no monsters left, only the boxes, buffs and citizens act on the player.
        KeepMonsters(play, 0);

        // On the first item box nothing is taken 0.2 seconds short of the stage's open time. Once
        // past it, the box is counted and between one item and the carry limit are carried.
        BoxObj itemBox = stage.m_pItemBoxObjs[0];
        MoveTo(play, itemBox.transform.position);
        Assert.Empty(RunSeconds(data.m_fItemBoxOpenTime - 0.2f));
        Assert.Empty(play.GetItemList());
        Shell.Execute("wait 0.4");
        Assert.Equal(1, play.m_iGetBoxCnt);
        int carried = play.GetItemList().Values.Sum();
        Assert.InRange(carried, 1, CharacterManager.GetInst().GetItemMaxCount(play.m_pChar.m_pCharacterOwn));
        Assert.Contains("NowItemCount  label \"" + carried + " / ", Show("SceneController/m_pInGamePanel"));
        // A new row in the message grid shows the pickup's item icon.
        Assert.Contains("ExploreInfoContent#4/Icon  sprite item_", Show("SceneController/m_pMessageGrid"));

        // At the limit nothing more is taken.
        int limit = CharacterManager.GetInst().GetItemMaxCount(play.m_pChar.m_pCharacterOwn);
        // Adding up to the limit succeeds, one more is refused, and the total stays at the limit.
        Assert.True(play.m_pChar.AddItem(1001, limit - carried));
        Assert.False(play.m_pChar.AddItem(1001, 1));
        Assert.Equal(limit, play.GetItemList().Values.Sum());

        // A buff box's buffs heal; a buff pickup's buff shows in the list and runs down.
        play.m_pChar.SetHp(1);
        play.m_pChar.SetRp(1);
        // Buff boxes follow the item boxes in the box list, so index m_iItemBoxCnt is the first
        // buff box. HP and RP were set to 1 so that its heal shows.
        BoxObj buffBox = stage.m_pItemBoxObjs[data.m_iItemBoxCnt];
        MoveTo(play, buffBox.transform.position);
        Shell.Execute("wait " + (data.m_fBuffBoxOpenTime + 0.2f));
        Assert.True(play.m_pChar.GetHp() > 1 || play.m_pChar.GetRp() > 1);

        // The pickup adds exactly one buff, listed by its resource name. Its consume value falls
        // by about one a second, so 2 seconds take off 1.9 to 2.1.
        MoveTo(play, stage.m_pBuffObjs[0].transform.position);
        Shell.Execute("frames 2");
        Buff buff = Assert.Single(play.m_pChar.m_lBuffList);
        string row = Show("SceneController/m_pBuffGrid");
        Assert.Contains("/Sprite  sprite ingame_buff_item_" + buff.m_pBuffData.m_strResName, row);
        float left = buff.m_fNowConsumeValue;
        Shell.Execute("wait 2");
        Assert.InRange(buff.m_fNowConsumeValue, left - 2.1f, left - 1.9f);

        // Standing on a stage citizen for the rescue time adds it to the rescued list, counts one
        // rescue and hides it.
        CharacterObj citizen = stage.m_pCharacterObjs[0];
        MoveTo(play, citizen.transform.position);
        Shell.Execute("wait " + (data.m_fRescueTime + 0.2f));
        Assert.Same(citizen, Assert.Single(play.GetCharacterList()));
        Assert.Equal(1, play.m_iRescueCnt);
        Assert.False(citizen.gameObject.activeSelf);
    }

    [Fact]
    public void MonstersHurtThePlayerTheBotKillsThemAndPollutionWearsRpAndWarnsOfHp()
    {
        ToLobby();
        // The citizen wears the first bot.
        ItemManager.Item bot = new ItemManager.Item();
        // The first citizen wears the item of the first bot row before the run starts, so the
        // explorer carries that bot into play.
        bot.m_iId = ItemManager.GetInst().m_lItemBotDataList[0].m_iBotItemId;
        bot.m_iCount = 1;
        PlayerManager.GetInst().m_lCharacterList[0].m_lEquipItem.Add(bot);
        SelectCitizen();
        Shell.Execute("call LobbyScene_CitizenInfoPanel.GameStartBtn");
        Shell.Execute("frames 120");
        Shell.Execute("call PlayScene_Controller.OkCheckMission");
        PlayScene_Controller play = Play();
        PlayScene_Controller.Stage stage = play.GetNowStage();

        // The first monster is taken as the target before the others are removed, and the boxes
        // are hidden.
        Monster target = stage.m_pMonsters[0];
        KeepMonsters(play, 1);
        foreach (BoxObj box in stage.m_pItemBoxObjs) box.gameObject.SetActive(false); // no buff box's RP at the corner
        // Away from the monster, off the safe start tile.
        Vector3 corner = target.transform.position.x < stage.m_pMapGenerator.m_iMapWidthSellSzie / 2 ? new Vector3(stage.m_pMapGenerator.m_iMapWidthSellSzie - 0.5f, 0, 0) : new Vector3(0.5f, 0, 0);
        // On each axis the corner is on the far half of the map from the monster and half a cell
        // in from the edge.
        corner.y = target.transform.position.y < stage.m_pMapGenerator.m_iMapHeightSellSize / 2 ? stage.m_pMapGenerator.m_iMapHeightSellSize - 0.5f : 0.5f;
        MoveTo(play, corner);

        // Each tick takes the stage's damage from RP; with RP gone it comes off HP, and below half
        // of it the warning shows.
        StageManager.StageData data = StageManager.GetInst().GetStageById(stage.m_iId);
        // With RP exactly one tick's damage, the first tick empties it. HP starts half a tick
        // above half of max, so the second tick, taken from HP, drops it below half: for max 100
        // and damage 10, HP goes from 55 to 45.
        play.m_pChar.SetRp(data.m_fSufferDamage);
        play.m_pChar.SetHp(play.m_pChar.GetMaxHp() / 2 + data.m_fSufferDamage / 2);
        Shell.Execute("wait " + (data.m_fSufferDamageTime + 0.1f));
        Assert.Equal(0, play.m_pChar.GetRp());
        Shell.Execute("wait " + data.m_fSufferDamageTime);
        Assert.True(play.m_pChar.GetHp() < play.m_pChar.GetMaxHp() / 2);
        Assert.Contains("SceneController/m_pHpWarning", Show());

        // Both in the map's middle, no obstacle in the missiles' way.
        play.m_pChar.SetHp(play.m_pChar.GetMaxHp());
        // HP is refilled first so that the monster's damage shows as a fall from full.
        float hp = play.m_pChar.GetHp();
        int midX = stage.m_pMapGenerator.m_iMapWidthSellSzie / 2, midY = stage.m_pMapGenerator.m_iMapHeightSellSize / 2;
        // Clears the 5 by 5 cells around the middle cell so that the monster and the player share
        // an open patch.
        for (int x = midX - 2; x <= midX + 2; x++)
            for (int y = midY - 2; y <= midY + 2; y++)
                stage.m_pMapGenerator.m_pMap.Tilemaps[2].SetTileData(x, y, PlayScene_MapGenerator.EMPTY_BLOCK);
        Vector3 middle = new Vector3(midX + 0.5f, midY + 0.5f, 0);
        target.transform.position = middle;
        MoveTo(play, middle);
        // Two seconds side by side with the monster cost HP.
        Assert.Empty(RunSeconds(2));
        Assert.True(play.m_pChar.GetHp() < hp);
        // Kept alive while the bot's missiles take the monster's HP.
        ItemManager.ItemBotData botData = ItemManager.GetInst().m_lItemBotDataList[0];
        // The wait is the monster's HP divided by the bot's damage, times its attack delay, plus 2
        // seconds of slack. For 30 HP, 10 damage and a 1 second delay that is 5 seconds.
        play.m_pChar.StartInvincible(100);
        Assert.Empty(RunSeconds(target.GetHp() / botData.m_iAttackDamage * botData.m_fAttackDelay + 2));
        Assert.Equal(UnitBase.UnitState.Dead, target.GetUnitState());
        // The kill is listed by the monster's id, and the counter reads 1 of the single monster
        // left.
        Assert.Contains(target.GetId(), play.m_lKillMonsterList);
        Assert.Contains("NowMonster/Label  label \": 1 / 1\"", Show("SceneController/m_pInGamePanel"));
    }

    [Fact]
    public void AClearedStageOpensItsDoorToTheNextMapAndTheStartTileLeadsBack()
    {
        PlayScene_Controller play = ToPlay();
        PlayScene_Controller.Stage first = play.GetNowStage();
        // Standing on the end tile before the stage is cleared leaves the player on stage 1.
        MoveTo(play, first.m_pMapGenerator.m_pEndTile.transform.position);
        Shell.Execute("wait 1");
        Assert.Equal(1, play.GetNowStageNum());

        // Damage far beyond any HP kills every monster, so the stage is clear at once. After 5
        // seconds the door is open and GetUpdate returns true.
        foreach (Monster monster in first.m_pMonsters) monster.SufferDamage(100000);
        Assert.True(first.m_isClear);
        Shell.Execute("wait 5");
        Assert.True(first.m_pMapGenerator.m_pEndTile.IsOpen());
        Assert.True(play.GetUpdate());
        // Off the door and back onto it.
        MoveTo(play, play.m_pChar.transform.position + (Vector3)(new Vector2(first.m_pMapGenerator.m_iMapWidthSellSzie, first.m_pMapGenerator.m_iMapHeightSellSize) / 2 - (Vector2)play.m_pChar.transform.position).normalized * 2);
        // Stepping two units toward the middle takes the player off the door, so that moving back
        // onto it counts as a new arrival.
        Shell.Execute("frames 2");
        MoveTo(play, first.m_pMapGenerator.m_pEndTile.transform.position);
        Shell.Execute("wait 2");
        // Stage 2 is now current: the first map is hidden and the second is shown. The stage label
        // reads the map's name text followed by the stage numbers.
        Assert.Equal(2, play.GetNowStageNum());
        Assert.False(first.m_pMap.activeSelf);
        Assert.True(play.GetNowStage().m_pMap.activeSelf);
        Assert.Contains("SceneController/m_pStageNum  label \"" + LanguageManager.GetInst().GetText("MAP_" + MapManager.GetInst().GetNowSelectMap().m_iId) + " [2 - 2]\"", Show());

        // Off the start tile and back onto it.
        PlayScene_MapGenerator second = play.GetNowStage().m_pMapGenerator;
        // Going to the middle and back onto the start tile returns the player to stage 1 and shows
        // its map again.
        MoveTo(play, new Vector3(second.m_iMapWidthSellSzie / 2.0f, second.m_iMapHeightSellSize / 2.0f, 0));
        Shell.Execute("frames 2");
        MoveTo(play, second.m_pStartTile.transform.position);
        Shell.Execute("frames 2");
        Assert.Equal(1, play.GetNowStageNum());
        Assert.True(first.m_pMap.activeSelf);
    }

    [Fact]
    public void ADeadPlayerBuysTheRevivalWithRubiesOrEndsAndTheResultsReturnToTheLobby()
    {
        PlayScene_Controller play = ToPlay();
        // The player carries two of item 1001, 7 gold and one stage citizen added straight to the
        // rescued list; the lobby checks all three at the end.
        KeepMonsters(play, 0);
        play.m_pChar.AddItem(1001, 2);
        play.GetGold(7);
        CharacterObj rescued = play.GetNowStage().m_pCharacterObjs[0];
        play.GetCharacterList().Add(rescued);

        // The first death offers the ad, a later one the rubies' price.
        Assert.True(play.m_isAdRevival);
        // After the first death the panel offers the ad. OK and ResultOk revive the player to
        // Normal, and the ad offer is used up.
        play.m_pChar.SufferDamage(play.m_pChar.GetHp());
        Assert.Empty(RunSeconds(2));
        Assert.Contains("SceneController/m_pResultPanel/GameState  label \"" + LanguageManager.GetInst().GetText("EXPLORE_END_REVIVAL") + "\"", Show());
        Assert.Contains("SceneController/m_pResultPanel/OkBtn/Dead/Ad", Show());
        Shell.Execute("call UI_Ok.OkBtn");
        Shell.Execute("call PlayScene_Controller.ResultOk");
        Shell.Execute("frames 10");
        Assert.Equal(UnitBase.UnitState.Normal, play.m_pChar.GetUnitState());
        Assert.False(play.m_isAdRevival);

        // StartInvincible(0) comes before the second death's damage.
        play.m_pChar.StartInvincible(0);
        play.m_pChar.SufferDamage(play.m_pChar.GetHp());
        Shell.Execute("wait 2");
        int ruby = PlayerManager.GetInst().GetRuby();
        // The ruby price is max HP times HP_ONE_CURE_BY_SECOND, divided in integers by
        // HP_CURE_ACCEL_SECOND, plus 1, times HP_CURE_ACCEL_RUBY, plus the stage's revival rubies.
        // For 135 HP, constants 10, 60 and 1, and 5 revival rubies: 1350 / 60 = 22, plus 1 is 23,
        // plus 5 is 28.
        int price = (CharacterManager.GetInst().GetMaxHp(play.m_pChar.m_pCharacterOwn) * int.Parse(GlobalManager.GetInst().GetConstValue("HP_ONE_CURE_BY_SECOND"))
            / int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_SECOND")) + 1) * int.Parse(GlobalManager.GetInst().GetConstValue("HP_CURE_ACCEL_RUBY")) + StageManager.GetInst().GetStageById(play.GetNowStage().m_iId).m_iRevivalRuby;
        Assert.Contains("SceneController/m_pResultPanel/OkBtn/Dead/Ruby  label \"" + price + "\"", Show());
        // ResultOk and the confirm dialog's OK pay the price. The player returns to full HP, the
        // rubies fall by the price and the result panel is gone.
        Shell.Execute("call PlayScene_Controller.ResultOk");
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("frames 10");
        Assert.Equal(UnitBase.UnitState.Normal, play.m_pChar.GetUnitState());
        Assert.Equal(play.m_pChar.GetMaxHp(), play.m_pChar.GetHp());
        Assert.Equal(ruby - price, PlayerManager.GetInst().GetRuby());
        Assert.DoesNotContain("m_pResultPanel", Show());

        // Back to the start tile: the results, then the lobby with what was brought.
        MoveTo(play, play.GetNowStage().m_pMapGenerator.m_pStartTile.transform.position);
        // The player is put on the start tile and off it again before any frame runs. The later
        // arrival, followed by frames, is the one that opens the results showing the 7 gold.
        play.m_pChar.transform.position = new Vector3(5, 5, 0);
        Shell.Execute("frames 2");
        MoveTo(play, play.GetNowStage().m_pMapGenerator.m_pStartTile.transform.position);
        Shell.Execute("frames 2");
        Assert.Contains("SceneController/m_pResultPanel/GetGold  label \"7\"", Show());
        int gold = PlayerManager.GetInst().GetGold();
        CharacterManager.CharacterOwn citizen = PlayerManager.GetInst().m_pSelectCharacter;
        Shell.Execute("call PlayScene_Controller.ResultOk");
        Shell.Execute("frames 120");
        Assert.Equal("LobbyScene", Shell.Execute("scene").Trim());
        // Back in the lobby the gold has grown by 7, the citizen holds the 2 items as one stack,
        // and the rescued citizen comes back with the same name.
        Assert.Equal(gold + 7, PlayerManager.GetInst().GetGold());
        ItemManager.Item item = Assert.Single(citizen.m_lHaveItem);
        Assert.Equal(2, item.m_iCount);
        CharacterManager.CharacterOwn brought = Assert.Single(citizen.m_lRescueCharacter);
        Assert.Equal(rescued.m_pTempCharacterOwn.m_pData.m_strName, brought.m_pData.m_strName);
        // At full RP, its suit's bonus included.
        Assert.Equal(CharacterManager.GetInst().GetMaxRp(brought), brought.m_iRp);

        // The explorer's row opens what it brought back.
        Shell.Execute("call LobbyScene_Controller.OpenCitizenListPanel AllShow true");
        // Tapping the explorer's row in the full citizen list opens the return panel, which lists
        // the 2 items and the rescued mutant's name.
        Shell.Execute("frames 10");
        Shell.Execute("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent");
        Shell.Execute("frames 30");
        string panel = Show("SceneController/m_pExploreReturnPanel");
        Assert.Contains("m_pItemListContent(Clone)/Count  label \"X 2\"", panel);
        Assert.Contains("m_pMutationListContent(Clone)/Name  label \"NAME : " + rescued.m_pTempCharacterOwn.m_pData.m_strName + "\"", panel);
    }

    /// <summary>Each stage in turn: its monsters killed, then out through its door.</summary>
    static void ClearEveryStage(PlayScene_Controller play)
    {
        // Each pass works on whatever stage is current, because the previous pass left through its
        // door into the next one. The pass waits 5 seconds for the door to open, steps to the
        // middle and then back onto the end tile, so the last pass ends at the results.
        for (int i = 1; i <= play.GetStageMap().Count; i++)
        {
            PlayScene_Controller.Stage stage = play.GetNowStage();
            foreach (Monster monster in stage.m_pMonsters) monster.SufferDamage(100000);
            Shell.Execute("wait 5");
            MoveTo(play, new Vector3(stage.m_pMapGenerator.m_iMapWidthSellSzie / 2.0f, stage.m_pMapGenerator.m_iMapHeightSellSize / 2.0f, 0));
            Shell.Execute("frames 2");
            MoveTo(play, stage.m_pMapGenerator.m_pEndTile.transform.position);
            Assert.Empty(RunSeconds(2));
        }
    }

    [Fact]
    public void LeavingTheLastStageThroughItsDoorClearsTheMapAndTheResultsTakeItHome()
    {
        PlayScene_Controller play = ToPlay();
        MapManager.MapData map = MapManager.GetInst().GetNowSelectMap();
        ClearEveryStage(play);

        // The run counts as clear and shows the end text. After ResultOk the lobby marks the map
        // as clear, but not all maps.
        Assert.True(play.GetClear());
        Assert.Contains("SceneController/m_pResultPanel/GameState  label \"" + LanguageManager.GetInst().GetText("EXPLORE_END") + "\"", Show());
        Shell.Execute("call PlayScene_Controller.ResultOk");
        Shell.Execute("frames 120");
        Assert.Equal("LobbyScene", Shell.Execute("scene").Trim());
        Assert.True(map.m_isClear);
        Assert.False(PlayerManager.GetInst().m_isAllClear);
    }

    [Fact]
    public void AfterKillingTheBossTheLobbyShowsItsClearBoxAndRewardThenTheAdBoxFallsAnHourAfterTheLast()
    {
        // The second map open, and a citizen of its level 3.
        ToLobby();
        // Edits the server's copy of the user's data, opening map 2 and setting the first
        // character's exp to 300. ToLobby(true) then returns to a lobby built from the edited
        // data.
        GameServer.User user = m_pServer.Users.FindBySession(PlayerManager.GetInst().m_strSessionId);
        user.m_pData["maps"].AsArray().Add(new JsonObject { ["mapId"] = 2, ["isClear"] = false });
        user.m_pData["characters"][0]["exp"] = 300;
        ToLobby(true);
        // This run's draws: the boss comes, and the ad box falls when it is due.
        MapManager.GetInst().GetMapData(2).m_iBossRate = 100;
        // Rates of 100 take the chance out of both draws in this run.
        GlobalManager.GetInst().GetConstMap()["RANDOM_AD_GACHA_RATE"] = "100";
        Shell.Execute("call LobbyScene_Controller.OpenMapSelectPanel");
        Shell.Execute("frames 30");
        Shell.Execute("call LobbyScene_MapSelectPanel.UpdatePanel");
        Shell.Execute("tap " + MAPS + "#2/Maps/MapSelectContent");
        Shell.Execute("call LobbyScene_MapSelectPanel.SelectToggle");
        Shell.Execute("call LobbyScene_MapSelectPanel.ShowCitizenList");
        Shell.Execute("frames 10");
        Shell.Execute("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent");
        Shell.Execute("frames 10");
        Shell.Execute("call LobbyScene_CitizenInfoPanel.GameStartBtn");
        Shell.Execute("frames 120");
        Shell.Execute("call PlayScene_Controller.OkCheckMission");
        PlayScene_Controller play = Play();
        Assert.Equal(2, MapManager.GetInst().GetNowSelectMap().m_iId);
        // The last stage holds a boss. Clearing every stage kills it, and the map's boss id is
        // then in the kill list.
        Assert.Contains(play.GetStageMap()[play.GetStageMap().Count].m_pMonsters, m => m.m_isBoss);
        ClearEveryStage(play);
        Assert.Contains(MapManager.GetInst().GetMapData(2).m_iBossId, play.m_lKillMonsterList);
        // The last box fell an hour and a minute ago.
        PlayerManager.GetInst().m_iLastLobbyRandomAdBoxTs = SubUtill.GetServerTime() - 61 * 60;
        Shell.Execute("call PlayScene_Controller.ResultOk");
        Shell.Execute("frames 120");
        Assert.Equal("LobbyScene", Shell.Execute("scene").Trim());

        // The boss clear box first; its OK reveals the boss's box: the item the server gave.
        LobbyScene_Controller lobby = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        // The boss clear panel shows first, and no ad box exists while it does. After its OK, the
        // single server item with characterSrl 0 is of grade 3, is named in the reward panel and
        // is the only inventory item.
        Assert.Contains("SceneController/m_pBoxRewardInfoPanel/Label  label \"" + LanguageManager.GetInst().GetText("BOSS_CLEAR_REWARD") + "\"", Show("SceneController/m_pBoxRewardInfoPanel"));
        Assert.Null(lobby.m_pLobbyRandomAdBoxObj);
        Shell.Execute("call LobbyScene_BoxRewardInfoPanel.OkBtn");
        Shell.Execute("frames 5");
        Shell.Execute("call LobbyScene_RewardResultPanel.UpdateRewardResult");
        Shell.Execute("wait 3");
        JsonNode item = user.m_pData["items"].AsArray().Single(i => (int)i["characterSrl"] == 0);
        Assert.Equal(3, ItemManager.GetInst().GetItemData((int)item["itemId"]).m_iGrade);
        Assert.Contains("/m_pRewardContent/Name  label \"" + LanguageManager.GetInst().GetText("ITEM_" + (int)item["itemId"]) + "\"", Show(Shell.PathOf(lobby.m_pRewardResultPanel)));
        Assert.Equal((int)item["itemId"], InventoryManager.GetInst().m_lItemInventory.Single().m_iId);

        // Its close lets the lobby's steps go on: the ad box falls.
        Shell.Execute("call LobbyScene_RewardResultPanel.UpdateRewardResult");
        // Once the reward panel closes, the ad box object exists. The lobby's last ad box time
        // then equals the one the server keeps.
        Shell.Execute("frames 5");
        Assert.NotNull(lobby.m_pLobbyRandomAdBoxObj);
        Assert.Equal(PlayerManager.GetInst().m_iLastLobbyRandomAdBoxTs, (int)user.Info["lastLobbyRandomAdTs"]);
    }

    [Fact]
    public void TheMarketOpenedInPlaySellsForRubiesAndShowsTheReward()
    {
        PlayScene_Controller play = ToPlay();
        // Dead, no ad, and (as the client counts them) no rubies: the market is offered.
        PlayerManager.GetInst().SetRuby(0);
        // With rubies at 0 on the client and the ad revival turned off, ResultOk offers the market
        // in place of a revival.
        play.m_pChar.SufferDamage(play.m_pChar.GetHp());
        play.m_isAdRevival = false;
        Shell.Execute("wait 2");
        Shell.Execute("call UI_Ok.OkBtn");
        Shell.Execute("call PlayScene_Controller.ResultOk");
        Assert.Contains(Dialog("OkCancelBack", "LACK_RUBY_GO_MARKET"), Show(FEEDBACK));
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("frames 30");

        // The client's rubies as the server keeps them; a sale for all of them.
        PlayerManager.GetInst().SetRuby(50);
        // The purchase takes the sale's price from the 50 rubies, and the reward panel shows its
        // touch prompt.
        MarketManager.MarketSaleData sale = MarketManager.GetInst().GetMarketSaleData(4);
        play.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().BuyProduct(sale);
        Shell.Execute("frames 30");
        Assert.Equal(50 - int.Parse(sale.m_strPrice), PlayerManager.GetInst().GetRuby());
        Assert.Contains("SceneController/m_pRewardBackPanel/RewardResultBack(Clone)/m_pMessageLabel  label \"REWARD_BOX_TOUCH\"", Show());
    }

    [Fact]
    public void ASpeedUpBuffWalksThePlayerFaster()
    {
        PlayScene_Controller play = ToPlay();
        KeepMonsters(play, 0);
        play.m_pChar.AddBuff(BuffManager.GetInst().m_lBuffDataList.First(b => b.m_eType == BuffManager.Type.SpeedUp), 0);
        Vector3 start = play.m_pChar.transform.position;
        // Half a second at 4 units a second plus 20 percent, or 4.8, is 2.4 units, inside the 2.3
        // to 2.6 allowed.
        Hold(Inward(play));
        Shell.Execute("wait 0.5");
        // 4 units a second, and the buff's 20% more.
        Assert.InRange(Vector2.Distance(start, play.m_pChar.transform.position), 2.3f, 2.6f);
    }

    [Fact]
    public void TheResultsStopTheRunARevivedCitizenIsSteeredAndTheLobbyShowsWhatTheExitReported()
    {
        PlayScene_Controller play = ToPlay();
        Monster monster = play.GetNowStage().m_pMonsters[0];
        KeepMonsters(play, 1);
        Vector2 inward = Inward(play);
        // Off the start tile and back onto it: the results, with a monster and a missile at the citizen's side.
        Hold(inward);
        // Half a second inward and a second back onto the start tile open the results.
        Shell.Execute("wait 0.5");
        Hold(-inward);
        Shell.Execute("wait 1");
        Assert.Contains("SceneController/m_pResultPanel/GameState", Show());
        // While the results show, a monster set walking at the player and a missile fired at him
        // from one unit away do nothing over 20 seconds. His HP stays the same and the monster
        // stays on his position.
        monster.transform.position = play.m_pChar.transform.position;
        monster.Move(inward);
        MissileObj.Fire(play, play.m_pChar.transform.position + (Vector3)inward, 1, -inward, 6, false);
        float hp = play.m_pChar.GetHp();
        Assert.Empty(RunSeconds(20));
        Assert.Equal(hp, play.m_pChar.GetHp());
        Assert.Equal(play.m_pChar.transform.position, monster.transform.position);

        // Killed behind the results and revived, the stick steers him again.
        play.m_pChar.SufferDamage(hp);
        // Killed while the results are open, he goes through the death flow. After the ad revival,
        // half a second on the stick walks him 1.5 to 2.5 units.
        Shell.Execute("wait 2");
        Shell.Execute("call UI_Ok.OkBtn");
        Shell.Execute("call PlayScene_Controller.ResultOk");
        Shell.Execute("frames 10");
        Vector3 revived = play.m_pChar.transform.position;
        Hold(inward);
        Shell.Execute("wait 0.5");
        Assert.InRange(Vector2.Distance(revived, play.m_pChar.transform.position), 1.5f, 2.5f);
        Hold(-inward);
        Shell.Execute("wait 1");

        // What the results report is what the lobby shows, the monster at his side meanwhile.
        monster.transform.position = play.m_pChar.transform.position;
        string row = "SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent/";
        CharacterManager.CharacterOwn citizen = PlayerManager.GetInst().m_pSelectCharacter;
        // The lobby row expects HP rounded up and RP cut to whole numbers, each over the citizen's
        // max, as they stood when the results were accepted.
        string hpLine = row + "Hp/Label  label \"" + (int)System.Math.Ceiling(play.m_pChar.GetHp()) + " / " + CharacterManager.GetInst().GetMaxHp(citizen) + "\"";
        string rpLine = row + "Rp/Label  label \"" + (int)play.m_pChar.GetRp() + " / " + CharacterManager.GetInst().GetMaxRp(citizen) + "\"";
        Shell.Execute("call PlayScene_Controller.ResultOk");
        Shell.Execute("frames 120");
        Shell.Execute("call LobbyScene_Controller.OpenCitizenListPanel AllShow true");
        Shell.Execute("frames 10");
        Assert.Contains(hpLine, Show(row));
        Assert.Contains(rpLine, Show(row));
    }

    [Fact]
    public void HoldingTheStickIntoAnOpenDoorTakesThePlayerOntoTheNextStage()
    {
        PlayScene_Controller play = ToPlay();
        PlayScene_Controller.Stage first = play.GetNowStage();
        // Killing every monster and waiting 5 seconds opens the door. The stick is then held from
        // the middle cell toward the end tile.
        foreach (Monster monster in first.m_pMonsters) monster.SufferDamage(100000);
        Shell.Execute("wait 5");
        // From the middle along the open row or column into the door, and on.
        Vector3 middle = new Vector3(first.m_pMapGenerator.m_iMapWidthSellSzie / 2 + 0.5f, first.m_pMapGenerator.m_iMapHeightSellSize / 2 + 0.5f, 0);
        MoveTo(play, middle);
        Hold(((Vector2)(first.m_pMapGenerator.m_pEndTile.transform.position - middle)).normalized);
        Assert.Empty(RunSeconds(6));
        Assert.Equal(2, play.GetNowStageNum());
        // He ends on stage 2 at least 4 units from its start tile, so the held stick carried him
        // on into the stage.
        Assert.InRange(Vector2.Distance(play.GetNowStage().m_pMapGenerator.m_pStartTile.transform.position, play.m_pChar.transform.position), 4, 100);
    }
}
