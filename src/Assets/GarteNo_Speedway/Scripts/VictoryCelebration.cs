using UnityEngine;

namespace GarteNo.Sprint.Rewards
{
    public class VictoryCelebration : MonoBehaviour
    {
    }
}
