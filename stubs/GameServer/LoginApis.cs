// Stand-in for the game server's apis of the login scene (LoginScene_WebRequest): the client's
// version, the tables, login, register, and the country code.
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        const int CLIENT_VER = 35;
        const int ASSET_BUNDLE_VER = 1;
        const string COUNTRY_CODE = "JP";

        void AddLoginApis()
        {
            m_dApis["getClientSync"] = GetClientSync;
            m_dApis["downAssetBundle"] = DownAssetBundle;
            m_dApis["login"] = Login;
            m_dApis["regist"] = Regist;
            m_dApis["getCountryCode"] = GetCountryCode;
            m_dApis["user/updateCountryCode"] = UpdateCountryCode;
        }

        /// <summary>The versions PlayerManager.ParseAssetBundleVer reads.</summary>
        JsonObject GetClientSync(JsonObject request)
        {
            JsonObject answer = Result(0);
            answer["clientVer"] = CLIENT_VER;
            answer["minClientVer"] = CLIENT_VER;
            answer["assetBundleVer"] = ASSET_BUNDLE_VER;
            answer["minAssetBundleVer"] = ASSET_BUNDLE_VER;
            return answer;
        }

        /// <summary>The client ships the tables itself: nothing to download.</summary>
        JsonObject DownAssetBundle(JsonObject request)
        {
            return Result(0);
        }

        /// <summary>channel: [channelType, channelId]. A channel no user holds fails with 1 (the client opens its register panel).</summary>
        JsonObject Login(JsonObject request)
        {
            User user = m_pUsers.FindByChannel((int)request["channel"][0], (string)request["channel"][1]);
            return user == null ? Result(FAIL_NOT_FOUND) : DailyLogin(user);
        }

        /// <summary>A taken name fails with 1; otherwise the user is made on the channel and logged in.</summary>
        JsonObject Regist(JsonObject request)
        {
            string name = (string)request["name"];
            if (m_pUsers.IsNameTaken(name)) return Result(1);
            return DailyLogin(m_pUsers.Create((int)request["channel"][0], (string)request["channel"][1], name));
        }

        /// <summary>The answer of a country lookup, as PlayerManager.ParseNationData reads it.</summary>
        JsonObject GetCountryCode(JsonObject request)
        {
            JsonObject answer = Result(0);
            answer["status"] = "success";
            answer["countryCode"] = COUNTRY_CODE;
            return answer;
        }

        JsonObject UpdateCountryCode(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            user.Info["countryCode"] = (string)request["countryCode"];
            return Result(0);
        }
    }
}
