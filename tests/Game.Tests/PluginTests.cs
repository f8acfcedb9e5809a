using System;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The plug-in managers' jobs through the stand-ins: push, analytics, the error handler.</summary>
public class PluginTests : GameSession
{
    /// <summary>
    /// Script from the login scene to the lobby: it accepts the three provision screens, picks a
    /// guest login, registers a nickname, starts the game and cancels the dialog that follows. The
    /// frames steps give scenes and panels time to appear between calls.
    /// </summary>
    const string TO_LOBBY = "frames 600\ncall LoginScene_Controller.ProvisionOkBtn\ntap SceneController/m_pMain/ProvisionBack/Provision1\n" +
        "call LoginScene_Controller.ProvisionOkBtn\ntap SceneController/m_pMain/ProvisionBack/Provision2\ncall LoginScene_Controller.ProvisionOkBtn\n" +
        "call LoginScene_Controller.SelectLoginTypeGuest\ncall UI_OkCancel.OkBtn\nframes 2\ninput SceneController/m_pNickNameInput Hana\n" +
        "call LoginScene_Controller.RegistUser\nframes 2\ncall LoginScene_Controller.GameStart\nframes 60\ncall UI_OkCancel.CancelBtn\nframes 2\n";

    /// <summary>The start's own shell from the login scene: what it prints, the game's lines included.</summary>
    static string RunShell(string commands)
    {
        // The prefs file is deleted before the run and again after it, so each run starts with no
        // saved settings and leaves none behind.
        string prefs = Path.Combine(Environment.CurrentDirectory, "playerprefs.json");
        File.Delete(prefs);
        Player.Reset();
        Program.RegisterScenes();
        StringWriter output = new StringWriter();
        Shell.Run(new StringReader(commands), output, "LoginScene");
        PlayerPrefs.UseFile(null);
        File.Delete(prefs);
        return output.ToString();
    }

    [Fact]
    public void LeavingTheGameSetsThePushesAsTheSettingSaysAndComingBackDeletesThem()
    {
        // Pause on and off is leaving the game and coming back; then push is switched off in the
        // settings, its toggle is printed, and the game is left once more.
        string text = RunShell(TO_LOBBY + "pause on\npause off\ncall LobbyScene_Controller.OpenSettingPanel\n" +
            "tap SceneController/m_pSettingPanel/MenuGrid1/Push/Btn\ncall LobbyScene_SettingPanel.SelectToggle\nshow SceneController/m_pSettingPanel/MenuGrid1/Push\npause on\nquit\n");

        // The analytics events of the way in reached the Adbrix stand-in.
        Assert.Contains("Adbrix firstTimeExperience LoginSuccess", text);
        Assert.Contains("Adbrix retention TutorialComplete True", text);

        // Only the output from the first push line onwards is checked. If no push was printed,
        // IndexOf returns -1 and Substring throws, so the test fails here.
        string pause = text.Substring(text.IndexOf("LiveOps push"));
        Assert.Contains("LiveOps push 2 in 86400s: " + LanguageManager.GetInst().GetText("LOCAL_PUSH_2"), pause);
        Assert.Contains("LiveOps push 4 in 604800s", pause);
        Assert.DoesNotContain("LiveOps push 1 in", pause);     // no production room: no gold to wait for
        // Coming back cancels the push that leaving the game had set.
        Assert.Contains("LiveOps push 4 cancelled", pause);

        // Push switched off in the settings: the next pause sets none.
        string off = text.Substring(text.IndexOf("MenuGrid1/Push/Btn/Off"));
        Assert.DoesNotContain("LiveOps push", off);
        // The setting is kept under the key "push", with 0 for off.
        Assert.Equal(0, PlayerPrefs.GetInt("push"));
    }

    [Fact]
    public void AnExceptionInACallbackOpensTheErrorDialogWhoseOkQuits()
    {
        ToLobby();
        // The dialog is hidden first, so that finding it shown afterwards proves the exception
        // opened it.
        Shell.Find(FEEDBACK + "/OkBack").SetActive(false);
        // Guard runs the callback; the exception it throws is expected to reach the game's error
        // handler and not the test.
        Player.Guard(() => { throw new InvalidOperationException("broken"); });

        string dialog = Show(FEEDBACK + "/OkBack");
        Assert.Contains("35 (86)\\n" + LanguageManager.GetInst().GetText("ERROR_EXCEPTION", "Hana"), dialog);
        Assert.True(ErrorExceptionManager.Instance.m_isError);
        // Pressing OK in the error dialog asks the player to quit.
        Shell.Execute("call UI_Ok.OkBtn");
        Assert.True(Player.QuitRequested);
    }

    /// <summary>The starter pack (an in-app sale) chosen and confirmed in the market.</summary>
    static void BuyStarterPack()
    {
        // Opens the market, waits for its content, selects the package, confirms the purchase and
        // then waits for the store's and the server's answers.
        Shell.Execute("call LobbyScene_Controller.OpenMarketPanel");
        Shell.Execute("frames 30");
        Shell.Execute("call LobbyScene_MarketPackageContent.SelectPackage");
        Shell.Execute("call LobbyScene_MarketPanel.BuyFeedBackOkBtn");
        Shell.Execute("wait 3");
    }

