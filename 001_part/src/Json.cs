using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JALVANEX_MiniJSON
{
	/// <summary>
	/// JSON text to and from plain objects: an object is a Dictionary&lt;string, object&gt;, an array a
	/// List&lt;object&gt;, a whole number a long, any other number a double, then string, bool and null.
	/// The text itself is read and written by System.Text.Json.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// The value of the JSON text, or null if the text is null or not valid JSON.
		/// </summary>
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
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// JSON text of a value: any IDictionary (keys as text) or IList, string, char, bool, number
		/// or null. Anything else (an enum, say) is written as its ToString text.
		/// </summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				JsonWriterOptions options = new JsonWriterOptions();
				options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						dict[p.Name] = ToObject(p.Value);
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l))
					{
						return l;
					}
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void Write(Utf8JsonWriter writer, object obj)
		{
			if (obj == null)
			{
				writer.WriteNullValue();
			}
			else if (obj is bool)
			{
				writer.WriteBooleanValue((bool)obj);
			}
			else if (obj is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)obj)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (obj is IList)
			{
				writer.WriteStartArray();
				foreach (object item in (IList)obj)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (obj is float)
			{
				writer.WriteNumberValue((float)obj);
			}
			else if (obj is double)
			{
				writer.WriteNumberValue((double)obj);
			}
			else if (obj is sbyte || obj is byte || obj is short || obj is ushort || obj is int || obj is uint
				|| obj is long || obj is ulong || obj is decimal)
			{
				writer.WriteNumberValue(Convert.ToDecimal(obj, CultureInfo.InvariantCulture));
			}
			else
			{
				writer.WriteStringValue(obj.ToString());
			}
		}
	}
}
