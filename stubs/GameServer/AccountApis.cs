// Stand-in for the game server's lobby apis of the account (LobbyScene_WebRequest): leaving the game,
// the promotion code, the sign-in channel, the id/password mapping, the total rank, and the daily
// reward that a login of a new day puts in the storage.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        const int FAIL_NOT_FOUND = 1;   // no user on the channel, no account of the id and password, promotion taken
        const int FAIL_TAKEN = 2;       // the id is another user's

        readonly Table m_pDailyRewards = Table.Load("daily_rewards");

        void AddAccountApis()
        {
            m_dApis["user/dropout"] = DropOut;
            m_dApis["event/promoUwOpenWithChemi"] = PromoWithChemi;
            m_dApis["user/getNameByChannel"] = GetNameByChannel;
            m_dApis["user/updateChannel"] = UpdateChannel;
            m_dApis["user/setIdPw"] = SetIdPw;
            m_dApis["user/findAccount"] = FindAccount;
            m_dApis["user/changeAccount"] = ChangeAccount;
        }

        JsonObject DropOut(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            m_pUsers.All.Remove(user);
            return Result(0);
        }

        /// <summary>userCode: the code of the partner game; each user takes the promotion once, and a message
        /// (a mail of type 1) tells of it in the storage.</summary>
        JsonObject PromoWithChemi(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            if (user.m_strPromoCode != null) return Result(FAIL_NOT_FOUND);
            user.m_strPromoCode = (string)request["userCode"];
            user.m_pData["posts"].AsArray().Add(new JsonObject
            {
                ["srl"] = m_pUsers.NextSrl(), ["type"] = 1, ["memo"] = "Promotion: " + user.m_strPromoCode, ["sendUserName"] = string.Empty,
            });
            return Result(0);
        }

        /// <summary>channel: [channelType, channelId]; the name of the user on it, or fail 1.</summary>
        JsonObject GetNameByChannel(JsonObject request)
        {
            User other = m_pUsers.FindByChannel((int)request["channel"][0], (string)request["channel"][1]);
            if (other == null) return Result(FAIL_NOT_FOUND);
            JsonObject answer = Result(0);
            answer["name"] = (string)other.Info["name"];
            return answer;
        }

        /// <summary>The user signs in by the channel from now on; a user who held it is left on a new guest id.</summary>
        JsonObject UpdateChannel(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            User other = m_pUsers.FindByChannel((int)request["channel"][0], (string)request["channel"][1]);
            if (other != null && other != user)
            {
                other.Info["channelType"] = 0;
                other.Info["channelRefId"] = System.Guid.NewGuid().ToString("N");
            }
            user.Info["channelType"] = (int)request["channel"][0];
            user.Info["channelRefId"] = (string)request["channel"][1];
            return Result(0);
        }

        /// <summary>The id and password another device logs in with; an id another user holds fails with 2.</summary>
        JsonObject SetIdPw(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            User other = FindByIdPw((string)request["id"], null);
            if (other != null && other != user) return Result(FAIL_TAKEN);
            user.Info["id"] = (string)request["id"];
            user.Info["pw"] = (string)request["pw"];
            return Result(0);
        }

        /// <summary>The name of the account of the id and password, or fail 1.</summary>
        JsonObject FindAccount(JsonObject request)
        {
            if (SessionUser(request) == null) return Result(FAIL_NO_SESSION);
            User other = FindByIdPw((string)request["id"], (string)request["pw"]);
            if (other == null) return Result(FAIL_NOT_FOUND);
            JsonObject answer = Result(0);
            answer["nickName"] = (string)other.Info["name"];
            return answer;
        }

        /// <summary>The device's channel passes to the account of the id and password (and that account's
        /// channel to the device's user), so the next login on this device opens that account.</summary>
        JsonObject ChangeAccount(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            User other = FindByIdPw((string)request["id"], (string)request["pw"]);
            if (other == null) return Result(FAIL_NOT_FOUND);
            foreach (string key in new[] { "channelType", "channelRefId" })
            {
                JsonNode mine = user.Info[key].DeepClone();
                user.Info[key] = other.Info[key].DeepClone();
                other.Info[key] = mine;
            }
            return Result(0);
        }

        /// <summary>pvp/getWeeklyRank with type 1: the users by their PvP battle points (bp), the best hundred and the user's own place.</summary>
        JsonObject GetTotalRank(User user)
        {
            List<User> ranked = new List<User>(m_pUsers.All);
            ranked.Sort((a, b) => (int)b.Info["bp"] - (int)a.Info["bp"]);

            JsonArray top = new JsonArray();
            for (int i = 0; i < ranked.Count && i < 100; i++) top.Add(RankEntry(ranked, i));
            JsonObject answer = Result(0);
            answer["top100Ranks"] = top;
            answer["myRanks"] = RankEntry(ranked, ranked.IndexOf(user));
            return answer;
        }

        static JsonObject RankEntry(List<User> ranked, int index)
        {
            return new JsonObject { ["rank"] = index + 1, ["name"] = (string)ranked[index].Info["name"], ["value"] = (int)ranked[index].Info["bp"] };
        }

        /// <summary>The user of the id (and the password, unless null) set by setIdPw, or null.</summary>
        User FindByIdPw(string id, string pw)
        {
            foreach (User u in m_pUsers.All)
                if ((string)u.Info["id"] == id && id != string.Empty && (pw == null || (string)u.Info["pw"] == pw)) return u;
            return null;
        }

        /// <summary>The login answer, saying "isGetDailyReward" when the login put the day's reward in the storage.</summary>
        JsonObject DailyLogin(User user)
        {
            bool isGetDailyReward = GiveDailyReward(user);
            JsonObject answer = m_pUsers.Login(user);
            if (isGetDailyReward) answer["isGetDailyReward"] = true;
            return answer;
        }

        /// <summary>The first login of a day puts the next day's reward of daily_rewards in the storage
        /// (a mail of type 4) and counts the day in lastProcDailyRewardDay; true when it did.</summary>
        bool GiveDailyReward(User user)
        {
            int today = Users.Now() / (24 * 60 * 60);
            if (user.m_iLastDailyRewardDate == today) return false;
            user.m_iLastDailyRewardDate = today;

            int day = (int)user.Info["lastProcDailyRewardDay"] % m_pDailyRewards.Rows.Count + 1;
            Dictionary<string, string> row = m_pDailyRewards.Find("day", day);
            user.Info["lastProcDailyRewardDay"] = day;
            user.m_pData["posts"].AsArray().Add(new JsonObject
            {
                ["srl"] = m_pUsers.NextSrl(), ["type"] = 4, ["memo"] = string.Empty, ["sendUserName"] = string.Empty,
                ["ref"] = new JsonObject { ["day"] = day },
                ["reward"] = new JsonObject { ["type"] = Table.Int(row, "rewardType"), ["refId"] = Table.Int(row, "rewardRefId"), ["ref"] = Table.Int(row, "rewardRef") },
            });
            return true;
        }
    }
}
