/*
 * Checks the lobby's jobs on the player's belongings end to end. Each test enters the lobby with
 * ToLobby, seeds state, drives panels with Shell commands, then reads back the screen, the
 * client's managers and the server's user record. GiveItem and SetGoods write the same change to
 * the server record and to the client managers, so a later request that the server checks finds
 * what the client shows. ServerUser finds that record by the client's session id. RevealAll steps
 * the reward result panel through each parsed reward that a buy or a mail opened.
 */
using System.Linq;
using System.Text.Json.Nodes;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The lobby's jobs of the player's belongings: the inventory, the equipment, the crafted-item panels,
/// the market, the missions, the mail, the daily reward and the collection.</summary>
public class LobbyItemTests : GameSession
{
    /// <summary>
    /// Path prefixes of the inventory panel, the market's list clone and the reward result content,
    /// shared by taps and Show checks.
    /// </summary>
    const string INVENTORY = "SceneController/m_pItemListPanel";
    const string MARKET = "SceneController/m_pMarketBackPanel/MarketListBack(Clone)";
    const string REWARD = "SceneController/m_pRewardBackPanel/RewardResultBack(Clone)/m_pRewardContent";

    /// <summary>
    /// Finds the lobby controller anew on each call.
    /// </summary>
    static LobbyScene_Controller Lobby() { return GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>(); }

    /// <summary>The server's state of the player logged in.</summary>
    GameServer.User ServerUser()
    {
        // Matches on the session id the client holds at the moment, so after another login it
        // finds that login's user.
        return m_pServer.Users.FindBySession(PlayerManager.GetInst().m_strSessionId);
    }

    /// <summary>Items in the inventory, on the server and in the client, as a finished exploration would leave them.</summary>
    void GiveItem(int itemId, int count)
    {
        // The server's items array gets a new entry for the item, with characterSrl 0, while the
        // client adds the count through InventoryManager.
        ServerUser().m_pData["items"].AsArray().Add(new JsonObject { ["itemId"] = itemId, ["cnt"] = count, ["characterSrl"] = 0 });
        InventoryManager.GetInst().AddItems(itemId, count);
    }

    void SetGoods(int gold, int ruby)
    {
        // Setting both sides keeps the server's check and the client's labels on the same amounts;
        // compare the refused-buy test, which raises only the client's gold.
        ServerUser().Info["gold"] = gold;
        ServerUser().Info["ruby"] = ruby;
        PlayerManager.GetInst().SetGold(gold);
        PlayerManager.GetInst().SetRuby(ruby);
    }

    /// <summary>Taps the reward box until it closes, the last reveal's screen.</summary>
    static string RevealAll()
    {
        string screen = string.Empty;
        // Runs while the result panel exists and rewards remain in the parsed list; each pass taps
        // once, waits 2 seconds for the reveal and adds the reward content's show text to screen.
        while (Shell.Find("SceneController/m_pRewardBackPanel/RewardResultBack(Clone)") != null && RewardManager.GetInst().m_lParseRewardDataList.Count > 0)
        {
            Shell.Execute("call LobbyScene_RewardResultPanel.UpdateRewardResult");
            Shell.Execute("wait 2");
            screen += Show(REWARD);
        }
        // One more tap after the list is empty, with its wait, steps past the last reveal; screen
        // returns every reveal's text joined, so an assert may match any of them.
        Shell.Execute("call LobbyScene_RewardResultPanel.UpdateRewardResult");
        Shell.Execute("wait 2");
        return screen;
    }

