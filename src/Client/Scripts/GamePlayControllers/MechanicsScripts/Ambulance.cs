using UnityEngine;

/// <summary>
/// The ambulance that drives to a crashed driver.
/// </summary>
public class Ambulance : MonoBehaviour
{
    public float driveSpeed = 15f;

    private Vector3 target;
    private bool driving;

    /// <summary>The ambulance starts at one point and drives to the other.</summary>
    public void Init(Vector3 startPos, Vector3 endPos)
    {
        transform.position = startPos;
        target = endPos;
        if ((endPos - startPos).sqrMagnitude > 0f)
            transform.rotation = Quaternion.LookRotation(endPos - startPos);
        driving = true;
    }

    private void Update()
    {
        if (!driving)
            return;

        transform.position = Vector3.MoveTowards(transform.position, target, driveSpeed * Time.deltaTime);
        if ((transform.position - target).sqrMagnitude <= 0.0001f)
            driving = false;
    }
}
