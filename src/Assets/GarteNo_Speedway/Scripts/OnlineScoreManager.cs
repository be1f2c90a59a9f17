using UnityEngine;

namespace GarteNo.Sprint.Rewards
{
    public class OnlineScoreManager : MonoBehaviour
    {
    }
}
