using Spine.Unity;
using UnityEngine;
using Xunit;

public class DeviceTests
{
    [Fact]
    public void AndroidCapabilitiesReadTheOsVersionAndTier()
    {
        DeviceCapabilities.Initialise();

        Assert.Equal(10, DeviceCapabilities.MajorOS);
        Assert.Equal(0, DeviceCapabilities.MinorOS);
        Assert.True(DeviceCapabilities.IsHighEndDevice);
    }

    [Fact]
    public void LaunchUrlGivesLevelDataOnlyWithMoreThanOnePart()
    {
        var launcher = Play.Spawn<SprintAndroidLauncher>("launcher");

        launcher.LaunchFromUrl("sticksprint:");
        Assert.False(launcher.hasData);
        launcher.LaunchFromUrl("sticksprint://level/3");
        Assert.True(launcher.hasData);
    }

    [Fact]
    public void SpineTestColoursTheHairAndSetsTheAccessory()
    {
        Play.Commands();
        var skeleton = Play.Spawn<SkeletonAnimation>("avatar");
        var test = skeleton.gameObject.AddComponent<SpineColourTest>();
        test.newColor = Color.cyan;

        Host.Execute("frames 1");

        Assert.Equal("pleased", skeleton.AnimationName);
        Assert.False(skeleton.loop);
        Assert.Equal(Color.cyan, skeleton.Skeleton.FindSlot("avatar_hair").color);
        Assert.Equal("avatar_accessory_6", skeleton.Skeleton.FindSlot("avatar_accessory").attachmentName);
    }
}
