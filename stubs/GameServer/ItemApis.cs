// Stand-in for the game server's lobby apis of the player's belongings (LobbyScene_WebRequest):
// equipping, decomposing, fuel, selling, the inventory's level, the market, missions and the
// storage's mails. Prices, rewards and drops come from the same tables the client reads; an in-app
// sale is given only against the store's receipt, which only a test's store hands the game, and only
// while test code has turned paying on (PaysInApp): otherwise it is refused.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        const int FAIL_LACK = 1;        // not enough money or room
        const int FAIL_NOT_HELD = 2;    // the item, sale, mission or mail is not the user's

        readonly Table m_pItems = Table.Load("items");
        readonly Table m_pItemGrades = Table.Load("item_grades");
        readonly Table m_pInventoryLevels = Table.Load("inventory_levels");
        readonly Table m_pMarketSales = Table.Load("market_sales");
        readonly Table m_pPackages = Table.Load("packages");
        readonly Table m_pRewardPackages = Table.Load("reward_packages");
        readonly Table m_pMissionTable = Table.Load("missions");
        readonly Table m_pGlobalTable = Table.Load("global");
        readonly Random m_pRandom = new Random();

        void AddItemApis()
        {
            m_dApis["character/equipItem"] = EquipItem;
            m_dApis["item/decompose"] = DecomposeItem;
            m_dApis["lobby/createFuels"] = CreateFuels;
            m_dApis["item/sells"] = SellItems;
            m_dApis["lobby/upgradeInventory"] = UpgradeInventory;
            m_dApis["lobby/buyMarketSale"] = BuyMarketSale;
            m_dApis["mission/change"] = ChangeMission;
            m_dApis["mission/updates"] = UpdateMissions;
            m_dApis["post/gets"] = GetPosts;
            m_dApis["post/reward"] = RewardPost;
            m_dApis["post/removes"] = RemovePosts;
        }

        /// <summary>itemType 2 suit, 3 mask, 4 bot. Equipping takes the item from the inventory; the worn one,
        /// or the one taken off (for its grade's clearRuby), goes back to it. Answers the character and the goods.</summary>
        JsonObject EquipItem(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            JsonObject character = FindSrl(user.m_pData["characters"].AsArray(), (int)request["srl"]);
            if (character == null) return Result(FAIL_NOT_HELD);
            string key = new[] { "itemSuitId", "itemMaskId", "itemBotId" }[(int)request["itemType"] - 2];
            int worn = (int)character[key];

            if ((bool)request["isUnequip"])
            {
                if (worn == 0) return Result(FAIL_NOT_HELD);
                if (!Pay(user, "ruby", Table.Int(ItemGrade(worn), "clearRuby"))) return Result(FAIL_LACK);
                character[key] = 0;
            }
            else
            {
                if (!TakeItem(user, (int)request["itemId"], 1)) return Result(FAIL_NOT_HELD);
                character[key] = (int)request["itemId"];
            }
            if (worn != 0) GiveItem(user, worn, 1);

            JsonObject answer = Goods(user);
            answer["character"] = character.DeepClone();
            return answer;
        }

        /// <summary>The item breaks into a count (decomposeCountRate) of materials (decomposeItemRate), both by weight.</summary>
        JsonObject DecomposeItem(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            Dictionary<string, string> item = m_pItems.Find("id", (int)request["id"]);
            if (item == null || Table.Array(item, "decomposeItemRate").Count == 0) return Result(FAIL_NOT_HELD);
            if (!TakeItem(user, (int)request["id"], 1)) return Result(FAIL_NOT_HELD);

            JsonArray picks = new JsonArray();
            int count = m_pUsers.PickWeighted(Table.Array(item, "decomposeCountRate"));
            for (int i = 0; i < count; i++)
            {
                int id = m_pUsers.PickWeighted(Table.Array(item, "decomposeItemRate"));
                GiveItem(user, id, 1);
                picks.Add(id);
            }
            JsonObject answer = Result(0);
            answer["pickItemIds"] = picks;
            return answer;
        }

        /// <summary>items: [[itemId, cnt], ...]; each turns into its grade's fuel.</summary>
        JsonObject CreateFuels(JsonObject request)
        {
            return TradeItems(request, "fuel", "fuel");
        }

        /// <summary>items: [[itemId, cnt], ...] of the inventory, or of the character characterSrl brought back; each sells for its grade's sellGold.</summary>
        JsonObject SellItems(JsonObject request)
        {
            return TradeItems(request, "sellGold", "gold");
        }

        JsonObject TradeItems(JsonObject request, string column, string goods)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            int characterSrl = request["characterSrl"] == null ? 0 : (int)request["characterSrl"];
            foreach (JsonNode pair in request["items"].AsArray())
                if (!Holds(user, (int)pair[0], (int)pair[1], characterSrl)) return Result(FAIL_NOT_HELD);

            foreach (JsonNode pair in request["items"].AsArray())
            {
                TakeItem(user, (int)pair[0], (int)pair[1], characterSrl);
                user.Info[goods] = (int)user.Info[goods] + Table.Int(ItemGrade((int)pair[0]), column) * (int)pair[1];
            }
            return Goods(user);
        }

        /// <summary>The level's upgradeRuby buys the next level.</summary>
        JsonObject UpgradeInventory(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            int level = (int)user.Info["inventoryLevel"];
            if (m_pInventoryLevels.Find("level", level + 1) == null) return Result(FAIL_NOT_HELD);
            if (!Pay(user, "ruby", Table.Int(m_pInventoryLevels.Find("level", level), "upgradeRuby"))) return Result(FAIL_LACK);
            user.Info["inventoryLevel"] = level + 1;
            JsonObject answer = Goods(user);
            answer["inventoryLevel"] = level + 1;
            return answer;
        }

        /// <summary>id: the sale. In-app sales (buyType 1) need a paid purchase (IsPaidInApp); ruby (2) and gold (3)
        /// sales take the price. A sale with maxBuyCnt counts its buys (answered as "changed"); the rewards are
        /// answered and credited.</summary>
        JsonObject BuyMarketSale(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            Dictionary<string, string> sale = m_pMarketSales.Find("id", (int)request["id"]);
            if (sale == null || sale["isActive"] != "true") return Result(FAIL_NOT_HELD);
            int buyType = Table.Int(sale, "buyType");
            if (buyType == 1 && !IsPaidInApp(request, sale)) return Result(FAIL_LACK);

            JsonObject once = null;
            foreach (JsonNode node in user.m_pData["onceMarketSales"].AsArray())
                if ((int)node["marketSaleId"] == Table.Int(sale, "id")) once = node.AsObject();
            int maxBuyCnt = Table.Int(sale, "maxBuyCnt");
            bool isRefreshed = once != null && Table.Int(sale, "timeType") == 3 && Users.Now() >= (int)once["regTs"] + Table.Int(sale, "timeValue");
            if (maxBuyCnt != 0 && once != null && !isRefreshed && (int)once["cnt"] >= maxBuyCnt) return Result(FAIL_NOT_HELD);

            if (buyType != 1 && !Pay(user, buyType == 2 ? "ruby" : "gold", int.Parse(sale["price"]))) return Result(FAIL_LACK);

            JsonObject answer = Result(0);
            if (maxBuyCnt != 0)
            {
                if (once == null)
                {
                    once = new JsonObject { ["marketSaleId"] = Table.Int(sale, "id"), ["cnt"] = 0, ["regTs"] = Users.Now() };
                    user.m_pData["onceMarketSales"].AsArray().Add(once);
                }
                if (isRefreshed)
                {
                    once["cnt"] = 0;
                    once["regTs"] = Users.Now();
                }
                once["cnt"] = (int)once["cnt"] + 1;
                answer["changed"] = once.DeepClone();
            }
            answer["rewards"] = GiveRewards(user, Table.Int(sale, "rewardType"), Table.Int(sale, "rewardRefId"), Table.Int(sale, "rewardRef"));
            return answer;
        }

        /// <summary>Set by test code alone (no start argument or setting does): in-app sales are paid against their receipts.</summary>
        public bool PaysInApp;

        /// <summary>An in-app sale is paid only while PaysInApp is on, when the request carries the store's receipt of its
        /// product: inAppPaidObj, base64 of {signed_data: {productId, ...}, signature, transactionID}. No signature is
        /// checked; a malformed receipt is unpaid.</summary>
        bool IsPaidInApp(JsonObject request, Dictionary<string, string> sale)
        {
            if (!PaysInApp) return false;
            try
            {
                JsonNode receipt = JsonNode.Parse(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)request["inAppPaidObj"] ?? "")));
                return (string)receipt?["signed_data"]?["productId"] == sale["inAppName"];
            }
            catch (Exception) { return false; }
        }

        /// <summary>closeId makes way for openId: free once a day (lastRefreshMissionTs), else for MISSION_CHANGE_RUBY.</summary>
        JsonObject ChangeMission(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            JsonObject mission = FindMission(user, (int)request["closeId"]);
            if (mission == null || m_pMissionTable.Find("id", (int)request["openId"]) == null) return Result(FAIL_NOT_HELD);

            if (Users.Now() - (int)user.Info["lastRefreshMissionTs"] >= 24 * 60 * 60)
            {
                user.Info["lastRefreshMissionTs"] = Users.Now();
            }
            else if (!Pay(user, "ruby", int.Parse(m_pGlobalTable.Find("key", "MISSION_CHANGE_RUBY")["value"])))
            {
                return Result(FAIL_LACK);
            }
            mission["missionId"] = (int)request["openId"];
            JsonObject answer = Goods(user);
            answer["lastRefreshMissionTs"] = (int)user.Info["lastRefreshMissionTs"];
            return answer;
        }

        /// <summary>completeIds pay their rewards and give way to openIds (the client keeps the progress).</summary>
        JsonObject UpdateMissions(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            JsonArray completeIds = request["completeIds"].AsArray();
            for (int i = 0; i < completeIds.Count; i++)
                if (FindMission(user, (int)completeIds[i]) == null) return Result(FAIL_NOT_HELD);

            for (int i = 0; i < completeIds.Count; i++)
            {
                Dictionary<string, string> row = m_pMissionTable.Find("id", (int)completeIds[i]);
                GiveRewards(user, Table.Int(row, "rewardType"), Table.Int(row, "rewardRefId"), Table.Int(row, "rewardRef"));
                FindMission(user, (int)completeIds[i])["missionId"] = (int)request["openIds"][i];
                user.Info["missionClearCnt"] = (int)user.Info["missionClearCnt"] + 1;
            }
            return Goods(user);
        }

        /// <summary>The storage's mails, as StorageManager reads them.</summary>
        JsonObject GetPosts(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            JsonObject answer = Result(0);
            answer["posts"] = user.m_pData["posts"].DeepClone();
            return answer;
        }

        /// <summary>The mail leaves the storage and its reward ({"type", "refId", "ref"}) is credited and answered.</summary>
        JsonObject RewardPost(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            JsonObject post = FindSrl(user.m_pData["posts"].AsArray(), (int)request["srl"]);
            if (post == null) return Result(FAIL_NOT_HELD);
            user.m_pData["posts"].AsArray().Remove(post);

            JsonObject answer = Result(0);
            JsonNode reward = post["reward"];
            answer["rewards"] = reward == null ? new JsonArray() : GiveRewards(user, (int)reward["type"], (int)reward["refId"], (int)reward["ref"]);
            return answer;
        }

        JsonObject RemovePosts(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            foreach (JsonNode srl in request["srls"].AsArray())
            {
                JsonObject post = FindSrl(user.m_pData["posts"].AsArray(), (int)srl);
                if (post != null) user.m_pData["posts"].AsArray().Remove(post);
            }
            return Result(0);
        }

        // ----- the user's state -----

        /// <summary>An answer carrying the user's goods after the change.</summary>
        static JsonObject Goods(User user)
        {
            JsonObject answer = Result(0);
            foreach (string key in new[] { "gold", "ruby", "pay_ruby", "fuel" }) answer[key] = (int)user.Info[key];
            return answer;
        }

        /// <summary>Takes the price when the user has it: ruby from the free ones first, then the paid ones.</summary>
        static bool Pay(User user, string goods, int price)
        {
            if (goods == "ruby")
            {
                int free = (int)user.Info["ruby"], paid = (int)user.Info["pay_ruby"];
                if (free + paid < price) return false;
                user.Info["ruby"] = Math.Max(0, free - price);
                user.Info["pay_ruby"] = paid - Math.Max(0, price - free);
                return true;
            }
            if ((int)user.Info[goods] < price) return false;
            user.Info[goods] = (int)user.Info[goods] - price;
            return true;
        }

        static JsonObject FindSrl(JsonArray list, int srl)
        {
            foreach (JsonNode node in list)
                if ((int)node["srl"] == srl) return node.AsObject();
            return null;
        }

        static JsonObject FindMission(User user, int id)
        {
            foreach (JsonNode node in user.m_pData["missions"].AsArray())
                if ((int)node["missionId"] == id) return node.AsObject();
            return null;
        }

        Dictionary<string, string> ItemGrade(int itemId)
        {
            Dictionary<string, string> item = m_pItems.Find("id", itemId);
            foreach (Dictionary<string, string> row in m_pItemGrades.Rows)
                if (row["type"] == item["type"] && row["grade"] == item["grade"] && row["gradeLevel"] == item["gradeLevel"]) return row;
            return null;
        }

        /// <summary>The stack of the item in the inventory (characterSrl 0) or a character's bag, or null.</summary>
        static JsonObject Stack(User user, int itemId, int characterSrl = 0)
        {
            foreach (JsonNode node in user.m_pData["items"].AsArray())
                if ((int)node["itemId"] == itemId && (int)node["characterSrl"] == characterSrl) return node.AsObject();
            return null;
        }

        static bool Holds(User user, int itemId, int count, int characterSrl)
        {
            JsonObject stack = Stack(user, itemId, characterSrl);
            return stack != null && (int)stack["cnt"] >= count;
        }

        static void GiveItem(User user, int itemId, int count)
        {
            JsonObject stack = Stack(user, itemId);
            if (stack == null) user.m_pData["items"].AsArray().Add(new JsonObject { ["itemId"] = itemId, ["cnt"] = count, ["characterSrl"] = 0 });
            else stack["cnt"] = (int)stack["cnt"] + count;
            Collect(user, 1, itemId);
        }

        static bool TakeItem(User user, int itemId, int count, int characterSrl = 0)
        {
            if (!Holds(user, itemId, count, characterSrl)) return false;
            JsonObject stack = Stack(user, itemId, characterSrl);
            stack["cnt"] = (int)stack["cnt"] - count;
            if ((int)stack["cnt"] == 0) user.m_pData["items"].AsArray().Remove(stack);
            return true;
        }

        /// <summary>The collection's entry (type 1 item, 2 monster, 3 named citizen), once.</summary>
        static void Collect(User user, int type, int refId)
        {
            foreach (JsonNode node in user.m_pData["collections"].AsArray())
                if ((int)node["type"] == type && (int)node["refId"] == refId) return;
            user.m_pData["collections"].AsArray().Add(new JsonObject { ["type"] = type, ["refId"] = refId });
        }

        /// <summary>Credits a reward and answers what it gave, as RewardManager.ParseRewardData reads it: a package
        /// (4) is its reward_packages rows, a gacha box (5) one gear item of the box's grade.</summary>
        JsonArray GiveRewards(User user, int type, int refId, int amount)
        {
            JsonArray rewards = new JsonArray();
            if (type == 4)
            {
                string packageId = m_pPackages.Find("id", refId)["rewardPackageId"];
                foreach (Dictionary<string, string> row in m_pRewardPackages.Rows)
                    if (row["id"] == packageId)
                        foreach (JsonNode reward in GiveRewards(user, Table.Int(row, "type"), Table.Int(row, "refId"), Table.Int(row, "ref")))
                            rewards.Add(reward.DeepClone());
                return rewards;
            }
            if (type == 5)
            {
                List<int> gear = new List<int>();
                foreach (Dictionary<string, string> row in m_pItems.Rows)
                    if (Table.Int(row, "grade") == refId && Table.Int(row, "type") >= 2 && Table.Int(row, "type") <= 4) gear.Add(Table.Int(row, "id"));
                type = 7;
                refId = gear[m_pRandom.Next(gear.Count)];
                amount = 1;
            }

            switch (type)
            {
                case 1: user.Info["gold"] = (int)user.Info["gold"] + amount; break;
                case 2: user.Info["ruby"] = (int)user.Info["ruby"] + amount; break;
                case 13: user.Info["pay_ruby"] = (int)user.Info["pay_ruby"] + amount; break;
                case 12: user.Info["fuel"] = (int)user.Info["fuel"] + amount; break;
                case 7: GiveItem(user, refId, amount); break;
                case 3:
                    if (!(user.Info["prepareBuffCntPerId"] is JsonObject)) user.Info["prepareBuffCntPerId"] = new JsonObject();
                    JsonObject buffs = user.Info["prepareBuffCntPerId"].AsObject();
                    buffs[refId.ToString()] = (buffs[refId.ToString()] == null ? 0 : (int)buffs[refId.ToString()]) + amount;
                    break;
                case 11:
                    if (refId == 3) user.Info["expireProtectTs"] = Math.Max((int)user.Info["expireProtectTs"], Users.Now()) + amount;
                    else user.Info[refId == 1 ? "isSkipAdForward" : "isSkipAdMovie"] = true;
                    break;
            }
            rewards.Add(new JsonObject { ["type"] = type, ["refId"] = refId, ["ref"] = amount.ToString() });
            return rewards;
        }
    }
}
