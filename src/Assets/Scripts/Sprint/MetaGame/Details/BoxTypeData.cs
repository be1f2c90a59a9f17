/*
 * Asset that pairs a box ID string with its sprite, created from the Data menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/BoxTypeData")]
public class BoxTypeData : ScriptableObject
{
    public string boxID;
    public Sprite boxSprite;
}
