/*
 * Asset that lists box type definitions; it can be created from the Data menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/BoxTypeCollection")]
public class BoxTypeCollection : ScriptableObject
{
    public BoxTypeData[] allBoxTypes;
}
