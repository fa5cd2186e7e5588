using UnityEngine;
using System.Runtime.InteropServices;

public class WechatBinding
{
	#region Native code
	
	// Init wechatmanager
	[DllImport ("__Internal")]
	private static extern void _wechatInit(string appId, string description);
		
	// Open wechat and share the message.
	[DllImport ("__Internal")]
	private static extern bool _wechatShareMessage(string message);

	#endregion

	private static bool initialized = false;

	private static bool checkInitialized()
	{
		// Reports ready only on iOS and only once initialized is true.
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			return false;
		}
		
		if (initialized)
		{
			return true;
		}
		
		Debug.Log("Please call WechatBinding.init() before using any other features of this library.");
		return false;
	}
}
