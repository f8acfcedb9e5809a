// Stand-in for the game server's user store: one state per user, in memory only (nothing is kept
// when the program ends). A new user is seeded from the tables: the floors that cost nothing to
// open, a first citizen from the REGIST_CITIZEN_GEN_ID gacha wearing its generation's items, the
// default missions and the default maps.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A user: the session of its last login, and its data in the login answer's own shape
    /// (user, shelterFloors, characters, items, missions, maps, itemRecipeIds, collections,
    /// occupations, onceMarketSales), and its storage's mails (posts).</summary>
    public class User
    {
        public string m_strSession;
        public JsonObject m_pData;
        public int m_iLastDailyRewardDate;  // the day (since 1970) of the last daily reward
        public string m_strPromoCode;       // the promotion code taken, or null
        public int m_iPvPSeason = -1;       // the PvP season of the last battle
        public int m_iPrevSeasonRank;       // the final rank of an ended season, until it is handed out (0: none)

        public JsonObject Info { get { return m_pData["user"].AsObject(); } }
    }

    public class Users
    {
        const int START_GOLD = 500;
        const int START_RUBY = 50;

        readonly List<User> m_lUsers = new List<User>();
        readonly Random m_pRandom = new Random();
        int m_iNextSrl = 1;     // srl of users and characters

        readonly Table m_pGlobal = Table.Load("global");
        readonly Table m_pFloors = Table.Load("shelter_floors");
        readonly Table m_pMissions = Table.Load("missions");
        readonly Table m_pMaps = Table.Load("maps");
        readonly Table m_pCitizenGachas = Table.Load("character_citizen_gachas");
        readonly Table m_pDefaultGens = Table.Load("character_default_gens");
        readonly Table m_pCitizenGens = Table.Load("character_citizen_gens");
        readonly Table m_pHairs = Table.Load("character_hairs");
        readonly Table m_pFaces = Table.Load("character_faces");
        readonly Table m_pFirstNames = Table.Load("character_first_names");
        readonly Table m_pLastNames = Table.Load("character_last_names");
        readonly Table m_pLevels = Table.Load("character_citizen_levels");
        readonly Table m_pCons = Table.Load("character_ability_cons");
        readonly Table m_pSuits = Table.Load("item_suits");
        readonly Table m_pMasks = Table.Load("item_masks");

        /// <summary>Every user, in the order they were made.</summary>
        public List<User> All { get { return m_lUsers; } }

        public int NextSrl() { return m_iNextSrl++; }

        public static int Now() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        public User FindByChannel(int channelType, string channelId)
        {
            foreach (User u in m_lUsers)
                if ((int)u.Info["channelType"] == channelType && (string)u.Info["channelRefId"] == channelId) return u;
            return null;
        }

        public User FindBySession(string session)
        {
            foreach (User u in m_lUsers)
                if (session != null && u.m_strSession == session) return u;
            return null;
        }

        public bool IsNameTaken(string name)
        {
            foreach (User u in m_lUsers)
                if ((string)u.Info["name"] == name) return true;
            return false;
        }

        /// <summary>Gives the user a new session and answers the login answer that PlayerManager.ParseLoginData reads.</summary>
        public JsonObject Login(User user)
        {
            user.m_strSession = Guid.NewGuid().ToString("N");
            JsonObject answer = user.m_pData.DeepClone().AsObject();
            answer["result"] = 0;
            answer["sessId"] = user.m_strSession;
            answer["serverTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            answer["postCnt"] = user.m_pData["posts"].AsArray().Count;
            return answer;
        }

        /// <summary>A new user on the channel; a guest without an id is given one.</summary>
        public User Create(int channelType, string channelId, string name)
        {
            int now = Now();
            JsonObject info = new JsonObject
            {
                ["srl"] = m_iNextSrl++, ["channelType"] = channelType, ["channelRefId"] = channelId ?? Guid.NewGuid().ToString("N"),
                ["name"] = name, ["gold"] = START_GOLD, ["ruby"] = START_RUBY, ["pay_ruby"] = 0, ["fuel"] = 0,
                ["lastProductTs"] = now, ["lastDesireTs"] = now, ["productCnt"] = 0,
                ["isSkipAdMovie"] = false, ["isSkipAdForward"] = false, ["lastRefreshMissionTs"] = 0, ["inventoryLevel"] = 1,
                ["lobbyAdCnt"] = 0, ["lastLobbyAdTs"] = 0, ["lastLobbyRandomAdTs"] = 0,
                ["isMatchAllow"] = false, ["pvpWinCnt"] = 0, ["pvpLoseCnt"] = 0, ["bp"] = 0, ["expireProtectTs"] = 0,
                ["missionClearCnt"] = 0, ["shelterUpgradeCnt"] = 0, ["tutorialProcType"] = 0, ["lastProcDailyRewardDay"] = 0,
                ["countryCode"] = null, ["id"] = string.Empty, ["pw"] = string.Empty, ["prepareBuffCntPerId"] = null,
            };

            JsonArray floors = new JsonArray();
            foreach (Dictionary<string, string> row in m_pFloors.Rows)
                if (Table.Int(row, "unlockGold") == 0 && Table.Array(row, "unlockConditionIds").Count == 0)
                    floors.Add(new JsonObject { ["shelterFloorId"] = Table.Int(row, "id"), ["level"] = 1 });

            JsonArray missions = new JsonArray();
            foreach (Dictionary<string, string> row in m_pMissions.Rows)
                if (Table.Int(row, "isDefault") != 0) missions.Add(new JsonObject { ["missionId"] = Table.Int(row, "id") });

            JsonArray maps = new JsonArray();
            foreach (Dictionary<string, string> row in m_pMaps.Rows)
                if (Table.Int(row, "isDefaultUnlock") == 1) maps.Add(new JsonObject { ["mapId"] = Table.Int(row, "id"), ["isClear"] = false });

            Dictionary<string, string> gacha = m_pCitizenGachas.Find("id", m_pGlobal.Find("key", "REGIST_CITIZEN_GEN_ID")["value"]);
            JsonArray characters = new JsonArray(NewCitizen(PickWeighted(Table.Array(gacha, "defaultGenId")), PickWeighted(Table.Array(gacha, "genId"))));

            User user = new User();
            user.m_pData = new JsonObject
            {
                ["user"] = info, ["shelterFloors"] = floors, ["characters"] = characters, ["items"] = new JsonArray(),
                ["missions"] = missions, ["maps"] = maps, ["itemRecipeIds"] = new JsonArray(), ["collections"] = new JsonArray(),
                ["occupations"] = new JsonArray(), ["onceMarketSales"] = new JsonArray(), ["posts"] = new JsonArray(),
            };
            m_lUsers.Add(user);
            return user;
        }

        /// <summary>A citizen of the default generation (looks, job, name) and the citizen generation
        /// (rare type, abilities, equipped items), with full hp and rp, living in the shelter outside any room.</summary>
        public JsonObject NewCitizen(int defaultGenId, int citizenGenId)
        {
            Dictionary<string, string> look = m_pDefaultGens.Find("id", defaultGenId);
            Dictionary<string, string> gen = m_pCitizenGens.Find("id", citizenGenId);
            int sexType = Pick(Table.Array(look, "sexType"));
            int suitId = Pick(Table.Array(gen, "itemSuitId"));
            int maskId = Pick(Table.Array(gen, "itemMaskId"));
            Dictionary<string, string> suit = m_pSuits.Find("suitItemId", suitId);
            Dictionary<string, string> mask = m_pMasks.Find("maskItemId", maskId);
            int con = PickInRange(Table.Array(gen, "con"));

            // As the client counts them: the level 1 row, the con with the suit's and the mask's.
            Dictionary<string, string> level = m_pLevels.Find("level", 1);
            int itemCon = (suit != null ? Table.Int(suit, "con") : 0) + (mask != null ? Table.Int(mask, "con") : 0);
            int hp = int.Parse(m_pGlobal.Find("key", "DEFAULT_MAX_HP")["value"]) + Table.Int(level, "plusHp") + Table.Int(m_pCons.Find("con", con + itemCon), "plusHp");
            int rp = int.Parse(m_pGlobal.Find("key", "DEFAULT_MAX_RP")["value"]) + Table.Int(level, "plusRp")
                + (suit != null ? Table.Int(suit, "plusRp") : 0) + (mask != null ? Table.Int(mask, "plusRp") : 0);

            return new JsonObject
            {
                ["srl"] = m_iNextSrl++,
                ["name"] = m_pFirstNames.Rows[m_pRandom.Next(m_pFirstNames.Rows.Count)]["name"] + " " + m_pLastNames.Rows[m_pRandom.Next(m_pLastNames.Rows.Count)]["name"],
                ["grade"] = 2, ["rareType"] = Table.Int(gen, "rareType"), ["sexType"] = sexType,
                ["skinColorId"] = Pick(Table.Array(look, "skinColorId")), ["jobId"] = Pick(Table.Array(look, "jobId")),
                ["hairId"] = PickOfSex(m_pHairs, sexType), ["faceId"] = PickOfSex(m_pFaces, sexType), ["pollutionLevel"] = 0,
                ["hp"] = hp, ["rp"] = rp, ["exp"] = 0, ["con"] = con, ["dex"] = PickInRange(Table.Array(gen, "dex")),
                ["str"] = PickInRange(Table.Array(gen, "str")), ["luck"] = PickInRange(Table.Array(gen, "luck")),
                ["itemSuitId"] = suitId, ["itemMaskId"] = maskId, ["itemBotId"] = Pick(Table.Array(gen, "itemBotId")),
                ["namedId"] = 0, ["desireId"] = 0, ["desireCnt"] = 0, ["cureCnt"] = 0,
                ["isInside"] = true, ["isExplore"] = false, ["shelterFloorId"] = 0, ["shelterRoomSlot"] = 0,
                ["shelterRoomTaskStartTs"] = 0, ["itemRecipeId"] = 0,
            };
        }

        // One of the ids, 0 for none.
        int Pick(JsonArray ids) { return ids.Count == 0 ? 0 : (int)ids[m_pRandom.Next(ids.Count)]; }

        // A value in [min, max].
        int PickInRange(JsonArray range) { return m_pRandom.Next((int)range[0], (int)range[range.Count - 1] + 1); }

        /// <summary>An id of [[id, weight], ...], by weight.</summary>
        public int PickWeighted(JsonArray pairs)
        {
            int total = 0;
            foreach (JsonNode p in pairs) total += (int)p[1];
            int roll = m_pRandom.Next(total);
            foreach (JsonNode p in pairs)
            {
                roll -= (int)p[1];
                if (roll < 0) return (int)p[0];
            }
            return 0;
        }

        int PickOfSex(Table table, int sexType)
        {
            List<int> ids = new List<int>();
            foreach (Dictionary<string, string> row in table.Rows)
                if (Table.Int(row, "sexType") == sexType) ids.Add(Table.Int(row, "id"));
            return ids[m_pRandom.Next(ids.Count)];
        }
    }
}
