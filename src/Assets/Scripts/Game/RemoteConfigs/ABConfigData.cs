using System.Collections.Generic;

/// <summary>
/// The A/B test groups: which group this player is in comes from remote config.
/// </summary>
public class ABConfigData : IConfigData
{
	private const string _testGroupA = "ab_test_group_a";

	public bool IsTestGroupA()
	{
		return RemoteConfig.GetBoolean(_testGroupA);
	}

	public Dictionary<string, object> GetDefaults()
	{
		Dictionary<string, object> defaults = new Dictionary<string, object>();
		defaults.Add(_testGroupA, true);
		return defaults;
	}
}
