// Stand-in for the game server's apis of the citizens (LobbyScene_WebRequest, LobbyScene_Controller):
// letting a waiting citizen in, sending characters away, the report of a citizen back from exploring,
// RP cures, names, desires and the level bought with gold.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        static readonly Table s_pProhibit = Table.Load("language_prohibit");

        void AddCitizenApis()
        {
            m_dApis["character/convertInside"] = WithUser(ConvertInside);
            m_dApis["character/remove"] = WithUser(RemoveCharacters);
            m_dApis["character/reportExplore"] = WithUser(ReportExplore);
            m_dApis["character/cureRp"] = WithUser(CureRp);
            m_dApis["character/cureAllRp"] = WithUser(CureAllRp);
            m_dApis["character/updateName"] = WithUser(UpdateName);
            m_dApis["character/desireReset"] = WithUser(DesireReset);
            m_dApis["character/desireSets"] = WithUser(DesireSets);
            m_dApis["character/lvUpByGold"] = WithUser(LvUpByGold);
        }

        /// <summary>A waiting citizen comes in while the shelter has room. 1: not a waiting citizen, 2: the shelter is full.</summary>
        JsonObject ConvertInside(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["srl"]);
            if (character == null || (int)character["grade"] != 2 || (bool)character["isInside"]) return Result(1);
            int max = 0, inside = 0;
            foreach (JsonNode floor in user.m_pData["shelterFloors"].AsArray()) max += Table.Int(LevelRow(floor), "plusMaxInsideCharacterCnt");
            foreach (JsonNode c in user.m_pData["characters"].AsArray())
                if ((int)c["grade"] == 2 && (bool)c["isInside"]) inside++;
            if (inside >= max) return Result(2);
            character["isInside"] = true;
            return Result(0);
        }

        /// <summary>The characters of srls leave the user. type names the list they are sent away from (the client
        /// answers each in its own way): 1 the citizen list, 2 a citizen's info, 3 the waiting citizens, 4 the
        /// mutants an explorer rescued, 5 a waiting citizen's info, 6 the waiting mutants. A character in a room
        /// or out exploring stays. 1: a srl the user does not hold there.</summary>
        JsonObject RemoveCharacters(User user, JsonObject request)
        {
            List<JsonObject> characters = new List<JsonObject>();
            foreach (JsonNode srl in request["srls"].AsArray())
            {
                JsonObject character = FindCharacter(user, (int)srl) ?? FindRescued(user, (int)srl);
                if (character == null || (int)character["shelterFloorId"] != 0 || (bool)character["isExplore"]) return Result(1);
                characters.Add(character);
            }
            foreach (JsonObject character in characters)
            {
                if (character.Parent is JsonArray rescued && rescued != user.m_pData["characters"]) rescued.Remove(character);
                else RemoveCharacter(user, character);
            }
            return Result(0);
        }

        /// <summary>A character an explorer rescued and has not reported yet, or null.</summary>
        static JsonObject FindRescued(User user, int srl)
        {
            foreach (JsonNode c in user.m_pData["characters"].AsArray())
                if (c.AsObject().ContainsKey("rescueCharacters"))
                    foreach (JsonNode rescued in c["rescueCharacters"].AsArray())
                        if ((int)rescued["srl"] == srl) return rescued.AsObject();
            return null;
        }

        /// <summary>A citizen back from exploring reports: what it carries (its own stacks of items) goes to the
        /// inventory (a quest item opens the recipes it names instead), the characters it rescued
        /// ("rescueCharacters", kept on it by explore/exit) wait outside. 1: not back from exploring.</summary>
        JsonObject ReportExplore(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["srl"]);
            if (character == null || !(bool)character["isExplore"]) return Result(1);
            int srl = (int)character["srl"];
            JsonArray items = user.m_pData["items"].AsArray();
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if ((int)items[i]["characterSrl"] != srl) continue;
                int itemId = (int)items[i]["itemId"], cnt = (int)items[i]["cnt"];
                items.RemoveAt(i);
                bool isRecipe = false;
                foreach (Dictionary<string, string> recipe in s_pRecipes.Rows)
                {
                    if (Table.Int(recipe, "recipeItemId") != itemId) continue;
                    isRecipe = true;
                    if (!Has(user.m_pData["itemRecipeIds"].AsArray(), Table.Int(recipe, "id"))) user.m_pData["itemRecipeIds"].AsArray().Add(Table.Int(recipe, "id"));
                }
                if (!isRecipe) GiveItem(user, itemId, cnt);
            }
            if (character.ContainsKey("rescueCharacters"))
            {
                foreach (JsonNode rescued in character["rescueCharacters"].AsArray()) user.m_pData["characters"].AsArray().Add(rescued.DeepClone());
                character.Remove("rescueCharacters");
            }
            character["isExplore"] = false;
            return Result(0);
        }

        /// <summary>The rp a citizen lacks, for RP_CURE_BY_GOLD gold each. 1: no such citizen, 2: not enough gold.</summary>
        JsonObject CureRp(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["srl"]);
            if (character == null) return Result(1);
            int price = (MaxRp(character) - (int)character["rp"]) * Const("RP_CURE_BY_GOLD");
            if ((int)user.Info["gold"] < price) return Result(2);
            user.Info["gold"] = (int)user.Info["gold"] - price;
            character["rp"] = MaxRp(character);
            JsonObject answer = Goods(user);
            answer["character"] = new JsonObject { ["srl"] = (int)character["srl"], ["rp"] = (int)character["rp"] };
            return answer;
        }

        /// <summary>The rp every citizen inside lacks, for RP_CURE_BY_GOLD gold each. 1: not enough gold.</summary>
        JsonObject CureAllRp(User user, JsonObject request)
        {
            int price = 0;
            List<JsonNode> citizens = new List<JsonNode>();
            foreach (JsonNode c in user.m_pData["characters"].AsArray())
            {
                if ((int)c["grade"] != 2 || !(bool)c["isInside"] || (int)c["rp"] >= MaxRp(c)) continue;
                citizens.Add(c);
                price += (MaxRp(c) - (int)c["rp"]) * Const("RP_CURE_BY_GOLD");
            }
            if ((int)user.Info["gold"] < price) return Result(1);
            user.Info["gold"] = (int)user.Info["gold"] - price;
            JsonArray changed = new JsonArray();
            foreach (JsonNode c in citizens)
            {
                c["rp"] = MaxRp(c);
                changed.Add(new JsonObject { ["srl"] = (int)c["srl"], ["rp"] = (int)c["rp"] });
            }
            JsonObject answer = Goods(user);
            answer["characters"] = changed;
            return answer;
        }

        /// <summary>1: no such character or an empty name, 2: the name holds a prohibited word.</summary>
        JsonObject UpdateName(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["srl"]);
            string name = ((string)request["name"] ?? string.Empty).Trim();
            if (character == null || name.Length == 0) return Result(1);
            foreach (Dictionary<string, string> row in s_pProhibit.Rows)
                if (name.IndexOf(row["language"], StringComparison.OrdinalIgnoreCase) >= 0) return Result(2);
            character["name"] = name;
            return Result(0);
        }

        /// <summary>A citizen's desire is met at once, for its accelRuby. 1: no desire, 2: not enough ruby.</summary>
        JsonObject DesireReset(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["srl"]);
            if (character == null || (int)character["desireId"] == 0) return Result(1);
            if (!Pay(user, "ruby", Table.Int(s_pDesires.Find("id", (int)character["desireId"]), "accelRuby"))) return Result(2);
            character["desireId"] = 0;
            character["desireCnt"] = 0;
            return Goods(user);
        }

        /// <summary>The desires the client drew (idPerSrl: srl to desire id) are kept; the check's time is now.</summary>
        JsonObject DesireSets(User user, JsonObject request)
        {
            foreach (KeyValuePair<string, JsonNode> pair in request["idPerSrl"].AsObject())
            {
                JsonObject character = FindCharacter(user, int.Parse(pair.Key));
                if (character == null || s_pDesires.Find("id", (int)pair.Value) == null) return Result(1);
                character["desireId"] = (int)pair.Value;
                character["desireCnt"] = 0;
            }
            user.Info["lastDesireTs"] = Users.Now();
            return Result(0);
        }

        /// <summary>A try at the next level for the level's levelUpGold: the level's firstLevelUpRate percent, and
        /// LEVEL_UP_PLUS_RATE more for each failed try before (failCount). Success fills the level's exp.
        /// 1: no such citizen or the last level, 2: not enough gold.</summary>
        JsonObject LvUpByGold(User user, JsonObject request)
        {
            JsonObject character = FindCharacter(user, (int)request["characterSrl"]);
            if (character == null || (int)character["grade"] != 2) return Result(1);
            Dictionary<string, string> level = LevelOf((int)character["exp"]);
            if (level == s_pLevels.Rows[s_pLevels.Rows.Count - 1]) return Result(1);
            int price = Table.Int(level, "levelUpGold");
            if ((int)user.Info["gold"] < price) return Result(2);
            user.Info["gold"] = (int)user.Info["gold"] - price;
            int failCount = (int)request["failCount"];
            bool isSuccess = s_pRandom.Next(100) < Table.Int(level, "firstLevelUpRate") + failCount * Const("LEVEL_UP_PLUS_RATE");
            if (isSuccess) character["exp"] = Table.Int(level, "nextExp");
            JsonObject answer = Goods(user);
            answer["isSuccess"] = isSuccess;
            answer["failCount"] = isSuccess ? 0 : failCount + 1;
            answer["character"] = new JsonObject { ["srl"] = (int)character["srl"], ["exp"] = (int)character["exp"] };
            return answer;
        }
    }
}
