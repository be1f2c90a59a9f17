/*
 * Plays back a recorded ghost car and an after-race replay vehicle. The ghost runs in FixedUpdate,
 * advancing its own clock by the fixed step and interpolating position and rotation between the
 * current and next recorded points. When the clock passes the next point, a binary search finds
 * the right segment, and each new segment sends its point's vehicle state to the ghost's
 * VehicleMovement. Reaching the last point sends that point's state; a Finished state stops the
 * ghost half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReplayReplayer : MonoBehaviour
{
	[SerializeField]
	private ReplayDataSaveLoad replaySaveLoad;

	[SerializeField]
	private ReplayRecorder rRecorder;

	[SerializeField]
	private VehicleMovement afterPlayReplayer;

	[SerializeField]
	public VehicleMovement ghostCarReplayer;
	[SerializeField]
	private GhostCarReplayer ghostReplayerScript;

	public GhostCarReplayer GhostReplayer
	{
		get { return ghostReplayerScript; }
	}

	public VehicleMovement GhostCarReplayer
	{
		get
		{
			return ghostCarReplayer;
		}
		set
		{
			ghostCarReplayer = value;
		}
	}

	private bool playGhostReplay = false;
	private float currentGhostTime = 0f;

	/// <summary>
	/// Points must be in ascending time order for the binary search to work.
	/// </summary>
	public SimpleReplayDataPoint[] ghostReplayDataPoints;

	private bool playAfterReplay = false;
	private int currentAfterIndex = 0;
	private int currentAfterFrame = 0;

	private SimpleReplayDataPoint currentDataPoint;
	private SimpleReplayDataPoint targetDataPoint;

	public List<SimpleReplayDataPoint> afterReplayDataPoints = new List<SimpleReplayDataPoint>();

	private bool doingCurrentRound = false;

	public int currentDataPointIndex = 0;

	public int nextDataiNT = 1;

	public void GetNextData()
	{
	}

	private void FixedUpdate()
	{
		if (playGhostReplay)
		{
			currentGhostTime += Time.fixedDeltaTime;

			// InverseLerp clamps to 0..1, so t reaches 1 once the clock passes the target point;
			// points at 1.00 and 1.20 with the clock at 1.10 give t = 0.5.
			float t = Mathf.InverseLerp(currentDataPoint.timePoint, targetDataPoint.timePoint, currentGhostTime);


			if (t >= 1)
			{
				// Past the last point's time, playback ends on the final point and that point's
				// state is sent once.
				if (currentGhostTime >= ghostReplayDataPoints[ghostReplayDataPoints.Length - 1].timePoint)
				{
					currentDataPoint = ghostReplayDataPoints[ghostReplayDataPoints.Length - 1];
					SendEventToGhostMover(currentDataPoint.changedVehicleState);
					playGhostReplay = false;
					return;
				}

				// A single fixed step can pass several points, so the segment is found by search
				// instead of stepping one index at a time.
				currentDataPointIndex = GetClosestDataPoint(currentGhostTime);
				UpdateDataPoint(currentDataPointIndex);
				t = Mathf.InverseLerp(currentDataPoint.timePoint, targetDataPoint.timePoint, currentGhostTime);
			}

			Vector3 posThisTime = Vector3.Lerp(currentDataPoint.pointPos, targetDataPoint.pointPos, t);
			if (ghostCarReplayer != null)
			{
				ghostCarReplayer.transform.position = posThisTime;
				ghostCarReplayer.transform.rotation = Quaternion.Lerp(currentDataPoint.pointRotation, targetDataPoint.pointRotation, t);
			}
		}
	}

	/// <summary>
	/// Searches the whole array, with right set one past the last index.
	/// </summary>
	private int GetClosestDataPoint(float target)
	{
		return GetClosestDataPoint(target, 0, ghostReplayDataPoints.Length / 2, ghostReplayDataPoints.Length);
	}
	/// <summary>
	/// Returns an exact match, or otherwise the last point at or below target. With times 0, 0.5,
	/// 1.0, 1.5 and target 1.2: mid 2 (1.0) is below, so left = 2; mid 3 (1.5) is above, so right =
	/// 3; mid 2 now equals left and 1.0 is not above 1.2, so the result is 2.
	/// </summary>
	private int GetClosestDataPoint(float target, int left, int mid, int right)
	{
		SimpleReplayDataPoint nextPoint = ghostReplayDataPoints[mid];
		if (mid == left || mid == right)
		{
			if (nextPoint.timePoint > target)
			{
				// Clamped to 0, so a target before the first point still gives a valid index.
				return Mathf.Max(mid - 1, 0);
			}

			return mid;
		}

		if (Mathf.Abs(nextPoint.timePoint - target) <= Mathf.Epsilon)
		{
			return mid;
		}

		if (nextPoint.timePoint < target)
		{
			left = mid;
		}
		else
		{
			right = mid;
		}

		return GetClosestDataPoint(target, left, (left + right) / 2, right);
	}

	private void UpdateDataPoint(int index)
	{
		currentDataPoint = ghostReplayDataPoints[index];
		// Reads index + 1, so the index must be below the last index and the array needs at least
		// two points.
		targetDataPoint = ghostReplayDataPoints[index + 1];
		SendEventToGhostMover(currentDataPoint.changedVehicleState);
	}

	public void SetupReplayVehicleStart()
	{
	}

	public void SetGhostReplayData(SimpleReplayDataPoint[] repData)
	{
		ghostReplayDataPoints = repData;
	}

	public void SetAfterReplayData(List<SimpleReplayDataPoint> repData)
	{
		afterReplayDataPoints = repData;
	}

	/// <summary>
	/// Does nothing while a ghost replay is already running.
	/// </summary>
	public void PlayGhostReplay()
	{
		if (!playGhostReplay)
		{
			ghostCarReplayer.gameObject.SetActive(true);
			GhostStartDelay();
		}
	}

	public void PlayAfterReplay()
	{
		// The recorder's own list is assigned, not a copy.
		SetAfterReplayData(rRecorder.allSimpleReplayPoints);

		if (ghostReplayerScript.ghostCarPlaying)
		{
			StopGhostReplay();
		}
		else
		{
			SprintGameplayManager.Instance.TrackManager.GarageMan.SetupGhostVehicle();
		}

		SetupReplayVehicleStart();
		afterPlayReplayer.gameObject.SetActive(true);
		StartCoroutine(AfterStartDelay());
		// Restarts the ghost from its first point alongside the after replay whenever ghost points
		// exist; the array must not be null here.
		if (ghostReplayDataPoints.Length > 0)
		{
			ghostReplayerScript.WatchReplayWithGhost();
			SetGhostReplayData(ghostReplayDataPoints);
			GhostStartDelay();
		}
	}

	public void StopGhostReplay()
	{
		playGhostReplay = false;
		currentGhostTime = 0;
	}

	private void StopAfterReplay()
	{
		playAfterReplay = false;
		currentAfterIndex = 0;
		currentAfterFrame = 0;
		afterPlayReplayer.gameObject.SetActive(false);
	}

	private void SendEventToGhostMover(VehicleState vState)
	{
		switch (vState)
		{
			case VehicleState.Accelerating:
				ghostCarReplayer.DoAcceleration();
				break;

			case VehicleState.Decelerating:
				ghostCarReplayer.DoDeceleration(true, false);
				break;

			case VehicleState.Turning_Left:
				ghostCarReplayer.DoLeftTurn();
				break;

			case VehicleState.Turning_Right:
				ghostCarReplayer.DoRightTurn();
				break;

			case VehicleState.Straight_Forward:
				ghostCarReplayer.DoStraightening();
				break;

			case VehicleState.Jumping:
				break;

			case VehicleState.Landed:
				break;

			case VehicleState.Finished:
				// In PVP mode, the ghost reaching its finish also completes the race.
				if (SprintGameplayManager.Instance.isPVPMode)
				{
					SprintGameplayManager.Instance.RaceStateManager.InRaceComplete();
				}
				StartCoroutine(StopGhostAfterTime());
				break;
		}
	}
	public void BeginRacing_Reset()
	{
		// Kick off the after replay vehicle, the ghost replay will automatically restart;
		if (playAfterReplay)
		{
			currentAfterFrame++;

			// Places the after vehicle at the second recorded point, so the list needs at least
			// two points.
			currentAfterIndex = 1;

			afterPlayReplayer.transform.position = afterReplayDataPoints[currentAfterIndex].pointPos;
			SendEventToAfterMover(afterReplayDataPoints[currentAfterIndex].changedVehicleState);
		}
	}

	private void SendEventToAfterMover(VehicleState vState)
	{
	}

	/// <summary>
	/// Starts at once unless doingCurrentRound is set: it resets the ghost clock and loads the
	/// segment from point 0 to point 1, which also sends point 0's state.
	/// </summary>
	private void GhostStartDelay()
	{
		if (!doingCurrentRound)
		{
			ghostCarReplayer.BeginRacing();
			currentGhostTime = 0;
			playGhostReplay = true;
			UpdateDataPoint(0);
		}
	}

	/// <summary>
	/// Waits one frame before sending the first after-replay state and setting playAfterReplay, so
	/// BeginRacing_Reset does nothing until then.
	/// </summary>
	private IEnumerator AfterStartDelay()
	{
		yield return null;
		SendEventToAfterMover(rRecorder.allSimpleReplayPoints[currentAfterIndex].changedVehicleState);
		currentAfterFrame++;
		playAfterReplay = true;
	}

	private IEnumerator StopGhostAfterTime()
	{
		// Gravity is switched on for the ghost body, and StopVehicle follows after 0.5 seconds.
		ghostCarReplayer.vehicleRB.useGravity = true;
		yield return new WaitForSeconds(0.5f);

		ghostCarReplayer.StopVehicle();
	}
}
