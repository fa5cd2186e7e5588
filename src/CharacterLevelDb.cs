using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per level (0-based): the total xp at which the level is left, the score bonus in percent and
/// the mango reward. Data/CharacterLevel.csv: level,xp,bonus,reward.
/// </summary>
public class CharacterLevelDb
{
	private Dictionary<int, int[]>	m_levels = new Dictionary<int, int[]>();
	private int						m_maxLevel;

	public CharacterLevelDb()
	{
		foreach (string[] row in Database.ReadTable("CharacterLevel.csv"))
		{
			int level = int.Parse(row[0]);
			m_levels[level] = new int[] { int.Parse(row[1]), int.Parse(row[2]), int.Parse(row[3]) };
			m_maxLevel = Mathf.Max(m_maxLevel, level);
		}
	}

	public int GetXp(int _level)
	{
		return m_levels[_level][0];
	}

	public int GetLevelBonus(int _level)
	{
		return m_levels[_level][1];
	}

	public int GetReward(int _level)
	{
		return m_levels[_level][2];
	}

	public int GetMaxLevel()
	{
		return m_maxLevel;
	}
}
