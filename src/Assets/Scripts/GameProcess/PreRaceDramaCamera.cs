/*
 * Plays a two-shot pre-race camera move around the player's vehicle. ActivateCamera enables the
 * object, turns the heading-relative shot offsets into world values through SetupCamera, and
 * activates the camera. Update spends the first half of preRaceTime lerping shot 1 and the second
 * half lerping shot 2. After preRaceTime, DeactivateCamera disables the object and calls the race
 * state manager's InPreRace.
 */
using UnityEngine;

public class PreRaceDramaCamera : MonoBehaviour
{
    public BetterCameraFollow betterCam;

    /// <summary>
    /// Accumulates in Update; nothing here resets it.
    /// </summary>
    private float currentTimer;
    public PlayerFollowCamera2 followCam2;

    Vector3 currentOffset;

    public CameraSetup thisCamSetup;

    public VehicleMovement playerObj;

    Vector3 aimPos;
    public Vector3 startPos1;
    public Vector3 startEul1;
    public Vector3 endPos1;
    public Vector3 endEul1;

    [Space]

    public Vector3 startPos2;
    public Vector3 startEul2;
    public Vector3 endPos2;
    public Vector3 endEul2;

    public float preRaceTime = 2f;

    public void ActivateCamera()
    {
        gameObject.SetActive(true);
        SetupCamera();
        thisCamSetup.Activate();

        // During onboarding, the onboarding game manager checks its drama intro state each time
        // this camera starts.
        if (SpeedwayGameManager.Instance.onBoardingMan.inOnBoarding_perm)
        {
            SpeedwayGameManager.Instance.onBoardingMan.obGameMan.CheckDramaIntroState();
        }
    }

    public void DeactivateCamera()
    {
        gameObject.SetActive(false);

        SprintGameplayManager.Instance.RaceStateManager.InPreRace();
    }

    /// <summary>
    /// Overwrites the public start and end fields with world values, so after this they no longer
    /// hold the authored offsets.
    /// </summary>
    void SetupCamera()
    {
        aimPos = playerObj.transform.position;
        // Shifts the aim point 2.5 units sideways, to opposite sides for left and right starts,
        // only at headings of exactly 0, 90, 180 or 270. For example, a left start at 90 moves it
        // 2.5 down z. Other headings, or neither flag, aim at the car itself.
        if (playerObj.replayRecorder.wasLeftStart)
        {
            if (playerObj.currentHeading.y == 0f)
            {
                aimPos.x += 2.5f;
            }
            else if (playerObj.currentHeading.y == 90)
            {
                aimPos.z += -2.5f;
            }
            else if (playerObj.currentHeading.y == 180f)
            {
                aimPos.x += -2.5f;
            }
            else if (playerObj.currentHeading.y == 270f)
            {
                aimPos.z += 2.5f;
            }
        }
        else if (playerObj.replayRecorder.wasRightStart)
        {
            if (playerObj.currentHeading.y == 0f)
            {
                aimPos.x += -2.5f;
            }
            else if (playerObj.currentHeading.y == 90)
            {
                aimPos.z += 2.5f;
            }
            else if (playerObj.currentHeading.y == 180f)
            {
                aimPos.x += 2.5f;
            }
            else if (playerObj.currentHeading.y == 270f)
            {
                aimPos.z += -2.5f;
            }
        }

        // Offsets are rotated about world up by the car's yaw, so (0, 2, -5) at yaw 90 becomes
        // (-5, 2, 0). The second shot's end offset is also scaled by 1.5.
        startPos1 = Quaternion.AngleAxis(playerObj.currentHeading.y, Vector3.up) * startPos1;
        startPos2 = Quaternion.AngleAxis(playerObj.currentHeading.y, Vector3.up) * startPos2;
        endPos1 = Quaternion.AngleAxis(playerObj.currentHeading.y, Vector3.up) * endPos1;
        endPos2 = Quaternion.AngleAxis(playerObj.currentHeading.y, Vector3.up) * endPos2 * 1.5f;

        startPos1 += aimPos;
        startPos2 += aimPos;
        endPos1 += aimPos;
        endPos2 += aimPos;

        // Adding the heading keeps each authored angle relative to the car.
        startEul1 += playerObj.currentHeading;
        startEul2 += playerObj.currentHeading;
        endEul1 += playerObj.currentHeading;
        endEul2 += playerObj.currentHeading;

        transform.position = startPos1;
        transform.eulerAngles = startEul1;
    }


    void Update()
    {
        currentTimer += Time.deltaTime;
        // With preRaceTime 2: at 0.5 s shot 1 is at t 0.5, and at 1.5 s shot 2 is at t (1.5 - 1) /
        // 1 = 0.5. Past 2 s the object is disabled, which stops Update.
        if (currentTimer <= preRaceTime / 2f)
        {
            float t = currentTimer / (preRaceTime / 2f);
            transform.position = Vector3.Lerp(startPos1, endPos1, t);
            transform.eulerAngles = Vector3.Lerp(startEul1, endEul1, t);
        }
        else if (currentTimer <= preRaceTime)
        {
            float t = (currentTimer - (preRaceTime / 2f)) / (preRaceTime / 2f);
            transform.position = Vector3.Lerp(startPos2, endPos2, t);
            transform.eulerAngles = Vector3.Lerp(startEul2, endEul2, t);
        }
        else if (currentTimer > preRaceTime)
        {
            DeactivateCamera();
        }
    }
}
