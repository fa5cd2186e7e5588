/*
 * Plays the configured sound effect through SoundPlayer when the NGUI press goes down, not when it
 * is released.
 */
using UnityEngine;

public class ButtonSfx : MonoBehaviour
{
#region Inspector

	[SerializeField] private string m_soundFx = "UI_BUTTON";

#endregion
	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			SoundPlayer.PlaySfx(m_soundFx);
		}
	}
}
