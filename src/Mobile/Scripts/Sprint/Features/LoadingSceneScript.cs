/*
 * Drives the loading overlay: fades one of five canvas groups in or out depending on the game's
 * current and previous states, shows load progress as a percentage and fill bar, and can show a
 * purchase-pending object. ShowLoader starts WipeOnLoader and HideLoader starts WipeAwayLoader;
 * each first stops running coroutines, so the newest request wins. Other code can poll
 * wipeOnComplete and wipeOutComplete to learn when a fade has finished. SetupLoadPercent must run
 * before UpdateLoadPercent, which is called once per loaded item.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class LoadingSceneScript : MonoBehaviour
{
    public Image originalSplashImage;
    /// <summary>
    /// Durations in seconds, measured in unscaled time.
    /// </summary>
    public float fadeInTime = .1f, fadeOutTime = .1f;
    public CanvasGroup fadeInCanvasGroupRoot_LoadingToMap;
    public CanvasGroup fadeInCanvasGroupRoot_MapToGame;
    public CanvasGroup fadeInCanvasGroupRoot_GameReload;
    public CanvasGroup fadeInCanvasGroupRoot_GameToMap;
    public CanvasGroup fadeInCanvasGroupRoot_GameToMap_GachaTrans;
    public RenderTexture screenCapRT;
    public RawImage imageRef;
    
    /// <summary>
    /// Elapsed or remaining fade time shared by both coroutines; only one runs at a time because
    /// each starter stops the other.
    /// </summary>
    private float countdown;
    /// <summary>
    /// Each flag is set false when its fade starts and true when it ends.
    /// </summary>
    public bool wipeOnComplete, wipeOutComplete;

    public Image loadingFillBar;
    public TextMeshProUGUI loadingPercentText;
    /// <summary>
    /// Loaded item count and expected total behind the percentage.
    /// </summary>
    int currentItems, totalItems;

    public GameObject purchasePendingObj;

    void Awake()
    {
        // The LoadingToMap group is not reset here, so it keeps the alpha set in the scene; the
        // other groups start hidden.
        fadeInCanvasGroupRoot_MapToGame.alpha = 0f;
        fadeInCanvasGroupRoot_GameReload.alpha = 0f;
        fadeInCanvasGroupRoot_GameToMap.alpha = 0f;
        fadeInCanvasGroupRoot_GameToMap_GachaTrans.alpha = 0f;
    }

    public void HideLoader()
    {
        // Unity cannot start a coroutine on an inactive object, so nothing happens when the loader
        // is already hidden.
        if (gameObject.activeInHierarchy)
        {
            StopAllCoroutines();
            StartCoroutine(WipeAwayLoader());
        }
    }

    public void ShowLoader()
    {
        // If the loader is already visible while the previous state was Loading, no new fade
        // starts and the fade-in is reported complete at once.
        if (!gameObject.activeInHierarchy || SpeedwayGameManager.Instance.sceneMan.lastGameState != GameState.Loading)
        {
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(WipeOnLoader());
        }
        else
        {
            wipeOnComplete = true;
        }
    }

    IEnumerator WipeAwayLoader()
    {
        wipeOutComplete = false;

        gameObject.SetActive(true);
        // LoadingToMap stays selected for any state pair not matched below.
        CanvasGroup groupRef = fadeInCanvasGroupRoot_LoadingToMap;
        fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(true);
        fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
        fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
        fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
        fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);

        if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Menu && SpeedwayGameManager.Instance.sceneMan.lastGameState == GameState.Menu)
        {
            groupRef = fadeInCanvasGroupRoot_LoadingToMap;
            fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(true);
            fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);
        }
        else if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Game && SpeedwayGameManager.Instance.sceneMan.lastGameState == GameState.Menu)
        {
            groupRef = fadeInCanvasGroupRoot_MapToGame;
            fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(true);
            fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);
        }
        else if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Game && SpeedwayGameManager.Instance.sceneMan.lastGameState == GameState.Game)
        {
            groupRef = fadeInCanvasGroupRoot_GameReload;
            fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(true);
            fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);
        }
        else if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Menu && SpeedwayGameManager.Instance.sceneMan.lastGameState == GameState.Game)
        {
            // Returning from a game to the menu with a positive xpBoxCount uses the gacha
            // transition group instead of the plain game-to-map one.
            if (SpeedwayGameManager.Instance.rewardsMan.xpBoxCount <= 0)
            {
                groupRef = fadeInCanvasGroupRoot_GameToMap;
                fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(true);
                fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);
            }
            else
            {
                groupRef = fadeInCanvasGroupRoot_GameToMap_GachaTrans;
                fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(true);
            }
        }

        // Alpha falls linearly from 1 to 0 over fadeOutTime using unscaled time, so it still runs
        // when the time scale is zero; with 0.1 seconds and 0.02-second frames it steps 0.8, 0.6,
        // 0.4 and so on, and is then set to exactly 0.
        groupRef.alpha = 1f;
        countdown = fadeOutTime;

        while (countdown > 0f)
        {
            countdown -= Time.unscaledDeltaTime;
            groupRef.alpha = countdown / fadeOutTime;
            yield return null;
        }

        groupRef.alpha = 0f;
        wipeOutComplete = true;

        // Hides the whole loader once the fade has finished.
        gameObject.SetActive(false);
    }

    public void GameToMapGachaTransition()
    {
        // Shows the captured screen render texture in the raw image.
        imageRef.texture = screenCapRT;
    }

    IEnumerator WipeOnLoader()
    {
        wipeOnComplete = false;
        gameObject.SetActive(true);
        // Same group selection as WipeAwayLoader, so with unchanged game states the fade in and
        // the fade out that follows use the same group.
        CanvasGroup groupRef = fadeInCanvasGroupRoot_LoadingToMap;
        fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(true);
        fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
        fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
        fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
        fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);

        if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Menu && SpeedwayGameManager.Instance.sceneMan.lastGameState == GameState.Menu)
        {
            groupRef = fadeInCanvasGroupRoot_LoadingToMap;
            fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(true);
            fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);
        }
        else if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Game && SpeedwayGameManager.Instance.sceneMan.lastGameState == GameState.Menu)
        {
            groupRef = fadeInCanvasGroupRoot_MapToGame;
            fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(true);
            fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);
        }
        else if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Game && SpeedwayGameManager.Instance.sceneMan.lastGameState == GameState.Game)
        {
            groupRef = fadeInCanvasGroupRoot_GameReload;
            fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(true);
            fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
            fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);
        }
        else if (SpeedwayGameManager.Instance.sceneMan.currentGameState == GameState.Menu && SpeedwayGameManager.Instance.sceneMan.lastGameState == GameState.Game)
        {
            if (SpeedwayGameManager.Instance.rewardsMan.xpBoxCount <= 0)
            {
                groupRef = fadeInCanvasGroupRoot_GameToMap;
                fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(true);
                fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);
            }
            else
            {
                groupRef = fadeInCanvasGroupRoot_GameToMap_GachaTrans;
                fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
                fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(true);
            }

        }

        // A fully opaque group skips the fade; otherwise alpha restarts at 0 and climbs to 1 over
        // fadeInTime, e.g. 0.1 seconds with 0.05-second frames gives 0.5 then 1.
        if (groupRef.alpha < 1f)
        {
            groupRef.alpha = 0f;
            countdown = 0;
            groupRef.alpha = 0;

            while (countdown < fadeInTime)
            {
                countdown += Time.unscaledDeltaTime;
                groupRef.alpha = countdown / fadeInTime;
                yield return null;
            }
        }

        // Completion is flagged, then alpha is forced to exactly 1.
        wipeOnComplete = true;
        groupRef.alpha = 1f;
    }

    public void SetupLoadPercent(int numberOfItems)
    {
        currentItems = 0;
        totalItems = numberOfItems;
    }

    public void UpdateLoadPercent()
    {
        currentItems++;
        // The percentage is truncated, then clamped to 0-100: with 8 items the third call gives 37
        // since 300/8 is 37.5, and calls beyond the eighth stay at 100.
        int loadValue = Mathf.Clamp((int)(currentItems * 100f / totalItems), 0, 100);
        loadingPercentText.text = loadValue.ToString() + "%";
        loadingFillBar.fillAmount = loadValue / 100f;
    }

    public void ActivatePurchaseObj()
    {
        // Every transition group is hidden so only the purchase-pending object shows on the
        // loader.
        fadeInCanvasGroupRoot_LoadingToMap.gameObject.SetActive(false);
        fadeInCanvasGroupRoot_MapToGame.gameObject.SetActive(false);
        fadeInCanvasGroupRoot_GameReload.gameObject.SetActive(false);
        fadeInCanvasGroupRoot_GameToMap.gameObject.SetActive(false);
        fadeInCanvasGroupRoot_GameToMap_GachaTrans.gameObject.SetActive(false);

        gameObject.SetActive(true);

        purchasePendingObj.SetActive(true);
    }

    public void DeactivatePurchaseObj()
    {
        // Hides the loader root as well as the pending object.
        gameObject.SetActive(false);
        purchasePendingObj.SetActive(false);
    }
}
