/*
 * Singleton that takes a string result in OnCallbackFromPlugin and passes it as a bool to every
 * OnShareCallback listener.
 */
using UnityEngine;

public class WechatManager : ZenvaVio.SingletonBehaviour<WechatManager>
{
	public delegate void ShareCallback(bool result);
	public ShareCallback OnShareCallback;

	[SerializeField]
	private string m_appId;

	[SerializeField]
	private string m_description;

	private void Awake()
	{
		Init();
		// Kept across scene loads, so listeners in later scenes can still receive results.
		DontDestroyOnLoad(gameObject);
	}

	private void Init()
	{
	}

	public bool Share(string message)
	{
		return false;
	}

	private void OnCallbackFromPlugin(string result)
	{
		Debug.Log("WechatManager.OnCallbackFromPlugin(" + result + "), listeners=" + (null == OnShareCallback ? 0 : OnShareCallback.GetInvocationList().Length));
		if (null != OnShareCallback)
		{
			// Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException
			// on other text.
			bool bResult = System.Convert.ToBoolean(result);
			OnShareCallback(bResult);
		}
	}
}
