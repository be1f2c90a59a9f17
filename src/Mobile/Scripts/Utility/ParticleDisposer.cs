using UnityEngine;
/// <summary>
/// When if it is atached to an object with a particle system, that ur gonna destroy the gameobject after completing the particle system
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
internal class ParticleDisposer : MonoBehaviour
{
    /// <summary>
    /// Always overwritten in Start by cacheComponent.
    /// </summary>
    [SerializeField, HideInInspector] private ParticleSystem _particleSystem;

    private void Start()
    {
        cacheComponent();
        // Destruction is scheduled main.duration seconds after Start. Disabling this component
        // below does not cancel it.
        if(_particleSystem != null)
        { Destroy(this.gameObject, _particleSystem.main.duration);}

        this.enabled = false;
    }

    private void cacheComponent()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }
}
