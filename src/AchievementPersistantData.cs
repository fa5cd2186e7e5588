/*
 * Keeps achievement progress in PlayerPrefs under the keys achievement.<id>.progress<tier> and
 * achievement.<id>.reward. Load rebuilds every record from scratch for the ids TrainingDb lists,
 * and Save writes every record back and then flushes.
 */
using System.Collections.Generic;
using UnityEngine;
using ZenvaVio;

/// <summary>
/// Achievement progress kept in PlayerPrefs, one record per TrainingDb id (zero when never saved).
/// </summary>
public class AchievementPersistantData : PersistantData<AchievementPersistantData>
{
	[System.Serializable]
	public class Record
	{
		/// <summary>
		/// There is one progress value per tier, so each id has Tier.MAX progress keys.
		/// </summary>
		public float[]	progresses = new float[(int)Achievement.Tier.MAX];
		public int		rewardIndex;
	}

	private const string KEY_PREFIX = "achievement.";

	private Dictionary<string, Record>	m_records = new Dictionary<string, Record>();

	public Dictionary<string, Record> records
	{
		get { return m_records; }
	}

	public override void Load()
	{
		// Clearing first makes the records match TrainingDb's current ids, so Load can run again
		// without Add throwing on a duplicate key.
		m_records.Clear();
		foreach (string id in Singleton<TrainingDb>.instance.ids)
		{
			string key = KEY_PREFIX + id;
			Record record = new Record();
			for (int i = 0; i < record.progresses.Length; ++i)
			{
				record.progresses[i] = PlayerPrefs.GetFloat(key + ".progress" + i);
			}
			record.rewardIndex = PlayerPrefs.GetInt(key + ".reward");
			m_records.Add(id, record);
		}
	}

	public override void Save()
	{
		foreach (KeyValuePair<string, Record> pair in m_records)
		{
			string key = KEY_PREFIX + pair.Key;
			for (int i = 0; i < pair.Value.progresses.Length; ++i)
			{
				PlayerPrefs.SetFloat(key + ".progress" + i, pair.Value.progresses[i]);
			}
			PlayerPrefs.SetInt(key + ".reward", pair.Value.rewardIndex);
		}
		PlayerPrefs.Save();
	}
}
