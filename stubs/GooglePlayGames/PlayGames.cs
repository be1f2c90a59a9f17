// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): activated, it is the Social platform.
// The local player authenticates with a stable id (Social.FailAuthentication makes it fail); scores and achievement
// steps are kept in memory, and the leaderboard and achievement screens are printed.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool IsRequestingAuthCode { get; private set; }
        public bool IsRequestingIdToken { get; private set; }

        public class Builder
        {
            bool m_authCode;
            bool m_idToken;

            public Builder RequestServerAuthCode(bool forceRefresh) { m_authCode = true; return this; }

            public Builder RequestIdToken() { m_idToken = true; return this; }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { IsRequestingAuthCode = m_authCode, IsRequestingIdToken = m_idToken };
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : LocalUser
    {
        /// <summary>Internal in the plugin; public here because the game reads it.</summary>
        public PlayGamesPlatform mPlatform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform) : base("g01234567890123456789") { mPlatform = platform; }

        /// <summary>A token when signed in with a configuration that requests it, else null.</summary>
        public string GetIdToken() { return authenticated && mPlatform.m_configuration.IsRequestingIdToken ? "id-token-" + id : null; }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform s_instance;

        /// <summary>Stand-in only: the scores reported in this run (leaderboard id, score), oldest first.</summary>
        public static readonly List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();
        /// <summary>Stand-in only: the steps added to each achievement in this run.</summary>
        public static readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get { return s_instance ?? (s_instance = new PlayGamesPlatform()); } }

        readonly PlayGamesLocalUser m_user;

        PlayGamesPlatform() { m_user = new PlayGamesLocalUser(this); }

        internal PlayGamesClientConfiguration m_configuration = new PlayGamesClientConfiguration();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance.m_configuration = configuration; }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return m_user; } }

        public bool IsAuthenticated() { return m_user.authenticated; }

        /// <summary>A code when signed in with a configuration that requests it, else null.</summary>
        public string GetServerAuthCode() { return m_user.authenticated && m_configuration.IsRequestingAuthCode ? "server-auth-code-" + m_user.id : null; }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (m_user.authenticated) lock (ReportedScores) ReportedScores.Add(new KeyValuePair<string, long>(board, score));
            callback?.Invoke(m_user.authenticated);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (m_user.authenticated)
                lock (AchievementSteps)
                {
                    int total;
                    AchievementSteps.TryGetValue(achievementID, out total);
                    AchievementSteps[achievementID] = total + steps;
                }
            callback?.Invoke(m_user.authenticated);
        }

        public void ShowLeaderboardUI(string leaderboardId) { Console.WriteLine("Google Play Games: the leaderboard " + leaderboardId + " would show"); }

        public void ShowAchievementsUI() { Console.WriteLine("Google Play Games: the achievements screen would show"); }
    }
}
