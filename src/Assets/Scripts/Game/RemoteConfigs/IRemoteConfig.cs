using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A platform's remote config: defaults set by the game, values fetched from the platform's server.
/// </summary>
public interface IRemoteConfig
{
	void Initialise();

	void SetDefaults(Dictionary<string, object> defaults);

	bool IsRemoteServerAvailable();

	IEnumerator FetchRemoteValuesAsync();

	T GetValue<T>(string key);
}
