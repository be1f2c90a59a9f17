using UnityEngine;

public class MetaTileBuilder : MonoBehaviour
{
}
