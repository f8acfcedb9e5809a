// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms) and the
// Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform): no sign-in service is reached.
// Social.localUser is never signed in (authenticated false, id empty) and its
// Authenticate answers false on the next frame, so only the guest login signs in. Progress and
// score reports answer false on the next frame; the achievement and leaderboard screens and
// PlayGamesPlatform's calls do nothing.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    /// <summary>The player, who is not signed in and cannot sign in.</summary>
    sealed class StandInLocalUser : ILocalUser
    {
        public string id { get { return string.Empty; } }
        public bool authenticated { get { return false; } }

        public void Authenticate(Action<bool, string> callback)
        {
            if (callback != null) StandIn.Player.NextFrame(() => callback(false, "No sign-in service in the stand-in."));
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly SocialPlatforms.ILocalUser s_pLocalUser = new SocialPlatforms.StandInLocalUser();

        public static SocialPlatforms.ILocalUser localUser { get { return s_pLocalUser; } }

        /// <summary>Nothing is reported: callback hears false on the next frame.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) StandIn.Player.NextFrame(() => callback(false));
        }

        /// <summary>Nothing is reported: callback hears false on the next frame.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) StandIn.Player.NextFrame(() => callback(false));
        }

        public static void ShowAchievementsUI() { }

        public static void ShowLeaderboardUI() { }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform s_pInstance = new PlayGamesPlatform();

        PlayGamesPlatform() { }

        public static PlayGamesPlatform Instance { get { return s_pInstance; } }
        public static bool DebugLogEnabled { get; set; }

        /// <summary>Would make Play Games the Social platform; Social.localUser stays the one nobody signs in as.</summary>
        public static PlayGamesPlatform Activate() { return s_pInstance; }

        public void SignOut() { }
    }
}
