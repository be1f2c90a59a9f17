using UnityEngine;

/// <summary>
/// The race completion screen's reward box (gacha) panel.
/// </summary>
public class GachaUIPanel : MonoBehaviour
{
}
