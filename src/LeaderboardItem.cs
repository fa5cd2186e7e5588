/*
 * One leaderboard row. Its write-only properties push a player's rank, name, score, avatar and
 * highlight into NGUI widgets, and each one skips its widget when that widget is unassigned. Index
 * and IsPlayer both write the background color, so whichever is set last wins.
 */
using UnityEngine;
[RequireComponent(typeof(AutoResizeWidget))]
public class LeaderboardItem : ZenvaVio.CustomBehaviour
{
	[SerializeField]
	private UILabel m_name;
	[SerializeField]
	private UILabel m_index;
	[SerializeField]
	private UISprite m_medal;
	[SerializeField]
	private UILabel m_score;
	[SerializeField]
	private UITexture m_picture;
	[SerializeField]
	private UISprite m_colorBg;
	[SerializeField]
	private Color m_normalColor;
	[SerializeField]
	private Color m_playerColor;
	[SerializeField]
	private Color[] m_rankColors = new Color[3];
	private static string[] s_medalSpriteNames = new string[]
	{
		"icon_leaderboard_gold",
		"icon_leaderboard_silver",
		"icon_leaderboard_bronze",
	};
	[SerializeField]
	private int m_anchorWidthOffset;
	
	public string Name
	{
		set
		{
			if (null != m_name)
			{
				m_name.text = value;
			}
		}
	}
	
	public bool IsPlayer
	{
		set
		{
			if (null != m_colorBg)
			{
				// Turn into player color.
				m_colorBg.color = value ? m_playerColor : m_normalColor;
			}
		}
	}
	
	public int Index
	{
		set
		{
			// Ranking
			if (null != m_index)
			{
				// Index is zero-based but shown one-based with at least two digits: 0 gives "01.",
				// 11 gives "12." and 99 gives "100.".
				m_index.text = (value + 1).ToString("D2") + ".";
			}
			// Background color (for upper 3).
			if (null != m_colorBg)
			{
				// With the default three rank colors, indices 0 to 2 get their own rank color and
				// every later row gets the normal color.
				m_colorBg.color = (value < m_rankColors.Length) ? m_rankColors[value] : m_normalColor;
			}
			// Gold, Silver, Bronze
			if (null != m_medal)
			{
				if (value < s_medalSpriteNames.Length)
				{
					m_medal.spriteName = s_medalSpriteNames[value];
					m_medal.enabled = true;
				}
				else
				{
					m_medal.enabled = false;
				}
			}
		}
	}
	
	public int Score
	{
		set
		{
			if (null != m_score)
			{
				m_score.text = value.ToString();
			}
		}
	}
	
	public Texture pictureTexture
	{
		set
		{
			if (null != m_picture)
			{
				m_picture.mainTexture = value;
			}
		}
	}

	public UIPanel scrollRoot
	{
		set
		{
			if (null == value)
			{
				return;
			}
			
			// RequireComponent on the class keeps an AutoResizeWidget on this object, so this
			// lookup has a component to return.
			AutoResizeWidget autoResize = gameObject.GetComponent<AutoResizeWidget>();
			autoResize.UpdateAnchor(value, m_anchorWidthOffset);
		}
	}
}
