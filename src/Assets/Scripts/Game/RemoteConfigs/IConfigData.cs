using System.Collections.Generic;

/// <summary>
/// A set of remote config values, with the defaults used until the server says otherwise.
/// </summary>
public interface IConfigData
{
	Dictionary<string, object> GetDefaults();
}
