using UnityEngine;

public class MetaRewardsUIHandler : MonoBehaviour
{
}
