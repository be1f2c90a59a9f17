/*
 * Shows vehicle damage by fading in a sprite and crashes the vehicle by releasing a crash object.
 * DamageVehicle takes a fraction: above 1 it crashes; otherwise the sprite's alpha is a quarter of
 * the fraction, so 0.8 gives 0.2.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotLapCrashHandler : MonoBehaviour
{
	public GameObject tempForcedCrashObj;
	public Image damageSpriteObj;

	private void Start()
	{
		tempForcedCrashObj.SetActive(false);
		damageSpriteObj.gameObject.SetActive(false);
	}

	public void DamageVehicle(float damageMag)
	{
		if (damageMag > 1)
		{
			CrashVehicle();
		}
		else
		{
			Color newC = damageSpriteObj.color;
			newC.a = damageMag * 0.25f;
			damageSpriteObj.color = newC;
			damageSpriteObj.gameObject.SetActive(true);
		}
	}

	public void CrashVehicle()
	{
		tempForcedCrashObj.SetActive(true);
		// Unparenting keeps the crash object apart from the vehicle it was attached to.
		tempForcedCrashObj.transform.SetParent(null);
	}
}
