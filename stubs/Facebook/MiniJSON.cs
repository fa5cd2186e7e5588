// Stands in for the Facebook SDK's MiniJSON: parses with System.Text.Json into MiniJSON's plain types.
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Dictionary<string, object>, List<object>, string, long, double, bool or null; null for bad JSON.
		public static object Deserialize(string _json)
		{
			if (null == _json) { return null; }
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(_json))
				{
					return Convert(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object Convert(JsonElement _e)
		{
			switch (_e.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in _e.EnumerateObject()) { dict.Add(p.Name, Convert(p.Value)); }
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in _e.EnumerateArray()) { list.Add(Convert(item)); }
				return list;
			case JsonValueKind.String: return _e.GetString();
			case JsonValueKind.Number: long l; return _e.TryGetInt64(out l) ? (object)l : _e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}
}
