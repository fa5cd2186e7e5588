/*
 * Requests each game-wide singleton when the scene loads, through GetInstanceOrCreate with the
 * prefab assigned in the inspector. The player data is the exception: it is requested by a name
 * string instead of a prefab. Other scripts read these singletons through their instance
 * properties, some without a null check, so they depend on this component being in the scene.
 */
using ZenvaVio;
using UnityEngine;

public class SytemInit : MonoBehaviour 
{
#region Inspector
	[SerializeField] private AchievementManager m_achievementManagerPrefab = null;
	[SerializeField] private SoundManager m_soundManagerPrefab = null;
	[SerializeField] private Option m_optionPrefab = null;
	[SerializeField] private Localization m_localizationPrefab = null;
	[SerializeField] private RenderSettingManager m_renderSettingsPrefab = null;
	[SerializeField] private ChartboostManager m_chartBoostManagerPrefab = null;
	[SerializeField] private SocialManager m_socialManagerPrefab = null;
	[SerializeField] private AppLiftNativeAd m_appliftNativeAdPrefab = null;
	[SerializeField] private GoogleAnalyticsManager m_googleAnalyticsManager = null;
	[SerializeField] private WechatManager m_wechatManager = null;
	[SerializeField] private AndroidBackButtonManager m_backButtonManager = null;
#endregion
	
	/// <summary>
	/// Running in Awake requests the singletons before the Start of objects loaded with this scene,
	/// such as the share label's SocialManager lookup.
	/// </summary>
	void Awake()
	{
		// automatically creates instances of these singletons
		PlayerPersistantData.GetInstanceOrCreate("PlayerInfo");
		AchievementManager.GetInstanceOrCreate(m_achievementManagerPrefab);
		SoundManager.GetInstanceOrCreate(m_soundManagerPrefab);
		Option.GetInstanceOrCreate(m_optionPrefab);
		Localization.GetInstanceOrCreate (m_localizationPrefab);
		RenderSettingManager.GetInstanceOrCreate(m_renderSettingsPrefab);
		// LoadLevelButton reads ChartboostManager.instance directly, so it relies on this request
		// having happened first.
		ChartboostManager.GetInstanceOrCreate(m_chartBoostManagerPrefab);
		SocialManager.GetInstanceOrCreate(m_socialManagerPrefab);
		AppLiftNativeAd.GetInstanceOrCreate(m_appliftNativeAdPrefab);
		GoogleAnalyticsManager.GetInstanceOrCreate(m_googleAnalyticsManager);
		WechatManager.GetInstanceOrCreate(m_wechatManager);
		AndroidBackButtonManager.GetInstanceOrCreate(m_backButtonManager);
	}
}
