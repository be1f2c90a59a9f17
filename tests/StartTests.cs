using System;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void HostLoadsTheLoadingSceneRunsFramesAndShowsIt()
    {
        string output = Play.Process(Play.NewDataDir(), "frames 5", "show", "quit");

        Assert.Contains("SprintAndroidLauncher", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Theory]
    [InlineData("2")]
    [InlineData("1.5")]
    public void AMinimumVersionFromTheServersRemoteConfigOpensTheCompulsoryUpdateAtStart(string minimumVersion)
    {
        string server = Play.NewDataDir();
        File.WriteAllText(Path.Combine(server, "remote-config.json"), "{\"MinimumVersion\": " + minimumVersion + "}");
        Environment.SetEnvironmentVariable("GAME_SERVER_DIR", server);
        try
        {
            string output = Play.Process(Play.NewDataDir(), "wait 5", "show GamePrompt", "quit");

            Assert.Contains("CompulsoryUpdatePrompt(Clone)", output);
        }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER_DIR", null); }
    }
}
