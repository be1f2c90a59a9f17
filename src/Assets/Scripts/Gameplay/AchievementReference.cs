/// <summary>
/// An achievement's data with the player's progress on its three levels.
/// </summary>
[System.Serializable]
public class AchievementReference
{
	public ResourceAchievementData achieveDataRef;
	public StatTrackingActionType achieveType;

	public bool collected1;
	public bool collected2;
	public bool collected3;

	public bool readyToCollect1;
	public bool readyToCollect2;
	public bool readyToCollect3;
}
