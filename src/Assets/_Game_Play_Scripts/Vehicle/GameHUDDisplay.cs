using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race HUD: the race time, the gear, the speed, the player's place against the ghosts and the rolling start
/// banner.
/// </summary>
public class GameHUDDisplay : MonoBehaviour
{
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI gearText;
    public TextMeshProUGUI speedText;
    [Tooltip("Fills with the speed, from the first gear's speed to the top gear's")]
    public Image speedFillImage;
    public TextMeshProUGUI racePositionText;
    public GameObject rollingStartObj;

    [Header("Vehicle HUDs")]
    public GameObject sprintCarHUDObj;
    public GameObject sprintRacerHUDObj;
    public GameObject sprintTruckHUDObj;

    [Tooltip("Shown speed for one unit of the vehicle's speed")]
    public float speedDisplayMultiplier = 3.6f;

    public void ResetHUD()
    {
        UpdateTime(0f);
        gearText.text = "-";
        speedText.text = "0";
        speedFillImage.fillAmount = 0f;
        racePositionText.text = "";
        rollingStartObj.SetActive(false);
    }

    public void UpdateTime(float time)
    {
        timeText.text = SpeedwayTime.FloatToTimeString(time);
    }

    public void UpdateGear(int gear)
    {
        gearText.text = gear.ToString();
    }

    public void UpdateSpeed(float minSpeed, float maxSpeed, float currentSpeed)
    {
        speedText.text = Mathf.RoundToInt(currentSpeed * speedDisplayMultiplier).ToString();
        speedFillImage.fillAmount = Mathf.InverseLerp(minSpeed, maxSpeed, currentSpeed);
    }

    public void DoRollingStartHUD()
    {
        rollingStartObj.SetActive(true);
    }

    public void EndRollingStartHUD()
    {
        rollingStartObj.SetActive(false);
    }

    /// <summary>A ghost moved: the player's place in the race is shown again.</summary>
    public void UpdateGhostPosition()
    {
        if (!SprintGameplayManager.Instance.TrackManager.VehicleMovement.canMove)
            return;

        int place = SprintGameplayManager.Instance.TrackManager.GetPlayerRacePosition();
        racePositionText.text = place + (place == 1 ? "st" : place == 2 ? "nd" : place == 3 ? "rd" : "th");
    }

    public void SelectVehicleHUD(VehicleType vehicleType)
    {
        sprintCarHUDObj.SetActive(vehicleType == VehicleType.Sprint_Car || vehicleType == VehicleType.RC_Car);
        sprintRacerHUDObj.SetActive(vehicleType == VehicleType.Sprint_Racer);
        sprintTruckHUDObj.SetActive(vehicleType == VehicleType.Sprint_Truck);
    }
}
