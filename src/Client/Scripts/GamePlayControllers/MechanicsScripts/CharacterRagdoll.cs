using UnityEngine;

/// <summary>
/// The driver's ragdoll: held in the seat until it is thrown out, then a body of its own.
/// </summary>
public class CharacterRagdoll : MonoBehaviour
{
    public Rigidbody HipsRigidBody;

    private BoxCollider hipsCollider;

    private void Awake()
    {
        HipsRigidBody.isKinematic = true;
        hipsCollider = HipsRigidBody.GetComponent<BoxCollider>();
        if (hipsCollider == null)
            hipsCollider = HipsRigidBody.gameObject.AddComponent<BoxCollider>();
        hipsCollider.enabled = false;
    }

    /// <summary>The ragdoll leaves the vehicle with this velocity.</summary>
    public void Eject(Vector3 velocity)
    {
        transform.SetParent(SprintGameplayManager.Instance.spawnCleanerTransform, true);
        hipsCollider.enabled = true;
        HipsRigidBody.isKinematic = false;
        HipsRigidBody.useGravity = true;
        HipsRigidBody.velocity = velocity;
    }
}
