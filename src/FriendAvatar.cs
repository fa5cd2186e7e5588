/*
 * Shows the friend the player is chasing in the kick-off ranking: a trophy when the player is
 * first, otherwise the score gap to that target, plus the friend's avatar texture or a default
 * sprite. Start hides every child and waits frame by frame for KickOffBonusManager to exist. It
 * then applies the current rank and follows rank and avatar events, while Update refreshes the gap
 * text each frame.
 */
using System.Collections;
using UnityEngine;
using ZenvaVio;

public class FriendAvatar : GamePlayUI
{
	[SerializeField]
	private UISprite m_defaultAvatar ;
	[SerializeField]
	private UITexture m_avatarTexture;
	
	[SerializeField]
	private UILabel m_friendScore;
	
	[SerializeField]
	private UISprite m_throphy;

	private KickOffBonusManager m_kickOffManager;

	private Texture avatarTexture
	{
		get
		{
			return (m_avatarTexture != null) ? m_avatarTexture.mainTexture : null; 
		}
		set
		{
			if(m_avatarTexture != null)
			{
				m_avatarTexture.mainTexture = value;
			}
			// A null texture hides the texture widget's object.
			m_avatarTexture.gameObject.SetActive(value != null);
		}
	}

	private IEnumerator Start ()
	{
		// Children stay hidden until a rank update turns parts back on.
		for (int i=0; i< transform.childCount; i++)
			transform.GetChild(i).gameObject.SetActive(false);
		

		if (m_avatarTexture == null)
		{
			// Without a texture widget nothing is subscribed and m_kickOffManager stays null, so
			// Update does nothing.
			yield break;
		}
		
		while(ZenvaVio.SingletonBehaviour<KickOffBonusManager>.instance == null){
			yield return null;
		}
		m_kickOffManager = ZenvaVio.SingletonBehaviour<KickOffBonusManager>.instance;
		OnPlayerRankUpdated(m_kickOffManager.playerRank, null, m_kickOffManager.targetInfo);
		
		m_kickOffManager.onFriendAvatarChange += OnAvatarLoaded;
		m_kickOffManager.onPlayerRankUpdated += OnPlayerRankUpdated;
	}

	protected override void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
	{
		
	}
	
	void UpdateAvatar(Texture _avatarTexture)
	{
		avatarTexture = _avatarTexture;
		
		if(m_defaultAvatar != null)
		{
			m_defaultAvatar.gameObject.SetActive(_avatarTexture == null);
		}
	}
	
	void OnPlayerRankUpdated(int _newPlayerRank, PlayerInfo _overTakenTarget, PlayerInfo _nextTarget)
	{
		// No target, or a target with no score yet, hides the whole avatar.
		if (_nextTarget == null || _nextTarget.Score == 0) 
		{
			Debug.LogWarning("KickOffBonusManager has not yet initialised or no high-score recorded. _nextTarget: " + _nextTarget);
			this.gameObject.SetActive(false);
			return;
		} 
		this.gameObject.SetActive(true);
		
		bool isFirst = _newPlayerRank == 0;
		// Clears the avatar on every rank change, showing the default sprite until
		// onFriendAvatarChange delivers a texture.
		UpdateAvatar(null);
		
		if (_nextTarget == null) 
		{
			if(m_throphy != null)
			{ 
				m_throphy.gameObject.SetActive(false);
			}
			
			if(m_friendScore != null)
			{
				m_friendScore.gameObject.SetActive(false);
			}
		} 
		else if (isFirst) 
		{
			if(m_throphy != null)
			{
				m_throphy.gameObject.SetActive(true);
			}
			
			if(m_friendScore !=null)
			{
				m_friendScore.gameObject.SetActive(false);
			}
			
			// Rank 0 means first place, where the default sprite is hidden too, leaving just the
			// trophy.
			if(m_defaultAvatar != null)
			{
				m_defaultAvatar.gameObject.SetActive(false);
			}
			
		} 
		else 
		{
			if(m_throphy != null)
			{
				m_throphy.gameObject.SetActive(false);
			}
			
			if(m_friendScore !=null)
			{
				m_friendScore.gameObject.SetActive(true);
			}
		}
	}
	
	void OnAvatarLoaded(Texture _texture)
	{
		UpdateAvatar(_texture);
	}
	
	void Update()
	{
		if(m_kickOffManager == null)
			return ;
		
		
		if(m_friendScore != null)
		{
			m_friendScore.text = m_kickOffManager.targetScoreDiff.ToString();
		}


	}
}
