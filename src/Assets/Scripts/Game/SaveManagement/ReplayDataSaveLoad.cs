/*
 * Loads and saves player replays in one JSON file, named mobileFilename plus ".json", under
 * Application.persistentDataPath. The file holds an AllReplayData with one entry per sprint ID.
 * The SaveLoadWritten player pref marks that the file exists; without it, ReadSprintReplayData
 * leaves the file alone. Saving copies the recorder's points, replaces or adds the entry for the
 * sprint, and rewrites the whole file.
 */
using System.IO;
using UnityEngine;

public class ReplayDataSaveLoad : MonoBehaviour
{
    public TextAsset pbReplayDataTextAsset;

	public AllReplayData allReplayData;
	public SprintReplayData currentSprintReplayData;
	public SprintReplayData ghostData;

	public ReplayRecorder replayRecorder;

	public string mobileFilename;
	
	[Space]
	public GarageManager garageMan;

	public void ReadSprintReplayData(int currentSprintID)
	{
		if (StickPlayerPrefs.HasKey("SaveLoadWritten"))
		{
				StreamReader reader = File.OpenText(Path.Combine(Application.persistentDataPath, mobileFilename + ".json"));
				string dataAsJson = reader.ReadToEnd();
				reader.Close();

			// Pass the json to JsonUtility, and tell it to create a GameData object from it
			allReplayData = JsonUtility.FromJson<AllReplayData>(dataAsJson);

			// Find returns null when no entry has this ID, and in that case ghostData keeps
			// whatever it held before.
			currentSprintReplayData = allReplayData.allSprintReplayData.Find(x => x.sprintID == currentSprintID);

			if (currentSprintReplayData != null)
			{
				ghostData = currentSprintReplayData;
			}

		}
		else
		{
			currentSprintReplayData = null;
		}
	}

	public void SaveSprintReplayData(int saveSprintID)
	{
		SimpleReplayDataPoint[] points = replayRecorder.allSimpleReplayPoints.ToArray();
		
		// The matching entry is updated in place, so its old points array is simply replaced.
		if (allReplayData.allSprintReplayData.Exists(x => x.sprintID == saveSprintID))
		{
			SprintReplayData temp = allReplayData.allSprintReplayData.Find(x => x.sprintID == saveSprintID);
			temp.allSimpleDataPoints = points;

		}
		else
		{
			SprintReplayData temp = new SprintReplayData();
			temp.sprintID = saveSprintID;
			temp.allSimpleDataPoints = points;

			allReplayData.allSprintReplayData.Add(temp);
		}

		// Convert the player's data to Json
		string dataAsJson = JsonUtility.ToJson(allReplayData);

		// Establish what the filename will be, and where it will save
		string filePath = Path.Combine(Application.persistentDataPath, mobileFilename + ".json");
		
		// Write the file to the location
		using (StreamWriter writer = new StreamWriter(filePath))
		{
			writer.WriteLine(dataAsJson);
		}

		// A throw while writing skips this line, so the flag is only set after a write has
		// succeeded.
		if (!StickPlayerPrefs.HasKey("SaveLoadWritten")) { StickPlayerPrefs.SetInt("SaveLoadWritten",1); }
	}
}
