// Stand-in for the game server's apis of the shelter's floors (LobbyScene_WebRequest): gold
// production, unlocking and upgrading floors, putting characters into room slots and out again,
// the workshop's crafts, the cure room's cures, the exp room, the gate's repair, and the lobby's
// random event and ad boxes. An answer that changed the user's goods carries them (Goods); the
// client's rules (times, prices, rates) are counted here from the same tables, on the real clock.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        const int ROOM_LIVE = 1, ROOM_PRODUCT_GOLD = 2, ROOM_CURE = 3, ROOM_WORKSHOP = 5;

        static readonly Table s_pGlobal = Table.Load("global");
        static readonly Table s_pFloors = Table.Load("shelter_floors");
        static readonly Table s_pRooms = Table.Load("shelter_rooms");
        static readonly Table s_pRoomLevels = Table.Load("shelter_room_levels");
        static readonly Table s_pUnlockConditions = Table.Load("shelter_floors_unlock_conditions");
        static readonly Table s_pProductCnts = Table.Load("product_cnts");
        static readonly Table s_pRecipes = Table.Load("item_recipes");
        static readonly Table s_pCureCnts = Table.Load("character_mutation_cure_cnts");
        static readonly Table s_pPollutionLevels = Table.Load("character_mutation_pollution_levels");
        static readonly Table s_pLevels = Table.Load("character_citizen_levels");
        static readonly Table s_pCons = Table.Load("character_ability_cons");
        static readonly Table s_pDexs = Table.Load("character_ability_dexs");
        static readonly Table s_pStrs = Table.Load("character_ability_strs");
        static readonly Table s_pLucks = Table.Load("character_ability_lucks");
        static readonly Table s_pSuits = Table.Load("item_suits");
        static readonly Table s_pMasks = Table.Load("item_masks");
        static readonly Table s_pHappinessProduct = Table.Load("character_citizen_happiness_product");
        static readonly Table s_pHpHappiness = Table.Load("character_citizen_hp_plus_happiness");
        static readonly Table s_pDesires = Table.Load("character_citizen_happiness_desire");
        static readonly Random s_pRandom = new Random();

        void AddShelterApis()
        {
            m_dApis["shelterFloor/procProduction"] = WithUser(ProcProduction);
            m_dApis["shelterFloor/unlock"] = WithUser(UnlockFloor);
            m_dApis["shelterFloor/upgrade"] = WithUser(UpgradeFloor);
            m_dApis["shelterFloor/entry"] = WithUser(EntryFloor);
            m_dApis["shelterFloor/exit"] = WithUser(ExitFloor);
            m_dApis["shelterFloor/procFactorySetItemRecipe"] = WithUser(SetItemRecipe);
            m_dApis["shelterFloor/procFactoryCreateItem"] = WithUser(CreateItem);
            m_dApis["shelterFloor/procCure"] = WithUser(ProcCure);
            m_dApis["shelterFloor/procCureOkAndExit"] = WithUser(CureOkAndExit);
            m_dApis["shelterFloor/procExpUp"] = WithUser(ProcExpUp);
            m_dApis["shelterFloor/repairGateHp"] = WithUser(RepairGateHp);
            m_dApis["lobby/rewardRandomEvent"] = WithUser(RewardRandomEvent);
            m_dApis["lobby/rewardAd"] = WithUser(RewardAd);
            m_dApis["lobby/refreshRandomAdTs"] = WithUser(RefreshRandomAdTs);
        }

        /// <summary>The api for the session's user; no user fails with FAIL_NO_SESSION.</summary>
        Func<JsonObject, JsonObject> WithUser(Func<User, JsonObject, JsonObject> api)
        {
            return request =>
            {
                User user = SessionUser(request);
                return user == null ? Result(FAIL_NO_SESSION) : api(user, request);
            };
        }

        /// <summary>Gold of every open production room; the wait grows with the count of productions.</summary>
        JsonObject ProcProduction(User user, JsonObject request)
        {
            int gold = 0;
            bool isRoom = false;
            foreach (JsonNode floor in user.m_pData["shelterFloors"].AsArray())
            {
                if (RoomType(floor) != ROOM_PRODUCT_GOLD) continue;
                isRoom = true;
                gold += ProductionAmount(user, floor);
            }
            if (!isRoom) return Result(1);
            int cnt = (int)user.Info["productCnt"];
            Dictionary<string, string> wait = s_pProductCnts.Find("count", cnt) ?? s_pProductCnts.Rows[s_pProductCnts.Rows.Count - 1];
            if (Users.Now() - (int)user.Info["lastProductTs"] <= Table.Int(wait, "second")) return Result(2);

            user.Info["gold"] = (int)user.Info["gold"] + gold;
            user.Info["lastProductTs"] = Users.Now();
            user.Info["productCnt"] = cnt + 1;
            JsonObject answer = Goods(user);
            answer["lastProductTs"] = (int)user.Info["lastProductTs"];
            answer["productCnt"] = cnt + 1;
            return answer;
        }

        /// <summary>The next floor (or one below the open count) whose job and item conditions hold, for its gold.
        /// 1: already open or out of turn, 2: a condition not met, 3: not enough gold.</summary>
        JsonObject UnlockFloor(User user, JsonObject request)
        {
            int id = (int)request["id"];
            Dictionary<string, string> row = s_pFloors.Find("id", id);
            JsonArray floors = user.m_pData["shelterFloors"].AsArray();
            if (row == null || FindFloor(user, id) != null) return Result(1);
            int floor = Table.Int(row, "floor");
            if (floor != floors.Count + 1 && floor >= floors.Count) return Result(1);

            List<Dictionary<string, string>> conditions = new List<Dictionary<string, string>>();
            foreach (JsonNode conditionId in Table.Array(row, "unlockConditionIds"))
            {
                Dictionary<string, string> condition = s_pUnlockConditions.Find("id", (int)conditionId);
                int refId = Table.Int(condition, "refId"), count = Table.Int(condition, "ref");
                if (Table.Int(condition, "type") == 1)
                {
                    int has = 0;
                    foreach (JsonNode c in user.m_pData["characters"].AsArray())
                        if ((int)c["grade"] == 2 && (bool)c["isInside"] && (int)c["jobId"] == refId) has++;
                    if (has < count) return Result(2);
                }
                else if (Table.Int(condition, "type") == 2)
                {
                    if (!Holds(user, refId, count, 0)) return Result(2);
                    conditions.Add(condition);
                }
            }
            int price = Table.Int(row, "unlockGold");
            if ((int)user.Info["gold"] < price) return Result(3);

            user.Info["gold"] = (int)user.Info["gold"] - price;
            foreach (Dictionary<string, string> condition in conditions)
                TakeItem(user, Table.Int(condition, "refId"), Table.Int(condition, "ref"));
            floors.Add(new JsonObject { ["shelterFloorId"] = id, ["level"] = 1 });
            JsonObject answer = Goods(user);
            answer["unlockId"] = id;
            return answer;
        }

        /// <summary>The next level of an open floor, for the upgrade gold of its level. 1: not open or at the top, 2: not enough gold.</summary>
        JsonObject UpgradeFloor(User user, JsonObject request)
        {
            JsonNode floor = FindFloor(user, (int)request["id"]);
            if (floor == null) return Result(1);
            Dictionary<string, string> next = s_pRoomLevels.Rows.Find(r => Table.Int(r, "shelterRoomId") == RoomId(floor) && Table.Int(r, "level") == (int)floor["level"] + 1);
            if (next == null) return Result(1);
            int price = Table.Int(LevelRow(floor), "upgradeGold");
            if ((int)user.Info["gold"] < price) return Result(2);

            user.Info["gold"] = (int)user.Info["gold"] - price;
            user.Info["shelterUpgradeCnt"] = (int)user.Info["shelterUpgradeCnt"] + 1;
            floor["level"] = (int)floor["level"] + 1;
            user.Info.Remove("gateHp");     // the new level's hp: the gate is whole
            JsonObject answer = Goods(user);
            answer["level"] = (int)floor["level"];
            return answer;
        }

        /// <summary>A citizen inside, or a waiting mutant for the cure room, takes a free slot of the floor's level.
        /// 1: no such floor or slot, 2: the slot is taken, 3: the character may not go there.</summary>
        JsonObject EntryFloor(User user, JsonObject request)
        {
            JsonNode floor = FindFloor(user, (int)request["id"]);
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            int slot = (int)request["slot"];
            if (floor == null || character == null || !Has(Table.Array(LevelRow(floor), "slots"), slot)) return Result(1);
            foreach (JsonNode c in user.m_pData["characters"].AsArray())
                if ((int)c["shelterFloorId"] == (int)floor["shelterFloorId"] && (int)c["shelterRoomSlot"] == slot) return Result(2);
            bool isCure = RoomType(floor) == ROOM_CURE;
            bool isMutant = (int)character["grade"] == 1;
            if (isCure != isMutant || (bool)character["isInside"] == isCure || (bool)character["isExplore"] || (int)character["shelterFloorId"] != 0) return Result(3);

            character["isInside"] = true;
            character["shelterFloorId"] = (int)floor["shelterFloorId"];
            character["shelterRoomSlot"] = slot;
            character["shelterRoomTaskStartTs"] = Users.Now();
            JsonObject answer = Result(0);
            answer["onEntryCharacter"] = new JsonObject
            {
                ["srl"] = (int)character["srl"],
                ["data"] = new JsonObject { ["shelterFloorId"] = (int)floor["shelterFloorId"], ["shelterRoomSlot"] = slot, ["shelterRoomTaskStartTs"] = Users.Now() },
            };
            return answer;
        }

        /// <summary>The character leaves its slot with the hp (treatment room) or exp (production room) earned there;
        /// onAccelIfEffect buys the rest of the treatment for ruby. A mutant leaving the cure room is sent away.
        /// A craft running in the workshop is dropped. 1: not in a room, 2: not enough ruby.</summary>
        JsonObject ExitFloor(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            JsonNode floor = character == null ? null : FindFloor(user, (int)character["shelterFloorId"]);
            if (floor == null) return Result(1);
            JsonObject answer;
            if (RoomType(floor) == ROOM_CURE)
            {
                RemoveCharacter(user, character);
                answer = Result(0);
                answer["onRemoveCharacterSrl"] = (int)character["srl"];
                return answer;
            }

            int elapsed = Users.Now() - (int)character["shelterRoomTaskStartTs"];
            JsonObject onCharacter = new JsonObject { ["shelterRoomTaskStartTs"] = 0 };
            if (RoomType(floor) == ROOM_LIVE)
            {
                int maxHp = MaxHp(character);
                int hp = Math.Min(maxHp, (int)character["hp"] + elapsed / Const("HP_ONE_CURE_BY_SECOND"));
                if (request.ContainsKey("onAccelIfEffect"))
                {
                    int remain = (maxHp - (int)character["hp"]) * Const("HP_ONE_CURE_BY_SECOND") - elapsed;
                    if (!Pay(user, "ruby", (remain / Const("HP_CURE_ACCEL_SECOND") + 1) * Const("HP_CURE_ACCEL_RUBY"))) return Result(2);
                    hp = maxHp;
                }
                character["hp"] = hp;
                onCharacter["hp"] = hp;
            }
            else if (RoomType(floor) == ROOM_PRODUCT_GOLD)
            {
                character["exp"] = NowExp(character, floor);
                onCharacter["exp"] = (int)character["exp"];
            }
            character["itemRecipeId"] = 0;
            character["shelterFloorId"] = 0;
            character["shelterRoomSlot"] = 0;
            character["shelterRoomTaskStartTs"] = 0;
            answer = Goods(user);
            answer["onCharacter"] = onCharacter;
            return answer;
        }

        /// <summary>A workshop worker starts a craft of an open recipe, for its items and gold.
        /// 1: not an idle workshop worker, 2: recipe not open, 3: items or gold lacking.</summary>
        JsonObject SetItemRecipe(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            if (WorkshopFloor(user, character) == null || (int)character["itemRecipeId"] != 0) return Result(1);
            int recipeId = (int)request["itemRecipeId"];
            Dictionary<string, string> recipe = s_pRecipes.Find("id", recipeId);
            if (recipe == null || !Has(user.m_pData["itemRecipeIds"].AsArray(), recipeId)) return Result(2);
            JsonArray needItems = Table.Array(recipe, "needItems");
            foreach (JsonNode need in needItems)
                if (!Holds(user, (int)need[0], (int)need[1], 0)) return Result(3);
            if ((int)user.Info["gold"] < Table.Int(recipe, "needGold")) return Result(3);

            foreach (JsonNode need in needItems) TakeItem(user, (int)need[0], (int)need[1]);
            user.Info["gold"] = (int)user.Info["gold"] - Table.Int(recipe, "needGold");
            character["itemRecipeId"] = recipeId;
            character["shelterRoomTaskStartTs"] = Users.Now();
            JsonObject answer = Goods(user);
            answer["character"] = new JsonObject { ["itemRecipeId"] = recipeId, ["shelterRoomTaskStartTs"] = Users.Now() };
            return answer;
        }

        /// <summary>The craft's item goes to the inventory once its time is up, or at once for ruby (isAccel).
        /// 1: no such craft, 2: not done yet, 3: not enough ruby.</summary>
        JsonObject CreateItem(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            int recipeId = (int)request["itemRecipeId"];
            if (WorkshopFloor(user, character) == null || (int)character["itemRecipeId"] != recipeId) return Result(1);
            Dictionary<string, string> recipe = s_pRecipes.Find("id", recipeId);
            int remain = Table.Int(recipe, "needSecs") - (Users.Now() - (int)character["shelterRoomTaskStartTs"]);
            if ((bool)request["isAccel"])
            {
                if (remain > 0 && !Pay(user, "ruby", (remain / Const("PRODUCT_ITEM_ACCEL_SECOND") + 1) * Const("PRODUCT_ITEM_ACCEL_RUBY"))) return Result(3);
            }
            else if (remain > 0) return Result(2);

            GiveItem(user, Table.Int(recipe, "productItemId"), 1);
            character["itemRecipeId"] = 0;
            character["shelterRoomTaskStartTs"] = 0;
            JsonObject answer = Goods(user);
            answer["character"] = new JsonObject { ["shelterRoomTaskStartTs"] = 0 };
            return answer;
        }

        /// <summary>One cure step of a mutant in the cure room, when its wait is over or at once for ruby (isAccel);
        /// the next step's wait starts. 1: not curing, 2: not done yet, 3: not enough ruby.</summary>
        JsonObject ProcCure(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            if (CureFloor(user, character) == null || (int)character["cureCnt"] >= (int)character["pollutionLevel"]) return Result(1);
            Dictionary<string, string> wait = s_pCureCnts.Find("cnt", (int)character["cureCnt"] + 1);
            int remain = Table.Int(wait, "waitSecs") - (Users.Now() - (int)character["shelterRoomTaskStartTs"]);
            if ((bool)request["isAccel"])
            {
                if (remain > 0 && !Pay(user, "ruby", (remain / Const("POLLUTION_CURE_ACCEL_SECOND") + 1) * Const("POLLUTION_CURE_ACCEL_RUBY"))) return Result(3);
            }
            else if (remain > 0) return Result(2);

            character["cureCnt"] = (int)character["cureCnt"] + 1;
            character["shelterRoomTaskStartTs"] = Users.Now();
            JsonObject answer = Goods(user);
            answer["character"] = new JsonObject { ["cureCnt"] = (int)character["cureCnt"], ["shelterRoomTaskStartTs"] = Users.Now() };
            return answer;
        }

        /// <summary>A fully cured mutant leaves the cure room as a citizen of a generation its pollution level allows,
        /// waiting outside to be let in. 1: not cured, 2: too many citizens wait outside.</summary>
        JsonObject CureOkAndExit(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            if (CureFloor(user, character) == null || (int)character["cureCnt"] < (int)character["pollutionLevel"]) return Result(1);
            int waiting = 0;
            foreach (JsonNode c in user.m_pData["characters"].AsArray())
                if ((int)c["grade"] == 2 && !(bool)c["isInside"]) waiting++;
            if (waiting >= Const("MAX_OUTSIDE_CHARACTER_CNT")) return Result(2);

            JsonArray genIds = Table.Array(s_pPollutionLevels.Find("level", (int)character["pollutionLevel"]), "citizenGenIds");
            JsonObject citizen = m_pUsers.NewCitizen(1, (int)genIds[s_pRandom.Next(genIds.Count)]);
            JsonObject changed = new JsonObject();
            foreach (string key in new[] { "grade", "rareType", "con", "dex", "str", "luck", "itemSuitId", "itemMaskId", "itemBotId", "hp", "rp" })
            {
                character[key] = (int)citizen[key];
                changed[key] = (int)citizen[key];
            }
            character["isInside"] = false;
            character["shelterFloorId"] = 0;
            character["shelterRoomSlot"] = 0;
            character["shelterRoomTaskStartTs"] = 0;
            JsonObject answer = Result(0);
            answer["character"] = changed;
            return answer;
        }

        /// <summary>A production room's worker whose exp filled its level goes up a level; its exp starts again.
        /// 1: not in a production room, 2: the level's exp not full or the last level.</summary>
        JsonObject ProcExpUp(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            JsonNode floor = character == null ? null : FindFloor(user, (int)character["shelterFloorId"]);
            if (floor == null || RoomType(floor) != ROOM_PRODUCT_GOLD) return Result(1);
            int exp = NowExp(character, floor);
            if (exp < Table.Int(LevelOf((int)character["exp"]), "nextExp") || exp >= Table.Int(s_pLevels.Rows[s_pLevels.Rows.Count - 1], "nextExp")) return Result(2);

            character["exp"] = exp;
            character["shelterRoomTaskStartTs"] = Users.Now();
            JsonObject answer = Result(0);
            answer["character"] = new JsonObject { ["exp"] = exp, ["shelterRoomTaskStartTs"] = Users.Now() };
            return answer;
        }

        /// <summary>The gate is made whole for GATE_REPAIR_PRICE_PER_HP gold an hp it lacks of the open floors' level hp,
        /// as the client prices it. "gateHp" in the user's data is the hp a fight left. 1: not enough gold.</summary>
        JsonObject RepairGateHp(User user, JsonObject request)
        {
            int full = 0;
            foreach (JsonNode floor in user.m_pData["shelterFloors"].AsArray())
                full += Table.Int(LevelRow(floor), "hp");
            int hp = user.Info.ContainsKey("gateHp") ? (int)user.Info["gateHp"] : full;
            int price = Math.Max(0, full - hp) * Const("GATE_REPAIR_PRICE_PER_HP");
            if ((int)user.Info["gold"] < price) return Result(1);

            user.Info["gold"] = (int)user.Info["gold"] - price;
            user.Info.Remove("gateHp");
            JsonObject answer = Goods(user);
            answer["gateHp"] = full;
            return answer;
        }

        /// <summary>A production room's worker found gold: as much as the room produces. 1: not in a production room.</summary>
        JsonObject RewardRandomEvent(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            JsonNode floor = character == null ? null : FindFloor(user, (int)character["shelterFloorId"]);
            if (floor == null || RoomType(floor) != ROOM_PRODUCT_GOLD) return Result(1);
            int gold = ProductionAmount(user, floor);
            user.Info["gold"] = (int)user.Info["gold"] + gold;
            JsonObject answer = Goods(user);
            answer["randomEventGold"] = gold;
            return answer;
        }

        /// <summary>An ad watched: adType 1 the lobby's ad box, 2 and 3 the explore return's box. The box is the ad
        /// gacha (RANDOM_AD_GACHA_*): a Normal Box (reward gacha 1) and its gear item. The lobby's box counts the day's
        /// lobby ads. 1: no such ad.</summary>
        JsonObject RewardAd(User user, JsonObject request)
        {
            int adType = (int)request["adType"];
            if (adType < 1 || adType > 3) return Result(1);
            if (adType == 1)
            {
                user.Info["lobbyAdCnt"] = (int)user.Info["lobbyAdCnt"] + 1;
                user.Info["lastLobbyAdTs"] = Users.Now();
            }
            JsonObject answer = Result(0);
            answer["rewards"] = GiveRewards(user, 5, 1, 1);
            return answer;
        }

        /// <summary>The lobby's ad box fell: the next one is due RANDOM_AD_GACHA_NEXT_TIME minutes after now.</summary>
        JsonObject RefreshRandomAdTs(User user, JsonObject request)
        {
            user.Info["lastLobbyRandomAdTs"] = Users.Now();
            JsonObject answer = Result(0);
            answer["lastLobbyRandomAdTs"] = Users.Now();
            return answer;
        }

        // ---- the user's data

        static bool Has(JsonArray values, int value)
        {
            foreach (JsonNode v in values)
                if ((int)v == value) return true;
            return false;
        }

        static int Const(string key) { return int.Parse(s_pGlobal.Find("key", key)["value"]); }

        /// <summary>The character and what it carries leave the user.</summary>
        static void RemoveCharacter(User user, JsonObject character)
        {
            user.m_pData["characters"].AsArray().Remove(character);
            JsonArray items = user.m_pData["items"].AsArray();
            for (int i = items.Count - 1; i >= 0; i--)
                if ((int)items[i]["characterSrl"] == (int)character["srl"]) items.RemoveAt(i);
        }

        static JsonNode FindFloor(User user, int id)
        {
            foreach (JsonNode f in user.m_pData["shelterFloors"].AsArray())
                if ((int)f["shelterFloorId"] == id) return f;
            return null;
        }

        static int RoomId(JsonNode floor) { return Table.Int(s_pFloors.Find("id", (int)floor["shelterFloorId"]), "shelterRoomId"); }
        static Dictionary<string, string> RoomRow(JsonNode floor) { return s_pRooms.Find("id", RoomId(floor)); }
        static int RoomType(JsonNode floor) { return Table.Int(RoomRow(floor), "type"); }

        static Dictionary<string, string> LevelRow(JsonNode floor)
        {
            return s_pRoomLevels.Rows.Find(r => Table.Int(r, "shelterRoomId") == RoomId(floor) && Table.Int(r, "level") == (int)floor["level"]);
        }

        static JsonNode WorkshopFloor(User user, JsonObject character)
        {
            JsonNode floor = character == null ? null : FindFloor(user, (int)character["shelterFloorId"]);
            return floor != null && RoomType(floor) == ROOM_WORKSHOP ? floor : null;
        }

        static JsonNode CureFloor(User user, JsonObject character)
        {
            JsonNode floor = character == null ? null : FindFloor(user, (int)character["shelterFloorId"]);
            return floor != null && RoomType(floor) == ROOM_CURE ? floor : null;
        }

        // ---- the client's rules for a character

        /// <summary>The level row of the exp: the first whose nextExp the exp has not reached, else the last.</summary>
        static Dictionary<string, string> LevelOf(int exp)
        {
            foreach (Dictionary<string, string> row in s_pLevels.Rows)
                if (exp < Table.Int(row, "nextExp")) return row;
            return s_pLevels.Rows[s_pLevels.Rows.Count - 1];
        }

        /// <summary>The base ability with the bonuses of the worn suit and mask.</summary>
        static int Ability(JsonNode character, string key)
        {
            int value = (int)character[key];
            Dictionary<string, string> suit = s_pSuits.Find("suitItemId", (int)character["itemSuitId"]);
            Dictionary<string, string> mask = s_pMasks.Find("maskItemId", (int)character["itemMaskId"]);
            if (suit != null) value += Table.Int(suit, key);
            if (mask != null) value += Table.Int(mask, key);
            return value;
        }

        static int MaxHp(JsonNode character)
        {
            return Const("DEFAULT_MAX_HP") + Table.Int(LevelOf((int)character["exp"]), "plusHp") + Table.Int(s_pCons.Find("con", Ability(character, "con")), "plusHp");
        }

        static int MaxRp(JsonNode character)
        {
            Dictionary<string, string> suit = s_pSuits.Find("suitItemId", (int)character["itemSuitId"]);
            Dictionary<string, string> mask = s_pMasks.Find("maskItemId", (int)character["itemMaskId"]);
            return Const("DEFAULT_MAX_RP") + Table.Int(LevelOf((int)character["exp"]), "plusRp")
                + (suit != null ? Table.Int(suit, "plusRp") : 0) + (mask != null ? Table.Int(mask, "plusRp") : 0);
        }

        /// <summary>The exp with what the production room has added since the slot started, up to the level's nextExp.</summary>
        static int NowExp(JsonNode character, JsonNode floor)
        {
            Dictionary<string, string> room = RoomRow(floor);
            int step = Const("EXP_UP_VALUE") + (Table.Int(room, "relationJobId") == (int)character["jobId"] ? Table.Int(room, "plusExp") : 0);
            int plus = (Users.Now() - (int)character["shelterRoomTaskStartTs"]) / Const("EXP_UP_BY_SECOND") * step;
            return Math.Min((int)character["exp"] + plus, Table.Int(LevelOf((int)character["exp"]), "nextExp"));
        }

        /// <summary>The value of the last row (ascending) whose key the rate reaches, 0 below the first.</summary>
        static int StepValue(Table table, string key, string value, int rate)
        {
            int result = 0;
            foreach (Dictionary<string, string> row in table.Rows)
                if (Table.Int(row, key) <= rate) result = Table.Int(row, value);
            return result;
        }

        /// <summary>The room level's gold and, for each worker, its ability's, its happiness's and its level's gold.</summary>
        static int ProductionAmount(User user, JsonNode floor)
        {
            Dictionary<string, string> room = RoomRow(floor);
            Dictionary<string, string> level = LevelRow(floor);
            int amount = Table.Int(level, "productGold");
            foreach (JsonNode c in user.m_pData["characters"].AsArray())
            {
                if ((int)c["shelterFloorId"] != (int)floor["shelterFloorId"]) continue;
                switch (Table.Int(room, "relationAbilityType"))
                {
                    case 1: amount += Table.Int(s_pCons.Find("con", Ability(c, "con")), "plusProductGold"); break;
                    case 2: amount += Table.Int(s_pDexs.Find("dex", Ability(c, "dex")), "plusProductGold"); break;
                    case 3: amount += Table.Int(s_pStrs.Find("str", Ability(c, "str")), "plusProductGold"); break;
                    case 4: amount += Table.Int(s_pLucks.Find("luck", Ability(c, "luck")), "plusProductGold"); break;
                }
                int happiness = Const("BASIC_HAPPINESS") + Table.Int(level, "plusHappiness")
                    + (Table.Int(room, "relationJobId") == (int)c["jobId"] ? Table.Int(room, "plusHappiness") : 0)
                    + StepValue(s_pHpHappiness, "hpRate", "plusHappiness", Math.Min((int)c["hp"], MaxHp(c)) * 100 / MaxHp(c));
                if ((int)c["desireId"] != 0) happiness -= Math.Abs(Table.Int(s_pDesires.Find("id", (int)c["desireId"]), "plusHappiness"));
                amount += StepValue(s_pHappinessProduct, "happinessRate", "gold", happiness);
                amount += Table.Int(LevelOf((int)c["exp"]), "plusProductGold");
            }
            return amount;
        }
    }
}
