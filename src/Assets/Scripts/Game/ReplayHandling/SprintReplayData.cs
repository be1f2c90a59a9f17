/// <summary>
/// Serializable replay of one sprint: its ID and its recorded points.
/// </summary>
[System.Serializable]
public class SprintReplayData
{
	public int sprintID;
	public SimpleReplayDataPoint[] allSimpleDataPoints;

}
