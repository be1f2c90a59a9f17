// Stand-in for Firebase Authentication (Firebase.Auth, the Task<FirebaseUser> API): email/password users are kept
// in memory for the run. Creating a user makes it and signs it in; signing in with a known email and password
// succeeds, anything else ends in a faulted task. A Google credential signs in the player it names. The tasks are
// returned already completed.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        public string UserId { get; private set; }
        public string DisplayName { get; private set; }
        internal readonly string m_password;

        internal FirebaseUser(string key, string password)
        {
            // The same account gets the same id in every run, as the server would give it.
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(key));
            UserId = Convert.ToHexString(hash).Substring(0, 28).ToLowerInvariant();
            DisplayName = "";
            m_password = password;
        }
    }

    public class Credential
    {
        internal readonly string m_idToken;

        internal Credential(string idToken) { m_idToken = idToken; }
    }

    public static class GoogleAuthProvider
    {
        public static Credential GetCredential(string idToken, string accessToken) { return new Credential(idToken); }
    }

    public class FirebaseAuth
    {
        /// <summary>Stand-in only: while set, signing in and creating users fail, so a test reaches the failure path.</summary>
        public static bool FailSignIn;

        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        readonly Dictionary<string, FirebaseUser> m_users = new Dictionary<string, FirebaseUser>();

        public FirebaseUser CurrentUser { get; private set; }

        public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            lock (m_users)
            {
                if (FailSignIn) return Fail("Sign-in failed (stand-in switch FailSignIn).");
                FirebaseUser user;
                if (email == null || !m_users.TryGetValue(email, out user))
                    return Fail("There is no user record corresponding to this identifier.");
                if (user.m_password != password) return Fail("The password is invalid.");
                return SignIn(user);
            }
        }

        public Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            lock (m_users)
            {
                if (FailSignIn) return Fail("User creation failed (stand-in switch FailSignIn).");
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) return Fail("An email and a password are required.");
                if (m_users.ContainsKey(email)) return Fail("The email address is already in use by another account.");
                FirebaseUser user = new FirebaseUser(email, password);
                m_users[email] = user;
                return SignIn(user);
            }
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            lock (m_users)
            {
                if (FailSignIn) return Fail("Sign-in failed (stand-in switch FailSignIn).");
                if (credential == null || string.IsNullOrEmpty(credential.m_idToken)) return Fail("The credential is invalid.");
                return SignIn(new FirebaseUser("google:" + credential.m_idToken, null));
            }
        }

        Task<FirebaseUser> SignIn(FirebaseUser user)
        {
            CurrentUser = user;
            return Task.FromResult(user);
        }

        static Task<FirebaseUser> Fail(string message)
        {
            return Task.FromException<FirebaseUser>(new FirebaseException(401, message));
        }
    }
}
