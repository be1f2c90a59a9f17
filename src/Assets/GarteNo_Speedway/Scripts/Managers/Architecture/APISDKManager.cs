using UnityEngine;

/// <summary>
/// Starts the outside services once the game data is loaded, and hands out their handlers:
/// remote config, device capabilities, ads, purchases, sign-in and the social platform.
/// </summary>
public class APISDKManager : MonoBehaviour
{
    public PurchaseHandler purchaseHandler;
    public SocialHandler socialHandler;
    public AuthenticationGameInit authenticationGameInit;

    public InterstitialHandler InterstitalHandler { get; private set; }
    public RewardedVideoHandler RewardedVideoMan { get; private set; }

    public void SetupAPISDKManager()
    {
        if (InterstitalHandler != null)
            return;

        DeviceCapabilities.Initialise();
        StartCoroutine(RemoteConfig.Initialise(Application.internetReachability != NetworkReachability.NotReachable));

        InterstitalHandler = new InterstitialHandler();
        InterstitalHandler.Initialise();
        RewardedVideoMan = new RewardedVideoHandler();
        RewardedVideoMan.Initialise();
        purchaseHandler.SetupPurchasing();

        // the social platform signs the player in first (and sets the analytics platform), then Firebase signs in as that player
        socialHandler.SetupSocial();
        StartCoroutine(authenticationGameInit.Init());
    }

    private void OnApplicationPause(bool isPaused)
    {
        if (InterstitalHandler != null)
        {
            InterstitalHandler.GamePaused(isPaused);
            RewardedVideoMan.OnApplicationPause(isPaused);
        }
    }
}
