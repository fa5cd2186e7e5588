// Plain stand-in of the AppLift native ad service (no ads here): nothing of it is called past its creation.
using UnityEngine;
using ZenvaVio;

public class AppLiftNativeAd : SingletonBehaviour<AppLiftNativeAd>
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Debug.Log("[AppLift] created");
	}
}
