/*
 * Adapts the Firebase Remote Config static API to the IRemoteConfig interface that the static
 * RemoteConfig class drives. The expected order is Initialise, then SetDefaults, then the
 * FetchRemoteValuesAsync coroutine; after that, GetValue reads typed values by key. The fetch task
 * is polled once per frame until it ends or about five seconds of frame time pass. Only a
 * completed fetch is activated, and every outcome, timeout included, is logged to analytics as one
 * FirebaseInit event with a result parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TimeSpan = System.TimeSpan;
using Task = System.Threading.Tasks.Task;
using Firebase.RemoteConfig;

public class FirebaseRemoteConfig : IRemoteConfig
{
	/// <summary>
	/// Handed to FetchAsync as its cache expiration, turned into a one-second TimeSpan.
	/// </summary>
	private const float AttemptFetchInSeconds = 1;
	/// <summary>
	/// Counted down by Time.deltaTime while polling, so the limit is measured in game frame time,
	/// not wall-clock time.
	/// </summary>
	private const float FirebaseTimeoutInSeconds = 5;

	public void Initialise()
	{
		// Developer mode is on for any build that is not a release build.
		Firebase.RemoteConfig.FirebaseRemoteConfig.Settings = new ConfigSettings
		{
			IsDeveloperMode = !BuildInfo.IsReleaseBuild
		};
	}

	public void SetDefaults(Dictionary<string, object> defaults)
	{
		// Triggers async operation
		Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(defaults);
		// Apply default values only
		Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
	}

	public bool IsRemoteServerAvailable()
	{
		return FirebaseGameInit.IsFirebaseAvailable;
	}

	public IEnumerator FetchRemoteValuesAsync()
	{
		TimeSpan attemptFetchInTimespan = TimeSpan.FromSeconds(AttemptFetchInSeconds);
		Task fetchTask = Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(attemptFetchInTimespan);
		// Yielding the nested enumerator makes Unity run the polling coroutine to its end before
		// this coroutine finishes.
		yield return waitforFetchRemoteValuesToComplete(fetchTask);

	}

	/// <summary>
	/// Only string, bool, double and long are mapped, and any other T, int included, throws
	/// ArgumentException; this is why RemoteConfig.GetInt asks for long and then casts.
	/// </summary>
	public T GetValue<T>(string key)
	{
		System.Type type = typeof(T);


		ConfigValue configValues = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(key);

		if (type == typeof(string))
		{
			// Casting through object is needed because generic code cannot convert string to T
			// directly.
			return (T)(object)configValues.StringValue;
		}

		if (type == typeof(bool))
		{
			return (T)(object)configValues.BooleanValue;
		}

		if (type == typeof(double))
		{
			return (T)(object)configValues.DoubleValue;
		}

		if (type == typeof(long))
		{
			return (T)(object)configValues.LongValue;
		}

		throw new System.ArgumentException("Unsupported type requested: " + type);
	}

	private IEnumerator waitforFetchRemoteValuesToComplete(System.Threading.Tasks.Task fetchTask)
	{
		bool hasFetchOperationEnded = false;
		float timeout = FirebaseTimeoutInSeconds;

		do
		{

			// The OR keeps the flag set once any end state has been seen.
			hasFetchOperationEnded |= fetchTask.IsCanceled | fetchTask.IsCompleted | fetchTask.IsFaulted;
			timeout -= Time.deltaTime;

			yield return null;
		}
		while (hasFetchOperationEnded == false && timeout > 0);

		// If time ran out, the result is TimeOut even when the task ended on the same frame; for
		// example, 0.02 s left and a 0.03 s frame gives -0.01, and the fetch is reported as timed
		// out.
		FetchResult result = (timeout > 0) ? getFetchResult(fetchTask) : FetchResult.TimeOut;
		handleFetchResult(result);
	}


	private void handleFetchResult(FetchResult result)
	{
		switch (result)
		{
			// Canceled, faulted, failed and timed-out fetches are not activated, so whatever
			// values were active before stay in place.
			case FetchResult.Completed:
				// Activate the config since we have completed fetching.
				Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
				break;
		}

		string analyticsResult = getResultForAnalytics(result);
		Dictionary<string, string> customParameters =
			new Dictionary<string, string>() { { "result", analyticsResult } };

		AnalyticsManager.Instance.LogEventWithParameters("FirebaseInit", customParameters, writeToConsole: false);
	}

	private FetchResult getFetchResult(System.Threading.Tasks.Task fetchTask)
	{
		FetchResult result;

		// Canceled is tested first, and the next branch excludes faults, because a canceled or
		// faulted task also reports IsCompleted.
		if (fetchTask.IsCanceled)
		{
			result = FetchResult.Canceled;

		}
		else if (fetchTask.IsCompleted && !fetchTask.IsFaulted)
		{
			result = FetchResult.Completed;
		}
		else if (fetchTask.IsFaulted)
		{
			result = FetchResult.Faulted;
		}
		else
		{
			result = FetchResult.Failed;
		}

		return result;
	}

	private string getResultForAnalytics(FetchResult result)
	{
		switch (result)
		{
			case FetchResult.Canceled:
				return "canceled";

			case FetchResult.Completed:
				return "completed";

			case FetchResult.Faulted:
				return "faulted";

			case FetchResult.Failed:
				return "failed";

			case FetchResult.TimeOut:
				return "timeout";

			default:
				return result.ToString();
		}
	}

	private enum FetchResult
	{
		Completed,
		Canceled,
		Faulted,
		Failed,
		TimeOut
	}

}
