/*
 * Holds retry pricing and hands retry actions to PlayfabManager. LoadRetriesCost fills RetryCost
 * asynchronously, so GetRetryCost returns 0 until the first successful load. A failed load leaves
 * the previous value in place.
 */
using UnityEngine;
using System;

public class RetryMNG : Singleton<RetryMNG>
{
	public PlayfabManager.SSHRetriesCost RetriesCost { get; set; }
	public int RetryCost { get; set; }
	public int CurrentRetryIndex { get; set; }

	private int _lastRetryCost;

	public void LoadRetriesCost()
	{
		PlayfabManager.Instance.GetRetriesCost ((int result) => 
		{
			RetryCost = result;
		}, () => {
		});
	}

	public void ResetRetries()
	{
		CurrentRetryIndex = 0;
		// Resets the local index and the service-side retry state together.
		PlayfabManager.Instance.ResetRetries();
	}

	public void PayForRetry(int season, System.Action<bool> onResult)
	{
		// Collapses the success and failure callbacks into one bool for the caller.
		PlayfabManager.Instance.PayForRetry(season, () => {
			onResult(true);
		}, () => {
			onResult(false);
		});
	}

	public int GetRetryCost(int season)
	{
		return RetryCost;
	}

	public int GetLastRetryCost()
	{
		return _lastRetryCost;
	}
}
