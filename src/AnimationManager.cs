using UnityEngine;
using ZenvaVio;

/// <summary>
/// Plays AnimationSets on the Animation component and keeps the state of the one playing.
/// </summary>
[RequireComponent(typeof(Animation))]
public class AnimationManager : CustomBehaviour
{
	public AnimationState playingAnim { get; private set; }

	public void Play(AnimationSet _set)
	{
		if (null == _set) { return; }
		animation.Play(_set.clipName);
		playingAnim = animation[_set.clipName];
	}

	public bool IsPlaying(AnimationSet _set)
	{
		return null != _set && animation.IsPlaying(_set.clipName);
	}
}
