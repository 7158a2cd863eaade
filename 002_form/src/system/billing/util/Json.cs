using System.Text.Json;
using System.Text.Json.Nodes;

namespace system.billing.util
{
	/// <summary>
	/// Reads and completes the flat JSON of a store receipt.
	/// </summary>
	public class Json
	{
		/// <summary>
		/// The value of a top-level key as text (strings unquoted, numbers as written), or null
		/// when the key is missing or the text is not a JSON object.
		/// </summary>
		public static string ReadJSon(string json, string key)
		{
			JsonObject obj = Parse(json);
			if (obj == null || !obj.ContainsKey(key) || obj[key] == null)
			{
				return null;
			}
			JsonNode node = obj[key];
			if (node is JsonValue v && v.TryGetValue<string>(out string s))
			{
				return s;
			}
			return node.ToJsonString();
		}

		/// <summary>
		/// Adds orderId and purchaseTime when the receipt lacks them and a value is given; values
		/// already in the receipt are kept.
		/// </summary>
		public static string AdjustJson(string json, string orderId, string purchaseTime)
		{
			JsonObject obj = Parse(json);
			if (obj == null)
			{
				return json;
			}
			bool changed = false;
			if (!string.IsNullOrEmpty(orderId) && !obj.ContainsKey("orderId"))
			{
				obj["orderId"] = orderId;
				changed = true;
			}
			if (!string.IsNullOrEmpty(purchaseTime) && !obj.ContainsKey("purchaseTime") && long.TryParse(purchaseTime, out long time))
			{
				obj["purchaseTime"] = time;
				changed = true;
			}
			return changed ? obj.ToJsonString() : json;
		}

		private static JsonObject Parse(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			try
			{
				return JsonNode.Parse(json) as JsonObject;
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}
