// Stand-in for the game server's apis of the lobby (LobbyScene_WebRequest) that keep the user's own
// account: the tutorial's end.
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        void AddLobbyApis()
        {
            m_dApis["user/updateTutorialProcType"] = UpdateTutorialProcType;
        }

        /// <summary>tutorialProcType: 1 skipped, 2 played through; the next login reads it.</summary>
        JsonObject UpdateTutorialProcType(JsonObject request)
        {
            User user = SessionUser(request);
            if (user == null) return Result(FAIL_NO_SESSION);
            user.Info["tutorialProcType"] = (int)request["tutorialProcType"];
            return Result(0);
        }
    }
}
