using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Static access to the platform remote config. Initialise must run before any getter, or
/// _remoteConfig is null.
/// </summary>
public static class RemoteConfig
{
	private static IRemoteConfig _remoteConfig;

	private static List<IConfigData> _configData = new List<IConfigData>();

	public static InterstitialConfigData InterstitialConfigData { get; private set; }

	public static ABConfigData AbConfigData { get; private set; }

	public static SpecialOffersConfigData SpecialOfferConfigData { get; private set; }

	public static UpdateGameRemoteConfig UpdateGameConfigData { get; private set; }

	/// <summary>
	/// The config objects must exist before their defaults are gathered. Defaults are applied after
	/// the backend Initialise and before any fetch, so without network the defaults are the values
	/// returned.
	/// </summary>
	public static IEnumerator Initialise(bool isNetworkAvailable)
	{
		// Creates the correct platform RemoteConfig instance
		createRemoteConfig();

		// Setup the class that holds all of the values
		setupConfigData();

		// Initialise the underlying platform remote config e.g. Firebase
		_remoteConfig.Initialise();

		// Apply the defaults to that platforms remote config
		setDefaults();

		// Fetch and apply any relevant updates to the values from the server
		if (isNetworkAvailable && _remoteConfig.IsRemoteServerAvailable())
		{
			
			yield return _remoteConfig.FetchRemoteValuesAsync();
		}

	}

	public static string GetString(string key)
	{
		return _remoteConfig.GetValue<string>(key);
	}

	public static bool GetBoolean(string key)
	{
		return _remoteConfig.GetValue<bool>(key);
	}

	public static double GetDouble(string key)
	{
		return _remoteConfig.GetValue<double>(key);
	}

	public static long GetLong(string key)
	{
		return _remoteConfig.GetValue<long>(key);
	}

	public static int GetInt(string key)
	{
		// Integers are read as long. The cast to int wraps values outside the int range.
		return (int)_remoteConfig.GetValue<long>(key);
	}

	private static void setDefaults()
	{
		Dictionary<string, object> defaults = new Dictionary<string, object>();
		defaults.Add("SaveUploadIntervalInSeconds", ProgressSyncManager.UploadIntervalInSeconds);

		addAllConfigDataDefault(defaults);

		_remoteConfig.SetDefaults(defaults);
	}

	private static void createRemoteConfig()
	{
		_remoteConfig = new FirebaseRemoteConfig();
	}

	/// <summary>
	/// Cleared first so a repeated Initialise does not register each config twice, which would make
	/// the defaults Add throw on duplicate keys.
	/// </summary>
	private static void setupConfigData()
	{
		// Create the classes that holds all of the remote config values for the specified area
		_configData.Clear();

		InterstitialConfigData = new InterstitialConfigData();
		// Add to the list so that all the defaults can be automatically initialised
		_configData.Add(InterstitialConfigData);

		AbConfigData = new ABConfigData();
		_configData.Add(AbConfigData);

		SpecialOfferConfigData = new SpecialOffersConfigData();
		_configData.Add(SpecialOfferConfigData);

		UpdateGameConfigData = new UpdateGameRemoteConfig();
		_configData.Add(UpdateGameConfigData);
	}

	private static void addAllConfigDataDefault(Dictionary<string, object> defaults)
	{
		foreach (IConfigData configData in _configData)
		{
			addConfigDataDefault(configData, defaults);
		}

	}
	private static void addConfigDataDefault(IConfigData data, Dictionary<string, object> defaults)
	{
		foreach (KeyValuePair<string, object> defaultEntry in data.GetDefaults())
		{
			// Add throws on a key already present, so keys must be unique across all config
			// classes and the SaveUploadIntervalInSeconds entry.
			defaults.Add(defaultEntry.Key, defaultEntry.Value);
		}
	}
}
