using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class iOSDeviceCapabilties : IDeviceCapabilities
{
	public bool IsHighEndDevice { get; private set; }

	public int MajorOS { get; private set; }

	public int MinorOS { get; private set; }

	public string DeviceModel { get; private set; }

	public void initialise()
	{
		IsHighEndDevice = false;
		SetIOSDeviceStatus();
		getOSVersion();

		DeviceModel = SystemInfo.deviceModel;
	}

	private void SetIOSDeviceStatus()
	{
		bool isIpad3 = false;
		
		// without this "-vsync-count 2" wont work on ipads
		if(isIpad3)
		{
			Screen.SetResolution(1024, 768, true);
		}

		setHighEndDeviceStatus(isIpad3);

		if(IsHighEndDevice)
		{
			Graphics.activeTier = GraphicsTier.Tier2;
		}
	}

	private void setHighEndDeviceStatus(bool isIpad3)
	{
		List<bool> deviceRequirements = new List<bool>();

		deviceRequirements.Add(!isIpad3);
		deviceRequirements.Add(SystemInfo.systemMemorySize > 1024);

		IsHighEndDevice = true;

		for(int i = 0; i < deviceRequirements.Count; ++i)
		{
			if(!deviceRequirements[i])
			{
				IsHighEndDevice = false;
				break;
			}
		}
	}

	private void getOSVersion()
	{
		string osAsString = string.Empty;
#if UNITY_IOS
		osAsString = UnityEngine.iOS.Device.systemVersion;
#endif
		string[] versionNumberSplit = osAsString.Split('.');

		MajorOS = int.Parse(versionNumberSplit[0]);
		MinorOS = int.Parse(versionNumberSplit[1]);
	}
}
