using UnityEngine;

namespace ZenvaVio {
	/// <summary>
	/// Bools and int arrays over PlayerPrefs; an array is kept as one comma-separated string.
	/// </summary>
	public static class PlayerPrefUtils {
		public static void SetBool(string _key, bool _value) {
			PlayerPrefs.SetInt(_key, _value ? 1 : 0);
		}

		public static bool GetBool(string _key, bool _default) {
			return 0 != PlayerPrefs.GetInt(_key, _default ? 1 : 0);
		}

		public static void SetIntArray(string _key, int[] _values) {
			PlayerPrefs.SetString(_key, string.Join(",", _values));
		}

		/// <summary>
		/// Always _length entries; those not stored are 0.
		/// </summary>
		public static int[] GetIntArray(string _key, int _length) {
			int[] values = new int[_length];
			string stored = PlayerPrefs.GetString(_key, string.Empty);
			if (0 == stored.Length) { return values; }

			string[] parts = stored.Split(',');
			for (int i = 0; i < _length && i < parts.Length; ++i) {
				values[i] = int.Parse(parts[i]);
			}
			return values;
		}
	}
}
