// Stand-in for the game server's apis of the exploration (LobbyScene_WebRequest's map unlock and
// explore start, PlayScene_WebRequest's exit and resurrection): each answer is computed from the
// request and the user's state, and the state keeps what changed.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        readonly Table m_pExploreMaps = Table.Load("maps");
        readonly Table m_pExploreStages = Table.Load("map_stages");
        readonly Table m_pExploreGlobal = Table.Load("global");
        readonly Table m_pExploreLevels = Table.Load("character_citizen_levels");
        readonly Table m_pExploreCons = Table.Load("character_ability_cons");
        readonly Table m_pExploreSuits = Table.Load("item_suits");
        readonly Table m_pExploreMasks = Table.Load("item_masks");

        void AddExploreApis()
        {
            m_dApis["explore/unlockMap"] = UnlockMap;
            m_dApis["explore/start"] = ExploreStart;
            m_dApis["explore/exit"] = ExploreExit;
            m_dApis["explore/resurrection"] = ExploreResurrection;
        }

        /// <summary>mapId: the map after an open one, its gold paid (the client checks its other
        /// conditions); fails 1 otherwise. Answers the gold left.</summary>
        JsonObject UnlockMap(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            Dictionary<string, string> map = m_pExploreMaps.Find("id", (int)request["mapId"]);
            if (map == null || FindMap(user, Table.Int(map, "id")) != null) return Result(1);

            bool isNext = false;
            foreach (JsonNode open in user.m_pData["maps"].AsArray())
                if (Table.Int(m_pExploreMaps.Find("id", (int)open["mapId"]), "nextId") == Table.Int(map, "id")) isNext = true;
            if (!isNext) return Result(1);

            int gold = (int)user.Info["gold"] - Table.Int(map, "unlockGold");
            if (gold < 0) return Result(1);
            user.Info["gold"] = gold;
            user.m_pData["maps"].AsArray().Add(new JsonObject { ["mapId"] = Table.Int(map, "id"), ["isClear"] = false });

            JsonObject answer = Result(0);
            answer["gold"] = gold;
            return answer;
        }

        /// <summary>characterSrl goes out to the open map mapId, leaving its room: fails 1 for a map not
        /// open, 2 for a citizen that is not in the shelter or is out exploring or has no hp. The
        /// prepared buffs it takes are used up. Answers the character as TutorialManager plays it.</summary>
        JsonObject ExploreStart(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            if (FindMap(user, (int)request["mapId"]) == null) return Result(1);
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            if (character == null || !(bool)character["isInside"] || (bool)character["isExplore"] || (int)character["hp"] <= 0) return Result(2);

            JsonObject prepareBuffs = user.Info["prepareBuffCntPerId"] as JsonObject;
            foreach (JsonNode id in request["prepareBuffIds"].AsArray())
            {
                string key = ((int)id).ToString();
                if (prepareBuffs == null || !prepareBuffs.ContainsKey(key) || (int)prepareBuffs[key] <= 0) return Result(2);
                prepareBuffs[key] = (int)prepareBuffs[key] - 1;
            }

            character["isExplore"] = true;
            character["shelterFloorId"] = 0;
            character["shelterRoomSlot"] = 0;
            character["lastExploreMapId"] = (int)request["mapId"];

            JsonObject answer = Result(0);
            answer["character"] = new JsonObject
            {
                ["hp"] = (int)character["hp"], ["isExplore"] = true, ["lastExploreMapId"] = (int)request["mapId"],
            };
            return answer;
        }

        /// <summary>The explorer characterSrl comes out with its hp, rp and the exp it earned; the gold
        /// and rubies picked up are the user's. Alive, it keeps the items and rescued characters it
        /// brings (until it reports back); a clear of the map (isClear) marks it cleared. Answers the
        /// user's gold and rubies, the explorer, its items and rescued characters, and whether every
        /// map is now cleared; a kill of the map's boss (bossMonsterId) also answers and credits the
        /// rewards of its bossClearGachaId box.</summary>
        JsonObject ExploreExit(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            if (character == null || !(bool)character["isExplore"]) return Result(1);

            user.Info["gold"] = (int)user.Info["gold"] + (request.ContainsKey("pickupGold") ? (int)request["pickupGold"] : 0);
            user.Info["ruby"] = (int)user.Info["ruby"] + (request.ContainsKey("pickupRuby") ? (int)request["pickupRuby"] : 0);
            character["hp"] = (int)request["hp"];
            character["rp"] = (int)request["rp"];
            character["exp"] = (int)character["exp"] + (int)request["exp"];

            JsonArray haveItems = new JsonArray();
            foreach (JsonNode item in (request["pickupItems"] as JsonArray) ?? new JsonArray())
                haveItems.Add(new JsonObject { ["itemId"] = (int)item["itemId"], ["cnt"] = (int)item["cnt"] });

            JsonArray rescueCharacters = new JsonArray();
            foreach (JsonNode pickup in (request["pickupCharacters"] as JsonArray) ?? new JsonArray())
                rescueCharacters.Add(RescuedCharacter(pickup.AsObject()));

            // The bag in the login answer's shape: the explorer's own stacks of items.
            foreach (JsonNode item in haveItems)
                user.m_pData["items"].AsArray().Add(new JsonObject { ["characterSrl"] = (int)character["srl"], ["itemId"] = (int)item["itemId"], ["cnt"] = (int)item["cnt"] });
            character["rescueCharacters"] = rescueCharacters.DeepClone();

            JsonObject map = FindMap(user, (int)character["lastExploreMapId"]);
            if (request.ContainsKey("isClear") && (bool)request["isClear"]) map["isClear"] = true;

            bool isAllClear = true;
            foreach (Dictionary<string, string> row in m_pExploreMaps.Rows)
            {
                JsonObject open = FindMap(user, Table.Int(row, "id"));
                if (Table.Int(row, "isActive") == 1 && (open == null || !(bool)open["isClear"])) isAllClear = false;
            }

            JsonObject answer = Result(0);
            answer["gold"] = (int)user.Info["gold"];
            answer["ruby"] = (int)user.Info["ruby"];
            answer["character"] = new JsonObject { ["hp"] = (int)character["hp"], ["rp"] = (int)character["rp"], ["exp"] = (int)character["exp"] };
            answer["haveItems"] = haveItems;
            answer["rescueCharacters"] = rescueCharacters;
            answer["isAllClear"] = isAllClear;
            Dictionary<string, string> mapRow = m_pExploreMaps.Find("id", (int)character["lastExploreMapId"]);
            foreach (JsonNode id in (request["killMonsterIds"] as JsonArray) ?? new JsonArray())
                if ((int)id == Table.Int(mapRow, "bossMonsterId") && Table.Int(mapRow, "bossClearGachaId") != 0)
                    answer["rewards"] = GiveRewards(user, 5, Table.Int(mapRow, "bossClearGachaId"), 1);
            return answer;
        }

        /// <summary>The dead explorer characterSrl comes back on stage stageId for (max hp *
        /// HP_ONE_CURE_BY_SECOND / HP_CURE_ACCEL_SECOND + 1) * HP_CURE_ACCEL_RUBY plus the stage's
        /// revivalRuby rubies, free rubies first: fails 1 short of rubies. Answers the rubies left.</summary>
        JsonObject ExploreResurrection(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            Dictionary<string, string> stage = m_pExploreStages.Find("id", (int)request["stageId"]);
            if (character == null || stage == null || !(bool)character["isExplore"]) return Result(2);

            int price = (MaxHp(character) * ExploreConst("HP_ONE_CURE_BY_SECOND") / ExploreConst("HP_CURE_ACCEL_SECOND") + 1)
                * ExploreConst("HP_CURE_ACCEL_RUBY") + Table.Int(stage, "revivalRuby");
            int ruby = (int)user.Info["ruby"], payRuby = (int)user.Info["pay_ruby"];
            if (ruby + payRuby < price) return Result(1);
            if (ruby >= price) ruby -= price;
            else { payRuby -= price - ruby; ruby = 0; }
            user.Info["ruby"] = ruby;
            user.Info["pay_ruby"] = payRuby;

            JsonObject answer = Result(0);
            answer["ruby"] = ruby;
            answer["pay_ruby"] = payRuby;
            return answer;
        }

        /// <summary>A rescued character as the server keeps characters: its looks from the pickup, a
        /// new srl, no abilities yet, full hp and rp, waiting outside the shelter.</summary>
        JsonObject RescuedCharacter(JsonObject pickup)
        {
            JsonObject character = new JsonObject
            {
                ["srl"] = m_pUsers.NextSrl(), ["name"] = (string)pickup["name"], ["grade"] = (int)pickup["grade"],
                ["rareType"] = (int)pickup["rareType"], ["sexType"] = (int)pickup["sexType"], ["skinColorId"] = (int)pickup["skinColorId"],
                ["jobId"] = (int)pickup["jobId"], ["hairId"] = (int)pickup["hairId"], ["faceId"] = (int)pickup["faceId"],
                ["pollutionLevel"] = (int)pickup["pollutionLevel"], ["exp"] = 0, ["con"] = 0, ["dex"] = 0, ["str"] = 0, ["luck"] = 0,
                ["itemSuitId"] = pickup.ContainsKey("itemSuitId") ? (int)pickup["itemSuitId"] : 0,
                ["itemMaskId"] = pickup.ContainsKey("itemMaskId") ? (int)pickup["itemMaskId"] : 0, ["itemBotId"] = 0,
                ["namedId"] = 0, ["desireId"] = 0, ["desireCnt"] = 0, ["cureCnt"] = 0,
                ["isInside"] = false, ["isExplore"] = false, ["shelterFloorId"] = 0, ["shelterRoomSlot"] = 0,
                ["shelterRoomTaskStartTs"] = 0, ["itemRecipeId"] = 0,
            };
            character["hp"] = MaxHp(character);
            character["rp"] = MaxRp(character);
            return character;
        }

        /// <summary>As the client counts it: DEFAULT_MAX_HP, the level's and the con's (with the
        /// suit's and the mask's con) hp.</summary>
        int MaxHp(JsonObject character)
        {
            Dictionary<string, string> suit = m_pExploreSuits.Find("suitItemId", (int)character["itemSuitId"]);
            Dictionary<string, string> mask = m_pExploreMasks.Find("maskItemId", (int)character["itemMaskId"]);
            int con = (int)character["con"] + (suit != null ? Table.Int(suit, "con") : 0) + (mask != null ? Table.Int(mask, "con") : 0);
            return ExploreConst("DEFAULT_MAX_HP") + Table.Int(Level((int)character["exp"]), "plusHp") + Table.Int(m_pExploreCons.Find("con", con), "plusHp");
        }

        /// <summary>The level row the exp is in (the last one past its end).</summary>
        Dictionary<string, string> Level(int exp)
        {
            foreach (Dictionary<string, string> row in m_pExploreLevels.Rows)
                if (exp < Table.Int(row, "nextExp")) return row;
            return m_pExploreLevels.Rows[m_pExploreLevels.Rows.Count - 1];
        }

        int ExploreConst(string key) { return int.Parse(m_pExploreGlobal.Find("key", key)["value"]); }

        static JsonObject FindMap(User user, int mapId)
        {
            foreach (JsonNode map in user.m_pData["maps"].AsArray())
                if ((int)map["mapId"] == mapId) return map.AsObject();
            return null;
        }
    }
}
