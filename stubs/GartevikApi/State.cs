// Stand-in for the Gartevik app's REST backend (not available here): the in-memory state, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace GartevikApi
{
    /// <summary>
    /// Numeric codes this stand-in stores and compares: the values of the app's
    /// Gartevik.Shared.Enumerations (Upcoming, Accepted and BookingConfirmed are one status).
    /// </summary>
    public static class Codes
    {
        public const int BookingUpcoming = 1, BookingPending = 2, BookingCancelled = 3, BookingCompleted = 4, BookingExpired = 5, BookingAwaitingPayment = 6;
        public const int TransactionBooking = 1, TransactionArticle = 2;
        public const int PatternHourly = 1, PatternDaily = 2, PatternNightly = 6, PatternSession = 7;
        public const int PaymentModeCollection = 1, PaymentModeGateway = 2;
        public const int AccountingDebit = 1, AccountingCredit = 2;
        public const int StatusActive = 1, StatusCompleted = 2;
    }

    public sealed class Token
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>0 for the anonymous token handed out before sign-in.</summary>
        public int ConsumerID { get; set; }
        public DateTimeOffset ExpiresAt { get; set; }
    }

    public sealed class Otp
    {
        public Guid GUID { get; set; }
        public string Email { get; set; }
        public string Code { get; set; }
        public DateTimeOffset ExpiresAt { get; set; }
        /// <summary>Set for the forgotten-PIN and e-mail change flows: validation then names the account.</summary>
        public bool ValidateConsumerEmail { get; set; }
        public bool IsValidated { get; set; }
    }

    /// <summary>
    /// Tables of rows by module name. Requests run one at a time through Gate; the public helpers
    /// below take it too, so a test may call them while the server runs.
    /// </summary>
    public sealed partial class State
    {
        public readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);
        private readonly Dictionary<string, List<JsonObject>> _tables = new Dictionary<string, List<JsonObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, string> _pins = new Dictionary<int, string>();
        public readonly List<Token> Tokens = new List<Token>();
        public readonly List<Otp> Otps = new List<Otp>();
        /// <summary>Photos uploaded with an outlet or a service, served at /media/{guid}.</summary>
        public readonly Dictionary<Guid, (byte[] Data, string FileName)> Media = new Dictionary<Guid, (byte[] Data, string FileName)>();

        /// <summary>Lifetime of issued access tokens; shorten it to make the app renew.</summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(1);
        public TimeSpan OtpLifetime { get; set; } = TimeSpan.FromMinutes(10);

        /// <summary>Every module the app reads or writes; each has a table even when the seed has no rows.</summary>
        private static readonly string[] Modules =
        {
            "AccountingTransaction", "Article", "ArticleMedia", "Booking", "BookingItem", "BookingItemConsumerMemberPrice",
            "BookingItemProduct", "Category", "Community", "CommunityMember", "Consumer", "ConsumerFavoriteTenantOutlet",
            "ConsumerMember", "ConsumerMemberDelete", "ConsumerPro", "ConsumerSession", "DeviceInstallation", "Event",
            "EventAttendance", "MemberRequest", "Membership", "MembershipAgeGroup", "MembershipPrice", "MobileNotification",
            "MobileNotificationRead", "Module", "PaymentMethod", "PaymentRequest", "TenantOutlet", "TenantOutletMember",
            "TimeOff", "UserArticleRead", "UserComment", "UserReaction", "Wallet"
        };

        /// <summary>Computed from other tables: a booking row per participant, and the items a membership opens.</summary>
        public static readonly string[] Views = { "BookingPerConsumer", "ConsumerMembershipBookingItem" };

        public State(string seedPath)
        {
            foreach (var module in Modules) { _tables[module] = new List<JsonObject>(); }
            var seed = JsonNode.Parse(File.ReadAllText(seedPath), Json.Options, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
            foreach (var pair in seed)
            {
                var table = Table(pair.Key);
                foreach (var row in ((JsonArray)pair.Value).OfType<JsonObject>().Select(r => r.Copy()))
                {
                    ResolveDates(row);
                    if (row.Bool("IsActive") == null) { row.Set("IsActive", true); }
                    row.Set("GUID", row.Guid("GUID") ?? StableGuid(pair.Key + ":" + row.Id()));
                    foreach (var list in row.Where(p => p.Value is JsonArray).ToList())
                    {
                        int n = 0;
                        foreach (var child in ((JsonArray)list.Value).OfType<JsonObject>()) { child.Set("GUID", child.Guid("GUID") ?? StableGuid($"{pair.Key}:{row.Id()}:{list.Key}:{++n}")); }
                    }
                    // PINs stay on the server side only.
                    if (pair.Key == "Consumer") { _pins[row.Id()] = row.Str("PIN"); row.Remove("PIN"); }
                    table.Add(row);
                }
            }
            foreach (var ev in Table("Event")) { RefreshSeats(ev); }
            foreach (var article in Table("Article")) { Recount(article); }
        }

        public bool HasTable(string name) => _tables.ContainsKey(name);

        public List<JsonObject> Table(string name)
        {
            if (!_tables.TryGetValue(name, out var table)) { _tables[name] = table = new List<JsonObject>(); }
            return table;
        }

        public JsonObject ById(string table, int? id) => id == null ? null : Table(table).FirstOrDefault(r => r.Id() == id);

        public JsonObject ByGuid(string table, Guid? guid) => guid == null ? null : Table(table).FirstOrDefault(r => r.Guid("GUID") == guid);

        /// <summary>Gives the row the next ID, a GUID unless it has one, and the usual base fields.</summary>
        public JsonObject Insert(string table, JsonObject row, int createdBy = 0)
        {
            var rows = Table(table);
            row.Set("ID", rows.Count == 0 ? 1 : rows.Max(r => r.Id()) + 1);
            row.Set("GUID", row.Guid("GUID") ?? Guid.NewGuid());
            if (row.Bool("IsActive") == null) { row.Set("IsActive", true); }
            row.Set("IsDeleted", false);
            row.Set("CreatedDate", DateTimeOffset.Now);
            if (createdBy > 0 || row.Int("CreatedBy") == null) { row.Set("CreatedBy", createdBy); }
            rows.Add(row);
            return row;
        }

        /// <summary>Marks a row deleted; searches (IsActive:equals:1) no longer return it.</summary>
        public JsonObject SoftDelete(JsonObject row, int by)
        {
            row.Set("IsDeleted", true).Set("IsActive", false).Set("DeletedBy", by).Set("DeletedDate", DateTimeOffset.Now);
            return row;
        }

        #region Consumers, tokens and codes

        public JsonObject Consumer(int id) => ById("Consumer", id);

        /// <summary>The identifier is the e-mail, the login name or the mobile number.</summary>
        public JsonObject FindConsumer(string identifier)
        {
            identifier = (identifier ?? "").Trim();
            if (identifier.Length == 0) { return null; }
            return Table("Consumer").FirstOrDefault(c => !c.Is("IsDeleted") && new[] { "Identifier", "Email", "Mobile" }
                .Any(f => string.Equals(c.Str(f), identifier, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>200, or the status the app shows: 404 unknown, 403 deactivated, 426 in review, 401 wrong PIN.</summary>
        public (int Status, JsonObject Consumer) SignIn(string identifier, string encryptedPin)
        {
            var consumer = FindConsumer(identifier);
            if (consumer == null) { return (404, null); }
            if (consumer.Bool("IsActive") == false) { return (403, consumer); }
            if (consumer.Is("IsRegistrationInReview")) { return (426, consumer); }
            return Crypto.PinMatches(encryptedPin, Pin(consumer.Id())) ? (200, consumer) : (401, consumer);
        }

        public string Pin(int consumerID) => _pins.TryGetValue(consumerID, out var pin) ? pin : null;

        public void SetPin(int consumerID, string pin) => _pins[consumerID] = pin;

        public Token Issue(int consumerID)
        {
            var token = new Token
            {
                AccessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)),
                RefreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)),
                ConsumerID = consumerID,
                ExpiresAt = DateTimeOffset.Now.Add(TokenLifetime)
            };
            Tokens.Add(token);
            return token;
        }

        /// <summary>The token of an "Authorization: Bearer" header, or null when missing or expired.</summary>
        public Token Bearer(string header)
        {
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) { return null; }
            var value = header.Substring(7).Trim();
            return Tokens.FirstOrDefault(t => t.AccessToken == value && t.ExpiresAt > DateTimeOffset.Now);
        }

        /// <summary>A 4-digit code, printed as the text message would carry it.</summary>
        public Otp IssueOtp(string email, bool validateConsumerEmail)
        {
            var otp = new Otp { GUID = Guid.NewGuid(), Email = email, ValidateConsumerEmail = validateConsumerEmail, Code = RandomNumberGenerator.GetInt32(0, 10000).ToString("0000"), ExpiresAt = DateTimeOffset.Now.Add(OtpLifetime) };
            Otps.Add(otp);
            Console.WriteLine($"[text message to {email}] Your Gartevik code is {otp.Code}");
            return otp;
        }

        #endregion

        #region Calls for tests and tools (take the gate)

        /// <summary>The last code sent to this e-mail, as the person would read it.</summary>
        public string LastOtpCode(string email) => Locked(() => Otps.LastOrDefault(o => string.Equals(o.Email, email, StringComparison.OrdinalIgnoreCase))?.Code);

        /// <summary>A copy of a table's rows.</summary>
        public List<JsonObject> Rows(string table) => Locked(() => Table(table).Select(r => r.Copy()).ToList());

        /// <summary>Ends every token, as if the server had restarted, so the next bearer call answers 401.</summary>
        public void RevokeTokens() => Locked(() => { Tokens.Clear(); return 0; });

        /// <summary>
        /// The payment gateway stand-in never pays by itself: only a test's own call settles a
        /// request. Paid updates the booking and writes its payment and accounting rows.
        /// </summary>
        public JsonObject SettlePaymentRequest(Guid guid, bool paid) => Locked(() => Settle(guid, paid)?.Copy());

        private T Locked<T>(Func<T> action)
        {
            Gate.Wait();
            try { return action(); }
            finally { Gate.Release(); }
        }

        #endregion

        /// <summary>Seed dates like "@today+2T10:00+04:00" are days from today in that offset (UTC by default).</summary>
        private static void ResolveDates(JsonNode node)
        {
            if (node is JsonArray array) { foreach (var item in array) { ResolveDates(item); } }
            if (!(node is JsonObject row)) { return; }
            foreach (var pair in row.ToList())
            {
                var text = pair.Value is JsonValue ? row.Str(pair.Key) : null;
                var m = text == null ? Match.Empty : Regex.Match(text, @"^@today(?<d>[+-]\d+)?(?:T(?<t>\d{2}:\d{2}))?(?<z>Z|[+-]\d{2}:\d{2})?$");
                if (m.Success)
                {
                    var offset = m.Groups["z"].Success && m.Groups["z"].Value != "Z" ? TimeSpan.Parse(m.Groups["z"].Value.TrimStart('+')) : TimeSpan.Zero;
                    var day = DateTimeOffset.UtcNow.ToOffset(offset).Date.AddDays(m.Groups["d"].Success ? int.Parse(m.Groups["d"].Value) : 0);
                    row.Set(pair.Key, new DateTimeOffset(day + (m.Groups["t"].Success ? TimeSpan.Parse(m.Groups["t"].Value) : TimeSpan.Zero), offset));
                }
                else
                {
                    ResolveDates(pair.Value);
                }
            }
        }

        private static Guid StableGuid(string key) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(key)));
    }
}
