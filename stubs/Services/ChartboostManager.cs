// Plain stand-in of the Chartboost ad service (no ads here): it logs what it is asked.
using UnityEngine;
using ZenvaVio;

public class ChartboostManager : SingletonBehaviour<ChartboostManager>
{
	/// <summary>
	/// True from ShowInterstitial until DoNotShowInterstitial.
	/// </summary>
	public bool interstitialPending { get; private set; }

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void ShowInterstitial()
	{
		interstitialPending = true;
		Debug.Log("[Chartboost] ShowInterstitial");
	}

	public void DoNotShowInterstitial()
	{
		interstitialPending = false;
		Debug.Log("[Chartboost] DoNotShowInterstitial");
	}
}
