// Stand-in for the Gartevik app's REST backend (not available here): JSON helpers for the in-memory rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GartevikApi
{
    /// <summary>
    /// Rows are JsonObjects whose names match case-insensitively, as the app's Newtonsoft reader
    /// matches them. Values are always read through their JSON text, so parsed and created values
    /// behave the same.
    /// </summary>
    public static class Json
    {
        public static readonly JsonNodeOptions Options = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        /// <summary>Text as written to the wire: '+', '€' and accents stay as they are.</summary>
        private static readonly JsonSerializerOptions Writer = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string Text(this JsonNode node) => node?.ToJsonString(Writer) ?? "null";

        public static JsonObject Obj() => new JsonObject(Options);

        public static JsonNode Parse(string text) => string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, Options);

        public static JsonObject Copy(this JsonObject row) => row == null ? null : (JsonObject)row.DeepClone();

        public static JsonArray Array(IEnumerable<JsonObject> rows)
        {
            var array = new JsonArray(Options);
            foreach (var row in rows) { array.Add(row.Copy()); }
            return array;
        }

        public static IEnumerable<JsonObject> Rows(this JsonObject row, string name) =>
            (row?[name] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();

        public static string Str(this JsonObject row, string name)
        {
            var node = row?[name];
            if (node == null) { return null; }
            if (node is JsonValue value && value.GetValueKind() == JsonValueKind.String) { return JsonSerializer.Deserialize<string>(value.ToJsonString()); }
            return node is JsonValue ? node.ToJsonString() : null;
        }

        public static decimal? Dec(this JsonObject row, string name) =>
            decimal.TryParse(row.Str(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : (decimal?)null;

        public static int? Int(this JsonObject row, string name) => row.Dec(name) is decimal d ? (int)d : (int?)null;

        public static int Id(this JsonObject row) => row.Int("ID") ?? 0;

        public static bool? Bool(this JsonObject row, string name)
        {
            var text = row.Str(name);
            if (text == null) { return null; }
            if (bool.TryParse(text, out var b)) { return b; }
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d != 0 : (bool?)null;
        }

        public static bool Is(this JsonObject row, string name) => row.Bool(name) == true;

        public static DateTimeOffset? Date(this JsonObject row, string name) => ParseDate(row.Str(name));

        public static Guid? Guid(this JsonObject row, string name) =>
            System.Guid.TryParse(row.Str(name), out var g) && g != System.Guid.Empty ? g : (Guid?)null;

        public static TimeSpan? Time(this JsonObject row, string name) =>
            TimeSpan.TryParse(row.Str(name), CultureInfo.InvariantCulture, out var t) ? t : (TimeSpan?)null;

        /// <summary>Dates without an offset are taken as UTC, as the app's 'yyyy-MM-dd' filters mean.</summary>
        public static DateTimeOffset? ParseDate(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length < 10 || !char.IsDigit(text[0]) || text[4] != '-') { return null; }
            return DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d) ? d : (DateTimeOffset?)null;
        }

        /// <summary>Writes a value the way the app's Newtonsoft writes it (ISO dates with offset, hh:mm:ss, GUID "D").</summary>
        public static JsonObject Set(this JsonObject row, string name, object value)
        {
            row[name] = value switch
            {
                null => null,
                JsonNode node => node.Parent == null ? node : node.DeepClone(),
                DateTimeOffset d => JsonValue.Create(d.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", CultureInfo.InvariantCulture)),
                DateTime d => JsonValue.Create(d.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture)),
                TimeSpan t => JsonValue.Create(t.ToString("c", CultureInfo.InvariantCulture)),
                Guid g => JsonValue.Create(g.ToString()),
                _ => JsonSerializer.SerializeToNode(value, value.GetType())
            };
            return row;
        }

        /// <summary>Copies the body's members onto the row, except the ones named.</summary>
        public static void Merge(this JsonObject row, JsonObject body, params string[] except)
        {
            foreach (var pair in body.ToList())
            {
                if (!except.Contains(pair.Key, StringComparer.OrdinalIgnoreCase)) { row.Set(pair.Key, pair.Value?.DeepClone()); }
            }
        }
    }
}
