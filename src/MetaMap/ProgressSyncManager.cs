using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Auth;
using Firebase.Extensions;
using Firebase.Storage;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps the signed-in user's single save file in Firebase Storage in step with the local file. At
/// start it decides whether to offer the server copy, and afterwards it throttles uploads.
/// </summary>
public class ProgressSyncManager : MonoBehaviour
{
    public const string FirebaseUploadSaveKey = "SaveUploadIntervalInSeconds";
    /// <summary>
    /// Read when a delayed upload is scheduled and again inside the coroutine, so a change only
    /// affects uploads scheduled after it.
    /// </summary>
    public static float UploadIntervalInSeconds = 120f;

    private const bool IsHashProtectionEnabled = false;
    private const string FileName = "StickSprintSave.stk";
    private const string PlayerPrefsLastUploadedKey = "ProgressLastUpdated";
    private const string PlayerPrefsHashKey = "ProgressHash";
    /// <summary>
    /// Static, so once Awake clears it in the editor it stays false for the session.
    /// </summary>
    private static bool IsSyncEnabled = true;
    public const string FirebaseStorageURL = "gs://YOUR_FIREBASE_PROJECT.appspot.com";
    private static readonly string FirebaseStorageProgressURL = "gs://YOUR_FIREBASE_PROJECT.appspot.com/savedData";

    // Analytics
    private const string AnalyticsKey = "PlayerSaveSync";

    private const string AnalyticsHashKey = "Hash";
    private const string AnalyticsHashNotFound = "LocalHashNotFound";
    private const string AnalyticsHashFileNotFound = "LocalHashFileNotFound";
    private const string AnalyticsHashInvalid = "Invalid";
    private const string AnalyticsHashValid = "Valid";

    private const string AnalyticsMetadataKey = "Metadata";
    private const string AnalyticsMetadataAttempt = "Attempt";
    private const string AnalyticsMetadataNotFoundBoth = "NotFoundBoth";
    private const string AnalyticsMetadataNotFoundOnServer = "NotFoundOnServer";
    private const string AnalyticsMetadataOnSync = "OnSync";
    private const string AnalyticsMetadataFoundOnServerOnly = "FoundOnServerOnly";
    private const string AnalyticsMetadataServerIsNewer = "ServerIsNewer";

    private const string AnalyticsFiletKey = "SaveFile";
    private const string AnalyticsFileAttempt = "Attempt";
    private const string AnalyticsFileFailed = "Failed";
    private const string AnalyticsFileSuccess = "Success";

    private const string AnalyticsUploadKey = "Upload";
    private const string AnalyticsUploadAttempt = "Attempt";
    private const string AnalyticsUploadFailed = "Failed";
    private const string AnalyticsUploadSuccess = "Success";

    private const string AnalyticsExceptionKey = "Exception";

    public static ProgressSyncManager Instance { get; private set; }
    public bool IsSyncIgnored { get; private set; }

    public bool IsCompleted { get; private set; }
    public bool IsUploading { get; private set; }
    public bool IsAskingUser { get; private set; }
    /// <summary>
    /// Stays true while the popup is open, even after the user started without sync.
    /// </summary>
    public bool IsBusy => (!IsCompleted && !IsSyncIgnored) || IsAskingUser;

    private bool m_isUserWaitingForDownload;
    private float m_nextUploadTime;
    private StorageMetadata m_metadata;
    private byte[] m_progressDownloaded;
    private string m_localFileHash;
    private string m_jsonToUpload;

    private bool waitToSaveCRRunning;

    private void Awake()
    {
        // A second instance destroys itself, so Instance always keeps the first one.
        if (Instance != null)
        {
            // For some reason persist is not working
            Destroy(gameObject);
            return;
        }

        Instance = this;

        // Never sync on editor unless specified explicitly
        IsSyncEnabled = IsSyncEnabled && !Application.isEditor;
    }

    /// <summary>
    /// ToBinary keeps DateTime.Kind, so GetLastTimeUploaded returns the same Kind that was stored.
    /// Callers pass both server times and DateTime.Now.
    /// </summary>
    private void SaveLastTimeUploaded(DateTime metadataUpdatedTimeMillis)
    {
        // Local time of last update
        PlayerPrefs.SetString(PlayerPrefsLastUploadedKey, metadataUpdatedTimeMillis.ToBinary().ToString());
    }

