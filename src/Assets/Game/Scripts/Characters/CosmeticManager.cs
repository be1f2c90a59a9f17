using UnityEngine;

/// <summary>
/// The race scene's holder of the player's cosmetics, beside the garage manager.
/// </summary>
public class CosmeticManager : MonoBehaviour
{
}
