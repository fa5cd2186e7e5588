/*
 * Opens the store page in the Android store app through a market URL when pressed, logging the URL
 * first.
 */
using ZenvaVio;
using UnityEngine;

public class RateButton : CustomBehaviour 
{
	private const string URL_FORMAT_IOS6 = @"itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id={0}";
	private const string URL_FORMAT_IOS7 = @"itms-apps://itunes.apple.com/app/id{0}";
	/// <summary>
	/// {0} is replaced by the package id when the URL is built.
	/// </summary>
	private const string URL_FORMAT_ANDROID = @"market://details?id={0}";

	public void OnPressed()
	{
		string _url = string.Format(URL_FORMAT_ANDROID, "com.zenvavio.footballrush"); 
		
		if (!string.IsNullOrEmpty(_url))
		{
			Debug.Log("Opening rate URL = " + _url);
			Application.OpenURL(_url);
		}
	}
}
