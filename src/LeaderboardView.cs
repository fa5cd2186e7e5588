/*
 * Builds a friends leaderboard. Friend records are deduplicated, the local player is inserted by
 * score, and one LeaderboardItem row is created per entry under a grid; a frame later the scroll
 * view is centred on the player's row. OnFriendsCallback is the single rebuild point, reached at
 * start, after an FB connect, when a friends fetch returns and on the "highscore_updated" message.
 * FB connection state drives the connect button and connect panel, while the Game Center button
 * logs in on demand and then opens the leaderboard UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LeaderboardView : MonoBehaviour 
{
	#region member fields

	[SerializeField]
	private LeaderboardItem m_itemPrefab;
	[SerializeField]
	private UIGrid m_itemRoot;
	[SerializeField]
	private UIScrollView m_scrollViewPanel;
	[SerializeField]
	private UIWidget m_connectPanel;
	[SerializeField]
	private UIButton m_connectButton;
	[SerializeField]
	private UIButton m_gameCenterButton;

	/// <summary>
	/// Set when a Game Center login is started from the button, so the leaderboard UI opens once
	/// that login succeeds.
	/// </summary>
	private bool m_autoShowLeaderboardUI = false;
	private List<PlayerInfo> m_players = new List<PlayerInfo>();
	/// <summary>
	/// Shared comparer that orders players by descending score, used for the binary-search insert
	/// of the local player.
	/// </summary>
	private static PlayerComparer s_playerComparer = new PlayerComparer();

	#endregion
	
	
	#region Methods

	private void Awake()
	{
		// Hide the game center button by default - for inactive game center user.
		if (null != m_gameCenterButton)
		{
			m_gameCenterButton.gameObject.SetActive(false);
		}
	}

	// Use this for initialization
	private void Start () 
	{
        // Without a SocialManager the list is never built.
        if (null == SocialManager.instance)
        {
            return;
        }

		// If FB is authorized, call connect function to get friends's scores
		if (SocialManager.instance.IsConnectedToFB()) 
		{
			OnConnectedToFB(true);
		}
		else 
		{
			// When not connected, a list holding only the local player is shown first; a reconnect
			// is then started automatically if FB access was granted before.
			OnFriendsCallback(null);
			// See if FB has access; Unity's cache gets cleared every time 
			if (SocialManager.instance.HasAuthorizedFB()) 
			{
				OnFBConnectButton();
			}
		}
	}

	private void OnEnable()
	{
		// Paired with the Unregister in OnDisable, so the handler is attached only while the view
		// is active.
		ZenvaVio.Messenger.Register("highscore_updated", OnHighscoreUpdated);
	}

	private void OnDisable()
	{
		ZenvaVio.Messenger.Unregister("highscore_updated", OnHighscoreUpdated);

		// Clear all of the callbacks on disable.
		Debug.Log("Clear Callbacks!");
        if (null != SocialManager.instance)
        {
            SocialManager.instance.ClearCallbacks();
            SocialManager.instance.ClearGameCenterCallbacks();
        }
	}

	private void OnHighscoreUpdated()
	{
		if (null != PlayerPersistantData.instance)
		{
			OnFriendsCallback(PlayerPersistantData.instance.socialData.friends);
		}
	}

	private void CheckSNSPanel()
	{
		if (null != m_connectPanel)
		{
			bool hasFb = SocialManager.instance.IsConnectedToFB();
			if (hasFb)
			{
				// Once destroyed, the panel reads as null, so later null checks in this class skip
				// it.
				Destroy(m_connectPanel.gameObject);
			}
		}
	}

	private void OnConnectedToFB(bool success)
	{
        if (null == SocialManager.instance)
        {
            return;
        }

		// Upates the FB status to "Connected"
		if (success)
		{
			if (null != PlayerPersistantData.instance)
			{
				// Friends already saved locally are shown right away; the fresh fetch below
				// rebuilds the list again when it returns.
				OnFriendsCallback(PlayerPersistantData.instance.socialData.friends);
			}

			// OnFriendsCallback() may finish before callback chain in ConnectToFB(). So, fetch it again.
			if (null != m_connectButton)
			{
				m_connectButton.isEnabled = false;
			}
			CheckSNSPanel();
			SocialManager.instance.UploadPlayerInfo();
			SocialManager.instance.FetchFriendsInfo(OnFriendsCallback, false);
		}
		else 
		{
			Debug.Log("Failed to connect to Facebook.");
			if (null != m_connectButton)
			{
				m_connectButton.isEnabled = true;
			}
		}
	}
	
	public void OnFBConnectButton()
	{
        if (null == SocialManager.instance)
        {
            return;
        }

        if (null != m_connectButton)
        {
            // The button stays disabled while the connect is in flight; OnConnectedToFB turns it
            // back on only on failure.
            m_connectButton.isEnabled = false;
        }

        if (SocialManager.instance.IsConnectedToFB()) 
		{
			Debug.Log ("We are already connected!");
            OnConnectedToFB(true);
			return;
		}

		SocialManager.instance.ConnectFB(OnConnectedToFB);
	}

	private void OnGameCenterLoggedIn()
	{
		if (m_autoShowLeaderboardUI)
		{
			Social.ShowLeaderboardUI();
		}
		m_autoShowLeaderboardUI = false;
		CheckSNSPanel();
	}

	public void OnGameCenterButton()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			if (null != m_gameCenterButton)
			{
				m_gameCenterButton.isEnabled = false;
			}
			m_autoShowLeaderboardUI = true;
			Debug.Log("Logging in to Game Center from Options screen.");
			// The callback runs later. The button is re-enabled whatever the result, and the
			// leaderboard UI opens only through OnGameCenterLoggedIn after a success.
			Social.localUser.Authenticate((bool success)=>
			{
				if (success)
				{
					Debug.Log("Authentication successful");
					string userInfo = "Username: " + Social.localUser.userName
						+ "\nUser ID: " + Social.localUser.id
						+ "\nIsUnderage: " + Social.localUser.underage;
					Debug.Log(userInfo);
					OnGameCenterLoggedIn();
				}
				else
				{
					Debug.Log("Authentication failed");
				}
				
				if (null != m_gameCenterButton)
				{
					m_gameCenterButton.isEnabled = true;
				}
			});
		}
	}

	private void ClearAllItemWidgets()
	{
		// Unity reports a destroyed component as null, so a callback arriving after this view is
		// destroyed stops here.
		if (null == this)
		{
			return;
		}
		
		LeaderboardItem[] allItems = GetComponentsInChildren<LeaderboardItem>();
		foreach (var item in allItems)
		{
			if (null == item)
			{
				continue;
			}
			// DestroyImmediate removes the rows now instead of at frame end, so the Reposition
			// later in the same call sees only the new rows.
			DestroyImmediate(item.gameObject);
		}
	}

	private void OnFriendsCallback(List<PlayerInfo> friends)
	{
		if (null == SocialManager.instance)
		{
			return;
		}

		// Clear all the previous list.
		m_players.Clear();

		// Clear all the items widgets
		ClearAllItemWidgets();

		if (null != friends && 0 < friends.Count)
		{
			// HashSet.Add returns false for an FBID already seen, so only the first record for
			// each FBID is kept.
			HashSet<string> registered = new HashSet<string>();
			foreach (var player in friends)
			{
				// Kick out duplicated record.
				if (registered.Add(player.FBID))
				{
					m_players.Add(player);
				}
			}
		}

		// Insert the local player at its sorted position
		var cachedPlayer = SocialManager.instance.CachedPlayer;
		// BinarySearch expects m_players to be in descending score order already, which this
		// method does not enforce. Example: with scores 500, 300, 100 and a player score of 200,
		// the search misses with ~2, so the player goes in at 2, between 300 and 100. On an equal
		// score, the player goes in before the matched entry.
		int index = m_players.BinarySearch(cachedPlayer, s_playerComparer);
		if (index < 0)
		{
            index = ~index;
		}
        m_players.Insert(index, cachedPlayer);
        Debug.Log("Inserted player at index = " + index);

        // Log the players
		foreach (var player in m_players)
		{
			Debug.Log(player.Name + " => " + player.Score);
		}

		if (null == m_itemPrefab || null == m_itemRoot)
		{
			Debug.Log("Item prefab or item root has not been assigned.");
			return;
		}
		
		if (null == m_scrollViewPanel || null == m_scrollViewPanel.panel)
		{
			Debug.Log("Scroll view has not been assigned.");
			return;
		}

		m_scrollViewPanel.panel.UpdateAnchors();

		// Hide the connect panel
		if (null != m_connectPanel)
		{
			// The panel is hidden while rows are rebuilt; AutoScroll moves it below the last row
			// and shows it again.
			m_connectPanel.gameObject.SetActive(false);
		}

		int itemCount = m_players.Count;
		for (int i = 0; i < itemCount; ++i)
		{
			// Create the item
			var obj = Instantiate(m_itemPrefab) as LeaderboardItem;
			// scrollRoot is set first so the row anchors to the panel. IsPlayer is set after Index
			// because both write the background color, and the player highlight must override the
			// rank color.
			obj.scrollRoot = m_scrollViewPanel.panel;
			obj.Index = i;
			obj.Name = m_players[i].Name;
			obj.Score = m_players[i].Score;
			obj.transform.parent = m_itemRoot.transform;
			obj.transform.localScale = Vector3.one;
			obj.gameObject.name = "Item " + i;

			// Player item
			if (cachedPlayer == m_players[i])
			{
				obj.IsPlayer = true;
			}

			// Invoke the avatar request on the spot
			SocialManager.instance.LoadPlayerPicture(obj.gameObject, m_players[i], OnPictureLoaded);
		}
		// The grid is laid out once, after all rows are parented to it.
		m_itemRoot.Reposition();

		// index is the local player's row from the insert above.
		StartCoroutine(AutoScroll(index));
	}

	private IEnumerator AutoScroll(int cellIndex)
	{
		// Wait for reposition is done
		yield return null;

		// Rows per page is the clip height divided by the cell height, truncated, and the scroll
		// index puts the player's row near the middle of the page. Example: clip 500 and cell 100
		// give 5 rows per page; row 7 gives 7 - 2 = 5, which with 20 players is clamped to 0..15,
		// so the view moves up 500 units.
		float clipHeight = m_scrollViewPanel.panel.baseClipRegion.w;
		int numItemPerPage = (int)(clipHeight / m_itemRoot.cellHeight);
		int scrollIndex = cellIndex - (numItemPerPage - 1) / 2;
		scrollIndex = Mathf.Clamp(scrollIndex, 0, m_players.Count - numItemPerPage);
		m_scrollViewPanel.ResetPosition();
		m_scrollViewPanel.MoveRelative(Vector3.up * m_itemRoot.cellHeight * scrollIndex);
		// Pulls the view back inside the content if the move overshot.
		m_scrollViewPanel.RestrictWithinBounds(true);

		// Adjust to set connect panel at the bottom
		if (null != m_connectPanel)
		{
			// The panel centre is placed half its height below a point Count cell heights down
			// from the grid origin. With 10 rows, cell height 100 and panel height 80, that is
			// -1000 - 40 = -1040.
			float bottomY = -m_players.Count * m_itemRoot.cellHeight - m_connectPanel.height * 0.5f;
			m_connectPanel.transform.SetLocalY(bottomY);
			m_connectPanel.gameObject.SetActive(true);
		}
	}
	
	private void OnPictureLoaded(GameObject target, Texture texture)
	{
		// The row may already have been destroyed by a later rebuild before its picture arrives.
		if (null == target)
		{
			return;
		}
		
		var item = target.GetComponent<LeaderboardItem>();
		if (null != item)
		{
			item.pictureTexture = texture;
		}
	}

	#endregion


	#region Classes

	private class PlayerComparer: IComparer<PlayerInfo>
	{
		/// <summary>
		/// Higher scores sort first; equal scores compare as 0.
		/// </summary>
		public int Compare(PlayerInfo p1, PlayerInfo p2)
		{
			if (p1.Score > p2.Score)
			{
				return -1;
			}
			if (p1.Score < p2.Score)
			{
				return 1;
			}
			return 0;
		}
	}

	#endregion
}
