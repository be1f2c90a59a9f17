using UnityEngine;

/// <summary>
/// Marker component with no members; it has meaning only by being attached.
/// </summary>
public class ExcludeFromStaticBatching : MonoBehaviour
{

}
