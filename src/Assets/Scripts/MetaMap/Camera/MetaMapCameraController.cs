/*
 * Drives the meta map camera by reading mouse input in the editor or touch input on mobile each
 * frame and routing it to pan, zoom and double-tap handlers. Those handlers delegate to
 * MapCameraPan, MapCameraZoom and a MapCameraMover tween. SetupMetaCamera must run before input is
 * handled, since it creates the pan and zoom helpers the handlers dereference. AdjustBounds builds
 * a clamp box from the open sectors, widened or shrunk by zoom-dependent offsets, and every pan
 * end is clamped to it. Switching between map and edit views moves the camera by the stored
 * offsets, swaps angles and depth, and toggles the child camera and grid outline.
 */
using System.Collections; 
using UnityEngine;
using UnityEngine.EventSystems;

public class MetaMapCameraController : MonoBehaviour
{
	#region Variables

	[Header("Camera Settings")]
	public Camera cam;

	public Camera childCam;

	private bool canControl;
	/// <summary>
	/// Despite the name, input runs only while this is true; DisableCameraMover_HardMode_SetActive
	/// sets it together with canControl and canScroll.
	/// </summary>
	private bool control_HardDisable;


	public float MinZoomFOV { get { return _minZoomFOV; } }
	public float MaxZoomFOV { get { return _maxZoomFOV; } }


	/// <summary>
	/// When false, CheckInput ignores input until the left mouse button is released or no touches
	/// remain, then sets it back to true.
	/// </summary>
	private bool canScroll;

	private bool firstTap;
	/// <summary>
	/// Accumulates only while firstTap is true and is compared against 0.25 s for a double tap.
	/// </summary>
	private float timeSinceFirstTap;
	/// <summary>
	/// Also holds the press position for right-drag zoom in the editor.
	/// </summary>
	private Vector3 firstTapPos;

	[SerializeField] private Transform _editModeOutlineTransform;

	private Plane _editModePlane;
	private Ray _editRay;

	[SerializeField] private float _editorZoomSpeed;
	[SerializeField] private float _mobileZoomSpeed;

	[SerializeField] private float _minZoomFOV;
	[SerializeField] private float _maxZoomFOV;

	private float lastFOV;

	public float _zDepth_view = 15;
	public float _zDepth_edit = 12;

	/// <summary>
	/// Distance from the camera used by StartPan and ScreenToWorldPoint; it is switched between
	/// _zDepth_view and _zDepth_edit on mode change.
	/// </summary>
	private float _zDepth;


	private Vector3 minClampPos;
	private Vector3 maxClampPos;


	public MapCameraMover activeCameraMover;

	[SerializeField] private Vector3 standardViewEulerAngles;
	[SerializeField] private Vector3 editViewEulerAngles;
	[SerializeField] public Vector3 startOffset;
	[SerializeField] public Vector3 editModeOffset;


	public bool inEditMode;

	// Bounds Offsets
	private Vector2 minOffsetFromCoords_ZoomIn = new Vector2(0.0f, -3.0f),
					maxOffsetFromCoords_ZoomIn = new Vector2(2.0f, 0.25f),
					minOffsetFromCoords_ZoomOut = new Vector2(-4.0f, -8.0f),
					maxOffsetFromCoords_ZoomOut = new Vector2(-2.0f, -6.0f);

	private float cityFOV = 25.0f;

	private MapCameraPan cameraPan;
	private MapCameraZoom
	cameraZoom;


	#endregion

	#region Logic (Setup, Update)

	public void SetupMetaCamera()
	{
		cameraPan = new MapCameraPan(this);
		cameraZoom = new MapCameraZoom(this);

		_zDepth = _zDepth_view;


		// A horizontal plane at y 0.1 that UpdateEditModeGrid intersects with the camera's forward
		// ray.
		_editModePlane = new Plane(Vector3.up, new Vector3(0f, 0.1f, 0f));
		_editRay = new Ray();

		childCam.gameObject.SetActive(false);
		_editModeOutlineTransform.gameObject.SetActive(false);


		// The saved zoom is restored before AdjustBounds, because the bounds depend on the current
		// field of view.
		cam.fieldOfView = StickPlayerPrefs.GetFloat("CameraZoomLevel", _minZoomFOV);

		AdjustBounds();
	}

