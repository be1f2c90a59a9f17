/*
 * Drags the map camera across the ground plane by following screen input. Calls must come in
 * order: StartPan, then ContinuePan, then EndPan. StartPan records the starting input and camera
 * position. It also unprojects two screen corners to get scale factors from viewport fractions to
 * world distance. ContinuePan moves the camera toward the latest input by at most distPerFrame
 * screen units per call. EndPan applies the remaining delta and removes the controller's mode
 * offset. It then clamps x and z and passes the result to MoveToVectorLocation with an ease time,
 * and clears panActive.
 */
using UnityEngine;

[System.Serializable]
public class MapCameraPan {
	private bool panActive;
	private Vector3 startInputPos;
	private Vector3 lastStableInputPos;
	private Vector3 startCamPos;
	private Vector3 goalInputPos;
	private float panXSpeed;
	private float panYSpeed;
	private MetaMapCameraController metaMapCamRef;
	/// <summary>
	/// The farthest, in screen units, the tracked input point may advance in one ContinuePan call.
	/// </summary>
	private float distPerFrame = 100.0f;

	public MapCameraPan(MetaMapCameraController mmcc)
	{
		metaMapCamRef = mmcc;
	}

	public bool PanActive{
		get { return panActive; }
	}

	public void StartPan(Vector3 firstInputPos, float zDepth)
	{
		panActive = true;
		startInputPos = firstInputPos;
		lastStableInputPos = startInputPos;
		startCamPos = metaMapCamRef.transform.position;
		Vector3 screenCorner = metaMapCamRef.cam.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, zDepth));
		Vector3 oppositeScreenCorner = metaMapCamRef.cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, zDepth * 2.0f));
		panXSpeed = oppositeScreenCorner.x - screenCorner.x;
		// panXSpeed is the world x span between the two unprojected corners. panYSpeed adds their
		// z span, the sum of their y values and one. Both multiply viewport deltas into world
		// movement.
		panYSpeed = oppositeScreenCorner.z - screenCorner.z + (oppositeScreenCorner.y + screenCorner.y) + 1.0f;
	}
	
	public void ContinuePan(Vector3 currentInputPos)
	{
		goalInputPos = currentInputPos;

		// Input within distPerFrame is taken as is. Farther input is stepped toward by exactly
		// distPerFrame: from (0,0) toward (300,400), a distance of 500, the step lands at (60,80).
		Vector3 position = LerpByDistance(lastStableInputPos, goalInputPos, distPerFrame);
		if(Vector3.Distance(lastStableInputPos, goalInputPos) <= distPerFrame)//if we have passed the distance we just set it anyway
			position = goalInputPos;

		// Last minus new makes the camera move opposite to the drag, so the map follows the input.
		// The pixel step becomes viewport fractions.
		Vector3 distance = metaMapCamRef.cam.ScreenToViewportPoint(lastStableInputPos - position);
		Vector3 move = new Vector3(distance.x * panXSpeed, 0.0f, distance.y * panYSpeed);
		
		// The world-space move keeps y at zero, so camera height and rotation do not bend the pan.
		metaMapCamRef.transform.Translate(move, Space.World);
		
		lastStableInputPos = position;
	}

	//our x is the distance between A and B which will give us a new position relative to A
	//this way each frame we will move distance per frame towards B
	private Vector3 LerpByDistance(Vector3 A, Vector3 B, float x) {
		Vector3 P = x * Vector3.Normalize(B - A) + A;
		return P;
	}
	
	public void EndPan(Vector3 endInputPos, Vector3 minClampPos, Vector3 maxClampPos) {
		goalInputPos = endInputPos;
		Vector3 distance = metaMapCamRef.cam.ScreenToViewportPoint(lastStableInputPos - goalInputPos);
		Vector3 position = metaMapCamRef.transform.position + new Vector3(distance.x * panXSpeed, 0.0f, distance.y * panYSpeed);
		// The offset of the current mode, edit or normal, is removed before clamping and handing
		// off.
		if(metaMapCamRef.inEditMode)
			position -= metaMapCamRef.editModeOffset;
		else
			position -= metaMapCamRef.startOffset ;
		
		// Time is 0 if the input did not move since the last step and 0.25 if a leftover step
		// remains. It is 0.5 if either axis was clamped, such as x past maxClampPos.x being set to
		// it.
		float time = 0.0f;
		if(lastStableInputPos != goalInputPos)//we moved slightly to stop
			time = 0.25f;

		if(position.x < minClampPos.x){
			position.x = minClampPos.x;
			time = 0.5f;
		}else if(position.x > maxClampPos.x){
			position.x = maxClampPos.x;
			time = 0.5f;
		}
		
		if(position.z < minClampPos.z){
			position.z = minClampPos.z;
			time = 0.5f;
		}else if(position.z > maxClampPos.z){
			position.z = maxClampPos.z;
			time = 0.5f;
		}
		
		metaMapCamRef.MoveToVectorLocation(position.x, position.z, time);
		panActive = false;
	}
	
}
