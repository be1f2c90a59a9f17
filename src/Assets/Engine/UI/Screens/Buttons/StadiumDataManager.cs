using UnityEngine;

namespace Track
{
    public class StadiumDataManager : MonoBehaviour
    {
    }
}
