// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the phone's game service. The
// local player authenticates when asked, with a stable id, unless a test sets Social.FailAuthentication. Until a
// platform (Google Play Games) is activated, the built-in local platform answers.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
    }

    /// <summary>A local player that signs in when asked (stand-in only: the base of the platforms' players).</summary>
    public class LocalUser : ILocalUser
    {
        public string id { get; private set; }
        public bool authenticated { get; private set; }

        public LocalUser(string playerId) { id = playerId; }

        public void Authenticate(Action<bool> callback) { Authenticate((success, error) => callback?.Invoke(success)); }

        public void Authenticate(Action<bool, string> callback)
        {
            authenticated = !Social.FailAuthentication;
            callback?.Invoke(authenticated, authenticated ? null : "Authentication failed (stand-in switch Social.FailAuthentication).");
        }
    }

    /// <summary>The platform before another one is activated.</summary>
    public class Local : ISocialPlatform
    {
        readonly LocalUser m_user = new LocalUser("local-player");

        public ILocalUser localUser { get { return m_user; } }

        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(m_user.authenticated); }

        public void ShowAchievementsUI() { Console.WriteLine("Social: the achievements screen would show"); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>Stand-in only: while set, the local player's authentication fails.</summary>
        public static bool FailAuthentication;

        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}
