using ZenvaVio;

/// <summary>
/// Render settings service made at boot and kept across scenes.
/// </summary>
public class RenderSettingManager : SingletonBehaviour<RenderSettingManager>
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
