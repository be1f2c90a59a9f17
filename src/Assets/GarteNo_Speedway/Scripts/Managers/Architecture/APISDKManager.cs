using System.Collections;
using UnityEngine;

/// <summary>
/// Starts the outside services once the game data is loaded, and hands out their handlers:
/// remote config, device capabilities, ads, purchases, sign-in with the cloud save sync after it, and the social platform.
/// </summary>
public class APISDKManager : MonoBehaviour
{
    public PurchaseHandler purchaseHandler;
    public SocialHandler socialHandler;
    public AuthenticationGameInit authenticationGameInit;
    public ProgressSyncManager progressSyncManager;

    private const float SyncTimeoutInSeconds = 10.0f;

    public InterstitialHandler InterstitalHandler { get; private set; }
    public RewardedVideoHandler RewardedVideoMan { get; private set; }

    public void SetupAPISDKManager()
    {
        if (InterstitalHandler != null)
            return;

        DeviceCapabilities.Initialise();
        StartCoroutine(SetupRemoteConfigThenInterstitials());

        RewardedVideoMan = new RewardedVideoHandler();
        RewardedVideoMan.Initialise();
        purchaseHandler.SetupPurchasing();

        // the social platform signs the player in first (and sets the analytics platform), then Firebase signs in as that player
        socialHandler.SetupSocial();
        StartCoroutine(SignInAndSync());
    }

    /// <summary>
    /// The interstitials' rules read their limits once, when made: so they are made once Remote Config has its values.
    /// </summary>
    IEnumerator SetupRemoteConfigThenInterstitials()
    {
        yield return RemoteConfig.Initialise(Application.internetReachability != NetworkReachability.NotReachable);

        InterstitalHandler = new InterstitialHandler();
        InterstitalHandler.Initialise();
    }

    /// <summary>
    /// Signs the player in, then checks the save on the server against the one on the device. When there is no save
    /// on the device, the sync is waited for a while; past that the game starts without it.
    /// </summary>
    IEnumerator SignInAndSync()
    {
        yield return authenticationGameInit.Init();

        if (progressSyncManager.SyncWithServer())
        {
            float timeout = Time.time + SyncTimeoutInSeconds;
            while (progressSyncManager.IsBusy && Time.time < timeout)
            {
                yield return null;
            }

            if (progressSyncManager.IsBusy)
            {
                progressSyncManager.OnTimedOutWaitingForSync();
            }
        }
    }

    private void OnApplicationPause(bool isPaused)
    {
        if (InterstitalHandler != null)
        {
            InterstitalHandler.GamePaused(isPaused);
        }
        if (RewardedVideoMan != null)
        {
            RewardedVideoMan.OnApplicationPause(isPaused);
        }
    }
}
