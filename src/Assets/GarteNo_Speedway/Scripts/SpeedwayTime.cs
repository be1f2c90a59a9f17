using System;
using System.Globalization;

public static class SpeedwayTime
{
    /// <summary>A race time: "12.34" under a minute, else "1:02.34".</summary>
    public static string FloatToTimeString(float seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(Math.Round(Math.Abs(seconds), 2));
        string sign = seconds < 0f ? "-" : "";
        if (time.TotalMinutes < 1)
        {
            return sign + time.TotalSeconds.ToString("0.00", CultureInfo.InvariantCulture);
        }
        return sign + (int)time.TotalMinutes + ":" + (time.TotalSeconds % 60).ToString("00.00", CultureInfo.InvariantCulture);
    }

    /// <summary>A countdown: "01:02:03".</summary>
    public static string SecondsToHMSString(int seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, seconds));
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }
}
