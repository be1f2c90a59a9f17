using UnityEngine;

namespace Track
{
    /// <summary>
    /// The stadiums the races are held in (the stadium drop down's source).
    /// </summary>
    public class StadiumDataManager : MonoBehaviour
    {
    }
}
