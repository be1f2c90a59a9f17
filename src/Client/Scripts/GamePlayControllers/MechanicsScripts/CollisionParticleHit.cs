using UnityEngine;

public class CollisionParticleHit : MonoBehaviour
{
}
