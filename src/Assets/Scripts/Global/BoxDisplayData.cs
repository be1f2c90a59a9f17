/*
 * Asset from the Data/Box Display Data menu: box ids with their sprites and Spine animation id.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Data/Box Display Data")]
public class BoxDisplayData : ScriptableObject
{
    public string boxDisplayId;
    public Sprite largeSprite;
    public Sprite smallSprite;
    public string boxSpineAniId;

    public string[] boxIds;
}
