/*
 * Sweeps an intro camera through 90 degrees of yaw in either direction, at a speed shaped by an
 * animation curve. Each instance registers with the scene's IntroCameraManager at Start and stays
 * hidden until it is activated.
 */
using UnityEngine;

public class IntroCamera : MonoBehaviour
{
    public Camera thisCam;
    [SerializeField]
    private CameraSetup cameraSetup;
    private Vector3 startEul;

    [SerializeField] private AnimationCurve introAniCurve;

    [SerializeField] 
    private float rotationSpeed = 45f;
    private Vector3 endEul;
    private float rotationTimer;

    void Start()
    {
        startEul = this.transform.eulerAngles;
        endEul = this.transform.eulerAngles + new Vector3(0, 90, 0);
        IntroCameraManager mgr = FindObjectOfType<IntroCameraManager>();
        mgr.AddCamera(this);
        DeactivateCamera();
    }

    private void Update()
    {
        rotationTimer += Time.deltaTime;
        // The curve spans 5 seconds: at 2.5 s, the speed is scaled by the curve's value at 0.5.
        var frameRotationAngle = rotationSpeed * Time.deltaTime * introAniCurve.Evaluate(rotationTimer / 5f);
        this.transform.eulerAngles += new Vector3(0, frameRotationAngle, 0);
    }

    public void ActivateCamera(bool isLeftToRight)
    {
        if (cameraSetup == null)
        {
            cameraSetup = GetComponent<CameraSetup>();
        }
        enabled = cameraSetup != null;
        rotationTimer = 0;
        if (isLeftToRight)
        {
            transform.eulerAngles = startEul;
            rotationSpeed = Mathf.Abs(rotationSpeed);
        }
        else
        {
            transform.eulerAngles = endEul;
            // Right-to-left starts from the 90-degree end and turns with negative speed back
            // toward the start.
            rotationSpeed = -Mathf.Abs(rotationSpeed);
        }
        gameObject.SetActive(true);
        cameraSetup.Activate(thisCam);
        // Depth 1 draws this camera above the outgoing one, which the manager sets to -1.
        thisCam.depth = 1;
    }

    public void DeactivateCamera()
    {
        gameObject.SetActive(false);
        enabled = false;
    }
}
