using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void TablesAnswerByIdByIndexAndByPredicate()
    {
        Assert.Equal("Shortlands", StickJsonData.Cities.GetData<ResourceCityData>("c_sc_1").CityName);
        Assert.Equal(1, StickJsonData.Sprints.GetData<ResourceSprintData>(0).SprintID);
        Assert.Equal("Burley Bowl", StickJsonData.Tracks.GetDataID<ResourceTrackData>(2).TrackName);
        Assert.Equal(999, StickJsonData.Drivers.GetData<ResourceDriverData>(x => x.VehicleSkinID == "1").DriverID);
        Assert.Null(StickJsonData.Cities.GetData<ResourceCityData>("no_such_city"));
    }

    [Fact]
    public void SprintDataReadsItsDriversAndSpecialEvents()
    {
        ResourceSprintData revenge = StickJsonData.GetSpecialEvents(0).GetRevengeRace("se_rr_1");

        Assert.Equal(RaceFormats.Revenge_Race, revenge.RaceFormat);
        Assert.True(revenge.IsSpecialEvent);
        Assert.Equal(VehicleType.Sprint_Truck, revenge.Vehicle);
        Assert.NotNull(revenge.OpponentDriver);
        Assert.True(revenge.ReplayData2[revenge.ReplayData2.Length - 1].timePoint > revenge.Times);
    }

    [Fact]
    public void ConstantsAnswerEveryKeyOnceFoundAndNullForAnUnknownOne()
    {
        Assert.Equal("3", StickJsonData.Constants.Get("max_base_levels").Value);
        Assert.Equal("50", StickJsonData.Constants.Get("collect_threshold").Value);
        Assert.Equal("3", StickJsonData.Constants.Get("max_base_levels").Value);
        Assert.Null(StickJsonData.Constants.Get("not_a_constant"));
    }

    [Fact]
    public void UnloadAllLetsTheTablesLoadAgain()
    {
        ResourceCityData before = StickJsonData.Cities.GetData<ResourceCityData>("b_1");

        StickJsonData.UnloadAll();

        ResourceCityData after = StickJsonData.Cities.GetData<ResourceCityData>("b_1");
        Assert.NotSame(before, after);
        Assert.Equal(before.XPReward, after.XPReward);
    }

    [Fact]
    public void ReplayPointsRoundToHundredthsAndKeepThemThroughJson()
    {
        var point = new SimpleReplayDataPoint
        {
            timePoint = 1.23456f,
            pointPos = new Vector3(1.005f, 2.4449f, -3.336f),
            pointRotation = new Quaternion(0f, 0.70710677f, 0f, 0.70710677f),
            changedVehicleState = VehicleState.Turning_Left,
        };

        SimpleReplayDataPoint copy = JsonUtility.FromJson<SimpleReplayDataPoint>(JsonUtility.ToJson(point));

        Assert.Equal(1.23f, copy.timePoint);
        Assert.Equal(new Vector3(1f, 2.44f, -3.34f), copy.pointPos);
        Assert.Equal(0.71f, copy.pointRotation.y);
        Assert.Equal(VehicleState.Turning_Left, copy.changedVehicleState);
    }

    [Fact]
    public void TimesReadAsRaceTimesAndCountdowns()
    {
        Assert.Equal("17.35", SpeedwayTime.FloatToTimeString(17.349f));
        Assert.Equal("1:02.50", SpeedwayTime.FloatToTimeString(62.5f));
        Assert.Equal("01:02:03", SpeedwayTime.SecondsToHMSString(3723));
    }
}
