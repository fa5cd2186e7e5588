// Plain stand-in of the Google Analytics service (no network here): it logs the events it is sent.
using UnityEngine;
using ZenvaVio;

public class GoogleAnalyticsManager : SingletonBehaviour<GoogleAnalyticsManager>
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void SendEvent(string _category, string _action, string _label, long _value)
	{
		Debug.Log("[GoogleAnalytics] " + _category + "/" + _action + "/" + _label + "/" + _value);
	}
}