    private DateTime? GetLastTimeUploaded()
    {
        // Local time of last update
        string lastUpload = PlayerPrefs.GetString(PlayerPrefsLastUploadedKey);
        if (string.IsNullOrEmpty(lastUpload))
        {
            return null;
        }

        // Convert.ToInt64 throws on a non-numeric value. Only SaveLastTimeUploaded writes this key
        // here.
        return DateTime.FromBinary(Convert.ToInt64(lastUpload));
    }

    private StorageReference GetServerStorageReference()
    {
        // Null means no Firebase user is signed in. Every caller treats that as nothing to sync.
        if (GetUserId() == null)
        {
            return null;
        }

        // Just for 1 file per user, we don't need extra 
        return FirebaseStorage.DefaultInstance
            .GetReferenceFromUrl($"{FirebaseStorageProgressURL}/{GetUserId()}/{FileName}");
    }

    /// <summary>
    /// Same file name as FileName. Downloaded saves are written to this path.
    /// </summary>
    public static string GetLocalSaveDataPath()
    {
        return Application.persistentDataPath + "/StickSprintSave.stk";
    }

    public static string GetUserId()
    {
        if (FirebaseAuth.DefaultInstance.CurrentUser == null)
            return null;
        else
            return FirebaseAuth.DefaultInstance.CurrentUser.UserId;
    }

    /// <summary>
    /// Returns true only when the caller should wait for IsBusy to clear. When it returns false,
    /// the metadata request is still in flight, so the popup can still appear after the game has
    /// started.
    /// </summary>
    public bool SyncWithServer()
    {
        if (!IsSyncEnabled)
        {
            IsCompleted = true;
            return false;
        }

        // Always check metadata on state to see if save needs to be downloaded/overriden
        DownloadAndCheckMetadata();

        // Check if we can skip some of the entire flow to improve loading times
        if (IsLocalSaveValid())
        {
            // Local save is valid, trust it instead of checking server
            // Skip the wait
            return false;
        }

        // Tells the accept action not to restart the game, because the caller is still waiting.
        m_isUserWaitingForDownload = true;
        return true;
    }

    /// <summary>
    /// Once this is cleared, a server save accepted later restarts the game through
    /// ResetDataAndGame.
    /// </summary>
    public void OnTimedOutWaitingForSync()
    {
        m_isUserWaitingForDownload = false;
        OnStartedWithoutSync();
    }

    private void DownloadAndCheckMetadata()
    {
        StorageReference reference = GetServerStorageReference();
        if (reference == null)
        {
            IsCompleted = true;
            return;
        }

        // Reset before the request so IsBusy stays true until OnMetadataResponse sets IsCompleted.
        IsCompleted = false;
        m_metadata = null;

        reference.GetMetadataAsync()
            .ContinueWithOnMainThread(OnMetadataResponse);
    }

    /// <summary>
    /// Only checks that the file exists. The stored hash is not read here.
    /// </summary>
    private bool IsLocalSaveValid()
    {
        string localDataPath = GetLocalSaveDataPath();
        // No file on local storage so cannot be valid
        if (!System.IO.File.Exists(localDataPath))
        {
            LogAnalytics(AnalyticsHashKey, AnalyticsHashFileNotFound);

            return false;
        }

        return true;
    }

    private void LogAnalytics(string parameter, string value, AggregateException exception = null)
    {
        Dictionary<string, string> options = new Dictionary<string, string>();
        options.Add(parameter, value);

        // Only the first inner exception is sent, cut to 50 characters. For example, a
        // 120-character message sends its first 50.
        if (exception != null && exception.InnerExceptions != null && exception.InnerExceptions.Count > 0)
        {
            string message = exception.InnerExceptions[0].Message;
            options.Add(AnalyticsExceptionKey, message.Length > 50 ? message.Substring(0, 50) : message);
        }

        AnalyticsManager.Instance.LogEventWithParameters(AnalyticsKey, options);
    }

