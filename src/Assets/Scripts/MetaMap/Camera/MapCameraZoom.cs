/*
 * Zooms the map camera by changing its field of view from a two-point input distance. StartZoom
 * sets the speed and clears the baseline. ContinueZoom turns each change in distance into a
 * field-of-view change and copies it to childCam. EndZoom eases any overshoot back into range,
 * adjusts bounds and saves the final value.
 */
using UnityEngine;

public class MapCameraZoom {

	private bool _zoomActive;
	private float oldDistance;
	private float _speed = 0.01f;
	private float _bonusZoomDistance= 5f;

	private MetaMapCameraController metaMapCamRef;
	
	public MapCameraZoom(MetaMapCameraController mmcc)
	{
		metaMapCamRef = mmcc;
	}

	public bool ZoomActive{
		get { return _zoomActive; }
	}

	public void StartZoom(float zoomSpeed)
	{
		_zoomActive = true;
		_speed = zoomSpeed;
		oldDistance = 0.0f;
	}
	
	public void ContinueZoom(float inputDist)
	{
		float delta = inputDist - oldDistance;
		
		// The first call only records a baseline, so the FOV does not jump by the whole distance.
		if(oldDistance == 0f){
			oldDistance = inputDist;
			return;
		}
		if(inputDist==0f)
			return;
		
		// A growing distance lowers the FOV: from 200 to 250 at speed 0.1 the FOV drops by 5.
		var newFOV = metaMapCamRef.cam.fieldOfView - (delta * _speed);
		// The FOV may overshoot the allowed range by _bonusZoomDistance either way until EndZoom
		// pulls it back.
		metaMapCamRef.cam.fieldOfView = Mathf.Clamp(newFOV, metaMapCamRef.MinZoomFOV - _bonusZoomDistance, metaMapCamRef.MaxZoomFOV + _bonusZoomDistance);
		metaMapCamRef.childCam.fieldOfView = metaMapCamRef.cam.fieldOfView;

		oldDistance = inputDist;
	}
	
	public void EndZoom()
	{
		float camRealFOV = metaMapCamRef.cam.fieldOfView;
		float finalFOV = camRealFOV;
		bool needsMove = false;
		
		if(camRealFOV < metaMapCamRef.MinZoomFOV){
			finalFOV = metaMapCamRef.MinZoomFOV;
			needsMove = true;
		}else if(camRealFOV > metaMapCamRef.MaxZoomFOV){
			finalFOV = metaMapCamRef.MaxZoomFOV;
			needsMove = true;
		}
		
		if(needsMove){
			metaMapCamRef.MoveCameraToZoomLevel(finalFOV, 0.5f);
		}else{
			metaMapCamRef.childCam.fieldOfView = camRealFOV;
		}
		metaMapCamRef.AdjustBounds();
		_zoomActive = false;

		// The clamped target is saved, even while the move back is still running.
		StickPlayerPrefs.SetFloat("CameraZoomLevel", finalFOV);
		StickPlayerPrefs.Save(false, false);
	}
}
