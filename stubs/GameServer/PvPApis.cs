// Stand-in for the game server's apis of the lobby's occupation map and PvP battles
// (LobbyScene_WebRequest's InvasionStart, GetPvPRank, PvPMatching, PvPBattleStart, PvPBattleEnd).
// PvP seasons follow each other from the stand-in's start, each SeasonSeconds long (a week unless set):
// a user who fought in a season is handed its final rank and that rank's pvp_rank_rewards once.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        const int PVP_WIN_BP = 10;
        const int PVP_LOSE_BP = 5;
        const int PVP_MAX_STRIKER_CNT = 5;
        const int PVP_PROTECT_SECONDS = 3600;   // a beaten shelter is not matched again for this long

        readonly Table m_pOccupations = Table.Load("occupations");
        readonly Random m_pPvPRandom = new Random();
        readonly Dictionary<User, User> m_dPvPEnemy = new Dictionary<User, User>();   // the last match of each user
        readonly Table m_pRankRewards = Table.Load("pvp_rank_rewards");
        readonly int m_iSeasonStartTs = Users.Now();
        int m_iSeason;      // the running season, counted from 0 at the start

        /// <summary>The length of a PvP season in seconds.</summary>
        public int SeasonSeconds { get; set; } = 7 * 24 * 60 * 60;

        void AddPvPApis()
        {
            m_dApis["occupation/captureStart"] = CaptureStart;
            m_dApis["pvp/getWeeklyRank"] = GetWeeklyRank;
            m_dApis["pvp/match"] = Match;
            m_dApis["pvp/battleStart"] = BattleStart;
            m_dApis["pvp/battleEnd"] = BattleEnd;
        }

        /// <summary>id: the occupation to take; only the one after the last cleared is open (fail 1 otherwise).</summary>
        JsonObject CaptureStart(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            int active = 0;
            foreach (JsonNode o in user.m_pData["occupations"].AsArray()) active = Math.Max(active, (int)o["areaId"]);
            int id = (int)request["id"];
            if (id != active + 1 || m_pOccupations.Find("id", id) == null) return Result(1);
            return Result(0);
        }

        /// <summary>The user's rank this week, and once after a season the user fought in, that season's final
        /// rank with the rewards of the first pvp_rank_rewards row up to it, credited; with a type, the total rank (GetTotalRank).</summary>
        JsonObject GetWeeklyRank(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            if (request["type"] != null) return GetTotalRank(user);
            EndSeason();
            JsonObject answer = Result(0);
            answer["rank"] = WeeklyRank(user);
            if (user.m_iPrevSeasonRank != 0)
            {
                JsonArray rewards = new JsonArray();
                Dictionary<string, string> row = m_pRankRewards.Rows.Find(r => Table.Int(r, "rank") >= user.m_iPrevSeasonRank);
                foreach (JsonNode r in row == null ? new JsonArray() : Table.Array(row, "rewards"))
                    foreach (JsonNode reward in GiveRewards(user, (int)r[0], (int)r[1], (int)r[2])) rewards.Add(reward.DeepClone());
                answer["prevSeasonRank"] = new JsonObject { ["rank"] = user.m_iPrevSeasonRank, ["rewards"] = rewards };
                user.m_iPrevSeasonRank = 0;
            }
            return answer;
        }

        /// <summary>1 + the users with more BP.</summary>
        int WeeklyRank(User user)
        {
            int rank = 1;
            foreach (User u in m_pUsers.All) if ((int)u.Info["bp"] > (int)user.Info["bp"]) rank++;
            return rank;
        }

        /// <summary>Once the running season's time is over, each user who fought in it keeps the rank it ended on.</summary>
        void EndSeason()
        {
            int season = (Users.Now() - m_iSeasonStartTs) / SeasonSeconds;
            if (season == m_iSeason) return;
            foreach (User u in m_pUsers.All) if (u.m_iPvPSeason == m_iSeason) u.m_iPrevSeasonRank = WeeklyRank(u);
            m_iSeason = season;
        }

        /// <summary>An enemy: another user whose shelter is not protected (fail 1 when there is none).</summary>
        JsonObject Match(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            List<User> enemies = new List<User>();
            foreach (User u in m_pUsers.All)
                if (u != user && (int)u.Info["expireProtectTs"] <= Users.Now()) enemies.Add(u);
            if (enemies.Count == 0) return Result(1);
            User enemy = enemies[m_pPvPRandom.Next(enemies.Count)];
            m_dPvPEnemy[user] = enemy;

            JsonObject answer = Result(0);
            answer["enemy"] = new JsonObject
            {
                ["user"] = new JsonObject { ["srl"] = (int)enemy.Info["srl"], ["name"] = (string)enemy.Info["name"], ["bp"] = (int)enemy.Info["bp"] },
                ["shelterFloors"] = enemy.m_pData["shelterFloors"].DeepClone(),
                ["characters"] = enemy.m_pData["characters"].DeepClone(),
            };
            return answer;
        }

        /// <summary>characterSrls: 1 to 5 of the user's citizens in the shelter, not exploring, after a match (fail 1 otherwise).</summary>
        JsonObject BattleStart(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            JsonArray srls = request["characterSrls"].AsArray();
            if (!m_dPvPEnemy.ContainsKey(user) || srls.Count == 0 || srls.Count > PVP_MAX_STRIKER_CNT) return Result(1);
            JsonArray strikers = new JsonArray();
            foreach (JsonNode srl in srls)
            {
                JsonObject character = FindCharacter(user, (int)srl);
                if (character == null || !(bool)character["isInside"] || (bool)character["isExplore"]) return Result(1);
                strikers.Add(character.DeepClone());
            }
            JsonObject answer = Result(0);
            answer["strikers"] = new JsonObject { ["characters"] = strikers };
            return answer;
        }

        /// <summary>The strikers' hp and rp after the battle; a win takes a tenth of the enemy's gold and
        /// protects the enemy for a while, and moves BP. The enemy keeps its gate's hp (gateHp) and gets the
        /// report in its storage as a PvP result mail (type 3), the strikers and its shelter as JSON objects.</summary>
        JsonObject BattleEnd(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null || !m_dPvPEnemy.ContainsKey(user)) return Result(user == null ? FAIL_NO_SESSION : 1);
            User enemy = m_dPvPEnemy[user];
            m_dPvPEnemy.Remove(user);
            EndSeason();
            user.m_iPvPSeason = m_iSeason;

            enemy.Info["gateHp"] = (int)request["gateHp"];
            JsonObject report = request["report"].DeepClone().AsObject();
            foreach (string key in new[] { "striker", "enemy" }) report[key] = JsonNode.Parse((string)report[key]);
            enemy.m_pData["posts"].AsArray().Add(new JsonObject
            {
                ["srl"] = m_pUsers.NextSrl(), ["type"] = 3, ["memo"] = string.Empty, ["sendUserName"] = (string)user.Info["name"], ["ref"] = report,
            });

            foreach (KeyValuePair<string, JsonNode> unit in request["characterPerSrl"].AsObject())
            {
                JsonObject character = FindCharacter(user, int.Parse(unit.Key));
                if (character == null) continue;
                character["hp"] = (int)unit.Value["hp"];
                character["rp"] = (int)unit.Value["rp"];
            }

            JsonArray rewards = new JsonArray();
            if ((bool)request["isWin"])
            {
                int gold = (int)enemy.Info["gold"] / 10;
                enemy.Info["gold"] = (int)enemy.Info["gold"] - gold;
                user.Info["gold"] = (int)user.Info["gold"] + gold;
                enemy.Info["expireProtectTs"] = Users.Now() + PVP_PROTECT_SECONDS;
                user.Info["bp"] = (int)user.Info["bp"] + PVP_WIN_BP;
                user.Info["pvpWinCnt"] = (int)user.Info["pvpWinCnt"] + 1;
                rewards.Add(new JsonObject { ["type"] = 1, ["refId"] = 0, ["ref"] = gold });
            }
            else
            {
                user.Info["bp"] = Math.Max(0, (int)user.Info["bp"] - PVP_LOSE_BP);
                user.Info["pvpLoseCnt"] = (int)user.Info["pvpLoseCnt"] + 1;
            }

            JsonObject answer = Goods(user);
            answer["bp"] = (int)user.Info["bp"];
            answer["pvpWinCnt"] = (int)user.Info["pvpWinCnt"];
            answer["pvpLoseCnt"] = (int)user.Info["pvpLoseCnt"];
            answer["rewards"] = rewards;
            return answer;
        }

        static JsonObject FindCharacter(User user, int srl)
        {
            foreach (JsonNode c in user.m_pData["characters"].AsArray())
                if ((int)c["srl"] == srl) return c.AsObject();
            return null;
        }
    }
}
