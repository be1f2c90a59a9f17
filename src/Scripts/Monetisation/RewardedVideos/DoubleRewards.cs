using UnityEngine;

public class DoubleRewards : MonoBehaviour
{
}
