using System.Collections;
using UnityEngine;

/// <summary>
/// The game's audio: the background music, the sound effects, and the engine and race sounds of the player's vehicle.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SoundManager>();
            }
            return _instance;
        }
    }

    [Header("Playing")]
    public BGMusic currentMusic;
    public bool musicPlaying;
    public SoundFX lastSFX;
    public bool isPaused;

    [Header("Race")]
    public CarSFX currentEngineSFX;
    public VehicleType engineVehicle;
    public bool enginePlaying;
    public float crashTime;

    private void Awake()
    {
        _instance = this;
    }

    public void Initialize()
    {
        _instance = this;
        isPaused = false;
        PlayBgMusic(BGMusic.MenuLoop);
    }

    public void PlayBgMusic(BGMusic music)
    {
        currentMusic = music;
        musicPlaying = true;
    }

    public void PlaySFX(SoundFX sfx, float delay = 0f)
    {
        if (delay > 0f)
        {
            StartCoroutine(PlaySFXDelayed(sfx, delay));
        }
        else
        {
            lastSFX = sfx;
        }
    }

    IEnumerator PlaySFXDelayed(SoundFX sfx, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        lastSFX = sfx;
    }

    public void PlayEngineSound(CarSFX engineSFX, VehicleType vehicle, bool playNow)
    {
        currentEngineSFX = engineSFX;
        engineVehicle = vehicle;
        enginePlaying = playNow && engineSFX != CarSFX.None;
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void UnPause()
    {
        isPaused = false;
    }

    public void CrashTime()
    {
        enginePlaying = false;
        crashTime = Time.time;
    }

    public void VictoryTime()
    {
        enginePlaying = false;
        PlaySFX(SoundFX.FireWorks);
    }

    public void Defeated()
    {
        enginePlaying = false;
        PlaySFX(SoundFX.Defeated);
    }

    public void ReturnToMap()
    {
        enginePlaying = false;
        PlayBgMusic(BGMusic.MenuLoop);
    }
}
