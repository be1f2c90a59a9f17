using UnityEngine;

/// <summary>
/// A vehicle's particle effects: the dust that follows it, drift smoke, landing dust, afterburner flames, and the
/// driver shown beside the vehicle before the race.
/// </summary>
public class FollowAndDriftPFXController : MonoBehaviour
{
    [System.NonSerialized]
    public VehicleArrangement vehicleArrangement;

    public ParticleSystem followPFX;
    public ParticleSystem driftPFX;
    public ParticleSystem landingPFX;
    public ParticleSystem rollingStartPFX;
    public ParticleSystem afterburnerPFX;
    [Tooltip("The afterburner only flames at this gear or above")]
    public int minAfterburnerGear = 4;
    [Tooltip("The driver standing by the vehicle before the race")]
    public GameObject preRaceDriverObj;

    public void ShowDriverPreRace()
    {
        preRaceDriverObj.SetActive(true);
    }

    public void HideDriverPreRace()
    {
        preRaceDriverObj.SetActive(false);
    }

    public void DoRollingStartPFX()
    {
        if (!rollingStartPFX.isPlaying)
            rollingStartPFX.Play();
    }

    public void PlayFollowPFX()
    {
        followPFX.Play();
    }

    public void StopFollowPFX()
    {
        followPFX.Stop();
    }

    public void PlayDriftPFX()
    {
        driftPFX.Play();
    }

    public void StopDriftPFX()
    {
        driftPFX.Stop();
    }

    public void PlayLandingPfx()
    {
        landingPFX.Play();
    }

    public void PlayAfterburnerPFX(int gearLevel)
    {
        if (gearLevel >= minAfterburnerGear)
            afterburnerPFX.Play();
    }

    public void StopAfterburnerPFX()
    {
        afterburnerPFX.Stop();
    }

    public void StopAllVehiclePFX()
    {
        followPFX.Stop();
        driftPFX.Stop();
        landingPFX.Stop();
        rollingStartPFX.Stop();
        afterburnerPFX.Stop();
    }
}
