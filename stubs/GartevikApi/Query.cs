// Stand-in for the Gartevik app's REST backend (not available here): the genericv2 search grammar, sort and paging.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace GartevikApi
{
    /// <summary>
    /// criteria: Field:op:value joined by :and: / :or: (and binds tighter) with parentheses; ops
    /// equals, not_equal, greater_than (>=), less_than (&lt;=), strictly_greater_than,
    /// strictly_less_than, like (% and _), isnull (empty value). Values are numbers, 0/1 for
    /// booleans, or single-quoted text and dates ('' is a quote). Field=value is read as equals.
    /// A row without IsActive counts as active, one without IsDeleted as not deleted.
    /// </summary>
    public static class Query
    {
        /// <summary>Filters, sorts, pages and projects rows from the request's query string.</summary>
        public static IEnumerable<JsonObject> Apply(IEnumerable<JsonObject> rows, IQueryCollection query, bool useCriteria = true)
        {
            if (useCriteria && query.ContainsKey("criteria"))
            {
                var match = Parse(query["criteria"].ToString());
                rows = rows.Where(match);
            }

            string sortBy = query["sort_by"].ToString(), sortOrder = query["sort_order"].ToString();
            if (sortBy.Length > 0 || sortOrder.Length > 0)
            {
                var keys = (sortBy.Length > 0 ? sortBy : "ID").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                bool descending = sortOrder.StartsWith("desc", StringComparison.OrdinalIgnoreCase);
                IOrderedEnumerable<JsonObject> sorted = null;
                foreach (var key in keys)
                {
                    Func<JsonObject, JsonObject> self = r => r;
                    var comparer = Comparer<JsonObject>.Create((a, b) => CompareValues(a.Str(key), b.Str(key)));
                    sorted = sorted == null
                        ? (descending ? rows.OrderByDescending(self, comparer) : rows.OrderBy(self, comparer))
                        : (descending ? sorted.ThenByDescending(self, comparer) : sorted.ThenBy(self, comparer));
                }
                rows = sorted;
            }

            // per_page -1 is every row; a page without per_page uses the server's page size of 20.
            bool hasPerPage = int.TryParse(query["per_page"], out int perPage), hasPage = int.TryParse(query["page"], out int page);
            if (hasPerPage || hasPage)
            {
                if (!hasPerPage || perPage == 0) { perPage = 20; }
                if (page < 1) { page = 1; }
                if (perPage > 0) { rows = rows.Skip((page - 1) * perPage).Take(perPage); }
            }

            var fields = query["fields"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (fields.Length > 0)
            {
                rows = rows.Select(r =>
                {
                    var projected = Json.Obj();
                    foreach (var f in fields.Where(f => r.ContainsKey(f))) { projected.Set(f, r[f]); }
                    return projected;
                });
            }
            return rows.ToList();
        }

        /// <summary>Throws FormatException for text outside the grammar.</summary>
        public static Func<JsonObject, bool> Parse(string criteria)
        {
            var text = (criteria ?? "").Trim();
            // With includeInactive the app sends ":and:(...)" with nothing before it.
            foreach (var lead in new[] { ":and:", ":or:" })
            {
                if (text.StartsWith(lead, StringComparison.OrdinalIgnoreCase)) { text = text.Substring(lead.Length); }
            }
            if (text.Length == 0) { return r => true; }
            var parser = new Parser(text);
            var result = parser.Or();
            if (parser.Position < text.Length) { throw new FormatException($"Unexpected text at {parser.Position}: {text.Substring(parser.Position)}"); }
            return result;
        }

        private sealed class Parser
        {
            private readonly string _s;
            public int Position;

            public Parser(string s) { _s = s; }

            private bool Eat(string token)
            {
                if (string.Compare(_s, Position, token, 0, token.Length, StringComparison.OrdinalIgnoreCase) != 0) { return false; }
                Position += token.Length;
                return true;
            }

            public Func<JsonObject, bool> Or()
            {
                var left = And();
                while (Eat(":or:")) { var l = left; var r = And(); left = row => l(row) || r(row); }
                return left;
            }

            private Func<JsonObject, bool> And()
            {
                var left = Term();
                while (Eat(":and:")) { var l = left; var r = Term(); left = row => l(row) && r(row); }
                return left;
            }

            private Func<JsonObject, bool> Term()
            {
                if (Eat("("))
                {
                    var inner = Or();
                    if (!Eat(")")) { throw new FormatException($"Missing ')' at {Position}"); }
                    return inner;
                }

                int start = Position;
                while (Position < _s.Length && (char.IsLetterOrDigit(_s[Position]) || _s[Position] == '_' || _s[Position] == '.')) { Position++; }
                string field = _s.Substring(start, Position - start), op;
                if (field.Length == 0) { throw new FormatException($"Field name expected at {Position}"); }
                if (Eat("="))
                {
                    op = "equals";
                }
                else
                {
                    if (!Eat(":")) { throw new FormatException($"':' expected after {field}"); }
                    start = Position;
                    while (Position < _s.Length && (char.IsLetter(_s[Position]) || _s[Position] == '_')) { Position++; }
                    op = _s.Substring(start, Position - start).ToLowerInvariant();
                    // isnull may stand last without its empty value.
                    if (!Eat(":") && op != "isnull") { throw new FormatException($"':' expected after {field}:{op}"); }
                }

                string value;
                bool quoted = Position < _s.Length && _s[Position] == '\'';
                if (quoted)
                {
                    var sb = new System.Text.StringBuilder();
                    Position++;
                    while (true)
                    {
                        if (Position >= _s.Length) { throw new FormatException("Unclosed quote"); }
                        if (_s[Position] == '\'')
                        {
                            if (Position + 1 < _s.Length && _s[Position + 1] == '\'') { sb.Append('\''); Position += 2; continue; }
                            Position++;
                            break;
                        }
                        sb.Append(_s[Position++]);
                    }
                    value = sb.ToString();
                }
                else
                {
                    start = Position;
                    while (Position < _s.Length && _s[Position] != ':' && _s[Position] != ')') { Position++; }
                    value = _s.Substring(start, Position - start).Trim();
                }
                return Condition(field, op, value, quoted);
            }
        }

        private static Func<JsonObject, bool> Condition(string field, string op, string value, bool quoted)
        {
            Regex like = op == "like"
                ? new Regex("^" + Regex.Escape(value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                : null;
            if (op != "isnull" && op != "like" && !Operators.Contains(op)) { throw new FormatException($"Unknown operator '{op}'"); }

            return row =>
            {
                string actual = Field(row, field);
                if (op == "isnull") { return string.IsNullOrEmpty(actual); }
                if (op == "like") { return actual != null && like.IsMatch(actual); }
                // An empty unquoted value sets no bound (the app sends one for an unset date range).
                if (value.Length == 0 && !quoted)
                {
                    return op == "equals" ? string.IsNullOrEmpty(actual) : op == "not_equal" ? !string.IsNullOrEmpty(actual) : true;
                }
                if (actual == null) { return op == "not_equal"; }
                int c = CompareValues(actual, value);
                return op switch
                {
                    "equals" => c == 0,
                    "not_equal" => c != 0,
                    "greater_than" => c >= 0,
                    "less_than" => c <= 0,
                    "strictly_greater_than" => c > 0,
                    _ => c < 0
                };
            };
        }

        private static readonly string[] Operators = { "equals", "not_equal", "greater_than", "less_than", "strictly_greater_than", "strictly_less_than" };

        private static string Field(JsonObject row, string field)
        {
            var text = row.Str(field);
            if (text == null && !row.ContainsKey(field))
            {
                if (field.Equals("IsActive", StringComparison.OrdinalIgnoreCase)) { return "1"; }
                if (field.Equals("IsDeleted", StringComparison.OrdinalIgnoreCase)) { return "0"; }
            }
            return text == "true" ? "1" : text == "false" ? "0" : text;
        }

        /// <summary>Numbers compare as numbers, dates as instants, everything else as text ignoring case.</summary>
        public static int CompareValues(string a, string b)
        {
            if (a == null || b == null) { return a == null ? (b == null ? 0 : -1) : 1; }
            a = a == "true" ? "1" : a == "false" ? "0" : a;
            b = b == "true" ? "1" : b == "false" ? "0" : b;
            if (decimal.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var x) && decimal.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            {
                return x.CompareTo(y);
            }
            if (Json.ParseDate(a) is DateTimeOffset da && Json.ParseDate(b) is DateTimeOffset db) { return da.CompareTo(db); }
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
