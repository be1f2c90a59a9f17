/*
 * Fills a driver's name, race-number and speech texts and drives a Spine SkeletonGraphic avatar
 * from a ResourceDriverData for a given DriverPositions state. DisplayDriverUI is the entry point.
 * If the object is inactive or has no skeleton, it only stores the driver and position, and Start
 * displays them later. Otherwise it sets the texts, picks an animation and the speech visibility
 * from the position, then calls ColourDriver to tint slots and AccessoriseDriver to choose slot
 * attachments. Both helpers read the stored currentDriverData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;

public class DriverUIElement : MonoBehaviour
{

    /// <summary>
    /// Last driver passed to DisplayDriverUI; kept so Start can replay a deferred display, and read
    /// by ColourDriver and AccessoriseDriver.
    /// </summary>
    private ResourceDriverData currentDriverData;

    public TextMeshProUGUI driverNameText;
    public TextMeshProUGUI driverFirstNameText;
    public TextMeshProUGUI driverLastNameText;

    public GameObject speechObj;
    public TextMeshProUGUI driverSpeechText;

    public TextMeshProUGUI driverRaceNumText;

    private DriverPositions currentPos;

    /// <summary>
    /// displayOnStart is set when a display is deferred and nothing here clears it, so once set,
    /// every later Start redraws the stored driver. hasStarted stops OnEnable from calling Start
    /// before Unity's own first Start.
    /// </summary>
    private bool displayOnStart;
    private bool hasStarted;

    [SerializeField]
    private SkeletonGraphic skeletonAnimation;

    private void Start()
    {
        hasStarted = true;
        if (displayOnStart && currentDriverData != null)
        {
            DisplayDriverUI(currentDriverData, currentPos);
        }
    }

    //shown again after Start ran: the driver it was given while hidden is displayed as Start does
    private void OnEnable()
    {
        if (hasStarted)
        {
            Start();
        }
    }

    public void DisplayDriverUI(ResourceDriverData driver, DriverPositions pos)
    {
        if (driver != null)
        {
            currentDriverData = driver;
            currentPos = pos;

            // The driver and position are stored before this check, so a deferred call loses
            // nothing. With no skeleton assigned, the check fails again when Start replays the
            // call, so the texts are not set either.
            if (!gameObject.activeInHierarchy ||
                skeletonAnimation == null)
            {
                displayOnStart = true;
            }
            else
            {
                if (driverFirstNameText != null)
                {
                    driverFirstNameText.text = currentDriverData.DriverFirstName;
                }

                if (driverLastNameText != null)
                {
                    driverLastNameText.text = currentDriverData.DriverLastName;
                }

                // The combined name field is only a fallback, used when neither separate field is
                // assigned; first "First" and last "Last" give "First Last".
                if (driverFirstNameText == null && driverLastNameText == null
                    && driverNameText != null)
                {
                    driverNameText.text = currentDriverData.DriverFirstName + " " + currentDriverData.DriverLastName;
                }

                if (driverRaceNumText != null)
                {
                    driverRaceNumText.text = currentDriverData.RaceNumber;
                }

                // City and Pre_Race loop opp_pre_race and PostRace_Loss plays ecstatic once.
                // City_ReturnWin plays disappointed at once, and PostRace_Win plays it once after
                // a 2 second real-time delay. Positions not listed leave track 0 as it is.
                switch (pos)
                {
                    case DriverPositions.City:
                        skeletonAnimation.AnimationState.SetAnimation(0, "opp_pre_race", true);
                        break;
                    case DriverPositions.Pre_Race:
                        skeletonAnimation.AnimationState.SetAnimation(0, "opp_pre_race", true);
                        break;
                    case DriverPositions.PostRace_Loss:
                        skeletonAnimation.AnimationState.SetAnimation(0, "ecstatic", false);
                        break;
                    case DriverPositions.PostRace_Win:
                        StartCoroutine(DelayDriverAni("disappointed", false, 2f));
                        break;
                    case DriverPositions.City_ReturnWin:
                        skeletonAnimation.AnimationState.SetAnimation(0, "disappointed", false);
                        break;
                }

                // Only PostRace_Win writes speech text; the other shown cases display whatever
                // text the field already holds. speechObj is toggled without a check, so it has to
                // be assigned whenever driverSpeechText is.
                if (driverSpeechText != null)
                {
                    switch (pos)
                    {
                        case DriverPositions.City:
                            driverSpeechText.gameObject.SetActive(true);
                            speechObj.SetActive(true);
                            break;
                        case DriverPositions.Pre_Race:
                            driverSpeechText.gameObject.SetActive(true);
                            speechObj.SetActive(true);
                            break;
                        case DriverPositions.PostRace_Loss:
                            driverSpeechText.gameObject.SetActive(true);
                            speechObj.SetActive(true);
                            break;
                        case DriverPositions.PostRace_Win:
                            driverSpeechText.text = currentDriverData.PostRaceWinSpeech;
                            driverSpeechText.gameObject.SetActive(true);
                            speechObj.SetActive(true);
                            break;
                        case DriverPositions.City_ReturnWin:
                            driverSpeechText.gameObject.SetActive(false);
                            speechObj.SetActive(false);
                            break;
                        default:
                            break;
                    }
                }

                ColourDriver();
                AccessoriseDriver();
            }
        }

    }

    /// <summary>
    /// Color1 tints both helmet col1 and the torso, and Color2 both helmet col2 and the sleeves.
    /// </summary>
    private void ColourDriver()
    {
        if(currentDriverData == null)
        {
            return;
        }

        if(skeletonAnimation == null)
        {
            return;
        }

        Spine.Skeleton skel = skeletonAnimation.Skeleton;
        if (skel != null)
        {
            ColourElement(skel, "avatar_head", currentDriverData.SkinColor);
            ColourElement(skel, "avatar_mouth", currentDriverData.SkinColor);
            ColourElement(skel, "avatar_neck", currentDriverData.SkinColor);
            ColourElement(skel, "avatar_nose", currentDriverData.SkinColor);
            ColourElement(skel, "avatar_eyes_skin", currentDriverData.SkinColor);
            ColourElement(skel, "avatar_eyes_closed", currentDriverData.SkinColor);

            ColourElement(skel, "avatar_eyebrow_left", currentDriverData.EyeBrowsColor);
            ColourElement(skel, "avatar_eyebrow_right", currentDriverData.EyeBrowsColor);

            ColourElement(skel, "avatar_beard", currentDriverData.FacialHairColor);
            ColourElement(skel, "avatar_moustache", currentDriverData.FacialHairColor);

            ColourElement(skel, "avatar_helmet_col1", currentDriverData.Color1);
            ColourElement(skel, "avatar_helmet_col2", currentDriverData.Color2);
            ColourElement(skel, "avatar_helmet_col3", currentDriverData.Color3);

            ColourElement(skel, "avatar_clothes_torso", currentDriverData.Color1);
            ColourElement(skel, "avatar_clothes_sleeves", currentDriverData.Color2);
        }
    }

    /// <summary>
    /// Slots the skeleton lacks are skipped, so the remaining listed slots are still tinted.
    /// </summary>
    private void ColourElement(Spine.Skeleton skel, string eleName, Color colour)
    {
        Spine.Slot thisEle = skel.FindSlot(eleName);

        if (thisEle != null)
        {
            thisEle.SetColor(colour);
        }
    }

    /// <summary>
    /// Brace, beard, moustache and accessory slots are emptied when their name is empty. Helmet,
    /// eye and nose slots keep their earlier attachment, so a reused element can carry those over
    /// from the previous driver. Relies on DisplayDriverUI having checked skeletonAnimation.
    /// </summary>
    private void AccessoriseDriver()
    {
        if(currentDriverData == null)
        {
            return;
        }

        Spine.Skeleton skel = skeletonAnimation.Skeleton;
        if (skel != null)
        {
            if (!String.IsNullOrEmpty(currentDriverData.HelmetRender))
            {
                skel.SetAttachment("avatar_helmet_render", currentDriverData.HelmetRender);
            }

            // Set the Helmet Colours
            if (!String.IsNullOrEmpty(currentDriverData.HelmetBaseClr1))
            {
                // All three helmet colour slots depend on HelmetBaseClr1 alone being non-empty.
                skel.SetAttachment("avatar_helmet_col3", currentDriverData.HelmetBaseClr3);
                skel.SetAttachment("avatar_helmet_col2", currentDriverData.HelmetBaseClr2);
                skel.SetAttachment("avatar_helmet_col1", currentDriverData.HelmetBaseClr1);
            }

            if (!String.IsNullOrEmpty(currentDriverData.NeckBrace))
            {
                skel.SetAttachment("avatar_clothes_brace", currentDriverData.NeckBrace);
            }
            else
            {
                // A null attachment name clears the slot, so no brace from an earlier driver stays
                // visible.
                skel.SetAttachment("avatar_clothes_brace", null);
            }

            if (!String.IsNullOrEmpty(currentDriverData.EyesSkin))
            {
                // The eye outline changes only together with the eye skin, when EyesSkin is
                // non-empty.
                skel.SetAttachment("avatar_eyes_outline", currentDriverData.EyesOutline);
                skel.SetAttachment("avatar_eyes_skin", currentDriverData.EyesSkin);
            }

            if (!String.IsNullOrEmpty(currentDriverData.NoseRender))
            {
                skel.SetAttachment("avatar_nose_render", currentDriverData.NoseRender);
                skel.SetAttachment("avatar_nose", currentDriverData.NoseClr);
            }

            if (!String.IsNullOrEmpty(currentDriverData.BeardRender))
            {
                skel.SetAttachment("avatar_beard_render", currentDriverData.BeardRender);
                skel.SetAttachment("avatar_beard", currentDriverData.BeardClr);
            }
            else
            {
                skel.SetAttachment("avatar_beard_render", null);
                skel.SetAttachment("avatar_beard", null);
            }

            if (!String.IsNullOrEmpty(currentDriverData.MoustacheRender))
            {
                skel.SetAttachment("avatar_moustache_render", currentDriverData.MoustacheRender);
                skel.SetAttachment("avatar_moustache", currentDriverData.MoustacheClr);
            }
            else
            {
                skel.SetAttachment("avatar_moustache_render", null);
                skel.SetAttachment("avatar_moustache", null);
            }

            if (!String.IsNullOrEmpty(currentDriverData.Accessory))
            {
                skel.SetAttachment("avatar_accessory", currentDriverData.Accessory);
            }
            else
            {
                skel.SetAttachment("avatar_accessory", null);
            }
        }
    }

    /// <summary>
    /// Color is a struct, so the colour is copied, its alpha changed and then assigned back.
    /// </summary>
    public void AlphaDriver(float alphaVal)
    {
        Color thisSkelColour = skeletonAnimation.color;
        thisSkelColour.a = alphaVal;
        skeletonAnimation.color = thisSkelColour;
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale. The coroutine runs on this component, so
    /// deactivating the object during the wait stops it and the animation is not set.
    /// </summary>
    IEnumerator DelayDriverAni(string aniName, bool doLoop, float delayTime)
    {
        yield return new WaitForSecondsRealtime(delayTime);

        if(skeletonAnimation.AnimationState != null)
        { 
            skeletonAnimation.AnimationState.SetAnimation(0, aniName, doLoop);
        }
    }
}
