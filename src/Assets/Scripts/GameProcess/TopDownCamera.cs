/*
 * Once ActivateCamera runs, each frame the rig moves to the target, the child camera takes the
 * offset and the rig looks straight down with the target's yaw.
 */
using UnityEngine;

public class TopDownCamera : MonoBehaviour {

    public Vector3 topDownCameraOffset;
    public GameObject playerFollowObj;
    private bool doFollow;

    public CameraSetup thisCamera;

    public void ActivateCamera()
    {
        gameObject.SetActive(true);
        doFollow = true;
        thisCamera.Activate();
    }
	
	void Update () {
		if(doFollow)
        {
            transform.position = playerFollowObj.transform.position;
            thisCamera.gameObject.transform.localPosition = topDownCameraOffset;
            transform.eulerAngles = new Vector3(90, playerFollowObj.transform.eulerAngles.y, 0);
        }
	}
}