    private void OnMetadataResponse(Task<StorageMetadata> task)
    {
        LogAnalytics(AnalyticsMetadataKey, AnalyticsMetadataAttempt);

        DateTime? lastUpdatedTime = GetLastTimeUploaded();
        // A missing server object and a network error both land here. Both end the sync without
        // downloading.
        if (task.IsFaulted || task.IsCanceled)
        {
            IsCompleted = true;

            // No save found locally or on the server. This is either completely new user or something went bad
            // In the second case users would loose their progress for no good reason.
            // Until this is resolved, just save the new date and start a new progress for the user
            if (lastUpdatedTime == null)
            {
                // Update last saved time to avoid left saves?
                SaveLastTimeUploaded(DateTime.UtcNow);

                LogAnalytics(AnalyticsMetadataKey, AnalyticsMetadataNotFoundBoth);

                return;
            }

            LogAnalytics(AnalyticsMetadataKey, AnalyticsMetadataNotFoundOnServer, task.Exception);

            return;
        }

        m_metadata = task.Result;
        Debug.Log($"Metadata for progress returned from the server. UploadAt: {m_metadata.UpdatedTimeMillis.ToString("dd/MM/yy HH:mm:ss")} - UploadedAtKind: {m_metadata.UpdatedTimeMillis.Kind} - SavedLocalTime: {(lastUpdatedTime != null ? lastUpdatedTime.Value.Kind.ToString() : "NULL")} - SavedLocalTimeKind: {(lastUpdatedTime != null ? lastUpdatedTime.Value.ToString("dd/MM/yy HH:mm:ss") : "NULL")}");

        // Check save that is on the device
        string localDataPath = GetLocalSaveDataPath();
        // The local file wins when its recorded time is at or after the server's
        // UpdatedTimeMillis. For example, local 10:05 against server 10:00 skips the download.
        bool localDataFound = System.IO.File.Exists(localDataPath);

        // Check if local data is the same (may happen depending on flow). 
        if (localDataFound && lastUpdatedTime != null && lastUpdatedTime.Value >= m_metadata.UpdatedTimeMillis)
        {
            // No need to download anything, just use the local data. Server has the older one
            IsCompleted = true;

            LogAnalytics(AnalyticsMetadataKey, AnalyticsMetadataOnSync);

            return;
        }

        // Local data was not found or is older than the data saved on server. 
        // First case is generally a new device or the user deleted the file (both a scenario of progress transferring device to 
        // device). Ask the user if he wants to use the data found in the server
        // Second case is a scenario where user has made progress on different devices, especially if progress was made recently, for example, selling vehicles
        if (!localDataFound || lastUpdatedTime == null)
        {
            Debug.Log($"User has progress saved on the server but not on device. Will try to download it. Uploaded at: {m_metadata.UpdatedTimeMillis.ToString("dd/MM/yy HH:mm:ss")}");

            LogAnalytics(AnalyticsMetadataKey, AnalyticsMetadataFoundOnServerOnly);
        }
        else
        {
            Debug.Log($"User has progress saved on the server that is newer from the one on device. Will try to download it. Server: {m_metadata.UpdatedTimeMillis.ToString("dd/MM/yy HH:mm:ss")} - Local: {lastUpdatedTime.Value.ToString("dd/MM/yy HH:mm:ss")}");

            LogAnalytics(AnalyticsMetadataKey, AnalyticsMetadataServerIsNewer);
        }

        // This line can only be reached if local is not found / valid. We need to ask the user now if he 
        // wants to use the server save instead of the local data
        StorageReference reference = GetServerStorageReference();
        // The user can sign out while metadata is in flight. The download limit is the metadata's
        // SizeBytes, so a file that has grown since then fails to download.
        if (reference == null)
        {
            IsCompleted = true;
            return;
        }

        // Download the save from the server
        reference.GetBytesAsync(m_metadata.SizeBytes).ContinueWithOnMainThread(OnBytesSyncResponse);
    }

    private void OnBytesSyncResponse(Task<byte[]> task)
    {
        LogAnalytics(AnalyticsFiletKey, AnalyticsFileAttempt);
        // No popup on failure. Setting IsCompleted ends any wait and leaves the local save in use.
        if (task.IsFaulted || task.IsCanceled)
        {
            IsCompleted = true;

            // Probably file does not exist in the server, should not happen since we tested metadata already
            // Possibility of network error / timeout
            LogAnalytics(AnalyticsFiletKey, AnalyticsFileFailed, task.Exception);

            return;
        }

        LogAnalytics(AnalyticsFiletKey, AnalyticsFileSuccess);

        // Held until the user chooses. Both accepting and rejecting clear it.
        m_progressDownloaded = task.Result;
        // At this point we should prompt user the conflict and ask for preference. Game will not start until asnwered
        AskUser();
    }