    [Fact]
    public void TheStoreLeavesAnInAppSaleUnpaidAndOnlyAPayingStoreHasItCredited()
    {
        ToLobby();
        int gold = PlayerManager.GetInst().GetGold();
        // Hidden so that the error dialog found afterwards can only come from this purchase.
        Shell.Find(FEEDBACK + "/OkBack").SetActive(false);
        BuyStarterPack();
        // With no store initialised the purchase is refused with INAPP_ERROR, and the gold stays
        // as it was.
        Assert.Contains(Dialog("OkBack", "INAPP_ERROR"), Show(FEEDBACK));
        Assert.Equal(gold, PlayerManager.GetInst().GetGold());

        // The store keeps InAppManager as its listener, so each purchase it starts is handed
        // straight back to the game's ProcessPurchase.
        PayingStore store = new PayingStore(InAppManager.Instance, "starter_pack_1");
        InAppManager.Instance.OnInitialized(store, store);
        m_pServer.PaysInApp = true;
        try
        {
            BuyStarterPack();
            // The game confirmed the pending purchase once, after the server had credited it.
            Assert.Equal(new[] { "starter_pack_1" }, store.m_lConfirmed);
            Assert.Contains("SceneController/m_pRewardBackPanel/RewardResultBack(Clone)", Show("SceneController/m_pRewardBackPanel"));
            // Only this second, paid purchase is counted on sale 1.
            Assert.Equal(1, MarketManager.GetInst().GetMarketSaleData(1).m_iNowBuyCnt);
        }
        finally
        {
            // Runs even when an assert fails, so no later test inherits the paying store.
            InAppManager.Instance.OnInitialized(null, null);
        }
    }

    [Theory]
    [InlineData("LobbyRandomBox")]         // the lobby's ad box: a VideoRandom ad
    [InlineData("ExploreGetRandomBox")]    // the box an exploration brought back: a VideoEndExplore ad
    public void ABoxsAdIsShownThenClosedAndItsRewardIsPaid(string box)
    {
        ToLobby();
        // The user's server-side item count before the box, to compare after the reward.
        int items = m_pServer.Users.All[0].m_pData["items"].AsArray().Count;
        Assert.True(AdManager.Instance.IsReady());
        Shell.Execute("call LobbyScene_Controller.OpenBoxRewardInfoPanel " + box);
        Shell.Execute("call LobbyScene_BoxRewardInfoPanel.OkBtn");
        Assert.False(AdManager.Instance.IsReady());     // the preloaded ad is on the screen
        Shell.Execute("frames 3");

        Assert.True(AdManager.Instance.IsReady());      // closed, and the next one preloaded
        Assert.Contains("SceneController/m_pRewardBackPanel/RewardResultBack(Clone)", Show("SceneController/m_pRewardBackPanel"));
        // The box's reward added exactly one item on the server.
        Assert.Equal(items + 1, m_pServer.Users.All[0].m_pData["items"].AsArray().Count);
    }

    [Fact]
    public void NobodyIsSignedInSoNoAchievementIsReportedOrShown()
    {
        ToLobby();
        bool reported = false;
        // The callback would set the flag; with no signed-in user it is never called.
        SocialManager.GetInst().ReportProgress("Achievement_1", 100f, ok => reported = true);
        Shell.Execute("call LobbyScene_Controller.ShowAchievement");
        Shell.Execute("call LobbyScene_Controller.ShowLeaderboard");
        Shell.Execute("frames 2");
        Assert.False(Social.localUser.authenticated);
        Assert.False(reported);
    }
}

/// <summary>A store that pays: test code alone hands it to the game. Every purchase is paid with a
/// Google-style receipt of the product, and the purchases the game confirms are kept.</summary>
class PayingStore : UnityEngine.Purchasing.IStoreController, UnityEngine.Purchasing.IExtensionProvider
{
    /// <summary>
    /// The game's purchase listener, which receives each purchase this store starts.
    /// </summary>
    readonly UnityEngine.Purchasing.IStoreListener m_pListener;
    public readonly System.Collections.Generic.List<string> m_lConfirmed = new System.Collections.Generic.List<string>();

    public PayingStore(UnityEngine.Purchasing.IStoreListener listener, string productId)
    {
        m_pListener = listener;
        // The collection holds one non-consumable product whose definition uses the given id as
        // both its id and its store id; the second constructor argument is true.
        products = new UnityEngine.Purchasing.ProductCollection(new[] { new UnityEngine.Purchasing.Product(
            new UnityEngine.Purchasing.ProductDefinition(productId, productId, UnityEngine.Purchasing.ProductType.NonConsumable), true) });
    }

    public UnityEngine.Purchasing.ProductCollection products { get; private set; }

    public void InitiatePurchase(UnityEngine.Purchasing.Product product)
    {
        // The payload nests JSON in a string: its json field is the serialized product id,
        // alongside a fixed signature. The outer receipt names the store and carries a fixed
        // transaction id, so every purchase has the same one.
        string payload = System.Text.Json.JsonSerializer.Serialize(new { json = System.Text.Json.JsonSerializer.Serialize(new { productId = product.definition.id }), signature = "signed" });
        string receipt = System.Text.Json.JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = "T1", Payload = payload });
        // The purchase is processed at once, before InitiatePurchase returns, with a new product
        // that has the same definition and carries the receipt.
        m_pListener.ProcessPurchase(new UnityEngine.Purchasing.PurchaseEventArgs(new UnityEngine.Purchasing.Product(product.definition, true, receipt)));
    }

    /// <summary>
    /// Confirmed ids are kept in call order; a product confirmed twice appears twice.
    /// </summary>
    public void ConfirmPendingPurchase(UnityEngine.Purchasing.Product product) { m_lConfirmed.Add(product.definition.id); }

    /// <summary>
    /// No extension is provided; for an interface type default(T) is null.
    /// </summary>
    public T GetExtension<T>() where T : UnityEngine.Purchasing.IStoreExtension { return default(T); }
}
