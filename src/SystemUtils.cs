using System;
using UnityEngine;

public enum SocialNetworkType { Line, Wechat }

/// <summary>
/// Device queries and the system share sheet. No SNS app is installed here; the share answer comes
/// back as on Android, through the OnAndroidShareCallback message to SocialManager.
/// </summary>
public static class SystemUtils
{
	private static Action<bool> s_shareCallback;

	public static bool IsFBInstalled()
	{
		return false;
	}

	public static bool HasSNSOfType(SocialNetworkType _type)
	{
		return false;
	}

	public static void ShareAndroid(string _message, Action<bool> _callback)
	{
		s_shareCallback = _callback;
		Debug.Log("[Share] " + _message);
	}

	public static void OnAndroidShareCallback(bool _completed)
	{
		Action<bool> callback = s_shareCallback;
		s_shareCallback = null;
		if (null != callback) { callback(_completed); }
	}
}