	private bool hasPannedSomeDistance;

	private bool doingDoubleTapAction;
	public void AdjustBounds()
	{
		minClampPos = Vector3.zero;
		maxClampPos = Vector3.zero;

		// -99 marks an edge as unset; if no sector is open, all four stay -99.
		float minX = -99f, maxX = -99f;
		float minZ = -99f, maxZ = -99f;

		for (int i = 0; i < StickJsonData.Sectors.DataCount; i++)
		{
			SectorHolder sector = MetaMapManager.Instance.sectorHandler.GetSectorHolderIndex(i);

			if(sector.SectorOpen)
			{
				// Min X
				if(minX == -99f || minX > sector.minX)
				{
					minX = sector.minX;
				}

				// Max X
				if(maxX == -99f || maxX < sector.maxX)
				{
					maxX = sector.maxX;
				}

				// Min Z
				if(minZ == -99f || minZ > sector.minZ)
				{
					minZ = sector.minZ;
				}

				// Max Z
				if(maxZ == -99f || maxZ < sector.maxZ)
				{
					maxZ = sector.maxZ;
				}
			}
		}

		float thisFOV = cam.fieldOfView;
		// Example: with min 20, max 60 and FOV 40, zoomPercent is 0.5. The min X offset lerps from
		// 0 to -4, giving -2, so minClampPos.x is minX + 2. Mathf.Lerp clamps to 0..1, so a FOV
		// outside the range uses the end offsets.
		float zoomPercent = (thisFOV - _minZoomFOV) / (_maxZoomFOV - _minZoomFOV); // Normalize the FOV/Zoom levels so we can use this to lerp

		float wantedMinXOffset = Mathf.Lerp(minOffsetFromCoords_ZoomIn.x, minOffsetFromCoords_ZoomOut.x, zoomPercent);
		float wantedMaxXOffset = Mathf.Lerp(maxOffsetFromCoords_ZoomIn.x, maxOffsetFromCoords_ZoomOut.x, zoomPercent);


		float wantedMinZOffset = Mathf.Lerp(minOffsetFromCoords_ZoomIn.y, minOffsetFromCoords_ZoomOut.y, zoomPercent);
		float wantedMaxZOffset = Mathf.Lerp(maxOffsetFromCoords_ZoomIn.y, maxOffsetFromCoords_ZoomOut.y, zoomPercent);

		// Min offsets are subtracted and max offsets added. Negative values shrink the box: fully
		// zoomed out, x spans minX+4 to maxX-2 and z spans minZ+8 to maxZ-6.
		minClampPos.x = minX - wantedMinXOffset;
		minClampPos.z = minZ - wantedMinZOffset;
		maxClampPos.x = maxX + wantedMaxXOffset;

		maxClampPos.z = maxZ + wantedMaxZOffset;



	}

	private void Update()
	{
		// A running tween advances before new input is read.
		if(activeCameraMover != null)
			activeCameraMover.UpdateCameraMove();

		if (inEditMode)
		{
			UpdateEditModeGrid();
		}

		CheckInput();

		// The child camera copies the main field of view every frame, so its view matches the
		// current zoom.
		childCam.fieldOfView = cam.fieldOfView;
	}

	#endregion


	#region Input

	private void CheckInput()
	{
		if (canControl == true && control_HardDisable == true)
		{
			if (canScroll == true)
			{
				if (firstTap == true)
				{
					timeSinceFirstTap += Time.deltaTime;
				}

				// The editor takes precedence; on a platform that is neither editor nor mobile, no
				// input is handled.
				if (Application.isEditor == true)
				{
					UpdateEditorControls();
				}
				else if (Application.isMobilePlatform == true)
				{
					UpdateMobileControls();
				}
			}
			else
			{
				if (Application.isEditor == true)
				{
					if (Input.GetMouseButtonUp(0))
					{
						canScroll = true;
					}
				}
				else if (Application.isMobilePlatform == true)
				{
					if (Input.touchCount <= 0)
					{
						canScroll = true;
					}
				}
			}
		}
	}


