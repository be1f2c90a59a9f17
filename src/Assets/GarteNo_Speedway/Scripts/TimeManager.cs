using System.Collections;
using UnityEngine;

/// <summary>
/// The race's time scale: the slow motion of a crash and the return to normal speed.
/// </summary>
public class TimeManager : MonoBehaviour
{
    [Tooltip("Time scale during the slow motion of a crash")]
    public float crashSlowMoScale = 0.25f;
    [Tooltip("Real time the crash slow motion lasts before it eases back")]
    public float crashSlowMoTime = 1f;
    [Tooltip("Real time taken to ease back to normal speed")]
    public float backToNormalTime = 0.5f;

    [Tooltip("Physics step at normal speed")]
    public float normalFixedDeltaTime = 0.02f;

    public void ResetTimeScale()
    {
        StopAllCoroutines();
        SetTimeScale(1f);
    }

    /// <summary>The crash plays in slow motion, then eases back to normal speed.</summary>
    public void PrepCrashSlowMo()
    {
        StopAllCoroutines();
        SetTimeScale(crashSlowMoScale);
        StartCoroutine(SlowMoThenNormal());
    }

    IEnumerator SlowMoThenNormal()
    {
        yield return new WaitForSecondsRealtime(crashSlowMoTime);
        yield return BackToNormal();
    }

    public void AnimateBackToNormal()
    {
        StopAllCoroutines();
        StartCoroutine(BackToNormal());
    }

    IEnumerator BackToNormal()
    {
        float start = Time.timeScale;
        float timer = 0f;
        while (timer < backToNormalTime)
        {
            timer += Time.unscaledDeltaTime;
            SetTimeScale(Mathf.Lerp(start, 1f, timer / backToNormalTime));
            yield return null;
        }
        SetTimeScale(1f);
    }

    void SetTimeScale(float scale)
    {
        Time.timeScale = scale;
        Time.fixedDeltaTime = normalFixedDeltaTime * scale;
    }
}
