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
}
