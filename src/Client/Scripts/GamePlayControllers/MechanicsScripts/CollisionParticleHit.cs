using UnityEngine;

/// <summary>
/// Marks what a vehicle hits here, so the right collision particles are spawned.
/// </summary>
public class CollisionParticleHit : MonoBehaviour
{
    public CollisionGroup CollisionGroup;
}
