/*
 * Holds per-surface tables of gear speeds, turning angles, acceleration times and deceleration
 * times. UpdateMovementScheme copies the first table whose surface matches onto the
 * VehicleMovement. A surface with no matching table leaves the mover's current tables unchanged.
 * The arrays are assigned by reference, so the mover and this component share them.
 */
using UnityEngine;
using System;

[Serializable]
public class MovementDetailsForSurface
{
	public TrackSurfaceTypes thisSurfType;

	public float[] orderedGearSpeeds;
	public float[] orderedTurningAngles;
	public float[] orderedAccelTimes;
	public float[] orderedDecelTimes;
}

public class VehicleMovementSchemes : MonoBehaviour
{
	public VehicleMovement vMover;

	[Space]
	public MovementDetailsForSurface[] allMovementSurfaces;

	public bool doAutoAccelerate;
	public float autoAccelerateAccelTime;

	public float accelTime;
	public float decelTime;
	public float turningAngle;

	[Space]
	public bool doDecelerateInTurn = true;

	[Space]
	public int maxGearsAvailable = 6;

	public void UpdateMovementScheme(TrackSurfaceTypes surf)
	{
		MovementDetailsForSurface desiredMovement = null;

		for (int i = 0; i < allMovementSurfaces.Length; i++)
		{
			if (allMovementSurfaces[i].thisSurfType == surf)
			{
				desiredMovement = allMovementSurfaces[i];
				break;
			}
		}

		if (desiredMovement == null)
		{
			return;
		}

		vMover.orderedGearSpeeds = desiredMovement.orderedGearSpeeds;
		vMover.orderedTurningAngles = desiredMovement.orderedTurningAngles;
		vMover.orderedAccelTimes = desiredMovement.orderedAccelTimes;
		vMover.orderedDecelTimes = desiredMovement.orderedDecelTimes;
	}
}
