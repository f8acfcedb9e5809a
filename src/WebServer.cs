/*
 * The game server client. StartWebRequest queues a request; a coroutine posts it to the server
 * domain, shows the scene's loading panel while the request asks for it, and hands the answer to
 * the managers' Parse methods and then to the scene's ...Complete or ...Fail(failType) method.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ChemiJson;

/// <summary>
/// Keeps at most one request in flight. StartWebRequest appends to m_lRequestQueue, and
/// SendNextRequest starts the head only when nothing is pending. SendRequest calls SendNextRequest
/// again after its answer is handled, so requests leave in the order they were queued.
/// </summary>
public class WebServer : MonoBehaviour
{
    /// <summary>
    /// One queued call: the api path appended to the domain, the body fields, whether the loading
    /// panel covers it, and which session rule applies.
    /// </summary>
    public class RequestData
    {
        /// <summary>Auth: login steps before a session exists; Open: needs no user; Play: sent with the session id.</summary>
        public enum Type
        {
            Auth,
            Open,
            Play,
        }

        public string m_strApi;
        /// <summary>
        /// Handed back unchanged to the Parse and Complete methods. Those read keys such as
        /// "isDirect", "id" or "type" with direct casts, so the sender must store values of exactly
        /// those types.
        /// </summary>
        public Dictionary<string, object> m_dRequest;
        public bool m_isLoading;
        public Type m_eType;
    }

    /// <summary>
    /// Set by Awake, which also runs when Instance creates the object on first use.
    /// </summary>
    private static WebServer m_pInst;

    /// <summary>
    /// Set by SetServerDomain. Every request URL is this value, then "/", then the api.
    /// </summary>
    string m_strServerDomain = string.Empty;
    /// <summary>
    /// Set just before a request is sent and cleared as soon as its answer arrives. That is before
    /// Complete or Fail run.
    /// </summary>
    bool m_isRequesting;
    /// <summary>
    /// A first-in, first-out queue. SendNextRequest always takes index 0.
    /// </summary>
    List<RequestData> m_lRequestQueue = new List<RequestData>();

    public static WebServer Instance
    {
        get
        {
            if (m_pInst == null)
            {
                // AddComponent runs Awake on the new component, which registers it as m_pInst and
                // keeps its object alive across scene loads.
                m_pInst = new GameObject("WebServer").AddComponent<WebServer>();
            }
            return m_pInst;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
        // A WebServer placed in a scene becomes the instance when it wakes, replacing any earlier
        // reference.
        m_pInst = this;
    }

    /// <summary>The environment variable GAME_SERVER_URL, when set, takes the place of the given domain.</summary>
    public void SetServerDomain(string domain)
    {
        string strEnvDomain = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        // An empty variable counts as unset, so the given domain is used in that case.
        m_strServerDomain = string.IsNullOrEmpty(strEnvDomain) ? domain : strEnvDomain;
    }

    /// <summary>True from the moment a request is sent until its answer has been handled.</summary>
    public bool GetIsRequesting()
    {
        // Requests still waiting in the queue do not make this true on their own.
        return m_isRequesting;
    }

    public void StartWebRequest(string api, Dictionary<string, object> data, bool isLoading, RequestData.Type type = RequestData.Type.Play)
    {
        RequestData request = new RequestData();
        request.m_strApi = api;
        request.m_dRequest = data;
        request.m_isLoading = isLoading;
        request.m_eType = type;

        // When idle, the request is sent at once. Otherwise it waits behind the one in flight and
        // is picked up when that one finishes.
        m_lRequestQueue.Add(request);
        SendNextRequest();
    }

    void SendNextRequest()
    {
        // Returns when the queue is empty or a request is in flight. The running coroutine calls
        // back here when it is done.
        if (m_isRequesting || m_lRequestQueue.Count == 0)
        {
            return;
        }

        RequestData request = m_lRequestQueue[0];
        // The head is removed and the busy flag is set before the coroutine starts. A
        // StartWebRequest made meanwhile only queues its request.
        m_lRequestQueue.RemoveAt(0);
        m_isRequesting = true;
        StartCoroutine(SendRequest(request));
    }

    IEnumerator SendRequest(RequestData request)
    {
        // The body is a copy, so the dictionary that the Complete methods get back stays as the scene made it.
        Dictionary<string, object> body = new Dictionary<string, object>(request.m_dRequest);
        // Only Play requests carry the session id; Auth and Open go out without one. A sessId key
        // put in by the caller is overwritten in the copy.
        if (request.m_eType == RequestData.Type.Play)
        {
            body["sessId"] = PlayerManager.GetInst().m_strSessionId;
        }

        Dictionary<string, string> headers = new Dictionary<string, string>();
        // The body is sent as JSON, so the server is told its type.
        headers.Add("Content-Type", "application/json");

        if (request.m_isLoading)
        {
            // Shown only for requests that ask for it. It is closed right after the reply arrives,
            // before any parsing, so panels opened by Complete or Fail are not hidden under it.
            OpenLoadingPanel();
        }

        // Because WWW is given a body, it sends a POST. The copied body is serialized with
        // MiniJson and encoded as UTF-8.
        WWW www = new WWW(m_strServerDomain + "/" + request.m_strApi, Encoding.UTF8.GetBytes(MiniJson.Serialize(body)), headers);
        // Resumes once the transfer has ended, whether it succeeded or failed.
        yield return www;

        if (request.m_isLoading)
        {
            CloseLoadingPanel();
        }
        // Cleared before Complete or Fail. A request started by those handlers therefore goes out
        // at once. The SendNextRequest at the end of this method then finds it in flight and
        // returns.
        m_isRequesting = false;

        // Null covers transport errors, bodies that are not JSON, and objects without "result".
        JsonObjectCollection data = ReadAnswer(www);
        if (data == null)
        {
            // No usable answer: the HTTP status names the error text, 0 when nothing answered.
            int iStatusCode = www.responseHeaders.ContainsKey("STATUS") ? SubUtill.ParseResponseCode(www.responseHeaders["STATUS"]) : 0;
            // For example, if ParseResponseCode gives 404, the text key is WEB_SERVER_ERROR_404.
            // Neither Complete nor Fail runs, so the scene gets no callback for this request.
            OpenOkPanel(LanguageManager.GetInst().GetText("WEB_SERVER_ERROR_" + iStatusCode));
        }
        else
        {
            // "result" is read as text and parsed to an int. 0 means success; any other value is
            // passed on as the fail type.
            int iResult = int.Parse(data["result"].GetValue().ToString());
            if (iResult == 0)
            {
                // Each answer to the player's session counts the mails waiting in the storage; the lobby's storage button follows it.
                if (data["postCnt"] != null && StorageManager.GetInst().m_iNowStorageCount != int.Parse(data["postCnt"].GetValue().ToString()))
                {
                    // Only a changed count reaches the lobby's storage button. Outside the lobby,
                    // only the stored count changes.
                    StorageManager.GetInst().m_iNowStorageCount = int.Parse(data["postCnt"].GetValue().ToString());
                    if (GetLobbyWebRequest() != null)
                    {
                        GetLobbyWebRequest().m_pLobbyScene.StorageCountUpdate();
                    }
                }
                // Runs after the count update, so a Complete method already sees the new
                // m_iNowStorageCount.
                Complete(request, data);
            }
            else
            {
                Fail(request, iResult);
            }
        }

        // Reached on every path, including the error panel, so one failed call does not stall the
        // queue.
        SendNextRequest();
    }

    /// <summary>The answer as a JSON object holding "result", or null when the server gave none.</summary>
    JsonObjectCollection ReadAnswer(WWW www)
    {
        // Any error that WWW reports gives null, even when a body came back with it.
        if (!string.IsNullOrEmpty(www.error))
        {
            return null;
        }

        JsonObjectCollection data = null;
        try
        {
            // Text that is not JSON throws, and a JSON array or plain value is not an object. Both
            // cases give null.
            data = new JsonTextParser().Parse(www.text) as JsonObjectCollection;
        }
        catch (System.Exception)
        {
            return null;
        }

        // An object without "result" is treated the same as no answer at all.
        if (data == null || data["result"] == null)
        {
            return null;
        }
        return data;
    }

    /// <summary>Result 0: the managers parse the answer, then the scene's Complete method goes on.</summary>
    void Complete(RequestData request, JsonObjectCollection data)
    {
        // Each case first updates the managers, from the answer or from the request that was sent,
        // and then tells the scene. The scene's Complete method therefore reads state that is
        // already current. An api without a case here gets no callback.
        switch (request.m_strApi)
        {
            // LoginScene
            case "getClientSync":
                PlayerManager.GetInst().ParseAssetBundleVer(data);
                GetLoginWebRequest().GetAssetBundleVerComplete();
                break;
            case "downAssetBundle":
                // The answer itself is not read. Every asset under Resources/Csv is loaded before
                // CsvFileRead parses them.
                CsvManager.GetInst().m_pCsvs = Resources.LoadAll("Csv");
                CsvManager.GetInst().CsvFileRead();
                GetLoginWebRequest().DownAssetBundleComplete();
                break;
            case "login":
                PlayerManager.GetInst().ParseLoginData(data, false);
                GetLoginWebRequest().LoginComplete();
                break;
            case "regist":
                PlayerManager.GetInst().ParseLoginData(data, true, request.m_dRequest);
                GetLoginWebRequest().RegistComplete();
                break;
            case "getCountryCode":
                PlayerManager.GetInst().ParseNationData(data);
                GetLoginWebRequest().GetNationCodeComplete();
                break;
            case "user/updateCountryCode":
                GetLoginWebRequest().SetNationCodeComplete();
                break;
            // PlayScene: the exploration, from the map select to the results
            case "explore/unlockMap":
                // The unlocked map comes from the request that was sent; the new gold comes from
                // the answer.
                MapManager.GetInst().ParseUnlockMapData(request.m_dRequest);
                PlayerManager.GetInst().SetGold(int.Parse(data["gold"].GetValue().ToString()));
                GetLobbyWebRequest().UnlockMapComplete(request.m_dRequest);
                break;
            case "explore/start":
                CharacterManager.GetInst().ParseExploreStart(data, request.m_dRequest);
                GetLobbyWebRequest().ExploreStartComplete();
                break;
            case "explore/exit":
                CharacterManager.GetInst().ParseExploreExit(data, request.m_dRequest);
                GetPlayWebRequest().ExploreExitComplete();
                break;
            case "explore/resurrection":
                // Both ruby balances arrive as text and are parsed to ints before the scene is
                // told.
                PlayerManager.GetInst().SetRuby(int.Parse(data["ruby"].GetValue().ToString()));
                PlayerManager.GetInst().SetPayRuby(int.Parse(data["pay_ruby"].GetValue().ToString()));
                GetPlayWebRequest().ExploreResurrectionComplete();
                break;
            // LobbyScene and PlayScene
            case "user/updateTutorialProcType":
                // Set whichever scene is open, before its callback runs.
                PlayerManager.GetInst().m_isClearTutorial = true;
                // Played through, not skipped: the lobby gives its ad box for the clear.
                PlayerManager.GetInst().m_isTutorialFirstClear = (int)request.m_dRequest["tutorialProcType"] == 2;
                // The same api serves both scenes. The lobby, when present, gets the isOnGoing
                // flag it sent; otherwise the play scene is told.
                if (GetLobbyWebRequest() != null)
                {
                    GetLobbyWebRequest().ClearTutorialComplete((bool)request.m_dRequest["isOnGoing"]);
                }
                else
                {
                    GetPlayWebRequest().ClearTutorialComplete();
                }
                break;
            // LobbyScene: shelter floors, citizens, events
            case "shelterFloor/procProduction":
                PlayerManager.GetInst().ParseGoodsData(data);
                RoomManager.GetInst().ParseProcProduction();
                // The production timestamp and count are taken from the answer, after the goods
                // and rooms have been updated.
                PlayerManager.GetInst().SetLastCreateTime(int.Parse(data["lastProductTs"].GetValue().ToString()));
                PlayerManager.GetInst().m_iCreateGoldCount = int.Parse(data["productCnt"].GetValue().ToString());
                GetLobbyWebRequest().CreateGoldComplete();
                break;
            case "shelterFloor/unlock":
                PlayerManager.GetInst().ParseGoodsData(data);
                RoomManager.GetInst().ParseUnlockFloorData(data);
                GetLobbyWebRequest().UnlockFloorComplete();
                break;
            case "shelterFloor/upgrade":
                PlayerManager.GetInst().ParseGoodsData(data);
                RoomManager.GetInst().ParseUpgradeFloorData(data, request.m_dRequest);
                GetLobbyWebRequest().UpgradeFloorComplete();
                break;
            case "shelterFloor/entry":
                RoomManager.GetInst().ParseFloorSlotEntry(data);
                // isSelectSlot, and the isDirect flags further down, are echoed from the request
                // the lobby sent, not read from the answer.
                GetLobbyWebRequest().RoomSlotEntryComplete((bool)request.m_dRequest["isSelectSlot"]);
                break;
            case "shelterFloor/exit":
                PlayerManager.GetInst().ParseGoodsData(data);
                RoomManager.GetInst().ParseFloorSlotExit(data, request.m_dRequest);
                GetLobbyWebRequest().RoomSlotExitComplete((bool)request.m_dRequest["isDirect"]);
                break;
            case "shelterFloor/procFactorySetItemRecipe":
                PlayerManager.GetInst().ParseGoodsData(data);
                CharacterManager.GetInst().ParseProductItemStart(data, request.m_dRequest);
                GetLobbyWebRequest().ProductItemStartComplete();
                break;
            case "shelterFloor/procFactoryCreateItem":
                PlayerManager.GetInst().ParseGoodsData(data);
                InventoryManager.GetInst().ParseProductItem(data, request.m_dRequest);
                // itemRecipeId is cast straight to int, so the lobby must have stored an int under
                // that key.
                GetLobbyWebRequest().ProductItemComplete((int)request.m_dRequest["itemRecipeId"]);
                break;
            case "shelterFloor/procCure":
                PlayerManager.GetInst().ParseGoodsData(data);
                CharacterManager.GetInst().ParseCureData(data, request.m_dRequest);
                GetLobbyWebRequest().CureMutationComplete((bool)request.m_dRequest["isDirect"]);
                break;
            case "shelterFloor/procCureOkAndExit":
                CharacterManager.GetInst().ParseCitizenChanageData(data, request.m_dRequest);
                GetLobbyWebRequest().ChangeMutationComplete((bool)request.m_dRequest["isDirect"]);
                break;
            case "shelterFloor/procExpUp":
                CharacterManager.GetInst().ParseExpUp(data, request.m_dRequest);
                GetLobbyWebRequest().UpdateExpComplete(request.m_dRequest);
                break;
            case "shelterFloor/repairGateHp":
                PlayerManager.GetInst().ParseGoodsData(data);
                PlayerManager.GetInst().m_iGateHP = int.Parse(data["gateHp"].GetValue().ToString());
                // The gate HP is stored in both PlayerManager and SceneTransManager, from the same
                // answer value.
                SceneTransManager.GetInst().SetGateHp(PlayerManager.GetInst().m_iGateHP);
                GetLobbyWebRequest().RepairGateHpComplete();
                break;
            case "character/convertInside":
                CharacterManager.GetInst().ParseConvertInside(request.m_dRequest);
                GetLobbyWebRequest().CitizenConvertInsideComplete(request.m_dRequest);
                break;
            case "character/remove":
                CharacterManager.GetInst().ParseRemoveCharacter(request.m_dRequest);
                // The remove type in the request picks the lobby callback; see
                // CompleteRemoveCharacter.
                CompleteRemoveCharacter(request.m_dRequest);
                break;
            case "character/reportExplore":
                CharacterManager.GetInst().ParseReportExploreData(data, request.m_dRequest);
                GetLobbyWebRequest().ExploreReturnComplete(request.m_dRequest);
                break;
            case "character/cureRp":
                PlayerManager.GetInst().ParseGoodsData(data);
                CharacterManager.GetInst().ParseCureRp(data);
                GetLobbyWebRequest().RpCureComplete(request.m_dRequest);
                break;
            case "character/cureAllRp":
                PlayerManager.GetInst().ParseGoodsData(data);
                CharacterManager.GetInst().ParseCureRp(data);
                GetLobbyWebRequest().AllCitizenRpCureComplete(request.m_dRequest);
                break;
            case "character/updateName":
                CharacterManager.GetInst().ParseUpdateName(request.m_dRequest);
                GetLobbyWebRequest().ChangeCharacterNameComplete();
                break;
            case "character/desireReset":
                PlayerManager.GetInst().ParseGoodsData(data);
                CharacterManager.GetInst().ParseDesireReset(request.m_dRequest);
                GetLobbyWebRequest().DesireClearComplete();
                break;
            case "character/desireSets":
                // The lobby gave the citizens their desires before it sent them.
                break;
            case "character/lvUpByGold":
                PlayerManager.GetInst().ParseGoodsData(data);
                CharacterManager.GetInst().ParseLvUpByGold(data, request.m_dRequest);
                GetLobbyWebRequest().GoldLevelUpComplete(request.m_dRequest);
                break;
            case "lobby/rewardRandomEvent":
                PlayerManager.GetInst().ParseGoodsData(data);
                PlayerManager.GetInst().m_iRandomEventGold = int.Parse(data["randomEventGold"].GetValue().ToString());
                GetLobbyWebRequest().RandomEventComplete();
                break;
            case "lobby/rewardAd":
                // The rewards array goes to RewardManager. adType is echoed from the request so
                // the lobby knows which ad it was.
                RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
                GetLobbyWebRequest().RewardAdExploreEndComplete((int)request.m_dRequest["adType"]);
                break;
            case "lobby/refreshRandomAdTs":
                PlayerManager.GetInst().m_iLastLobbyRandomAdBoxTs = int.Parse(data["lastLobbyRandomAdTs"].GetValue().ToString());
                GetLobbyWebRequest().LobbyRandomAdReNewComplete();
                break;
            // LobbyScene: items, market, missions, mail, account
            case "character/equipItem":
                PlayerManager.GetInst().ParseGoodsData(data);
                CharacterManager.GetInst().ParseEquipItem(data, request.m_dRequest);
                GetLobbyWebRequest().EquipItemComplete();
                break;
            case "item/decompose":
                InventoryManager.GetInst().ParseDecomposeItem(data, request.m_dRequest);
                GetLobbyWebRequest().DecomposeItemComplete();
                break;
            case "lobby/createFuels":
                InventoryManager.GetInst().ParseFuelItems(request.m_dRequest);
                PlayerManager.GetInst().ParseGoodsData(data);
                GetLobbyWebRequest().FuelItemsComplete();
                break;
            case "item/sells":
                // A characterSrl key means the items were sold from a character, not from the
                // inventory. In that case the character drops them first. The inventory and goods
                // are updated either way, and the matching callback gets the item list that was
                // sent.
                if (request.m_dRequest.ContainsKey("characterSrl"))
                {
                    CharacterManager.GetInst().ParseSellsHaveItem(request.m_dRequest);
                }
                InventoryManager.GetInst().ParseSellsItem(request.m_dRequest);
                PlayerManager.GetInst().ParseGoodsData(data);
                if (request.m_dRequest.ContainsKey("characterSrl"))
                {
                    GetLobbyWebRequest().CharacterSellsItemComplete((List<object>)request.m_dRequest["items"]);
                }
                else
                {
                    GetLobbyWebRequest().InventorySellsItemComplete((List<object>)request.m_dRequest["items"]);
                }
                break;
            case "lobby/upgradeInventory":
                PlayerManager.GetInst().ParseGoodsData(data);
                InventoryManager.GetInst().ParseUpgradeInventory(data);
                GetLobbyWebRequest().InventoryLevelUpComlete();
                break;
            case "lobby/buyMarketSale":
                // Both branches parse the same way; only the scene that gets the callback differs.
                // The callback is told whether the request carried an inAppPaidObj key.
                if (GetLobbyWebRequest() != null)
                {
                    MarketManager.GetInst().ParseMarketBuy(data, (int)request.m_dRequest["id"]);
                    RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
                    GetLobbyWebRequest().MarketBuyComplete((int)request.m_dRequest["id"], request.m_dRequest.ContainsKey("inAppPaidObj"));
                }
                else
                {
                    // PlayScene: the market opened from the results.
                    MarketManager.GetInst().ParseMarketBuy(data, (int)request.m_dRequest["id"]);
                    RewardManager.GetInst().ParseRewardData((JsonArrayCollection)data["rewards"]);
                    GetPlayWebRequest().MarketBuyComplete((int)request.m_dRequest["id"], request.m_dRequest.ContainsKey("inAppPaidObj"));
                }
                break;
            case "mission/change":
                PlayerManager.GetInst().ParseGoodsData(data);
                MissionManager.GetInst().ParseMissionChange(data, request.m_dRequest);
                GetLobbyWebRequest().MissionChangeComplete();
                break;
            case "mission/updates":
                PlayerManager.GetInst().ParseGoodsData(data);
                MissionManager.GetInst().ParseMissionComplete(request.m_dRequest);
                GetLobbyWebRequest().MissionCompleteComplete(request.m_dRequest);
                break;
            case "post/gets":
                StorageManager.GetInst().ParseStorageData(data);
                GetLobbyWebRequest().StorageGetComplete();
                break;
            case "post/reward":
                StorageManager.GetInst().ParseStorageReward(data, request.m_dRequest);
                GetLobbyWebRequest().StorageRewardComplete();
                break;
            case "post/removes":
                StorageManager.GetInst().ParseStorageDelete();
                GetLobbyWebRequest().StorageDeleteComplete();
                break;
            case "user/dropout":
                GetLobbyWebRequest().DropOutComplete();
                break;
            case "event/promoUwOpenWithChemi":
                GetLobbyWebRequest().PromoWithChemiComplete();
                break;
            case "user/getNameByChannel":
                PlayerManager.GetInst().ParseChannelUserName(data);
                GetLobbyWebRequest().GetUserComplete();
                break;
            case "user/updateChannel":
                PlayerManager.GetInst().ParseUpdateChannel(request.m_dRequest);
                GetLobbyWebRequest().UpdateChannelComplete();
                break;
            case "user/setIdPw":
                PlayerManager.GetInst().ParseMappingRegist(request.m_dRequest);
                GetLobbyWebRequest().MappingRegistComplete(request.m_dRequest);
                break;
            case "user/findAccount":
                GetLobbyWebRequest().MappingGetComplete(data, request.m_dRequest);
                break;
            case "user/changeAccount":
                GetLobbyWebRequest().MappingLoginComplete();
                break;
            // LobbyScene: occupation and PvP
            case "occupation/captureStart":
                InvasionManager.GetInst().ParseOccupationStartData();
                GetLobbyWebRequest().InvasionStartComplete();
                break;
            case "pvp/getWeeklyRank":
                // GetTotalRank sends this api with a type; GetPvPRank without one.
                if (!request.m_dRequest.ContainsKey("type"))
                {
                    PvPManager.GetInst().ParseWeeklyRankData(data);
                    GetLobbyWebRequest().GetPvPRankComplete();
                }
                else
                {
                    PlayerManager.GetInst().ParseTotalRankData(data);
                    GetLobbyWebRequest().GetTotalRankComplete(request.m_dRequest);
                }
                break;
            case "pvp/match":
                // The raw enemy object is stored as it is, for the PvP control to read in
                // MatchComplete.
                PvPManager.GetInst().m_pEnemyData = (JsonObjectCollection)data["enemy"];
                GetLobbyPvP().MatchComplete();
                break;
            case "pvp/battleStart":
                // The strikers object is stored as it is before BattleStartComplete runs.
                PvPManager.GetInst().m_pMyStrikers = (JsonObjectCollection)data["strikers"];
                GetLobbyPvP().BattleStartComplete();
                break;
            case "pvp/battleEnd":
                PvPManager.GetInst().ParseBattleEndData(data);
                GetLobbyPvP().BattleEndComplete();
                break;
        }
    }

    /// <summary>Any other result is the fail type, handed to the scene's Fail method for the api.</summary>
    void Fail(RequestData request, int failType)
    {
        // Each case passes the result code to the scene's matching Fail method. Apis without a
        // case of their own, such as downAssetBundle or character/desireSets, go to default.
        switch (request.m_strApi)
        {
            // LoginScene
            case "getClientSync":
                GetLoginWebRequest().GetAssetBundleVerFail(failType);
                break;
            case "login":
                GetLoginWebRequest().LoginFail(failType);
                break;
            case "regist":
                GetLoginWebRequest().RegistFail(failType);
                break;
            case "getCountryCode":
                GetLoginWebRequest().GetNationCodeFail(failType);
                break;
            case "user/updateCountryCode":
                GetLoginWebRequest().SetNationCodeFail(failType);
                break;
            // PlayScene
            case "explore/unlockMap":
                GetLobbyWebRequest().UnlockMapFail(failType);
                break;
            case "explore/start":
                GetLobbyWebRequest().ExploreStartFail(failType);
                break;
            case "explore/exit":
                GetPlayWebRequest().ExploreExitFail(failType);
                break;
            case "explore/resurrection":
                GetPlayWebRequest().ExploreResurrectionFail(failType);
                break;
            // LobbyScene and PlayScene
            case "user/updateTutorialProcType":
                // Uses the same lobby-first rule as the Complete case for this api.
                if (GetLobbyWebRequest() != null)
                {
                    GetLobbyWebRequest().ClearTutorialFail(failType);
                }
                else
                {
                    GetPlayWebRequest().ClearTutorialFail(failType);
                }
                break;
            // LobbyScene: shelter floors, citizens, events
            case "shelterFloor/procProduction":
                GetLobbyWebRequest().CreateGoldFail(failType);
                break;
            case "shelterFloor/unlock":
                GetLobbyWebRequest().UnlockFloorFail(failType);
                break;
            case "shelterFloor/upgrade":
                GetLobbyWebRequest().UpgradeFloorFail(failType);
                break;
            case "shelterFloor/entry":
                GetLobbyWebRequest().RoomSlotEntryFail(failType);
                break;
            case "shelterFloor/exit":
                GetLobbyWebRequest().RoomSlotExitFail(failType);
                break;
            case "shelterFloor/procFactorySetItemRecipe":
                GetLobbyWebRequest().ProductItemStartFail(failType);
                break;
            case "shelterFloor/procFactoryCreateItem":
                GetLobbyWebRequest().ProductItemFail(failType);
                break;
            case "shelterFloor/procCure":
                GetLobbyWebRequest().CureMutationFail(failType);
                break;
            case "shelterFloor/procCureOkAndExit":
                GetLobbyWebRequest().ChangeMutationFail(failType);
                break;
            case "shelterFloor/procExpUp":
                GetLobbyWebRequest().UpdateExpFail(failType);
                break;
            case "character/convertInside":
                GetLobbyWebRequest().CitizenConvertInsideFail(failType);
                break;
            case "character/remove":
                GetLobbyWebRequest().RemoveCharacterFail(failType);
                break;
            case "character/reportExplore":
                GetLobbyWebRequest().ExploreReturnFail(failType);
                break;
            case "character/cureRp":
                GetLobbyWebRequest().RpCureFail(failType);
                break;
            case "character/cureAllRp":
                GetLobbyWebRequest().AllCitizenRpCureFail(failType);
                break;
            case "character/updateName":
                GetLobbyWebRequest().ChangeCharacterNameFail(failType);
                break;
            case "character/desireReset":
                GetLobbyWebRequest().DesireClearFail(failType);
                break;
            case "character/lvUpByGold":
                GetLobbyWebRequest().GoldLevelUpFail(failType);
                break;
            case "lobby/rewardRandomEvent":
                GetLobbyWebRequest().RandomEventFail(failType);
                break;
            case "lobby/rewardAd":
                GetLobbyWebRequest().RewardAdFail(failType);
                break;
            case "lobby/refreshRandomAdTs":
                GetLobbyWebRequest().LobbyRandomAdReNewFail(failType);
                break;
            // LobbyScene: items, market, missions, mail, account
            case "character/equipItem":
                GetLobbyWebRequest().EquipItemFail(failType);
                break;
            case "item/decompose":
                GetLobbyWebRequest().DecomposeItemFail(failType);
                break;
            case "lobby/createFuels":
                GetLobbyWebRequest().FuelItemsFail(failType);
                break;
            case "item/sells":
                GetLobbyWebRequest().SellItemsFail(failType);
                break;
            case "lobby/upgradeInventory":
                GetLobbyWebRequest().InventoryLevelUpFail(failType);
                break;
            // The when guard sends the lobby's failure there. The unguarded label below catches
            // the same api in any other scene. The guarded label must stay above it, or the
            // unguarded one would make it unreachable.
            case "lobby/buyMarketSale" when GetLobbyWebRequest() != null:
                GetLobbyWebRequest().MarketBuyFail(failType);
                break;
            case "lobby/buyMarketSale":
                GetPlayWebRequest().MarketBuyFail(failType);
                break;
            case "mission/change":
                GetLobbyWebRequest().MissionChangeFail(failType);
                break;
            case "mission/updates":
                GetLobbyWebRequest().MissionCompleteFail(failType);
                break;
            case "post/gets":
                GetLobbyWebRequest().StorageGetFail(failType);
                break;
            case "post/reward":
                GetLobbyWebRequest().StorageRewardFail(failType);
                break;
            case "post/removes":
                GetLobbyWebRequest().StorageDeleteFail(failType);
                break;
            case "user/dropout":
                GetLobbyWebRequest().DropOutFail(failType);
                break;
            case "event/promoUwOpenWithChemi":
                GetLobbyWebRequest().PromoWithChemiFail(failType);
                break;
            case "user/getNameByChannel":
                GetLobbyWebRequest().GetUserFail(failType);
                break;
            case "user/updateChannel":
                GetLobbyWebRequest().UpdateChannelFail(failType);
                break;
            case "user/setIdPw":
                GetLobbyWebRequest().MappingRegistFail(failType);
                break;
            case "user/findAccount":
                GetLobbyWebRequest().MappingGetFail(failType);
                break;
            case "user/changeAccount":
                GetLobbyWebRequest().MappingLoginFail(failType);
                break;
            // LobbyScene: occupation and PvP
            case "occupation/captureStart":
                GetLobbyWebRequest().InvasionStartFail(failType);
                break;
            case "pvp/getWeeklyRank":
                // The same "type" key splits this api as it does in Complete.
                if (!request.m_dRequest.ContainsKey("type"))
                {
                    GetLobbyWebRequest().GetPvPRankFail(failType);
                }
                else
                {
                    GetLobbyWebRequest().GetTotalRankFail(failType);
                }
                break;
            // An api whose scene has no Fail method shows its code and the fail type, as the Fail methods do.
            default:
                // For example, a failType of 3 shows the api's code, a line break, then 3.
                OpenOkPanel(SubUtill.GetApiCode(request.m_strApi) + "\n" + failType);
                break;
        }
    }

    /// <summary>character/remove's type names the list the characters were sent away from (see the server's
    /// character/remove); the lobby answers each so.</summary>
    void CompleteRemoveCharacter(Dictionary<string, object> request)
    {
        // type is the int that the lobby put in the request. A type without a case gets no lobby
        // callback.
        switch ((int)request["type"])
        {
            case 1:
                GetLobbyWebRequest().RemoveInsideCitizenListComplete(request);
                break;
            case 2:
                GetLobbyWebRequest().RemoveInsideCitizenInfoComplete(request);
                break;
            case 3:
                GetLobbyWebRequest().RemoveWaitCitizenListComplete(request);
                break;
            case 4:
                GetLobbyWebRequest().RemoveRescueMutationComplete();
                break;
            case 5:
                GetLobbyWebRequest().RemoveWaitCitizenInfoComplete();
                break;
            case 6:
                GetLobbyWebRequest().RemoveWaitMutationListComplete(request);
                break;
        }
    }

    LoginScene_WebRequest GetLoginWebRequest()
    {
        // Expects the login scene, with a LoginScene_Controller on SceneController. Only the login
        // apis call it.
        return GameObject.Find("SceneController").GetComponent<LoginScene_Controller>().m_pLoginWebRequest;
    }

    /// <summary>The lobby's WebRequest, or null in another scene.</summary>
    LobbyScene_WebRequest GetLobbyWebRequest()
    {
        // A SceneController object must still exist; only the lobby component may be missing.
        LobbyScene_Controller pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        return pLobbyScene != null ? pLobbyScene.m_pLobbyWebRequest : null;
    }

    LobbyScene_PvPControl GetLobbyPvP()
    {
        // Expects the lobby scene; only the pvp apis call it.
        return GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyPvP;
    }

    PlayScene_WebRequest GetPlayWebRequest()
    {
        // Expects the play scene; only play-scene apis, and the branches that found no lobby, call
        // it.
        return GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().m_pPlayWebRequest;
    }

    void OpenLoadingPanel()
    {
        // Tries the known scene controllers in order and uses the first one present. If none is
        // present, no panel opens.
        GameObject pSceneController = GameObject.Find("SceneController");
        if (pSceneController.GetComponent<LoginScene_Controller>() != null)
        {
            pSceneController.GetComponent<LoginScene_Controller>().OpenLoadingPanel(string.Empty);
        }
        else if (pSceneController.GetComponent<LobbyScene_Controller>() != null)
        {
            pSceneController.GetComponent<LobbyScene_Controller>().OpenLoadingPanel(string.Empty);
        }
        else if (pSceneController.GetComponent<PlayScene_Controller>() != null)
        {
            pSceneController.GetComponent<PlayScene_Controller>().OpenLoadingPanel(string.Empty);
        }
    }

    void CloseLoadingPanel()
    {
        // Checks the same controllers in the same order, and the InvasionScene controller after
        // them.
        GameObject pSceneController = GameObject.Find("SceneController");
        if (pSceneController.GetComponent<LoginScene_Controller>() != null)
        {
            pSceneController.GetComponent<LoginScene_Controller>().CloseLoadingPanel();
        }
        else if (pSceneController.GetComponent<LobbyScene_Controller>() != null)
        {
            pSceneController.GetComponent<LobbyScene_Controller>().CloseLoadingPanel();
        }
        else if (pSceneController.GetComponent<PlayScene_Controller>() != null)
        {
            pSceneController.GetComponent<PlayScene_Controller>().CloseLoadingPanel();
        }
        else if (pSceneController.GetComponent<InvasionScene_Controller>() != null)
        {
            pSceneController.GetComponent<InvasionScene_Controller>().CloseLoadingPanel();
        }
    }

    void OpenOkPanel(string str)
    {
        // The error panel is always of the Normal kind, in whichever of these scenes is active.
        GameObject pSceneController = GameObject.Find("SceneController");
        if (pSceneController.GetComponent<LoginScene_Controller>() != null)
        {
            pSceneController.GetComponent<LoginScene_Controller>().OpenOkPanel(str, UI_Ok.State.Normal);
        }
        else if (pSceneController.GetComponent<LobbyScene_Controller>() != null)
        {
            pSceneController.GetComponent<LobbyScene_Controller>().OpenOkPanel(str, UI_Ok.State.Normal);
        }
        else if (pSceneController.GetComponent<PlayScene_Controller>() != null)
        {
            pSceneController.GetComponent<PlayScene_Controller>().OpenOkPanel(str, UI_Ok.State.Normal);
        }
        else if (pSceneController.GetComponent<InvasionScene_Controller>() != null)
        {
            pSceneController.GetComponent<InvasionScene_Controller>().OpenOkPanel(str, UI_Ok.State.Normal);
        }
    }
}
