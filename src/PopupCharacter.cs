/*
 * Switches a popup character between random idle animations and a celebration. Yeah plays the
 * celebration, swaps in the celebration texture and hides the ball; RandomIdle picks an idle
 * animation, shows the ball and restores the texture. Awake keeps the material's original texture
 * so that RandomIdle can restore it. Update returns to idle once the celebration has looped past
 * the requested repeat count.
 */
using ZenvaVio;
using UnityEngine;

[RequireComponent(typeof(AnimationManager))]
public class PopupCharacter : ZenvaVio.CustomBehaviour 
{
#region Inspector
	[SerializeField] private AnimationSet m_yeahAnimation = null;
	[SerializeField] private AnimationSet[] m_idleAnimations = null;

	[SerializeField] private Renderer m_characterModel = null;
	[SerializeField] private Renderer m_ballModel = null;

	[SerializeField] private Texture m_yeahTexture = null;
#endregion
	
#region Members
	/// <summary>
	/// A negative value means Update never ends the celebration; it lasts until another call
	/// changes the animation.
	/// </summary>
	private int m_numRepeat = 0;
	private Texture m_defaultTexture = null;
	
	private AnimationManager m_animationManager = null;
#endregion
    
#region Callbacks
	void Awake()
	{
		m_animationManager = gameObject.GetComponent<AnimationManager>();

		if (null != m_characterModel) 
		{
			// Reading material gives this renderer its own material instance, so the texture swaps
			// do not touch other renderers that share the original.
			m_defaultTexture = m_characterModel.material.mainTexture;
		}
	}

	void Start() 
	{	
		RandomIdle();	
	}
#endregion
	
#region Methods

	public void RandomIdle()
	{
		if (m_idleAnimations != null)
		{
			// GetRandomItem returns null for an empty array, and that null is passed to Play
			// unchanged.
			m_animationManager.Play(m_idleAnimations.GetRandomItem() as AnimationSet);
		}

		if (null != m_ballModel) { m_ballModel.gameObject.SetActive(true); }	
		// The texture is restored only when a celebration texture is set, since otherwise it was
		// never swapped.
		if (null != m_yeahTexture && null != m_characterModel) { m_characterModel.material.mainTexture = m_defaultTexture; }
	}

	public void Yeah(int _numRepeat = -1)
	{
		if (m_yeahAnimation != null) 
		{ 
			m_animationManager.Play(m_yeahAnimation); 
		}

		if (null != m_yeahTexture && null != m_characterModel) 
		{ m_characterModel.material.mainTexture = m_yeahTexture;  }
		if ( null != m_ballModel ) { m_ballModel.gameObject.SetActive(false); }

		m_numRepeat = _numRepeat;
	}
#endregion

#region Properties
#endregion

#region Event/Callback Functions
	void Update()
	{
		if (m_animationManager.IsPlaying(m_yeahAnimation))
		{
			// The integer part of normalizedTime counts completed loops, so _numRepeat 0 returns
			// to idle after one full play and 1 after two.
			if (m_numRepeat >= 0 && (int)m_animationManager.playingAnim.normalizedTime > m_numRepeat)
			{
				RandomIdle();
			}
		}
		else if (m_idleAnimations != null && m_idleAnimations.Length > 1)
		{
		}
	}
#endregion
}
