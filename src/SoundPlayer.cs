/// <summary>
/// Sound calls by id, handed to the SoundManager when there is one.
/// </summary>
public static class SoundPlayer
{
	public static void PlaySfx(string _id)
	{
		// With no SoundManager in the world the call is dropped silently; the instance is looked
		// up again while none is found, so one made later is picked up.
		if (null != SoundManager.instance) { SoundManager.instance.PlaySfx(_id); }
	}

	public static void StopSfx(string _id)
	{
		if (null != SoundManager.instance) { SoundManager.instance.StopSfx(_id); }
	}

	public static void PlayBgm(string _id, bool _replay)
	{
		if (null != SoundManager.instance) { SoundManager.instance.PlayBgm(_id, _replay); }
	}

	public static void StopBgm(string _id)
	{
		if (null != SoundManager.instance) { SoundManager.instance.StopBgm(_id); }
	}

	public static bool IsBgmPlaying(string _id)
	{
		// Reports false when there is no SoundManager, since the && stops before the null instance
		// is used.
		return null != SoundManager.instance && SoundManager.instance.IsBgmPlaying(_id);
	}
}
