/*
 * Root object of the replay JSON file, holding the saved replay for each sprint.
 */
using System.Collections.Generic;

[System.Serializable]
public class AllReplayData
{
	public List<SprintReplayData> allSprintReplayData = new List<SprintReplayData>();
}