    [Fact]
    public void TheInventoryFiltersByCategorySellsForGoldAndDecomposesIntoMaterials()
    {
        ToLobby();
        // Item 2001 is the suit and 1002 the circuits, one and two of them.
        GiveItem(2001, 1);
        GiveItem(1002, 2);
        Shell.Execute("call LobbyScene_Controller.OpenInventoryPanel");
        // Both items show in the all-items list, with their localized names in brackets.
        string screen = Show(INVENTORY + "/m_pItemListTable");
        Assert.Contains("Name  label \"[ " + LanguageManager.GetInst().GetText("ITEM_2001") + " ]\"", screen);
        Assert.Contains("Name  label \"[ " + LanguageManager.GetInst().GetText("ITEM_1002") + " ]\"", screen);

        Shell.Execute("tap " + INVENTORY + "/ShowGrid/SuitBtn");
        Shell.Execute("call LobbyScene_InventoryPanel.SelectToggle");
        screen = Show(INVENTORY + "/m_pItemListTable");
        // Replacing the localized name with its key lets the check pass on the name, whatever text
        // the key has in the current language.
        Assert.Contains("ITEM_2001", screen.Replace(LanguageManager.GetInst().GetText("ITEM_2001"), "ITEM_2001"));
        // The suit tab leaves the circuits out.
        Assert.DoesNotContain(LanguageManager.GetInst().GetText("ITEM_1002"), screen);

        // The suit's decomposition, after its confirm, gives work-suit materials (scrap) in their own list.
        Shell.Execute("call LobbyScene_ItemListContent.DecomposeItem");
        // The decompose confirm names the suit in place of #1.
        Assert.Contains(Dialog("OkCancelBack", "DECOMPOSE_ITEM").Replace("#1", LanguageManager.GetInst().GetText("ITEM_2001")), Show(FEEDBACK));
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("frames 2");
        // After OK, the decomposed materials show in their own list, drawn with the scrap sprite.
        Assert.Contains("m_pDecomposeItemListTable/m_pItemListContent(Clone)/ItemImg/Img  sprite item_scrap", Show("SceneController/m_pDecomposeItemListPanel"));
        Assert.Null(InventoryManager.GetInst().m_lItemInventory.Find(i => i.m_iId == 2001));
        // The client's scrap count (item 1001) must equal the sum over all server entries for
        // 1001, so the check holds however many entries the server uses.
        int scrap = InventoryManager.GetInst().m_lItemInventory.Find(i => i.m_iId == 1001).m_iCount;
        Assert.Equal(scrap, ServerUser().m_pData["items"].AsArray().Where(i => (int)i["itemId"] == 1001).Sum(i => (int)i["cnt"]));

        // Two circuits (the materials tab) sell for 30 gold each.
        Shell.Execute("call LobbyScene_Controller.CloseDecomposeItemListPanel");
        Shell.Execute("tap " + INVENTORY + "/ShowGrid/MaterialBtn");
        Shell.Execute("call LobbyScene_InventoryPanel.SelectToggle");
        // Gold is read before the sale, so the 60 gold is checked as a difference.
        int gold = PlayerManager.GetInst().GetGold();
        Shell.Execute("call LobbyScene_InventoryPanel.BundleSellBtn");
        // The circuit's row is taken from the active rows by its item id, and its count is raised
        // twice on that row directly, once per circuit.
        LobbyScene_ItemListContent circuit = Shell.Find(INVENTORY + "/m_pItemListTable").GetComponentsInChildren<LobbyScene_ItemListContent>(false).First(c => c.m_pItemOwn.m_iId == 1002);
        circuit.BundleItemCountUp();
        circuit.BundleItemCountUp();
        // Two circuits at 30 gold each: the bundle total label reads 2 × 30 = 60.
        Assert.Contains("m_pBundleBack/Label  label \"60\"", Show(INVENTORY));
        Shell.Execute("call LobbyScene_InventoryPanel.BundleOkBtn");
        // After the 3-second wait, the client gold, the gold label and the emptied circuit row all
        // reflect the sale.
        Shell.Execute("wait 3");
        Assert.Equal(gold + 60, PlayerManager.GetInst().GetGold());
        Assert.Contains("SceneController/m_pGoldLabel  label \"" + (gold + 60) + "\"", Show("SceneController/m_pGoldLabel"));
        Assert.DoesNotContain(LanguageManager.GetInst().GetText("ITEM_1002"), Show(INVENTORY + "/m_pItemListTable"));
    }

