/*
 * Tracks whether the player is inside this trigger. On every frame that it is, it passes
 * accumulated time divided by timeToDestruction to DamageVehicle, which crashes once the ratio
 * exceeds 1.
 */
using UnityEngine;

public class HotLapDamager : MonoBehaviour
{
	public HotLapCrashHandler hotLapManager;
	public bool playerInside = false;

	/// <summary>
	/// Exit does not reset this, so time adds up across entries; 1.5 s earlier plus 0.6 s now gives
	/// 2.1 / 2.0 and a crash.
	/// </summary>
	private float stayTime = 0f;

	public float timeToDestruction = 2.0f;

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.CompareTag("Player"))
		{
			playerInside = true;
		}
	}

	private void Update()
	{
		if (playerInside)
		{
			stayTime += Time.deltaTime;
			hotLapManager.DamageVehicle(stayTime / timeToDestruction);
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (col.gameObject.CompareTag("Player"))
		{
			playerInside = false;
		}
	}

}
