/*
 * Counts a token label up one step at a time from a start to an end value while a shake animation
 * plays, and stops the shake when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using MoreMountains.NiceVibrations;

public class TokenTickUpAnimation : MonoBehaviour
{
    public SprintUIAnimationScript tokenShakeAni;
	
    public TextMeshProUGUI tokenValText;

    public float tokenTickTime = 1.0f;
	
    public void AnimateTokenTickUp(float startVal, float endVal)
    {
	    tokenShakeAni.BeginAnimation();
	    StartCoroutine(TokenAnimation(startVal, endVal));
    }
	
    private IEnumerator TokenAnimation(float startVal, float endVal)
    {
	    yield return new WaitForSecondsRealtime(0.25f);
	    
	    // Spreads tokenTickTime over the steps with a 0.01 s floor: with tokenTickTime 1, 10 to 60
	    // waits 0.02 s per step, while 0 to 500 waits 0.01 s and takes about 5 s.
	    float timeDelayPerToken = tokenTickTime / (endVal - startVal);
	    timeDelayPerToken = Mathf.Clamp(timeDelayPerToken, 0.01f, tokenTickTime);

	    float currentVal = startVal;
		
	    while (currentVal < endVal)
	    {
		    currentVal += 1;

		    tokenValText.text = currentVal.ToString();

		    yield return new WaitForSecondsRealtime(timeDelayPerToken);
	    }
		
	    tokenShakeAni.StopAnimation();
    }
}