    [Fact]
    public void FuelTakesTheItemsAndTheLevelUpTakesItsRubyOrSaysItLacks()
    {
        ToLobby();
        GiveItem(1003, 2);
        // The map named by INVASION_UNLOCK_MAP_ID is set unlocked on the client before fueling.
        MapManager.GetInst().GetMapData(int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID"))).m_isLock = false;
        Shell.Execute("call LobbyScene_Controller.OpenInventoryPanel");
        Shell.Execute("call LobbyScene_InventoryPanel.BundleFuelBtn");
        // One count up puts a single item 1003 in the fuel bundle; the asserts then find fuel 5 on
        // both sides and one item left, shown as X 1.
        Shell.Execute("call LobbyScene_ItemListContent.BundleItemCountUp");
        Shell.Execute("call LobbyScene_InventoryPanel.BundleOkBtn");
        Shell.Execute("frames 2");
        Assert.Equal(5, PlayerManager.GetInst().GetFuel());
        Assert.Equal(5, (int)ServerUser().Info["fuel"]);
        Assert.Contains("Count  label \"X 1\"", Show(INVENTORY + "/m_pItemListTable"));

        // Level 1 holds 30 and costs the 50 rubies a new player has; level 2 (40) costs 100.
        Shell.Execute("call LobbyScene_InventoryPanel.UpgradeInventory");
        // The dialog's #1 is the 50-ruby price.
        Assert.Contains(Dialog("OkCancelBack", "INVENTORY_UP").Replace("#1", "50"), Show(FEEDBACK));
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("wait 2");
        string screen = Show(INVENTORY);
        // After the upgrade, the count reads 1/40 (the one item 1003 left, against the new
        // capacity), the next upgrade shows 100, and the rubies are at 50 − 50 = 0.
        Assert.Contains(INVENTORY + "/Count  label \"1/40\"", screen);
        Assert.Contains("Upgrade/Ruby  label \"100\"", screen);
        Assert.Contains("SceneController/m_pRubyLabel  label \"0\"", Show("SceneController/m_pRubyLabel"));

        Shell.Execute("call LobbyScene_InventoryPanel.UpgradeInventory");
        // With 0 rubies, the second upgrade stops at LACK_RUBY, and the server's inventoryLevel
        // stays at 2.
        Assert.Contains(Dialog("OkBack", "LACK_RUBY"), Show(FEEDBACK));
        Assert.Equal(2, (int)ServerUser().Info["inventoryLevel"]);
    }

    [Fact]
    public void TheEquipPanelListsTheSlotsGearEquippingChangesTheStatsAndClearingTakesItOff()
    {
        ToLobby();
        GiveItem(2003, 1);
        GiveItem(3003, 1);
        // The first citizen, in no suit.
        CharacterManager.CharacterOwn citizen = PlayerManager.GetInst().m_lCharacterList[0];
        // The suit (item type 2) is removed from the client's equipment and zeroed in the server's
        // first character, so both sides start with the slot empty.
        citizen.m_lEquipItem.RemoveAll(i => ItemManager.GetInst().GetItemData(i.m_iId).m_iType == 2);
        ServerUser().m_pData["characters"][0]["itemSuitId"] = 0;
        // Lists all citizens, taps the first row, then opens its suit slot's item list.
        Shell.Execute("call LobbyScene_Controller.OpenCitizenListPanel AllShow true");
        Shell.Execute("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent");
        Shell.Execute("call LobbyScene_CitizenInfoPanel.OpenCharacterInfoSuit");
        string screen = Show("SceneController/m_pEquipItemListPanel/m_pEquipItemListTable");
        // The suit slot's list offers the suit 2003's sprite but no helmet-mask sprite.
        Assert.Contains("m_pItemListContent(Clone)/ItemImg/Img  sprite inven_suit_battle", screen);
        Assert.DoesNotContain("inven_mask_helmet", screen);

        // Strength is read before equipping, so the suit's bonus is checked as str + 1.
        int str = citizen.GetStr();
        // Tapping the row asks for a confirm; after OK and 30 frames, slot 2 holds 2003, the stat
        // label starts with the raised strength, and the server's itemSuitId is 2003.
        Shell.Execute("tap SceneController/m_pEquipItemListPanel/m_pEquipItemListTable/m_pItemListContent(Clone)");
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("frames 30");
        Assert.Equal(2003, citizen.GetEquipItemData(2).m_iId);
        Assert.Equal(str + 1, citizen.GetStr());
        screen = Show("SceneController/m_pCitizenInfoPanel");
        Assert.Contains("Suit/Img  sprite inven_suit_battle", screen);
        Assert.Contains("AbilityGrid/Str/Label  label \"" + (str + 1) + "/", screen);
        Assert.Equal(2003, (int)ServerUser().m_pData["characters"][0]["itemSuitId"]);

        // Taking off the unique suit costs its 5 rubies and puts it back in the inventory.
        Shell.Execute("call LobbyScene_CitizenInfoPanel.OpenCharacterInfoSuit");
        // ClearItem on the reopened slot asks for a confirm; OK takes the suit off, shows the
        // default clothing sprite, leaves 50 − 5 = 45 rubies and puts 2003 back in the inventory.
        Shell.Execute("call LobbyScene_EquipItemPanel.ClearItem");
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("frames 30");
        Assert.False(citizen.isEquipItem(2));
        Assert.Contains("Suit/Img  sprite inven_default_clothing", Show("SceneController/m_pCitizenInfoPanel"));
        Assert.Equal(45, PlayerManager.GetInst().GetRuby());
        Assert.NotNull(InventoryManager.GetInst().m_lItemInventory.Find(i => i.m_iId == 2003));

        // The emptied slot's card shows no item where the suit's was.
        Shell.Execute("call LobbyScene_CitizenInfoPanel.OpenCharacterInfoSuit");
        // Reopened, the slot's card has no item image child.
        Assert.DoesNotContain("EquipItem/ItemImg", Show("SceneController/m_pEquipItemListPanel/EquipItem"));
    }

    [Fact]
    public void TheCraftedItemAndTheRecipeGetPanelsShowTheItemsNameFrameAndStats()
    {
        ToLobby();
        // The result panel is opened for item 3002; its label is ITEM_PRODUCT_SUCCESS formatted
        // with that item's localized name.
        Shell.Execute("call LobbyScene_Controller.OpenProductItemResultPanel 3002");
        string screen = Show("SceneController/m_pProductItemResultPanel");
        Assert.Contains("Label  label \"" + LanguageManager.GetInst().GetText("ITEM_PRODUCT_SUCCESS", LanguageManager.GetInst().GetText("ITEM_3002")) + "\"", screen);
        // The rare frame, the gas-mask image and the item's stat names are all checked; Show
        // prints the newlines between the names escaped.
        Assert.Contains("ItemImg  sprite lobby_content_profilebox_rare", screen);
        Assert.Contains("ItemImg/Img  sprite inven_mask_gas", screen);
        Assert.Contains("label \"Con\\nLuck\\nRp\\n\"", screen);

        // Adding recipe 4 to the new-recipe list gives the get panel a recipe to show; its uniq
        // frame, battle-suit image and stat names are checked.
        ItemManager.GetInst().m_lNewItemRecipeDataList.Add(ItemManager.GetInst().GetItemRecipeData(4));
        Shell.Execute("call LobbyScene_Controller.OpenItemRecipeGetPanel");
        screen = Show("SceneController/m_pItemRecipeGetPanel");
        Assert.Contains("ItemImg  sprite lobby_content_profilebox_uniq", screen);
        Assert.Contains("ItemImg/Img  sprite inven_suit_battle", screen);
        Assert.Contains("label \"Con\\nStr\\nSpeed\\nRp\\n\"", screen);
    }

    [Fact]
    public void TheMarketListsItsSalesAndABuyTakesThePriceAndRevealsTheRewards()
    {
        ToLobby();
        // Gold 1000 and ruby 300 on both sides: the gacha's full price and the daily package's.
        SetGoods(1000, 300);
        Shell.Execute("call LobbyScene_Controller.OpenMarketPanel");
        string screen = Show(MARKET);
        // Each grid's first entry is checked by its price or sprite; the daily package is the
        // second package row, #2.
        Assert.Contains("m_pGachaGrid/m_pNormalContent(Clone)/GoldPrice  label \"1000\"", screen);
        Assert.Contains("m_pGoldGrid/m_pNormalContent(Clone)/RubyPrice  label \"10\"", screen);
        Assert.Contains("m_pFuelGrid/m_pNormalContent(Clone)/Img  sprite shop_fuel_1", screen);
        Assert.Contains("m_pPackageGrid/m_pPackageContent(Clone)#2/GradeBack/RubyPrice  label \"300\"", screen);

        // The normal box, for all the gold: one normal-grade gear item, credited.
        Shell.Execute("call LobbyScene_MarketNormalContent.SelectProduct");
        Shell.Execute("call LobbyScene_MarketPanel.BuyFeedBackOkBtn");
        Shell.Execute("frames 2");
        // All 1000 gold is spent, and the reward background is the normal gacha's.
        Assert.Equal(0, PlayerManager.GetInst().GetGold());
        Assert.Contains(REWARD + "/RewardBack  sprite shop_gacha_bg_nomal", RevealAll());
        // Single throws unless the inventory holds exactly one entry, so the buy added just one
        // item, either 2001 or 3001.
        int itemId = InventoryManager.GetInst().m_lItemInventory.Single().m_iId;
        Assert.Contains(itemId, new[] { 2001, 3001 });

        Shell.Execute("call LobbyScene_MarketNormalContent.SelectProduct");
        Shell.Execute("call LobbyScene_MarketPanel.BuyFeedBackOkBtn");
        // With 0 gold, the second buy stops at the LACK_GOLD dialog, checked without running
        // frames.
        Assert.Contains(Dialog("OkBack", "LACK_GOLD"), Show(FEEDBACK));

        // The daily package, once a day: its four rewards one tap at a time, then sold out.
        Shell.Find(MARKET + "/m_pPackageGrid/m_pPackageContent(Clone)#2").GetComponent<LobbyScene_MarketPackageContent>().SelectPackage();
        Shell.Execute("call LobbyScene_MarketPanel.BuyFeedBackOkBtn");
        Shell.Execute("frames 2");
        // The package's reveals are gathered into one screen; the rubies end at 300 − 300 + 200 =
        // 200, the fuel is 50 and the inventory holds two entries.
        screen = RevealAll();
        Assert.Contains(REWARD + "/Item/Message  label \"+200\"", screen);
        Assert.Contains(REWARD + "/Name  label \"FUEL\"", screen);
        Assert.Equal(200, PlayerManager.GetInst().GetRuby());
        Assert.Equal(50, PlayerManager.GetInst().GetFuel());
        Assert.Equal(2, InventoryManager.GetInst().m_lItemInventory.Count);
        screen = Show(MARKET);
        // The bought package now reads Sold Out, with the EXIT text where its remaining count was.
        Assert.Contains("m_pPackageContent(Clone)#2/GradeBack/InAppPrice  label \"Sold Out\"", screen);
        Assert.Contains("m_pPackageContent(Clone)#2/RemainCnt  label \"" + LanguageManager.GetInst().GetText("EXIT") + "\"", screen);
    }

    [Fact]
    public void ABuyTheServerRefusesShowsItsErrorAndTakesNothing()
    {
        ToLobby();
        // Only the client's gold is raised, so the request goes out and the server, which holds
        // 500, refuses it.
        PlayerManager.GetInst().SetGold(1000);      // more than the server knows of
        Shell.Execute("call LobbyScene_Controller.OpenMarketPanel");
        Shell.Execute("call LobbyScene_MarketNormalContent.SelectProduct");
        Shell.Execute("call LobbyScene_MarketPanel.BuyFeedBackOkBtn");
        Shell.Execute("frames 2");
        Assert.Contains("MARKET_BUY_ERROR_1", Show(FEEDBACK + "/OkBack"));
        // The refusal changes nothing: the client gold stays 1000, no rewards are parsed and the
        // server keeps its 500.
        Assert.Equal(1000, PlayerManager.GetInst().GetGold());
        Assert.Empty(RewardManager.GetInst().m_lParseRewardDataList);
        Assert.Equal(500, (int)ServerUser().Info["gold"]);
    }

    [Fact]
    public void AReceiptIsRefusedUnlessTestCodeTurnsPayingOnAndAMalformedOneFailsAsTheBuy()
    {
        ToLobby();
        // A base64-encoded JSON receipt for the first pass; the second pass sends a string that is
        // not one.
        string receipt = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("{\"signed_data\":{\"productId\":\"starter_pack_1\"},\"signature\":\"s\",\"transactionID\":\"T1\"}"));
        foreach (string paid in new[] { receipt, "not-a-receipt" })
        {
            // Hides the error panel left by the previous pass, so each pass's check needs a fresh
            // refusal.
            Shell.Find(FEEDBACK + "/OkBack").SetActive(false);
            // Calls the buy request for sale 1 with the pass's receipt.
            Shell.Execute("call LobbyScene_WebRequest.MarketBuy 1 " + paid);
            Shell.Execute("frames 2");
            Assert.Contains("MARKET_BUY_ERROR_1", Show(FEEDBACK + "/OkBack"));
            // Neither refusal counts a buy on sale 1.
            Assert.Equal(0, MarketManager.GetInst().GetMarketSaleData(1).m_iNowBuyCnt);
            // Turned on after the first pass, so the first receipt is refused with paying off and
            // the malformed one with paying on.
            m_pServer.PaysInApp = true;
        }
    }

