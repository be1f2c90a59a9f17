/*
 * Records the player's vehicle as a list of timestamped position and rotation points, one per
 * reported state change and at most one per frame. The first NewSimpleDataPoint call starts
 * recording. A race-completed or crash event ends it with a Finished point, and later calls are
 * ignored until SetStartPos re-arms the recorder. Update raises newTime each frame, so a second
 * call in the same frame adds no point.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReplayRecorder : MonoBehaviour
{
    public GameObject playerObject;

	public List<SimpleReplayDataPoint> allSimpleReplayPoints = new List<SimpleReplayDataPoint>();
	
	private bool doRecording = false;

	private float timeRecordStart;

	private int currentFrame;

	public bool wasLeftStart = false;
	public bool wasRightStart = false;

	private bool recordingComplete = false;

	private bool newTime = true;


	private void OnEnable()
	{
		RaceStateManager.raceCompleted += EndRecording;
		RaceStateManager.raceCrashComplete += EndRecording;
	}

	private void OnDisable()
	{
		RaceStateManager.raceCompleted -= EndRecording;
		RaceStateManager.raceCrashComplete -= EndRecording;
	}

	private void Update()
	{
		newTime = true;

		if (doRecording)
		{
			currentFrame++;
		}
	}

	/// <summary>
	/// The position and rotation arguments are not used; the call only clears the points and
	/// re-arms recording.
	/// </summary>
	public void SetStartPos(Vector3 pos, Vector3 rot)
	{
		allSimpleReplayPoints.Clear();
		doRecording = false;
		recordingComplete = false;
	}

	private void StartRecording()
	{
		doRecording = true;
		timeRecordStart = Time.time;
		allSimpleReplayPoints.Clear();
	}

	private void EndRecording()
	{
		if (doRecording == true)
		{
			NewSimpleDataPoint(VehicleState.Finished);
			doRecording = false;
			recordingComplete = true;
		}
	}


	public void NewSimpleDataPoint(VehicleState vState)
	{
		// If you are not recording, start
		if (!doRecording)
		{
			if (recordingComplete)
			{
				return;
			}

			StartRecording();
		}

		// For a second call in the same frame no point is added; a Finished state only overwrites
		// the last point's time, in place, with the score time.
		if (newTime == false)
		{
			SimpleReplayDataPoint datapoint = allSimpleReplayPoints[allSimpleReplayPoints.Count - 1];

			if (vState == VehicleState.Finished)
			{
				datapoint.timePoint = SprintGameplayManager.Instance.ScoreMan.CurrentTime;
			}

			return;
		}

		SimpleReplayDataPoint nextPoint = new SimpleReplayDataPoint();

		if (vState == VehicleState.Finished)
		{
			nextPoint.timePoint = SprintGameplayManager.Instance.ScoreMan.CurrentTime;
			nextPoint.timePoint = Mathf.Round(nextPoint.timePoint * 100f) / 100f;
		}
		else
		{
			// Other states store seconds since StartRecording, while Finished stores the score
			// manager's race time.
			nextPoint.timePoint = Time.time - timeRecordStart;
		}
		nextPoint.changedVehicleState = vState;
		nextPoint.pointPos = playerObject.transform.position;
		nextPoint.pointRotation = playerObject.transform.rotation;

		allSimpleReplayPoints.Add(nextPoint);

		newTime = false;
	}
}
