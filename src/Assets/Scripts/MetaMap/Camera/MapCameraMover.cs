/*
 * Animates the map camera's position, Euler rotation and field of view from their current values
 * to target values over a set time, using a quadratic ease-in-out. StartCameraMoveTo records the
 * start and goal values, or snaps straight to the goal when the time is not positive. Each later
 * call to UpdateCameraMove advances a shared timer and interpolates all three values with the same
 * progress fraction. EndCameraMove writes the exact targets, has the controller adjust its bounds
 * and clears the controller's activeCameraMover.
 */
using UnityEngine;

public class MapCameraMover {
	
	private float transitionTime = 0.5f;
	private Vector3 moveFromPos;
	private Vector3 moveToPos;
	private Vector3 moveFromEul;
	private Vector3 moveToEul;
	private float moveFromFOV;
	private float moveToFOV;
	private float moveTimer;
	private Camera cameraRef;
	private Transform transformRef;
	private MetaMapCameraController metaCamRef;
	
	public MapCameraMover(MetaMapCameraController metaCam)
	{
		metaCamRef = metaCam;
		cameraRef = metaCam.cam;
		transformRef = metaCam.transform;
	}
	
	public void StartCameraMoveTo(Vector3 toLoc, Vector3 toEul, float toFOV, float moveTime)
	{
		// Stops every coroutine running on the controller before this move takes over the camera.
		metaCamRef.StopAllCoroutines ();
		if((moveTime > 0.0f)){
			moveFromPos = transformRef.position;
			moveFromEul = transformRef.eulerAngles;
			moveFromFOV = cameraRef.fieldOfView;
			moveToPos = toLoc;
			moveToEul = toEul;
			moveToFOV = toFOV;
			transitionTime = moveTime;
		}else{
			moveToPos = toLoc;
			moveToEul = toEul;
			moveToFOV = toFOV;
			EndCameraMove();
		}
	}
	
	public void UpdateCameraMove()
	{
		moveTimer += Time.deltaTime;

		// Off-screen indicators are refreshed every frame of the move while any are active.
		if (MetaMapManager.Instance.mapUIMan.mainMenuPanel.offScreenIndicators.ActiveIndicators.Count > 0)
			MetaMapManager.Instance.mapUIMan.mainMenuPanel.offScreenIndicators.DoShowIndies();
		
		transformRef.position = EaseInOutQuadVector3(moveTimer, moveFromPos, moveToPos, transitionTime);
		transformRef.eulerAngles = EaseInOutQuadVector3(moveTimer, moveFromEul, moveToEul, transitionTime);
		cameraRef.fieldOfView = EaseInOutQuad(moveFromFOV, moveToFOV, moveTimer / transitionTime);
		
		// The timer can pass transitionTime on the last frame, and the ease curve only lands on
		// the goal at progress exactly 1, so the exact targets are written here.
		if((moveTimer >= transitionTime)){
			EndCameraMove();
		}
	}
	
	public void EndCameraMove()
	{
	    transformRef.position = moveToPos;
	    transformRef.eulerAngles = moveToEul;
	    cameraRef.fieldOfView = moveToFOV;
        metaCamRef.AdjustBounds();
		metaCamRef.activeCameraMover = null;
	}
	
	/// <summary>
	/// Eases each axis separately with the same progress fraction, currentTime / duration.
	/// </summary>
	private Vector3 EaseInOutQuadVector3(float currentTime, Vector3 startPos, Vector3 goalPos, float duration)
	{
		Vector3 resultVect = Vector3.zero;
		
		resultVect.x = EaseInOutQuad(startPos.x, goalPos.x, currentTime / duration);
		resultVect.y = EaseInOutQuad(startPos.y, goalPos.y, currentTime / duration);
		resultVect.z = EaseInOutQuad(startPos.z, goalPos.z, currentTime / duration);
		
		return resultVect;
	}   
	
	/// <summary>
	/// value is progress from 0 to 1, doubled so the first half accelerates quadratically and the
	/// second half decelerates. Example: from 0 to 10, 0.25 gives 1.25 and 0.75 gives 8.75.
	/// </summary>
	public float EaseInOutQuad(float start, float end, float value)
	{
        value /= .5f;
	  	end -= start;
	  	if (value < 1)
			return end * 0.5f * value * value + start;
	  	value--;
	  	return -end * .5f * (value * (value - 2) - 1) + start;
	}
}