    private void AskUser()
    {
        // Set before Show so IsBusy is true for as long as the popup is open.
        IsAskingUser = true;

        string message;
        string cancelText;
        if (System.IO.File.Exists(GetLocalSaveDataPath()))
        {
            message = $"We found in our servers a different save than the one you are using. " +
                       $"The save was uploaded in {m_metadata.UpdatedTimeMillis:dd/MM/yy HH:mm}. What do you want to do?";
            cancelText = "Continue using the current one";
        }
        else
        {
            message = $"We found a save in our servers uploaded in {m_metadata.UpdatedTimeMillis:dd/MM/yy HH:mm}. What do you want to do?";
            cancelText = "I want to create a new save";
        }

        MNPopup popup = new MNPopup("Save file found", message);
        popup.AddAction("Use save from server", () =>
        {
            // The file is written before IsCompleted is set, so a waiting loader reads the new
            // save.
            bool isSaved = SaveDownloadedFileOnDisk();

            IsAskingUser = false;
            IsCompleted = true;

            // If not waiting, we can restart here, just silently download and change the save file
            if (!m_isUserWaitingForDownload && isSaved)
            {
                // Restarts only when nobody is waiting (timed out or local save trusted) and the
                // write succeeded. A failed write keeps the current game.
                MetaMapManager.ResetDataAndGame(this);
            }
        });

        // Drops the downloaded copy. The stored time is untouched, so the server copy still counts
        // as newer until the next local save updates it.
        popup.AddAction(cancelText, () =>
        {
            IsAskingUser = false;

            m_progressDownloaded = null;
            m_metadata = null;
            IsCompleted = true;
        });

        // Dismissing the popup has the same result as not syncing: the local save stays in use.
        popup.AddDismissListener(() =>
        {
            // Will not sync
            IsAskingUser = false;
            IsCompleted = true;
        });

        popup.Show();
    }

    private bool SaveDownloadedFileOnDisk()
    {
        // If WriteAllBytes throws, neither pref is updated. If hashing throws after the write, the
        // new file is kept but its time is not stored.
        bool isSaved = true;
        try
        {
            System.IO.File.WriteAllBytes(GetLocalSaveDataPath(), m_progressDownloaded);

            // Saves hash of the fresh downloaded data
            PlayerPrefs.SetString(PlayerPrefsHashKey, StickEncryption.GenerateFileHashWithSecret(GetLocalSaveDataPath()));

            // Storing the server's time makes the next metadata check see local >= server and skip
            // the download.
            SaveLastTimeUploaded(m_metadata.UpdatedTimeMillis);
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
            isSaved = false;
        }

        // Cleared whether or not the write succeeded.
        m_metadata = null;
        m_progressDownloaded = null;
        return isSaved;
    }

    /// <summary>
    /// The hash and time are recorded on every save, even when the checks below skip the upload.
    /// </summary>
    public void OnProgressFileSaved(string json, bool forceUpload = false)
    {
        // Saves hash of the saved content
        PlayerPrefs.SetString(PlayerPrefsHashKey, StickEncryption.GenerateContentHashWithSecret(json));

        // Local clock time. It is later compared against server UpdatedTimeMillis in
        // OnMetadataResponse.
        SaveLastTimeUploaded(DateTime.Now);

        // Check if we should upload saved file to the server. Checks are done here instead of earlier to 
        // save some cpu cycles if all conditions are false
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        if (!FirebaseGameInit.IsFirebaseAvailable)
        {
            return;
        }

        if (!IsSyncEnabled)
        {
            return;
        }

        if (GetUserId() == null)
        {
            return;
        }

        // Only the newest json is kept. A pending one is replaced, not queued.
        if (IsUploading)
        {
            // Uploaded once the upload in flight ends
            m_jsonToUpload = json;
            return;
        }

        m_jsonToUpload = json;

        // Bypasses the interval. A coroutine that is already waiting still fires later, but finds
        // m_jsonToUpload null and does nothing.
        if (forceUpload)
        {
            UploadToServer();
            return;
        }

        // Check if it's not time to upload. Progress generally can be uploaded with a 2 minutes interval, for example
        if (m_nextUploadTime > Time.time)
        {
            return;
        }

        // Example: a save at Time.time 30 with a 120 s interval uploads at 150. Saves before then
        // only replace m_jsonToUpload.
        m_nextUploadTime = Time.time + UploadIntervalInSeconds;

        // Delays and upload to reduce the amount of requests to server
        StartCoroutine(WaitAndUploadToServer());
    }

