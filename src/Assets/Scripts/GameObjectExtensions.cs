using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Puts the object (and, when recursive, every object below it) on the given layer.
    /// </summary>
    public static void SetLayer(this GameObject gameObject, int layer, bool recursive)
    {
        gameObject.layer = layer;

        if (recursive)
        {
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SetLayer(layer, true);
            }
        }
    }
}
