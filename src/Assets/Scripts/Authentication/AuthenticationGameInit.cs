/*
 * Signs the player into Firebase at startup through the Init coroutine, which a caller must run.
 * Init configures and activates Play Games, starts social authentication, then polls about three
 * times a second until the completed, failed or timed-out flag is set.
 * OnSocialAuthenticationResponse picks the route. If social sign-in fails, Firebase gets an
 * email/password account built from the device id. If it succeeds with UseCredentialsOnAndroid
 * set, Update polls for Google tokens and signs in with a Google credential, falling back to the
 * social user id after 5 seconds. The Firebase continuations set the shared flags that end Init's
 * wait, and most steps log an analytics event under one event name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Auth;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Text.RegularExpressions;

/// <summary>
/// Handles user authentication at game startup.
/// </summary>
public class AuthenticationGameInit : MonoBehaviour
{
    /// <summary>
    /// Upper bound on Init's wait. The deadline is checked only between polls, so the actual stop
    /// can come up to about 0.33 s late.
    /// </summary>
    private const float AuthenticationTimeoutInSeconds = 60.0f;

    /// <summary>
    /// Every event is logged under this name. The *Key constants below are parameter names and the
    /// others are their values.
    /// </summary>
    private const string AnalyticsKey = "Authentication";

    private const string AnalyticsSocialKey = "Social";
    private const string AnalyticsSocialAttempt = "Attempt";
    private const string AnalyticsSocialFailed = "Failed";
    private const string AnalyticsSocialFailedIdToken = "FailedIdToken";
    private const string AnalyticsSocialFailedServerAuth = "FailedServerAuth";
    private const string AnalyticsSocialSuccess = "Success";

    private const string AnalyticsFirebaseKey = "Firebase";
    private const string AnalyticsFirebaseCredentialsAttempt = "AttemptCredentials";
    private const string AnalyticsFirebaseCredentialsFailed = "FailedCredentials";
    private const string AnalyticsFirebaseCredentialsSuccess = "SuccessCredentials";

    private const string AnalyticsFirebaseLoginAttempt = "AttemptLogin";
    private const string AnalyticsFirebaseLoginFailed = "FailedLogin";
    private const string AnalyticsFirebaseLoginSuccess = "SuccessLogin";

    private const string AnalyticsFirebaseCreationAttempt = "AttemptCreation";
    private const string AnalyticsFirebaseCreationFailed = "FailedUserCreation";
    private const string AnalyticsFirebaseCreationSuccess = "SuccessUserCreation";

    private const string AnalyticsExceptionKey = "Exception";

    /// <summary>
    /// Absolute Time.time deadline, set in Init. For example, Init at Time.time 3.0 gives 63.0.
    /// </summary>
    private float m_authenticationTimeout;

    /// <summary>
    /// Any one of these three flags ends Init's loop through IsFinished. m_completed and m_failed
    /// are written inside ContinueWith continuations, which can run off Unity's main thread.
    /// </summary>
    private bool m_timedOut;
    private bool m_failed;
    private bool m_completed;

    // When set, the game signs in on Firebase with a Google credential instead of the
    // email/password account derived from the social user id.
    private static bool UseCredentialsOnAndroid = true;

    // Used only if UseCredentialsOnAndroid = true - forces a timeout around the authentication
    // attempt.
    private const float TokenTimeoutInSeconds = 5.0f;

    /// <summary>
    /// Set only on the credentials path, before m_fetchingGoogleIdToken lets Update read it.
    /// </summary>
    private PlayGamesLocalUser m_playGamesLocalUser;

    /// <summary>
    /// Token deadline, set to Time.time + 5 when the social response succeeds. A response at 10.0
    /// gives Update until 15.0.
    /// </summary>
    private float m_tokenTimeout;
    /// <summary>
    /// Gate for Update's token polling. It is cleared once both tokens arrive or the deadline
    /// passes, so Firebase sign-in starts only once from Update.
    /// </summary>
    private bool m_fetchingGoogleIdToken;
    /// <summary>
    /// The tokens are kept between frames so each one is requested only until it is non-empty.
    /// </summary>
    private string m_googleIdToken;
    private string m_googleServerToken;

    /// <summary>
    /// Also stops Update's token polling once any outcome is reached.
    /// </summary>
    private bool IsFinished { get { return m_completed || m_timedOut || m_failed; } }

    private void Awake()
    {
        // The static switch is only ever and-ed here, so once the editor clears it, it stays false
        // for the session.
        IsAuthenticationEnabled = IsAuthenticationEnabled && !Application.isEditor;
    }

    /// <summary>
    /// Coroutine that runs the authentication process.
    /// </summary>
    public IEnumerator Init()
    {
        if (!IsAuthenticationEnabled)
        {
            yield break;
        }
        // If a Firebase user is already present, Play Games setup and every sign-in step are
        // skipped.
        if (FirebaseAuth.DefaultInstance.CurrentUser != null)
        {
            yield break;
        }

        // The credentials configuration asks for an id token and a server auth code, which Update
        // later reads. The plain configuration asks for neither.
        var config = UseCredentialsOnAndroid
            ? new PlayGamesClientConfiguration.Builder().RequestServerAuthCode(false).RequestIdToken().Build()
            : new PlayGamesClientConfiguration.Builder().Build();
        // Initialization with the config precedes Activate. Activate makes Social.localUser the
        // Play Games user, which the cast in the social callback depends on.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        // Resets the timeout and failure flags before a new attempt.
        m_timedOut = false;
        m_failed = false;

        m_authenticationTimeout = Time.time + AuthenticationTimeoutInSeconds;
        // The outcome arrives later through the callback, and the loop below waits for it.
        Social.localUser.Authenticate(OnSocialAuthenticationResponse);
        while (!IsFinished)
        {
            // Passing the deadline only marks the attempt finished. Firebase tasks already started
            // keep running and can still set the other flags.
            if (m_authenticationTimeout < Time.time)
            {
                m_timedOut = true;
                break;
            }
            yield return new WaitForSeconds(0.33f);
        }
    }

    private void OnSocialAuthenticationResponse(bool success, string error)
    {
        // Logged on every response, before its outcome is known.
        LogAnalytics(AnalyticsSocialKey, AnalyticsSocialAttempt);
        if (success)
        {
            // Firebase sign-in is deferred to Update because the tokens may not be ready yet.
            if (UseCredentialsOnAndroid)
            {
                // To get the Id Token we need to cast the local user to PlayGamesLocalUser
                m_playGamesLocalUser = (PlayGamesLocalUser)Social.localUser;
                // Manually kick this off because we'll need to process it in Update() later.
                m_fetchingGoogleIdToken = true;
                m_tokenTimeout = Time.time + TokenTimeoutInSeconds;
            }
            else
            {
                LogAnalytics(AnalyticsSocialKey, AnalyticsSocialSuccess);
                // The Play Games user id is used both to build the email and as the password.
                AuthenticationOnFirebase(Social.localUser.id);
            }
        }
        else
        {
            Debug.LogWarningFormat("Failed to authenticate with social platform. Error: {0}", error);
            // On social failure the device id is used instead, so the account is tied to this
            // device.
            AuthenticationOnFirebase(GetDeviceId());
            LogAnalytics(AnalyticsSocialKey, AnalyticsSocialFailed);
        }
    }

    public static string GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    private void AuthenticationOnFirebase(string token)
    {
        Debug.Log("Will try to authenticate with Firebase using custom token.");
        string email = Regex.Replace(token, @"\W+", string.Empty) + "@players.example";
        // Any cancelled or faulted sign-in, whatever the cause, leads to a creation attempt with
        // the same email and password. Either success sets m_completed, and only a creation
        // failure sets m_failed.
        FirebaseAuth.DefaultInstance.SignInWithEmailAndPasswordAsync(email, token).ContinueWith(task =>
        {
            LogAnalytics(AnalyticsFirebaseKey, AnalyticsFirebaseLoginAttempt);

            if (task.IsCanceled || task.IsFaulted)
            {
                // User does not exist - So we need to create one.
                LogAnalytics(AnalyticsFirebaseKey, AnalyticsFirebaseLoginFailed, task.Exception);
                FirebaseAuth.DefaultInstance.CreateUserWithEmailAndPasswordAsync(email, token).ContinueWith(taskCreation =>
                {
                    LogAnalytics(AnalyticsFirebaseKey, AnalyticsFirebaseCreationAttempt);

                    if (taskCreation.IsCanceled || taskCreation.IsFaulted)
                    {
                        m_failed = true;
                        LogAnalytics(AnalyticsFirebaseKey, AnalyticsFirebaseCreationFailed, taskCreation.Exception);
                        return;
                    }

                    m_completed = true;
                    LogAnalytics(AnalyticsFirebaseKey, AnalyticsFirebaseCreationSuccess);
                    Debug.LogFormat("Created Firebase user succesfully using custom token. Name: {0} - UserId: {1}",
                        taskCreation.Result.DisplayName,
                        taskCreation.Result.UserId);
                });

                // This return keeps the sign-in success branch below from running after the
                // creation attempt is started.
                return;
            }

            m_completed = true;
            LogAnalytics(AnalyticsFirebaseKey, AnalyticsFirebaseLoginSuccess);
            Debug.LogFormat("Firebase user signed in succesfully using custom token. Name: {0} - UserId: {1}",
                task.Result.DisplayName,
                task.Result.UserId);
        });
    }

    /// <summary>
    /// Credential route. A failure here sets m_failed directly, with no email/password fallback.
    /// </summary>
    private void AuthenticationOnFirebase(Credential credential)
    {
        FirebaseAuth.DefaultInstance.SignInWithCredentialAsync(credential).ContinueWith(task =>
        {
            LogAnalytics(AnalyticsFirebaseKey, AnalyticsFirebaseCredentialsAttempt);

            if (task.IsCanceled || task.IsFaulted)
            {
                m_failed = true;
                LogAnalytics(AnalyticsFirebaseKey, AnalyticsFirebaseCredentialsFailed, task.Exception);
                return;
            }

            m_completed = true;
            LogAnalytics(AnalyticsFirebaseKey, AnalyticsFirebaseCredentialsSuccess);
            Debug.LogFormat("Firebase user signed in succesfully using credentials. Name: {0} - UserId: {1}",
                task.Result.DisplayName,
                task.Result.UserId);
        });
    }

    /// <summary>
    /// Builds a one-entry parameter dictionary. When the exception has inner exceptions, it adds
    /// the first one's message, cut to 50 characters: an 80-character message keeps its first 50.
    /// </summary>
    private void LogAnalytics(string parameter, string value, AggregateException exception = null)
    {
        var parameters = new Dictionary<string, string>();
        parameters.Add(parameter, value);

        if (exception != null && exception.InnerExceptions != null && exception.InnerExceptions.Count > 0)
        {
            string exceptionDescription = exception.InnerExceptions[0].Message;
            parameters.Add(AnalyticsExceptionKey, exceptionDescription.Length > 50 ? exceptionDescription.Substring(0, 50) : exceptionDescription );
        }

        AnalyticsManager.Instance.LogEventWithParameters(AnalyticsKey, parameters, false);
    }

    /// <summary>
    /// Runs every frame but does work only between a successful social response on the credentials
    /// path and the tokens resolving or timing out.
    /// </summary>
    private void Update()
    {
        if (!m_fetchingGoogleIdToken)
        {
            return;
        }

        if (IsFinished)
        {
            return;
        }

        // On timeout it logs which token was missing and falls back to the email/password account
        // seeded with the social user id. When both are missing, only FailedIdToken is logged.
        if (m_tokenTimeout < Time.time)
        {
            m_fetchingGoogleIdToken = false;
            Debug.LogWarningFormat("Timed out while waiting for one of the tokens to be retrieved from Google. Auth received: {1} - Id received: {0}", !string.IsNullOrEmpty(m_googleIdToken), !string.IsNullOrEmpty(m_googleServerToken));

            if (string.IsNullOrEmpty(m_googleIdToken))
            {
                LogAnalytics(AnalyticsSocialKey, AnalyticsSocialFailedIdToken);
            }
            else if (string.IsNullOrEmpty(m_googleServerToken))
            {
                LogAnalytics(AnalyticsSocialKey, AnalyticsSocialFailedServerAuth);
            }

            AuthenticationOnFirebase(Social.localUser.id);
            return;
        }

        // Each missing token is asked for again on every frame until it comes back non-empty.
        if (string.IsNullOrEmpty(m_googleIdToken))
        {
            m_googleIdToken = m_playGamesLocalUser.GetIdToken();
        }
        if (string.IsNullOrEmpty(m_googleServerToken))
        {
            m_googleServerToken = m_playGamesLocalUser.mPlatform.GetServerAuthCode();
        }
        // Waits another frame until both tokens are present.
        if (string.IsNullOrEmpty(m_googleIdToken) || string.IsNullOrEmpty(m_googleServerToken))
        {
            return;
        }

        // Cleared before sign-in so the credential attempt is made only once.
        m_fetchingGoogleIdToken = false;
        Debug.Log("Tokens returned from Google.");

        var credential = Firebase.Auth.GoogleAuthProvider.GetCredential(m_googleIdToken, m_googleServerToken);
        LogAnalytics(AnalyticsSocialKey, AnalyticsSocialSuccess);
        AuthenticationOnFirebase(credential);
    }

    /// <summary>
    /// Static, so it is shared by all instances. Awake clears it in the editor, which turns Init
    /// into a no-op.
    /// </summary>
    private static bool IsAuthenticationEnabled = true;
}
