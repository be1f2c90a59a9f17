/*
 * Groups the interstitial-ad settings read from remote config. Each property calls
 * RemoteConfig.GetInt on every access, so it returns whatever value is active at that moment.
 * GetDefaults builds a default for every key from StickJsonData constants, and RemoteConfig merges
 * these with the other config groups into one dictionary before calling SetDefaults.
 */
using System.Collections.Generic;

public class InterstitialConfigData : IConfigData
{
	/// <summary>
	/// These keys are shared by the properties and GetDefaults. Each key must be unique across all
	/// config data classes, because RemoteConfig adds every default to one dictionary with Add,
	/// which throws on a duplicate key.
	/// </summary>
	private const string _crashes = "interstitial_crashes";
	private const string _completedRaces = "interstitial_races";
	private const string _timeWithoutAds = "interstitial_timer";
	private const string _maxSessionAds = "interstitial_max_sessions";
	private const string _maxAdsPerDay = "interstitial_max_day";
	private const string _pauseMaxDuration = "interstitial_pause_timer";
	private const string _purchaseDisbaleAdsAmount = "interstitial_purchase_disable_amount";

	public int Crashes { get { return RemoteConfig.GetInt(_crashes); } }
	public int CompletedRaces { get { return RemoteConfig.GetInt(_completedRaces); } }
	public int TimeWithoutAd { get { return RemoteConfig.GetInt(_timeWithoutAds); } }
	public int SessionMaxAds { get { return RemoteConfig.GetInt(_maxSessionAds); } }
	public int DayMaxAds { get { return RemoteConfig.GetInt(_maxAdsPerDay); } }
	public int PauseMaxTime { get { return RemoteConfig.GetInt(_pauseMaxDuration); } }
	public int PurchaseDisbaleAdsAmount { get { return RemoteConfig.GetInt(_purchaseDisbaleAdsAmount); } }

	public Dictionary<string, object> GetDefaults()
	{
		Dictionary<string, object> defaults = new Dictionary<string, object>();
		// int.Parse throws when the constant's text is not an integer, for example "2.5", so one
		// bad constant stops the whole defaults dictionary from being built.
		int crashes = int.Parse(StickJsonData.Constants.Get(_crashes).Value);
		defaults.Add(_crashes, crashes);

		int completedRaces = int.Parse(StickJsonData.Constants.Get(_completedRaces).Value);
		defaults.Add(_completedRaces, completedRaces);

		int timeWithoutAds = int.Parse(StickJsonData.Constants.Get(_timeWithoutAds).Value);
		defaults.Add(_timeWithoutAds, timeWithoutAds);

		int maxSessionAds = int.Parse(StickJsonData.Constants.Get(_maxSessionAds).Value);
		defaults.Add(_maxSessionAds, maxSessionAds);

		int maxAdsPerDay = int.Parse(StickJsonData.Constants.Get(_maxAdsPerDay).Value);
		defaults.Add(_maxAdsPerDay, maxAdsPerDay);

		int pauseMaxDuration = int.Parse(StickJsonData.Constants.Get(_pauseMaxDuration).Value);
		defaults.Add(_pauseMaxDuration, pauseMaxDuration);

		int purchaseDisableAmount = int.Parse(StickJsonData.Constants.Get(_purchaseDisbaleAdsAmount).Value);
		defaults.Add(_purchaseDisbaleAdsAmount, purchaseDisableAmount);

		return defaults;
	}


}
