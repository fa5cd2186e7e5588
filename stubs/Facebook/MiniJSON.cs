// Stands in for the Facebook SDK's MiniJSON: parses with System.Text.Json into MiniJSON's plain types.
using System.Linq;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Dictionary<string, object>, List<object>, string, long, double, bool or null; null for bad JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return Convert(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
			case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}
}
