using UnityEngine;

/// <summary>
/// The root of the map's menus and world: switched off while a race is on over the map, and on again after.
/// </summary>
public class MenuRootHandler : MonoBehaviour
{
    public void TurnOn()
    {
        gameObject.SetActive(true);
    }

    public void TurnOff()
    {
        gameObject.SetActive(false);
    }
}
