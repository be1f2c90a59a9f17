/*
 * Crashes the player on entering this trigger, but only while the player is also inside the linked
 * HotLapDamager's zone.
 */
using UnityEngine;

public class HotLapCrasher : MonoBehaviour
{
	public HotLapDamager damager;
	public HotLapCrashHandler hotLapManager;

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.CompareTag("Player"))
		{
			if (damager.playerInside)
			{
				hotLapManager.CrashVehicle();
			}
		}
	}

}
