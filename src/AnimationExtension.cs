/*
 * Adds a GetFrame extension to AnimationState that multiplies its normalized time by the clip's
 * frame rate and truncates to an int.
 */
using UnityEngine;

public static class AnimationExtension
{
	public static int GetFrame(this AnimationState _anim)
	{
		return (int)(_anim.normalizedTime * _anim.clip.frameRate);
	}
}
