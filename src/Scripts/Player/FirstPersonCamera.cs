/*
 * Follows the player's vehicle each frame. The rig takes the vehicle's position and yaw only,
 * dropping pitch and roll, and the child camera sits at a local offset within that level frame.
 */
using UnityEngine;

public class FirstPersonCamera : MonoBehaviour
{
    public Vector3 offset;
    public VehicleMovement playerObj;
    public CameraSetup thisCamera;
    private bool doFollow = true;
    //position will follow the object
    //rotation will follow the object

    public void ActivateCamera()
    {
        gameObject.SetActive(true);
        doFollow = true;
        thisCamera.Activate();
    }


    void Update()
    {
        if (doFollow)
        {
            transform.position = playerObj.vehicleArrangement.transform.position;
            thisCamera.gameObject.transform.localPosition = offset;
            transform.eulerAngles = new Vector3(0, playerObj.vehicleArrangement.transform.eulerAngles.y, 0);
        }
    }
}