	private void UpdateEditorControls()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Input1Down(Input.mousePosition);
		}
		if (Input.GetMouseButton(0))
		{
			Drag1Input(Input.mousePosition);
		}
		if (Input.GetMouseButtonUp(0))
		{
			Input1Up(Input.mousePosition);
		}

		// Editor Secondary Input (right mouse zooming)
		if (Input.GetMouseButtonDown(1))
		{
			Input2Down(Input.mousePosition, _editorZoomSpeed);
		}
		if (Input.GetMouseButton(1))
		{
			// Zoom amount is the vertical distance from the right-button press to the current
			// mouse position.
			Input2Continue(firstTapPos.y, Input.mousePosition.y);
		}
		if (Input.GetMouseButtonUp(1))
		{
			Input2Up();
		}
	}
	private void UpdateMobileControls()
	{
		if (Input.touchCount > 0)
		{
			Touch tapTouch = Input.GetTouch(0);

			if (Input.touchCount > 1)
			{
				// 2nd touch
				Touch touch_2 = Input.GetTouch(1);

				// A second touch beginning starts a pinch, using the first touch's position as the
				// start point.
				if (touch_2.phase == TouchPhase.Began)
				{
					// Start zoom input
					Input2Down(tapTouch.position, _mobileZoomSpeed);
				}
				else if (tapTouch.phase == TouchPhase.Ended || touch_2.phase == TouchPhase.Ended)
				{
					Input2Up();
				}
				else
				{
					// Mid zoom input
					Input2Continue(tapTouch.position, touch_2.position);
				}
			}
			else
			{
				if (tapTouch.phase == TouchPhase.Began)
				{
					Input1Down(tapTouch.position);
				}
				else if (tapTouch.phase == TouchPhase.Ended)
				{
					Input1Up(tapTouch.position);
				}
				else
				{
					// Any phase other than Began or Ended, including Stationary and Canceled, is
					// treated as a drag.
					Drag1Input(tapTouch.position);
				}
			}
		}
	}

	public void DisableCameraMover_HardMode_SetActive(bool isActive)
	{
		canControl = isActive;
		canScroll = isActive;
		control_HardDisable = isActive;

		// Clearing firstTap keeps a pending double tap from carrying across an enable or disable.
		firstTap = false;
	}

	public void DisableCameraMover_SoftUI()
	{
		canScroll = false;
	}

	#endregion

	// ------------------------------------------------------------------------------------------------------------------

	#region Input Variations

	private void Input1Down(Vector3 startPos)
	{
		// A press is ignored while a selected UI object lacks a CityBaseTileHandler.
		if(EventSystem.current.currentSelectedGameObject != null &&
		   EventSystem.current.currentSelectedGameObject.GetComponent<CityBaseTileHandler>() == null) return;


		firstTapPos = startPos;

		// The first tap starts a pan. A second tap within 0.25 s, without panning, triggers the
		// double-tap zoom instead.
		if (firstTap == false)
		{
			timeSinceFirstTap = 0.0f;
			firstTap = true;
			hasPannedSomeDistance = false;

			cameraPan.StartPan(startPos, _zDepth);
		}
		else if (timeSinceFirstTap < 0.25f && hasPannedSomeDistance == false)
		{
			doingDoubleTapAction = true;

			// Do Double Tap
			DoDoubleTapZoom(startPos);

			timeSinceFirstTap = 0.0f;
			firstTap = false;
		}
	}

	private void Drag1Input(Vector3 inputPos)
	{
		if (doingDoubleTapAction == false)
		{
			// Holding past 0.1 s closes the double-tap window: a press held 0.15 s clears
			// firstTap, so the next tap starts a new pan.
			if (timeSinceFirstTap > 0.1f)
			{
				timeSinceFirstTap = 0.0f;
				firstTap = false;
			}
		}

		
		if(cameraPan.PanActive == true && doingDoubleTapAction == false)
		{
			cameraPan.ContinuePan(inputPos);

			if(SpeedwayGameManager.Instance.sceneMan != null)
			{
				MetaMapManager.Instance.mapUIMan.mainMenuPanel.offScreenIndicators.DoShowIndies();
			}
		}
	}

	private void Input1Up(Vector3 inputPos)
	{
		if(cameraPan.PanActive == true && doingDoubleTapAction == false)
		{
			// The pan result is clamped to the box from AdjustBounds.
			cameraPan.EndPan(inputPos, minClampPos, maxClampPos);
		}

	}

	private void Input2Down(Vector3 inputPos, float zoomSpeed)
	{
		firstTapPos = inputPos;

		cameraZoom.StartZoom(zoomSpeed);
	}

	private void Input2Continue(float touch_1, float touch_2)
	{
		if(cameraZoom.ZoomActive == true)
		{
			float zoomAmount = touch_1 - touch_2;
			cameraZoom.ContinueZoom(zoomAmount);
		}
	}

	private void Input2Continue(Vector3 touch_1, Vector3 touch_2)
	{
		if(cameraZoom.ZoomActive == true)
		{
			// This passes the current distance between the two fingers, not its change since the
			// last frame.
			var zoomAmount = Vector2.Distance(touch_1, touch_2);
			cameraZoom.ContinueZoom(zoomAmount);
		}
	}

	private void Input2Up()
	{
		if(cameraZoom.ZoomActive == true)
		{
			cameraZoom.EndZoom();
		}
	}

	#endregion

	// ------------------------------------------------------------------------------------------------------------------

	#region Movement

	private void DoDoubleTapZoom(Vector3 tapPos)
	{
		if (cameraPan.PanActive == true)
		{
			// An active pan is ended first, so it is clamped before the tween starts.
			cameraPan.EndPan(tapPos, minClampPos, maxClampPos);
		}


		float tileDetectDist = _zDepth;

		if(inEditMode == true)
			tileDetectDist *= 2.0f;

		Vector3 tileCoordInfo = cam.ScreenToWorldPoint(new Vector3 (tapPos.x, tapPos.y, tileDetectDist)); 

		// The tile lookup uses x and the sum of world y and z, both truncated toward zero by the
		// int casts.
		MetaTileData clickedTileData = MetaMapManager.Instance.metaTileBuilder.MetaTileDataAtWorldPos(
			(int)tileCoordInfo.x, (int)(tileCoordInfo.y + tileCoordInfo.z));

		if (clickedTileData != null && MetaMapManager.Instance.sectorHandler.IsSectorOpen(clickedTileData.sector) == true)
		{
			Debug.Log ("Double tap to " + tileCoordInfo + " where tap was " + tapPos);

			// Above the midpoint of the FOV range it zooms in, otherwise out. With min 20 and max
			// 60, the midpoint is 40, so FOV 50 moves to 20.
			if (cam.fieldOfView > ((MaxZoomFOV - MinZoomFOV) / 2.0f) + MinZoomFOV)
			{
				MoveToVectorLocation(tileCoordInfo.x, tileCoordInfo.y + tileCoordInfo.z, MinZoomFOV, 0.5f);
			}
			else
			{
				MoveToVectorLocation(tileCoordInfo.x, tileCoordInfo.y + tileCoordInfo.z, MaxZoomFOV, 0.5f);
			}
		}

		// Cleared even when no open tile was hit, so panning resumes.
		doingDoubleTapAction = false;
	}

	public void MoveToVectorLocation(float xCoord, float yCoord, float fov, float moveTime)
	{
		if(activeCameraMover != null)
		{
			// Dropping the reference abandons the old tween; Update no longer advances it.
			activeCameraMover = null;
		}

		// yCoord becomes world z, and the offset for the current mode is then added.
		Vector3 posToMoveTo = new Vector3(xCoord, 0f, yCoord);
		Vector3 rotToMoveTo = standardViewEulerAngles;

		if(inEditMode == true)
		{
			rotToMoveTo = editViewEulerAngles;

			posToMoveTo += editModeOffset;
		}
		else
		{
			posToMoveTo += startOffset;
		}

		// Only the lower limit is clamped; a fov above _maxZoomFOV passes through.
		if(fov < _minZoomFOV)
			fov = _minZoomFOV;

		activeCameraMover = new MapCameraMover(this);
		activeCameraMover.StartCameraMoveTo(posToMoveTo, rotToMoveTo, fov, moveTime);
	}

	public void MoveToVectorLocation(float xCoord, float yCoord, float moveTime)
	{
		MoveToVectorLocation(xCoord, yCoord, cam.fieldOfView, moveTime);
	}

	public void MoveCameraToZoomLevel(float targetFOV, float moveTime)
	{
		// Removing the current mode's offset recovers the base coordinate. MoveToVectorLocation
		// adds it back, so only the FOV changes.
		float thisYCoord = transform.position.z;

		if(inEditMode == true)
		{
			thisYCoord -= editModeOffset.z;
		}
		else
		{
			thisYCoord -= startOffset.z;
		}

		MoveToVectorLocation(transform.position.x, thisYCoord,targetFOV, moveTime);
	}

	public void FocusOnCity(CityBaseTileHandler cityBaseRef)
	{
		if(cameraPan.PanActive == true)
		{
			cameraPan.EndPan(Input.mousePosition, minClampPos, maxClampPos);
		}


		if(activeCameraMover != null)
		{
			activeCameraMover = null;
		}

		activeCameraMover = new MapCameraMover(this);
		// The city's hold transform is used directly, with no mode offset.
		activeCameraMover.StartCameraMoveTo(cityBaseRef.cameraHoldPos.position,
			cityBaseRef.cameraHoldPos.eulerAngles,
			cityFOV, 0.75f);
	}

	public void EnterMapView()
	{
		if(cameraPan.PanActive == true)
		{
			cameraPan.EndPan(Input.mousePosition, minClampPos, maxClampPos);
		}


		if(activeCameraMover != null)
		{
			activeCameraMover = null;
		}

		Vector3 endPos = transform.position + startOffset;

		// Meaning we just came from edit mode
		if(inEditMode == true)
		{
			endPos -= editModeOffset;

		}

		activeCameraMover = new MapCameraMover(this);
		activeCameraMover.StartCameraMoveTo(endPos, standardViewEulerAngles, cam.fieldOfView, 0.75f);

		childCam.gameObject.SetActive(false);
		_editModeOutlineTransform.gameObject.SetActive(false);


		_zDepth = _zDepth_view;

		// Cleared last, because the endPos calculation above reads the old mode.
		inEditMode = false;
	}

	public void EnterEditView()
	{
		inEditMode = true;

		if(cameraPan.PanActive == true)
		{
			cameraPan.EndPan(Input.mousePosition, minClampPos, maxClampPos);
		}

		if(activeCameraMover != null)
		{
			activeCameraMover = null;
		}

		activeCameraMover = new MapCameraMover(this);
		activeCameraMover.StartCameraMoveTo((transform.position - startOffset) + editModeOffset, editViewEulerAngles, cam.fieldOfView, 0.75f);

		childCam.gameObject.SetActive(true);
		_editModeOutlineTransform.gameObject.SetActive(true);

		_zDepth = _zDepth_edit;
	}

	private void UpdateEditModeGrid()
	{
		_editRay.origin = transform.position;
		_editRay.direction = transform.forward;

		float raycastDistance;

		// If the ray misses the plane, the outline stays where it was.
		if(_editModePlane.Raycast(_editRay, out raycastDistance))
		{
			Vector3 clickPoint = _editRay.GetPoint(raycastDistance);

			// Snaps to the grid by truncation: x 3.7 becomes 3.5, and z -1.2 becomes (int)-1 + 2.5
			// = 1.5.
			clickPoint.x = (int)clickPoint.x + 0.5f;
			clickPoint.z = (int)clickPoint.z + 2.5f;

			_editModeOutlineTransform.position = clickPoint;
		}
	}

	#endregion

	// ------------------------------------------------------------------------------------------------------------------

	#region Shake


	public void SimpleScreenShake(float shakeAmount, float shakeTime, float delayTime)
	{
		StartCoroutine(LittleExtraScreenShake(shakeAmount, shakeTime, delayTime));
	}

	private IEnumerator LittleExtraScreenShake(float shakeAmount, float shakeTime, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		float timer = shakeTime;

		var startRot = transform.rotation;

		while (timer > 0)
		{
			timer -= Time.deltaTime;
			// Amplitude falls linearly to zero. The circle's x and y become pitch and yaw, so with
			// shakeAmount 2 at the halfway point the tilt is at most 1 degree.
			var rotAmount = Random.insideUnitCircle * shakeAmount * (timer / shakeTime);
			transform.rotation = startRot * Quaternion.Euler (rotAmount);

			yield return null;
		}

		// The rotation captured after the delay is restored exactly.
		transform.rotation = startRot;
	}
	#endregion
}
