/*
 * Cycles through the registered intro cameras while the intro is shown, cross-fading from each one
 * to the next. LateUpdate advances a single timer. When the timer reaches preSwapDelay, the next
 * camera is activated, sweeping opposite to the previous one. Meanwhile the outgoing camera is
 * rendered each frame into a screen-sized texture, shown on crossFadeImage with falling alpha. At
 * swapDelay the texture is freed, the index advances with wrap-around, the old camera is turned
 * off and the timer restarts. StopIntroCameras ends the cycle and hands control to the pre-race
 * camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IntroCameraManager : MonoBehaviour
{
    public Camera mainCam;
    /// <summary>
    /// Filled at runtime by each IntroCamera's Start through AddCamera, so registration order sets
    /// the viewing order.
    /// </summary>
    [System.NonSerialized]
    public List<IntroCamera> allIntroCameras = new List<IntroCamera>();

    private int currentIndex;
    private float swapTimer;
    private bool doIntro = false;
    private IntroCamera lastCamera = null;
    private IntroCamera currentCamera = null;
    private bool lastLeft;
    [SerializeField]
    private float preSwapDelay = 4.5f;
    [SerializeField]
    private float swapDelay = 5f;
    [SerializeField]
    private GameObject tapToPlayObject;
    public PreRaceDramaCamera nextPreRaceCamera;
    public RawImage crossFadeImage;
    private bool inPreSwap = false;
    private RenderTexture texRef;

    void LateUpdate()
    {
        if (doIntro && allIntroCameras.Count > 0)
        {
            if (currentCamera == null)
            {
                currentCamera = allIntroCameras[0];
                currentCamera.ActivateCamera(true);
                lastLeft = true;
            }

            swapTimer += Time.deltaTime;

            if (!inPreSwap && swapTimer >= preSwapDelay && swapTimer < swapDelay)
            {
                PreSwapCamera();
            }

            if (inPreSwap)
            {
                ContinuePreSwap();
            }

            if (swapTimer >= swapDelay)
            {
                SwapCamera();
                swapTimer = 0;
            }
        }
    }

    public void AddCamera(IntroCamera newCam)
    {
        allIntroCameras.Add(newCam);
    }

    public void ShowIntro()
    {
        crossFadeImage.gameObject.SetActive(true);
        doIntro = true;
        tapToPlayObject.SetActive(true);
    }

    void PreSwapCamera()
    {
        lastCamera = currentCamera;
        lastCamera.thisCam.depth = -1;

        int newIndex = currentIndex;
        // The next index is found with wrap-around but not stored. SwapCamera advances
        // currentIndex the same way, so both land on the same camera.
        if (newIndex == allIntroCameras.Count - 1)
        {
            newIndex = 0;
        }
        else
        {
            newIndex++;
        }
        currentCamera = allIntroCameras[newIndex];
        currentCamera.ActivateCamera(!lastLeft);

        inPreSwap = true;
        texRef = new RenderTexture(Screen.width, Screen.height, 24);
    }

    void ContinuePreSwap()
    {
        // Rendering the old camera by hand into texRef keeps its last view on the overlay while
        // the new camera draws to the screen.
        lastCamera.thisCam.targetTexture = texRef;
        lastCamera.thisCam.Render();
        lastCamera.thisCam.targetTexture = null;
        crossFadeImage.texture = texRef;
        Color crossFadeCol = crossFadeImage.color;
        // Alpha falls linearly from 1 at preSwapDelay to 0 at swapDelay. With 4.5 and 5, a timer
        // of 4.75 gives (0.5 - 0.25) / 0.5 = 0.5.
        crossFadeCol.a = Mathf.Clamp((swapDelay - preSwapDelay - (swapTimer - preSwapDelay)) / (swapDelay - preSwapDelay), 0, 1);
        crossFadeImage.color = crossFadeCol;
    }

    void SwapCamera()
    {
        inPreSwap = false;
        if (texRef != null)
        {
            Destroy(texRef);
            texRef = null;
            crossFadeImage.texture = null;
        }

        Color crossFadeCol = crossFadeImage.color;
        crossFadeCol.a = 0;
        crossFadeImage.color = crossFadeCol;

        if (currentIndex == allIntroCameras.Count - 1)
        {
            currentIndex = 0;
        }
        else
        {
            currentIndex++;
        }
        currentCamera = allIntroCameras[currentIndex];
        //with one intro camera it is the last and the next one: it stays on
        if (lastCamera != currentCamera)
        {
            lastCamera.DeactivateCamera();
        }
        // Flipping here keeps directions alternating: the first camera runs left to right, and
        // each later one is activated with the opposite of lastLeft.
        lastLeft = !lastLeft;
    }

    IEnumerator ChangeCameraBetweenFrames()
    {
        yield return null;

        currentCamera.ActivateCamera(!lastLeft);
        lastLeft = !lastLeft;
    }

    public void StopIntroCameras()
    {
        // Acts only while the intro runs, so repeated calls do nothing.
        if (doIntro)
        {
            if (texRef != null)
            {
                Destroy(texRef);
                texRef = null;
                crossFadeImage.texture = null;
            }

            System.GC.Collect();
            crossFadeImage.gameObject.SetActive(false);
            doIntro = false;
            nextPreRaceCamera.ActivateCamera();
            // Removes every intro camera object, then disables this component so LateUpdate stops
            // cycling.
            for (int i = 0; i < allIntroCameras.Count; i++)
            {
                Destroy(allIntroCameras[i].gameObject);
            }
            tapToPlayObject.SetActive(false);
            enabled = false;
        }
    }
}