    [Fact]
    public void AMetMissionPaysItsRewardAndAChangeIsFreeOncePerDayThenCostsRuby()
    {
        ToLobby();
        // Raises the AccDistance mission by 100, which completes the first row; the panel then
        // shows it as COMPLETE while the second row reads 0/60.
        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.AccDistance, 0, 100, 1);
        Shell.Execute("call LobbyScene_Controller.OpenMissionPanel");
        string screen = Show("SceneController/m_pMissionPanel");
        Assert.Contains("MissionContent/ProgressBar/Label  label \"COMPLETE\"", screen);
        Assert.Contains("MissionContent#2/ProgressBar/Label  label \"0/60\"", screen);

        int gold = PlayerManager.GetInst().GetGold();
        // Completing pays 100 gold and counts one clear; mission 721 leaves the list, and the new
        // first mission matches the server's first.
        Shell.Execute("call LobbyScene_MissionContent.OnClickComplete");
        Shell.Execute("frames 2");
        Assert.Equal(gold + 100, PlayerManager.GetInst().GetGold());
        Assert.Equal(1, PlayerManager.GetInst().m_iMissionClearCnt);
        Assert.DoesNotContain(PlayerManager.GetInst().m_pMissionList, m => m.m_iId == 721);
        Assert.Equal(PlayerManager.GetInst().m_pMissionList[0].m_iId, (int)ServerUser().m_pData["missions"][0]["missionId"]);

