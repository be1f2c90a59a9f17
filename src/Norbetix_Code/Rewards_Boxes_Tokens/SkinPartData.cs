using UnityEngine;

public class SkinPartData : ScriptableObject
{
}
