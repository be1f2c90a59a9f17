/// <summary>
/// Read-only device facts that a platform class sets up in initialise.
/// </summary>
public interface IDeviceCapabilities
{
	bool IsHighEndDevice { get; }

	int MajorOS { get; }

	int MinorOS { get; }

	string DeviceModel{ get; }

    void initialise();
}
