// Stands in for UnityEngine.Social and UnityEngine.SocialPlatforms: sign-in is refused, so nothing is reported.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser s_user = new LocalUser();

        public static ILocalUser localUser { get { return s_user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore " + board + " " + score + ": not signed in");
            if (callback != null) callback(false);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social.ReportProgress " + achievementID + " " + progress + ": not signed in");
            if (callback != null) callback(false);
        }

        public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            if (callback != null) callback(new IScore[0]);
        }

        public static void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI"); }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social: sign-in is not available");
                if (callback != null) callback(false);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement { }

    /// <summary>
    /// Unity's IScore also has the leaderboard ID, value and rank and can report itself; only these
    /// three members exist here.
    /// </summary>
    public interface IScore
    {
        string userID { get; }
        string formattedValue { get; }
        DateTime date { get; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // The game imports this namespace but calls nothing from it; Game Center does not exist on Android.
    public class GameCenterPlatform { }
}