    /// <summary>
    /// Uploads whatever json is newest when the wait ends, not the one that scheduled it.
    /// </summary>
    private IEnumerator WaitAndUploadToServer()
    {
        Debug.Log($"Will upload progress data to the server in {UploadIntervalInSeconds} seconds");

        yield return new WaitForSeconds(UploadIntervalInSeconds);

        UploadToServer();
    }

    private void UploadToServer()
    {
        if (IsUploading)
        {
            return;
        }

        if (m_jsonToUpload == null)
        {
            return;
        }

        // Lets the next save schedule a fresh delayed upload right away.
        m_nextUploadTime = Time.time;

        StorageReference reference = GetServerStorageReference();
        if (reference == null)
        {
            // Pending data is discarded when no user is signed in.
            m_jsonToUpload = null;
            return;
        }

        IsUploading = true;

        reference.PutBytesAsync(System.Text.Encoding.UTF8.GetBytes(m_jsonToUpload))
            .ContinueWithOnMainThread(OnFileUploadedResponse);

        // Cleared after the request starts. A save made during the upload is stored by the
        // IsUploading branch and sent from OnFileUploadedResponse.
        m_jsonToUpload = null;
    }

    private void OnFileUploadedResponse(Task<StorageMetadata> task)
    {
        LogAnalytics(AnalyticsUploadKey, AnalyticsUploadAttempt);
        // Must be cleared before the UploadToServer call below, or its IsUploading guard would
        // return.
        IsUploading = false;
        if (task.IsFaulted || task.IsCanceled)
        {
            LogAnalytics(AnalyticsUploadKey, AnalyticsUploadFailed, task.Exception);
        }
        else
        {
            StorageMetadata metadataAfterUpload = task.Result;
            Debug.Log($"Finished uploading progress data. Bytes: {metadataAfterUpload.SizeBytes} - UploadedAt: {metadataAfterUpload.UpdatedTimeMillis.ToString("dd/MM/yy HH:mm:ss")}");

            // Server time, so the next metadata check treats the local file as in sync.
            SaveLastTimeUploaded(metadataAfterUpload.UpdatedTimeMillis);

            LogAnalytics(AnalyticsUploadKey, AnalyticsUploadSuccess);
        }

        // Then the save made during this upload, if any
        UploadToServer();
    }

    /// <summary>
    /// The result of the delete is not checked. Local prefs and the file are left as they are.
    /// </summary>
    public void DeleteSaveOnServer()
    {
        StorageReference reference = GetServerStorageReference();
        if (reference == null)
        {
            return;
        }

        // We are deleting this user's file. No one else has permissions to do so
        reference.DeleteAsync().ContinueWithOnMainThread(task =>
        {
        });
    }

    public void OnStartedWithoutSync()
    {
        // IsBusy turns false here, although a late metadata response can still open the popup.
        IsSyncIgnored = true;

        // Save it for fail safe? Is this safe?
        SaveLastTimeUploaded(DateTime.Now);
    }

    public void SaveNextFrame(bool uploadToServer)
    {
        // A request made while one is pending is dropped along with its flag. For example, false
        // then true saves with false.
        if (!waitToSaveCRRunning)
            StartCoroutine(SaveNextFrameCR(uploadToServer));
    }

    private IEnumerator SaveNextFrameCR(bool uploadToServer)
    {
        waitToSaveCRRunning = true;
        //important, SaveData calls a WriteEncryptedJSONDataFromPath, which in turn calls a SaveToDrive, which calls updatetoserver
        // and the packagerequestitemshow would never finish, so we just wait one frame and then save the limited data
        yield return null;
        StickPlayerPrefs.Save(uploadToServer, true);
        waitToSaveCRRunning = false;
    }
}
