/*
 * Marks the object the first time a player, player body, crash or smash collider touches it while
 * the race is racing or crashed, then destroys the object five seconds later.
 */
using System.Collections;
using UnityEngine;

public class PointsOnCollision : MonoBehaviour
{

	#region Public Members
	public int pointsVal = 10;
	#endregion
	/// <summary>
	/// Set once, so later collisions never start a second destroy timer.
	/// </summary>
	private bool donePointsThing;
	#region Collision Detection

	void OnCollisionEnter(Collision col)
	{
		if (!donePointsThing)
		{
			if (SprintGameplayManager.Instance.RaceStateManager.currentRaceState == RaceStates.Racing || SprintGameplayManager.Instance.RaceStateManager.currentRaceState == RaceStates.Crashed)
			{
				if (col.gameObject.CompareTag("Player") || col.gameObject.CompareTag("PlayerBody") || col.gameObject.CompareTag("CrashCollidersReflect") || col.gameObject.CompareTag("CrashCollidersLaunch") || col.gameObject.CompareTag("SmashColliders"))
				{
					GainPoints();
				}
			}
		}
	}

	public void GainPoints()
	{
		// With no gameplay manager instance, nothing is flagged and the object stays.
		if (SprintGameplayManager.Instance != null)
		{
			donePointsThing = true;
			StartCoroutine(DestroyAfterTime());
		}
	}

	IEnumerator DestroyAfterTime()
	{
		yield return new WaitForSeconds(5f);
		Destroy(gameObject);
	}
	#endregion

}
