using UnityEngine;

/// <summary>
/// The collision particle prefab for each collision group.
/// </summary>
public class ParticleCollisionSettings : ScriptableObject
{
    public GameObject defaultCollisionPrefab;
    public GameObject barrierCollisionPrefab;

    public GameObject GetCollisionPrefab(CollisionGroup group)
    {
        switch (group)
        {
            case CollisionGroup.Barrier:
                return barrierCollisionPrefab;
            case CollisionGroup.Default:
            default:
                return defaultCollisionPrefab;
        }
    }
}
