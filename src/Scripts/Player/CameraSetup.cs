using UnityEngine;

/// <summary>
/// A camera rig of the race: activating it makes its camera the one the race is seen through.
/// </summary>
public class CameraSetup : MonoBehaviour
{
    public Camera thisCamera;

    /// <summary>The camera the race is seen through.</summary>
    public static Camera MainCamera { get; private set; }

    public void Activate()
    {
        Activate(thisCamera);
    }

    public void Activate(Camera cam)
    {
        if (MainCamera != null && MainCamera != cam)
            MainCamera.enabled = false;

        cam.enabled = true;
        MainCamera = cam;
    }
}
