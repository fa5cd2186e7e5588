// Plain stand-in of the Chartboost ad service (no ads here): it logs what it is asked.
using UnityEngine;
using ZenvaVio;

public class ChartboostManager : SingletonBehaviour<ChartboostManager>
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void ShowInterstitial()
	{
		Debug.Log("[Chartboost] ShowInterstitial");
	}

	public void DoNotShowInterstitial()
	{
		Debug.Log("[Chartboost] DoNotShowInterstitial");
	}
}
