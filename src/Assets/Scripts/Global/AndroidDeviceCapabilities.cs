/*
 * initialise marks the device high-end when it has over 512 MB of graphics memory and shader level
 * 50 or more, then parses the OS version and stores the model name.
 */
using System;
using UnityEngine;

public class AndroidDeviceCapabilities : IDeviceCapabilities
{
	public const int UnknownVersion = -1;

	public bool IsHighEndDevice { get; private set; }

	public int MajorOS
    {
		get;
		private set;
	}

	public int MinorOS
    {
		get;
		private set;
	}

	public string DeviceModel
    {
		get;
		private set;
	}

	public void initialise()
    {
		IsHighEndDevice = false;
		SetAndroidDeviceStatus();
		getOSVersion();

		DeviceModel = SystemInfo.deviceModel;
	}

	private void SetAndroidDeviceStatus()
    {
		if(SystemInfo.graphicsMemorySize > 512 && SystemInfo.graphicsShaderLevel >= 50)
        {
			IsHighEndDevice = true;
		}
	}

	/// <summary>
	/// "Android OS 8.1.0 / API-27" gives major 8, minor 1, and a version with no dot gives minor 0.
	/// Failures are swallowed, keeping whatever was parsed, or -1 when nothing was.
	/// </summary>
	private void getOSVersion()
    {
		MajorOS = UnknownVersion;
		MinorOS = UnknownVersion;

		try
        {
			string rawString = SystemInfo.operatingSystem;

			// remove 'Android OS ' from string
			rawString = rawString.Remove(0, "Android OS ".Length);

			// split on the '/' first
			string[] splitOSVersion = rawString.Split('/');

			// split the first string
			string versionNoSDKInfo = splitOSVersion[0].TrimEnd();

			string[] splitVersion = versionNoSDKInfo.Split('.');
			if(splitVersion.Length > 0)
            {
				MajorOS = int.Parse(splitVersion[0]);
				MinorOS = 0;

				if(splitVersion.Length > 1)
                {
					MinorOS = int.Parse(splitVersion[1]);
				}
			}
		}
		catch(Exception)
        {
		}
	}
}
