// Stand-in for the Unity engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms):
// no sign-in service is reached. Local keeps the local user's best score per board in memory
// and shows a board by printing it; the platforms of stubs/ build on it. A leaderboard has no
// score until LoadScores has loaded it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static ILeaderboard CreateLeaderboard()
        {
            return Active.CreateLeaderboard();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope
    {
        AllTime
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        ILeaderboard CreateLeaderboard();
        void ShowLeaderboardUI();
    }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore localUserScore { get; }
        void LoadScores(Action<bool> callback);
    }

    public interface IScore
    {
        long value { get; }
    }

    public class Local : ISocialPlatform, ILocalUser
    {
        private readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        /// <summary>Whether the user on this device lets sign-in succeed; a test may refuse it.</summary>
        public bool userSignsIn = true;

        public bool authenticated { get; private set; }

        public ILocalUser localUser
        {
            get { return this; }
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = userSignsIn;
            Debug.Log(GetType().Name + ": sign-in " + (authenticated ? "succeeded" : "failed"));
            callback(authenticated);
        }

        /// <summary>Only a signed-in user's score counts; a board keeps the best one.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (authenticated)
            {
                scores[board] = Math.Max(score, scores.GetValueOrDefault(board));
                Debug.Log(GetType().Name + ": score " + score + " reported to " + board);
            }
            if (callback != null)
            {
                callback(authenticated);
            }
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard(this);
        }

        public void ShowLeaderboardUI()
        {
            foreach (string board in scores.Keys.DefaultIfEmpty("(no board)"))
            {
                ShowLeaderboard(board);
            }
        }

        protected void ShowLeaderboard(string board)
        {
            long score;
            Debug.Log(GetType().Name + ": leaderboard " + board + ": " + (scores.TryGetValue(board, out score) ? "you " + score : "no scores"));
        }

        /// <summary>A board of this platform; loaded by a signed-in user, its score is the user's, 0 when none.</summary>
        private class Leaderboard : ILeaderboard, IScore
        {
            private readonly Local platform;

            public Leaderboard(Local platform)
            {
                this.platform = platform;
            }

            public string id { get; set; }

            public IScore localUserScore { get; private set; }

            public long value { get; private set; }

            public void LoadScores(Action<bool> callback)
            {
                if (platform.authenticated)
                {
                    value = platform.scores.GetValueOrDefault(id);
                    localUserScore = this;
                }
                callback(platform.authenticated);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : Local
    {
        private static readonly GameCenterPlatform device = new GameCenterPlatform();

        public static void ShowLeaderboardUI(string leaderboardID, TimeScope timeScope)
        {
            Debug.Log("GameCenterPlatform: showing " + leaderboardID + " (" + timeScope + ")");
            device.ShowLeaderboard(leaderboardID);
        }
    }
}
