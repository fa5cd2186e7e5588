using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's tables, kept as comma-separated files in the Data folder beside the game; lines
/// starting with # are comments.
/// </summary>
public class Database
{
	public static List<string[]> ReadTable(string _fileName)
	{
		List<string[]> rows = new List<string[]>();
		foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", _fileName)))
		{
			string text = line.Trim();
			if (text.Length > 0 && !text.StartsWith("#"))
			{
				rows.Add(text.Split(','));
			}
		}
		return rows;
	}
}