        Shell.Execute("call LobbyScene_MissionContent.ChangeMission");
        // The first change of the day is offered free and leaves the rubies at 50.
        Assert.Contains(Dialog("OkCancelBack", "MISSION_CHANGE_FREE"), Show(FEEDBACK));
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("frames 2");
        Assert.Equal(50, PlayerManager.GetInst().GetRuby());
        Shell.Execute("call LobbyScene_MissionContent.ChangeMission");
        // The next change's dialog names 10 rubies; OK leaves 50 − 10 = 40 on both client and
        // server.
        Assert.Contains(Dialog("OkCancelBack", "MISSION_CHANGE").Replace("#1", "10"), Show(FEEDBACK));
        Shell.Execute("call UI_OkCancel.OkBtn");
        Shell.Execute("frames 2");
        Assert.Equal(40, PlayerManager.GetInst().GetRuby());
        Assert.Equal(40, (int)ServerUser().Info["ruby"]);
    }

    [Fact]
    public void ARowsButtonCallsItsOwnRow()
    {
        ToLobby();
        // Explore time 60 completes the second row, whose goal was 0/60.
        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.AccExploreTime, 0, 60, 1);
        Shell.Execute("call LobbyScene_Controller.OpenMissionPanel");
        int gold = PlayerManager.GetInst().GetGold();
        // The call names the second row's component by path, so OnClickComplete runs on that row;
        // the first row keeps 721, while 722 is removed.
        Shell.Execute("call SceneController/m_pMissionPanel/m_pMissionGrid/MissionContent#2/ProgressBar/LobbyScene_MissionContent.OnClickComplete");
        Shell.Execute("frames 2");
        Assert.Equal(gold + 100, PlayerManager.GetInst().GetGold());
        Assert.Equal(721, PlayerManager.GetInst().m_pMissionList[0].m_iId);
        Assert.DoesNotContain(PlayerManager.GetInst().m_pMissionList, m => m.m_iId == 722);
    }

    [Fact]
    public void TheMailListLoadsAReceivedMailCreditsItsRewardAndDeletedOnesGoAway()
    {
        ToLobby();
        // The daily reward panel is closed before the promotion code is entered.
        Shell.Execute("call LobbyScene_Controller.CloseDailyRewardPanel");
        Shell.Execute("call LobbyScene_Controller.OpenPromoCodeInputPanel");
        Shell.Execute("input SceneController/m_pPromoCodeInputPanel/PromoCode CODE42");
        Shell.Execute("call LobbyScene_Controller.PromoCodeOk");
        Shell.Execute("frames 2");
        Assert.Contains(Dialog("OkBack", "CHEMI_PROMO_COMPLETE"), Show(FEEDBACK));
        // Closes the promo's OK dialog before the storage list is requested.
        Shell.Execute("call UI_Ok.OkBtn");

        Shell.Execute("call LobbyScene_Controller.GetStorage");
        Shell.Execute("frames 2");
        string screen = Show("SceneController/m_pStorageListPanel");
        // The list holds two mails: the first day's 500 gold and the promotion's, whose message
        // names the code.
        Assert.Contains("m_pStorageContent(Clone)/Count  label \"500\"", screen);
        Assert.Contains("m_pStorageContent(Clone)#2/Message  label \"Promotion: CODE42\"", screen);

        // The first day's 500 gold.
        int gold = PlayerManager.GetInst().GetGold();
        // OkBtn receives the first mail; its reveal shows +500, and the gold rises by that much.
        Shell.Execute("call LobbyScene_StorageContent.OkBtn");
        Shell.Execute("frames 2");
        Assert.Contains(REWARD + "/Item/Message  label \"+500\"", RevealAll());
        Assert.Equal(gold + 500, PlayerManager.GetInst().GetGold());

        // After DeleteBtn no mail rows remain; once the panel is closed, the server's posts, the
        // storage count and the button counter are all empty or zero.
        Shell.Execute("call LobbyScene_StorageContent.DeleteBtn");
        Assert.DoesNotContain("m_pStorageContent(Clone)", Show("SceneController/m_pStorageListPanel"));
        Shell.Execute("call LobbyScene_Controller.CloseStorageListPanel");
        Shell.Execute("frames 2");
        Assert.False(Lobby().m_pStorageListPanel.activeSelf);
        Assert.Empty(ServerUser().m_pData["posts"].AsArray());
        Assert.Equal(0, StorageManager.GetInst().m_iNowStorageCount);
        Assert.Contains("SceneController/m_pStorageBtn/Count  label \"0\"", Show("SceneController/m_pStorageBtn"));
    }

    [Fact]
    public void TheDailyRewardPanelChecksTheClaimedDaysAndMarksTodays()
    {
        ToLobby();
        // The server record is set to day 2 claimed with a last claim date of 0, then the same
        // device starts again with its prefs; that start claims day 3.
        ServerUser().Info["lastProcDailyRewardDay"] = 2;
        ServerUser().m_iLastDailyRewardDate = 0;
        ToLobby(true);
        string screen = Show("SceneController/m_pDailyRewardPanel");
        // Days 2 and 3 carry checkers; day 4 does not.
        Assert.Contains("m_pDailyRewardGrid/GameObject#2/Checker", screen);
        Assert.Contains("m_pDailyRewardGrid/GameObject#3/Checker", screen);
        Assert.DoesNotContain("m_pDailyRewardGrid/GameObject#4/Checker", screen);
        Assert.Equal(3, PlayerManager.GetInst().m_iLastDailyRewardDay);
        // Today's check fades in; the claimed days' are there already.
        Assert.InRange(Shell.Find("SceneController/m_pDailyRewardPanel/m_pDailyRewardGrid/GameObject#3/Checker").GetComponent<UISprite>().alpha, 0.1f, 0.9f);
        Assert.Equal(1f, Shell.Find("SceneController/m_pDailyRewardPanel/m_pDailyRewardGrid/GameObject#2/Checker").GetComponent<UISprite>().alpha);
    }

    [Fact]
    public void TheCollectionTabsShowTheirCardsAndTheCollectedCount()
    {
        ToLobby();
        // Item 2002 is marked collected on the client.
        ItemManager.GetInst().GetItemData(2002).m_isCollect = true;
        Shell.Execute("call LobbyScene_Controller.OpenColletionPanel");
        // The first tab counts 0 of 2; the suit tab, where 2002 belongs, counts 1 of 3 and its
        // third card has the uniq frame; the monster tab counts 0 of 6.
        Assert.Contains("SceneController/m_pCollectionPanel/Count  label \"0 / 2\"", Show("SceneController/m_pCollectionPanel/Count"));

        Shell.Execute("tap SceneController/m_pCollectionPanel/ShowGrid/SuitBtn");
        Shell.Execute("call LobbyScene_CollectionPanel.SelectToggle");
        string screen = Show("SceneController/m_pCollectionPanel");
        Assert.Contains("SceneController/m_pCollectionPanel/Count  label \"1 / 3\"", screen);
        Assert.Contains("m_pCollectionContent(Clone)#3  sprite lobby_content_box_small_uniq", screen);

        Shell.Execute("tap SceneController/m_pCollectionPanel/ShowGrid/MonsterBtn");
        Shell.Execute("call LobbyScene_CollectionPanel.SelectToggle");
        Assert.Contains("SceneController/m_pCollectionPanel/Count  label \"0 / 6\"", Show("SceneController/m_pCollectionPanel/Count"));
    }
}
