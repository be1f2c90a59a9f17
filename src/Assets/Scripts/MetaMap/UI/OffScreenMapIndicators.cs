/*
 * Keeps on-screen arrows pointing at map cities that are out of view. Each frame-independent
 * refresh goes through DoShowIndies. SetupOffScreenIndicators decides which indicators may show.
 * It turns on one indicator for each special-event format that is available. It can also turn on a
 * "not raced" indicator for a city whose sprints are not all won, and it caches the city each
 * indicator points at. DoShowIndies then projects each enabled city through the map camera, clamps
 * the indicator to the canvas edge, and rotates its arrow. It keeps _activeIndicators as the set
 * of visible indicators so that overlapping ones can be pushed apart. Nothing is positioned until
 * Start has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OffScreenMapIndicators : MonoBehaviour
{
    public RectTransform h2hIndicatorObj, erIndicatorObj, rrIndicatorObj, notRacedIndicatorObj, se4IndicatorObj;
    [SerializeField] private RectTransform[] _evetnIndisList;
    public RectTransform h2hArrowOBj, erArrowOBj, rrhArrowOBj, notRacedhArrowOBj, se4ArrowOBj;
    /// <summary>
    /// Margin in canvas units kept between a clamped indicator and the left and right canvas edges.
    /// </summary>
    public float offScreenBorderSize = 75f;
    public GameObject[] notRacedTrophies;
    public RectTransform mainMenuCanvas;

    /// <summary>
    /// Extra shifts added to the fixed lower and upper Y clamp bounds in UpdateIndicatorPosition.
    /// </summary>
    public float minYOffset;
    public float maxYOffset;
    /// <summary>
    /// Cap on how many indicators may show together. The "not raced" indicator is only considered
    /// while the number of special-event indicators is below it.
    /// </summary>
    public int totalIndiesAtOnce;
    
    private GameObject trophyInd;
    /// <summary>
    /// City chosen for the "not raced" indicator; it stays null when no qualifying city is found.
    /// </summary>
    private CityBaseTileHandler indicatorCity;
    /// <summary>
    /// Cities for each special-event format, set by SetupShow only when that format is shown; the
    /// Navigate methods and DoShowIndies read them.
    /// </summary>
    private CityBaseTileHandler h2hCbthRef, erCbthRef, rrCbthRef, se4CbthRef;

    /// <summary>
    /// Duration in seconds of the LerpIcons interpolation.
    /// </summary>
    private float lerpAmount = 0.1f;
    /// <summary>
    /// Pixels a city may sit past the left or right screen edge before it counts as off screen.
    /// </summary>
    public float showSideAmount;
    /// <summary>
    /// Indicators currently shown off screen, each held once; DoShowIndies compares every pair in
    /// it to resolve overlaps.
    /// </summary>
    private List<RectTransform> _activeIndicators = new List<RectTransform>();
    public List<RectTransform> ActiveIndicators => _activeIndicators;

    
    /// <summary>
    /// Per-indicator enable flags. DoShowIndies only positions indicators whose flag is set, even
    /// if their object is active.
    /// </summary>
    private bool h2hActive, rrActive, erActive, nrActive, se4Active;
    /// <summary>
    /// Setting isInit before the first DoShowIndies is what lets positioning start; earlier
    /// DoShowIndies calls made from setup return without doing anything.
    /// </summary>
    private void Start()
    {
        isInit = true;
        DoShowIndies();
    }

    private bool isInit;
    /// <summary>
    /// Each of the four special-event formats is shown when its category has a current event and
    /// that event is either Unlocked or can be fast-tracked with an ad. The "not raced" indicator
    /// is then chosen only if fewer than totalIndiesAtOnce formats are showing.
    /// </summary>
    public void SetupOffScreenIndicators()
    {
        var numIcons = 0;

        var showTest = false;
        var testOBj = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Head_to_Head);
        if (testOBj.CurrentActiveSE != null)
        {
            if (testOBj.CurrentStatus == SpecialEventStatus.Unlocked || testOBj.CanFastTrackWithAd())
            {
                showTest = true;
            }
        }

        // SetupShow returns 1 when the indicator was shown and 0 otherwise, so numIcons counts the
        // visible event indicators.
        numIcons+=SetupShow(showTest, ref h2hActive, h2hIndicatorObj, RaceFormats.Head_to_Head);

        #region EliminationRace

        showTest = false;
        testOBj = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Elimination_Race);
        if (testOBj.CurrentActiveSE != null)
        {
            if (testOBj.CurrentStatus == SpecialEventStatus.Unlocked || testOBj.CanFastTrackWithAd())
            {
                showTest = true;
            }
        }
        
        numIcons+=SetupShow(showTest, ref erActive, erIndicatorObj, RaceFormats.Elimination_Race);

        #endregion
        
        #region RevengeRace

        showTest = false;
        testOBj = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Revenge_Race);
        if (testOBj.CurrentActiveSE != null)
        {
            if (testOBj.CurrentStatus == SpecialEventStatus.Unlocked || testOBj.CanFastTrackWithAd())
            {
                showTest = true;
            }
        }
        
        numIcons+=SetupShow(showTest, ref rrActive, rrIndicatorObj, RaceFormats.Revenge_Race);

        #endregion

        #region SpecialEvent4
        
        showTest = false;
        testOBj = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Special_Event_4);
        if (testOBj.CurrentActiveSE != null)
        {
            if (testOBj.CurrentStatus == SpecialEventStatus.Unlocked || testOBj.CanFastTrackWithAd())
            {
                showTest = true;
            }
        }
        
        numIcons+=SetupShow(showTest, ref se4Active, se4IndicatorObj, RaceFormats.Special_Event_4);

        #endregion
        
        // A city qualifies only if it is, or is connected to, the main base, is a city, and has no
        // active special event.
        if (numIcons < totalIndiesAtOnce)
        {
            var allCities = MetaMapManager.Instance.metaTileBuilder.allCitySpawns;
            indicatorCity = null;
            for (int i = 0; i < allCities.Length; i++)
            {
                if (allCities[i].isConnectedToMainBase || allCities[i].isMainBase)
                {
                    if (allCities[i].isCity && allCities[i].activeSpecialEvent == false)
                    {
                        // A rookie sprint whose best result is not 1 wins at once: trophy 0 is
                        // shown and the scan stops at this city.
                        if (allCities[i].rookieSprint.BestSprintResult != 1)
                        {
                            indicatorCity = allCities[i];
                            SetupNewIndicator(0);
                            break;
                        }

                        // Unlike the rookie case, a pro match does not break, so a later city can
                        // replace it. Example: city A has rookie 1 and pro 3, so it takes trophy
                        // 1. City B has rookie 4, so it replaces A with trophy 0 and the scan
                        // ends.
                        if (allCities[i].proSprint.BestSprintResult != 1)
                        {
                            indicatorCity = allCities[i];
                            SetupNewIndicator(1);
                        } else if (indicatorCity == null ||
                                   (allCities[i].eliteSprint.BestSprintResult != 1 &&
                                    indicatorCity.proSprint.BestSprintResult == 1))
                        {
                            // Elite trophy 2 is taken by the first qualifying city, or by a later
                            // one whose elite result is not 1 when the current pick's pro result
                            // is 1. A city with all three results at 1 can be picked here and is
                            // then hidden by the check below.
                            indicatorCity = allCities[i];
                            SetupNewIndicator(2);
                        }
                    }
                }
            }

            // Hides the indicator when no city was picked or the picked city's elite result is
            // already 1.
            if (indicatorCity == null || indicatorCity.eliteSprint.BestSprintResult == 1)
            {
                notRacedIndicatorObj.gameObject.SetActive(false);
                nrActive = false;
            }
        }
        else
        {
            notRacedIndicatorObj.gameObject.SetActive(false);
            nrActive = false;
        }
    }

    /// <summary>
    /// Refreshes the position of every enabled indicator and then separates overlapping ones. It is
    /// a no-op until Start has set isInit.
    /// </summary>
    public void DoShowIndies()
    {
        if(!isInit)
            return;
        
        if (h2hActive)
            UpdateIndicatorPosition(h2hIndicatorObj, h2hCbthRef, h2hArrowOBj);
        if (erActive)
            UpdateIndicatorPosition(erIndicatorObj, erCbthRef, erArrowOBj);
        if (nrActive)
            UpdateIndicatorPosition(notRacedIndicatorObj, indicatorCity, notRacedhArrowOBj);
        if (rrActive)
            UpdateIndicatorPosition(rrIndicatorObj, rrCbthRef, rrhArrowOBj);
        if (se4Active)
            UpdateIndicatorPosition(se4IndicatorObj, se4CbthRef, se4ArrowOBj);

        var popAmount = 2.5f;
        if (_activeIndicators.Count > 1)
        {
            // Checks each pair (i, j) with i < j once and moves only j. For example, with an
            // indicator width of 100 and i at y 500, an overlapping j is moved to y 602.5 directly
            // above i.
            for (var i = 0; i < _activeIndicators.Count - 1; i++)
            {
                for (var j = i + 1; j < _activeIndicators.Count; j++)
                {
                    if (IsInRange(_activeIndicators[i], _activeIndicators[j], h2hIndicatorObj.rect.width))
                    {
                        // Stacks j above i when i is low on the canvas (y under 1000) and below it
                        // otherwise.
                        if (_activeIndicators[i].anchoredPosition.y < 1000)
                        {
                            _activeIndicators[j].anchoredPosition =
                                new Vector2(_activeIndicators[i].anchoredPosition.x,
                                            _activeIndicators[i].anchoredPosition.y + h2hIndicatorObj.rect.width +
                                            popAmount);
                        }
                        else
                        {
                            _activeIndicators[j].anchoredPosition =
                                new Vector2(_activeIndicators[i].anchoredPosition.x,
                                            _activeIndicators[i].anchoredPosition.y - h2hIndicatorObj.rect.width -
                                            popAmount);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Two indicators overlap when their anchored centres are closer than dist and both objects are
    /// active.
    /// </summary>
    private bool IsInRange(RectTransform dynamicRec, RectTransform staticRec, float dist)
    {
        if (Vector2.Distance(dynamicRec.anchoredPosition, staticRec.anchoredPosition) < dist &&
            dynamicRec.gameObject.activeSelf && staticRec.gameObject.activeSelf)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves rect from curPos toward gotoPos over lerpAmount seconds, writing one interpolated
    /// position per frame.
    /// </summary>
    private System.Collections.IEnumerator LerpIcons(Vector2 curPos, Vector2 gotoPos, RectTransform rect, int boolRef)
    {
        float timer = 0;
        while (timer < lerpAmount)
        {
            rect.anchoredPosition = Vector2.Lerp(curPos, gotoPos, timer / lerpAmount);
            timer += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Projects the city into screen space. If the city lies outside the visible band, the
    /// indicator is shown at the clamped canvas position and its arrow is aimed; if not, the
    /// indicator is hidden and removed from _activeIndicators.
    /// </summary>
    private void UpdateIndicatorPosition(RectTransform indicatorRT, CityBaseTileHandler cityRef, RectTransform indiArrow)
    {
        Vector3 indicatorPos = cityRef.transform.position;
        indicatorPos = new Vector3(indicatorPos.x, indicatorPos.y, indicatorPos.z + 2);
        
        Vector3 screenPos = MetaMapManager.Instance.metaCam.cam.WorldToScreenPoint(indicatorPos);
        
        // Off screen means behind the camera, beyond showSideAmount past either side, below the
        // bottom, or above 82.5% of the screen height. For example, on a 1920-pixel-high screen,
        // any y over 1584 counts.
        if (screenPos.z < 0 || screenPos.x < -showSideAmount || screenPos.x > (Screen.width + showSideAmount) || screenPos.y < 0 || screenPos.y > (Screen.height * .825))
        {
            // Points behind the camera (negative z) are negated before being mapped to the canvas.
            if (screenPos.z < 0)
            {
                screenPos *= -1;
            }

            indicatorRT.gameObject.SetActive(true);

            float canvasHeight = mainMenuCanvas.rect.height;
            // Canvas width is derived from its height times the camera aspect. For example, a
            // height of 1920 with aspect 0.5625 gives 1080, so a screen x of -300 on a 1080-pixel
            // screen maps to -300 and is clamped to offScreenBorderSize.
            float canvasWidth = canvasHeight * MetaMapManager.Instance.metaCam.cam.aspect;
            float screenPosToCanvasX = (screenPos.x / Screen.width) * canvasWidth;
            float screenPosToCanvasY = (screenPos.y / Screen.height) * canvasHeight;
                
            var posX = Mathf.Clamp(screenPosToCanvasX, offScreenBorderSize, canvasWidth - offScreenBorderSize);
            // With a canvas height of 2048 the centring term is zero, so Y is clamped to
            // 290+minYOffset through 1535+maxYOffset. At a height of 1920 both bounds drop by 64.
            var posY = Mathf.Clamp(screenPosToCanvasY, 290+minYOffset + (canvasHeight-2048)/2, 220+maxYOffset+1315 + (canvasHeight-2048)/2);
            
            indicatorRT.anchoredPosition = new Vector2(posX,posY);

            CalculateArrowDir(indiArrow, indicatorRT, screenPos);

            // The Contains check keeps each indicator in the list only once across repeated
            // refreshes.
            if (!_activeIndicators.Contains(indicatorRT))
            {
                _activeIndicators.Add(indicatorRT);
            }
        }
        else
        {
            indicatorRT.gameObject.SetActive(false);
            if (_activeIndicators.Contains(indicatorRT))
            {
                _activeIndicators.Remove(indicatorRT);
            }
        }
    }

    /// <summary>
    /// Each Navigate method hands its cached city to the base click handler. The city is null until
    /// SetupShow or the city scan has assigned it.
    /// </summary>
    public void NavigateToH2HLocation()
    {
        MetaMapManager.Instance.baseClickHandler.ActivateBase(h2hCbthRef, false);
    }

    public void NavigateToRRLocation()
    {
        MetaMapManager.Instance.baseClickHandler.ActivateBase(rrCbthRef, false);
    }

    public void NavigateToERLocation()
    {
        MetaMapManager.Instance.baseClickHandler.ActivateBase(erCbthRef, false);
    }
    
    public void NavigateToCity()
    {
        MetaMapManager.Instance.baseClickHandler.ActivateBase(indicatorCity, false);
    }
    
    public void NavigateToSE4Location()
    {
        MetaMapManager.Instance.baseClickHandler.ActivateBase(se4CbthRef, false);
    }

    /// <summary>
    /// Shows only the trophy at activeTrophy, which must be a valid index into notRacedTrophies,
    /// then enables the "not raced" indicator and refreshes positions.
    /// </summary>
    private void SetupNewIndicator(int activeTrophy)
    {
        for (int i = 0; i < notRacedTrophies.Length; i++)
        {
            notRacedTrophies[i].SetActive(false);
        }
        
        notRacedTrophies[activeTrophy].SetActive(true);
        notRacedIndicatorObj.gameObject.SetActive(true);
        
        nrActive = true;
        DoShowIndies();
    }

    /// <summary>
    /// Hides all five indicators but leaves the enable flags and _activeIndicators untouched. A
    /// later DoShowIndies therefore re-shows any indicator whose city is still off screen.
    /// </summary>
    public void Deactivateindicatoras()
    {
        notRacedIndicatorObj.gameObject.SetActive(false);
        h2hIndicatorObj.gameObject.SetActive(false);
        erIndicatorObj.gameObject.SetActive(false);
        rrIndicatorObj.gameObject.SetActive(false);
        se4IndicatorObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rotates the arrow by the angle from the canvas centre to the indicator, plus 270 degrees.
    /// For example, an indicator at (75, 960) on a 1080 by 1920 canvas is at 180 degrees, which
    /// gives z = 450.
    /// </summary>
    public void CalculateArrowDir(RectTransform arrow, RectTransform indicator, Vector3 cityScreenPos)
    {
        var screenCentrePos = new Vector2(mainMenuCanvas.rect.width / 2, mainMenuCanvas.rect.height / 2);
        var rot = Mathf.Atan2(indicator.anchoredPosition.y - screenCentrePos.y, indicator.anchoredPosition.x - screenCentrePos.x) * 180 / Mathf.PI;
        if (rot > 0)
        {
            arrow.eulerAngles = new Vector3(0, 0, 270 + rot);
        }
        else
        {
            arrow.eulerAngles = new Vector3(0, 0, rot + 270);
        }
    }

    /// <summary>
    /// When shown, sets the flag, enables the indicator, caches the category's city for the four
    /// handled formats, and refreshes positions. It returns 1 so the caller can count visible
    /// indicators; otherwise it hides the indicator, clears the flag and returns 0.
    /// </summary>
    private int SetupShow(bool show, ref bool activeBool, RectTransform seIdicator, RaceFormats seType)
    {
        if (show)
        {
            activeBool = true;
            seIdicator.gameObject.SetActive(true);
            switch (seType)
            {
                case RaceFormats.Head_to_Head :
                    h2hCbthRef = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Head_to_Head).CityRef;
                    break;
                case RaceFormats.Elimination_Race :
                    erCbthRef = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Elimination_Race).CityRef;
                    break;
                case RaceFormats.Revenge_Race :
                    rrCbthRef = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Revenge_Race).CityRef;
                    break;
                case RaceFormats.Special_Event_4 :
                    se4CbthRef = SpeedwayGameManager.Instance.eventsMan.specialEventsMan.GetSpecialEventCategoryForFormat(RaceFormats.Special_Event_4).CityRef;
                    break;
            }
            DoShowIndies();
            return 1;
        }
        
        seIdicator.gameObject.SetActive(false);
        activeBool = false;

        return 0;
    }
}
