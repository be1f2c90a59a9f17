/*
 * Moves the garage camera along local x to face a chosen pedestal and switches the camera on or
 * off. Each move starts a coroutine that eases from the current position to the target along an
 * animation curve over lerpTime seconds. A new move stops the running one first, so only one lerp
 * drives the camera at a time.
 */
using System.Collections;
using UnityEngine;

///<summary>
/// Class that handles the movement of the camera when switching pedastals
/// and when activating /deactivting it.
/// </summary>

public class MenuGarageCamera : MonoBehaviour {
    public Camera thisCamera;
    ///<summary>how much the x moves for each pedastal</summary>
    public float xMovePerPedastal;
    private int currIndex;
    public float lerpTime = 0.5f;
    public AnimationCurve cameraPedastalLerpCurve;

    private UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion screenSpaceAmbientOcclusion;
    private Coroutine lerpRoutine;

    private void Awake()
    {
        screenSpaceAmbientOcclusion = GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>();
        // The ambient occlusion effect stays on only on devices that DeviceCapabilities reports as
        // high end.
        screenSpaceAmbientOcclusion.enabled = DeviceCapabilities.IsHighEndDevice;
    }

    //turn the camera on if its off
    public void ActivateGarageCamera() {
        thisCamera.enabled = true;
    }

    public void DeactivateGarageCamera() {
        thisCamera.enabled = false;
    }

    public void MoveToNextPedastal(int pedastalIndex) {
        currIndex = pedastalIndex;
        if (lerpRoutine != null)
            StopCoroutine(lerpRoutine);
        // The handle is kept so that the next call can stop this routine.
        lerpRoutine = StartCoroutine(LerpToPedastal());
    }

    IEnumerator LerpToPedastal() {
        Vector3 startPos = transform.localPosition;
        // Only x depends on the index. For example, with xMovePerPedastal 4 and index 3, x becomes
        // 12, while y and z keep their current values.
        Vector3 targetPos = new Vector3(xMovePerPedastal * currIndex, thisCamera.transform.localPosition.y, thisCamera.transform.localPosition.z);
        float timer = 0;
        while (timer < lerpTime) {
            timer += Time.deltaTime;
            // Clamping makes the last frame sample the curve at exactly 1, so the camera stops on
            // the target. LerpUnclamped lets curve values outside 0 to 1 overshoot the target.
            timer = Mathf.Clamp(timer, 0, lerpTime);

            float lerpVal = cameraPedastalLerpCurve.Evaluate(timer / lerpTime);

            thisCamera.transform.localPosition = Vector3.LerpUnclamped(startPos, targetPos, lerpVal);
            yield return null;
        }
    }
}
