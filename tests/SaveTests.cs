using System;
using Xunit;

public class SaveTests
{
    /// <summary>Points the save at a fresh folder, as a new install of the game.</summary>
    static string NewInstall()
    {
        string dir = Play.NewDataDir();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        return dir;
    }

    [Fact]
    public void SavedValueComesBackWhenTheStoreIsReadAgain()
    {
        string first = NewInstall();
        StickPlayerPrefs.SetInt("SprintUnlocked_1", 1);
        StickPlayerPrefs.SetString("PlayerName", "Bobby");
        StickPlayerPrefs.Save(false, false);

        NewInstall();
        Assert.False(StickPlayerPrefs.HasKey("PlayerName"));

        Environment.SetEnvironmentVariable("GAME_DATA_DIR", first);
        Assert.Equal(1, StickPlayerPrefs.GetInt("SprintUnlocked_1"));
        Assert.Equal("Bobby", StickPlayerPrefs.GetString("PlayerName"));
    }

    [Fact]
    public void DatesFloatsAndBoolsRoundTrip()
    {
        NewInstall();
        DateTime unlock = new DateTime(2026, 12, 10, 14, 30, 15, DateTimeKind.Local);
        StickPlayerPrefs.SetDate("BoxSlot_OpenTime_0", unlock);
        StickPlayerPrefs.SetFloat("PersonalBest_1", 17.35f);
        StickPlayerPrefs.SetBool("StickSprintPurchaseMade", true);
        StickPlayerPrefs.Save();
        StickPlayerPrefs.Load();

        Assert.Equal(unlock, StickPlayerPrefs.GetDate("BoxSlot_OpenTime_0", DateTime.MaxValue));
        Assert.Equal(17.35f, StickPlayerPrefs.GetFloat("PersonalBest_1", 99f));
        Assert.True(StickPlayerPrefs.GetBool("StickSprintPurchaseMade"));
    }

    [Fact]
    public void MissingKeysGiveTheCallersDefaults()
    {
        NewInstall();

        Assert.Equal(99f, StickPlayerPrefs.GetFloat("PersonalBest_4", 99f));
        Assert.Equal(0, StickPlayerPrefs.GetInt("BestSprintPlacing_4"));
        Assert.Equal("FalseData", StickPlayerPrefs.GetString("ActiveSpecialEvent_se1", "FalseData"));
        Assert.Equal(DateTime.MinValue, StickPlayerPrefs.GetDate("LastDailyBoxCollectionTime", DateTime.MinValue));
        Assert.False(StickPlayerPrefs.GetBool("HasWatchedFreeGachaAd", false));
    }

    [Fact]
    public void DeleteAllSavedClearsTheFileAndDeleteKeyOneKey()
    {
        NewInstall();
        StickPlayerPrefs.SetInt("a", 1);
        StickPlayerPrefs.SetInt("b", 2);
        StickPlayerPrefs.Save();

        StickPlayerPrefs.DeleteKey("a");
        Assert.False(StickPlayerPrefs.HasKey("a"));
        Assert.True(StickPlayerPrefs.HasKey("b"));

        StickPlayerPrefs.DeleteAll();
        StickPlayerPrefs.Save(true, true);
        StickPlayerPrefs.Load();
        Assert.False(StickPlayerPrefs.HasKey("b"));
    }

    [Fact]
    public void LoadKeepsUnsavedChangesAndSeesAnOlderSave()
    {
        NewInstall();
        StickPlayerPrefs.SetFloat("StickSprintcurrentVersionNumber", 2f);
        StickPlayerPrefs.SetInt("kept", 1);
        StickPlayerPrefs.Save();

        StickPlayerPrefs.SetFloat("StickSprintcurrentVersionNumber", 3f);
        StickPlayerPrefs.SetInt("unsaved", 7);
        StickPlayerPrefs.Load();

        Assert.True(StickPlayerPrefs.migrationOccured);
        Assert.Equal(3f, StickPlayerPrefs.GetFloat("StickSprintcurrentVersionNumber"));
        Assert.Equal(7, StickPlayerPrefs.GetInt("unsaved"));
        Assert.Equal(1, StickPlayerPrefs.GetInt("kept"));
    }

    [Fact]
    public void HashOfTheSaveFileMatchesTheHashOfItsContent()
    {
        NewInstall();
        StickPlayerPrefs.SetInt("a", 1);
        StickPlayerPrefs.Save();
        string path = UnityEngine.Application.persistentDataPath + "/StickSprintSave.stk";

        Assert.Equal(StickEncryption.GenerateContentHashWithSecret(System.IO.File.ReadAllText(path)), StickEncryption.GenerateFileHashWithSecret(path));
        Assert.NotEqual(StickEncryption.GenerateContentHashWithSecret("{}"), StickEncryption.GenerateFileHashWithSecret(path));
    }
}
