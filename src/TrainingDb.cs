/*
 * Parses Training.csv once, in the constructor, into Achievement entries keyed by id. Every getter
 * looks the id up and throws KeyNotFoundException for an unknown one.
 */
using System.Collections.Generic;

/// <summary>
/// The achievements. Data/Training.csv: id,description key,bronze,silver,gold targets,bronze,
/// silver,gold rewards,Game Center id.
/// </summary>
public class TrainingDb
{
	private Dictionary<string, Achievement>	m_entries = new Dictionary<string, Achievement>();

	public TrainingDb()
	{
		foreach (string[] row in Database.ReadTable("Training.csv"))
		{
			Achievement entry = new Achievement();
			entry.id = row[0];
			entry.description = row[1];
			for (int i = 0; i < (int)Achievement.Tier.MAX; ++i)
			{
				// For the three tiers, targets come from columns 2, 3 and 4 and rewards from
				// columns 5, 6 and 7; int.Parse throws on a cell that is not a whole number.
				entry.targets[i] = int.Parse(row[2 + i]);
				entry.rewards[i] = int.Parse(row[5 + i]);
			}
			entry.gamecenterId = row[8];
			// Add throws on an id that repeats in the table.
			m_entries.Add(entry.id, entry);
		}
	}

	public IEnumerable<string> ids
	{
		get { return m_entries.Keys; }
	}

	public string GetDescription(string _id)
	{
		return m_entries[_id].description;
	}

	public int[] GetTargets(string _id)
	{
		return m_entries[_id].targets;
	}

	public int[] GetRewards(string _id)
	{
		return m_entries[_id].rewards;
	}

	public string GetGameCenterAchievementID(string _id)
	{
		return m_entries[_id].gamecenterId;
	}
}
