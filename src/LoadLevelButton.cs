/*
 * Loads the scene named in the inspector when clicked, showing a ChartboostManager interstitial
 * first when the target is StartScreen.
 */
using ZenvaVio;
using UnityEngine;
using System.Collections;

public class LoadLevelButton : MonoBehaviour 
{
#region Inspector
	[SerializeField] private string m_level = string.Empty;
#endregion

	public void OnButtonClick()
	{
		if ("StartScreen" == m_level)
		{
			ChartboostManager.instance.ShowInterstitial();
		}
		Application.LoadLevel(m_level);
	}

#region Member Functions
	/// <summary>
	/// This coroutine waits 0.3 seconds of scaled time and then loads the same scene.
	/// </summary>
	private IEnumerator LoadLevel()
	{
		yield return new WaitForSeconds(0.3f);
		Application.LoadLevel(m_level);
	}
#endregion
}
