using UnityEngine;

// This script is placed on the CityBaseTileHandler play object, with a box collder
public class BaseClickHandler : MonoBehaviour
{
    // we need to store a reference to all the cities, all the connections, and alert the UI system for the CityUI
    // the hexcontroller within the CitySelectHandler also has a refernece to the current and last cityBase that was enabled
    public MetaMapUIManager mapUIMan;
    public CityInfoUI cityUI;

    public LayerMask myMask;
    RaycastHit hit;
    public CityBaseTileHandler currentCityBase;
    CityBaseTileHandler lastCityBase;
    
    [System.NonSerialized] public string cityBaseIDForOnlyAvailableCityToClickOn;
    public bool canClickOnBase = true;

    /// <summary>
    /// Ignored while clicks are blocked. Only a base that is connected to the main base, or is the
    /// main base, opens. After it opens, clicks stay blocked until DeactivateBase or
    /// ActivateBaseClickHandler turns them back on.
    /// </summary>
    public void ActivateBase(CityBaseTileHandler cityBase, bool revealNextLevel) {
        if (!canClickOnBase) {
            return;
        }
        
        if (cityBase.isConnectedToMainBase || cityBase.isMainBase) {
            // check for tutorial 
            if (!string.IsNullOrEmpty(cityBaseIDForOnlyAvailableCityToClickOn)) {
                if (cityBase.cityBaseID != cityBaseIDForOnlyAvailableCityToClickOn) {
                    // we shouldn't be able to click on anything other than the base we are meant to
                    return;
                }
            }
            
            // Deactivate the previous base first so that only one base is shown as active.
            if (currentCityBase != null)
            {
                currentCityBase.DeactivateCityBase();
            }

            currentCityBase = cityBase;
            currentCityBase.ActivateCityBase();
            mapUIMan.OpenCityUI(cityBase.isBase);
            cityUI.ActivateCityUI(cityBase, revealNextLevel);

            // Block further base clicks while the city UI is open.
            canClickOnBase = false;

            lastCityBase = cityBase;
        }
    }

    // this is called by hitting the back button to reopen the last activated base
    public void ReactivateBase(CityBaseTileHandler cityBase, bool revealNextLevel = false) {
        // lastCityBase stays null until an ActivateBase call gets through. Until then this falls
        // back to a full activation of the given base.
        if (lastCityBase == null) {
            // happens in the tutorial
            this.ActivateBase(cityBase, revealNextLevel);
            return;
        }
        // Reopens the UI for currentCityBase. The cityBase argument is only used on the fallback
        // path above.
        cityUI.ActivateCityUI(currentCityBase, revealNextLevel);
        canClickOnBase = false;
    }

    public void DeactivateBase() {
        // Clears the current base without calling DeactivateCityBase on it, then re-enables
        // clicks.
        currentCityBase = null;
        canClickOnBase = true;
    }
    
    public void ActivateBaseClickHandler () {
        canClickOnBase = true;
    }

    public void DeactivateBaseClickHandler () {
        canClickOnBase = false;
    }
}
