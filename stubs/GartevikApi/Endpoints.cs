// Stand-in for the Gartevik app's REST backend (not available here): routing, the bearer check and shared helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace GartevikApi
{
    /// <summary>
    /// Routes under /api. Calls the app makes with a bearer token (requireToken) go through the
    /// token check; the licence-key calls (licence, memberships, member request, device
    /// installation, PIN recovery) do not.
    /// </summary>
    internal static partial class Endpoints
    {
        public static void Map(WebApplication app)
        {
            var open = app.MapGroup("/api");
            var auth = app.MapGroup("/api").AddEndpointFilter(RequireToken);
            MapAccounts(app, open, auth);
            MapBookings(app, auth);
            MapContent(auth);
            app.MapFallback((HttpContext c) => Fail(404, "No such route: " + c.Request.Method + " " + c.Request.Path));
        }

        private static async ValueTask<object> RequireToken(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
        {
            var c = context.HttpContext;
            var token = c.RequestServices.GetRequiredService<State>().Bearer(c.Request.Headers.Authorization);
            if (token == null) { return Fail(401, "A valid bearer token is required."); }
            c.Items["consumer"] = token.ConsumerID;
            return await next(context);
        }

        /// <summary>The signed-in consumer of the bearer token; 0 for the anonymous token.</summary>
        private static int Me(HttpContext c) => c.Items["consumer"] is int id ? id : 0;

        private static async Task<JsonObject> Body(HttpContext c)
        {
            using (var reader = new StreamReader(c.Request.Body))
            {
                return Json.Parse(await reader.ReadToEndAsync()) as JsonObject ?? Json.Obj();
            }
        }

        /// <summary>A body's fields without the ones the server keeps for itself.</summary>
        private static JsonObject Fresh(JsonObject body, params string[] except)
        {
            var row = Json.Obj();
            row.Merge(body, except.Concat(new[] { "ID", "IsActive", "IsDeleted", "CreatedBy", "CreatedDate", "ModifiedBy", "ModifiedDate" }).ToArray());
            return row;
        }

        private static IResult Ok(JsonNode node) => Results.Text(node.Text(), "application/json");

        private static IResult Ok(IEnumerable<JsonObject> rows) => Ok(Json.Array(rows));

        private static IResult Fail(int status, string message) =>
            Results.Text(Json.Obj().Set("Message", message).Text(), "application/json", null, status);

        /// <summary>A query value; the app quotes some dates ('...').</summary>
        private static string Q(HttpContext c, string name) => c.Request.Query[name].ToString().Trim().Trim('\'');

        private static int? QInt(HttpContext c, string name) => int.TryParse(Q(c, name), out var i) ? i : (int?)null;

        private static IEnumerable<JsonObject> Found(JsonObject row) => row == null || row.Is("IsDeleted") ? new JsonObject[0] : new[] { row };

        private static bool Same(string a, string b) => !string.IsNullOrEmpty(a) && string.Equals(a.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        private static bool InCategory(State s, int? id, int? wanted) => id != null && (id == wanted || s.ById("Category", id)?.Int("ParentID") == wanted);

        private static bool IsCommunityAdmin(State s, int communityID, int consumerID) =>
            s.Table("CommunityMember").Any(m => m.Int("CommunityID") == communityID && m.Int("ConsumerID") == consumerID && m.Is("IsAdministrator") && !m.Is("IsDeleted"));

        /// <summary>A new photo (Media with its Data) is kept and the row's IconUrl points at it.</summary>
        private static void StoreIcon(HttpContext c, State s, JsonObject row, JsonObject body)
        {
            if (!body.Is("HasNewIcon") || !(body["NewIcon"] is JsonObject icon) || string.IsNullOrEmpty(icon.Str("Data"))) { return; }
            var guid = Guid.NewGuid();
            var name = icon.Str("FileName") ?? "icon.jpg";
            s.Media[guid] = (Convert.FromBase64String(icon.Str("Data")), name);
            row.Set("IconUrl", $"{c.Request.Scheme}://{c.Request.Host}/media/{guid}/{Uri.EscapeDataString(Path.GetFileName(name))}");
        }

        /// <summary>
        /// Adds a consumer to an outlet or community by e-mail: an existing account becomes a
        /// member, any other address gets an invitation (printed as the e-mail would carry it).
        /// </summary>
        private static JsonObject Invite(State s, string table, string ownerField, JsonObject owner, JsonObject body, int me, string mappingField, string invitationField)
        {
            var result = Json.Obj().Set("IsSuccessful", false);
            string email = body.Str("Consumer_Email")?.Trim();
            var consumer = s.FindConsumer(email);
            var rows = s.Table(table).Where(m => m.Int(ownerField) == owner.Id() && !m.Is("IsDeleted")).ToList();
            if (rows.Any(m => m.Is("IsMember") && (Same(m.Str("Consumer_Email"), email) || (consumer != null && m.Int("ConsumerID") == consumer.Id()))))
            {
                return result.Set("AlreadyAssigned", true);
            }
            var invitation = rows.FirstOrDefault(m => m.Is("IsInvitation") && Same(m.Str("Consumer_Email"), email));
            if (invitation != null && !body.Is("ConfirmDuplicateInvitation")) { return result.Set("AlreadyInvited", true); }

            var row = invitation ?? s.Insert(table, Json.Obj().Set("GUID", body.Guid("GUID")).Set(ownerField, owner.Id()).Set("Consumer_Email", email).Set("ActionConsumerID", me), me);
            if (consumer != null)
            {
                row.Set("ConsumerID", consumer.Id()).Set("Consumer_Name", consumer.Str("Name")).Set("Consumer_Mobile", consumer.Str("Mobile"))
                   .Set("IsMember", true).Set("IsInvitation", false).Set("IsAdministrator", false).Set(mappingField, row.Id()).Set(invitationField, 0);
                s.Notify(consumer.Id(), "Welcome to " + owner.Str("Name"), $"{s.Consumer(me)?.Str("Name")} added you to {owner.Str("Name")}.", null, null, null, owner);
            }
            else
            {
                row.Set("IsMember", false).Set("IsInvitation", true).Set("IsAdministrator", false).Set(invitationField, row.Id()).Set(mappingField, 0);
                Console.WriteLine($"[e-mail to {email}] {s.Consumer(me)?.Str("Name")} invites you to join {owner.Str("Name")} on Gartevik.");
            }
            return result.Set("IsSuccessful", true).Set("IsExistingConsumer", consumer != null).Set("ConsumerID", consumer?.Id())
                .Set("Consumer_Name", consumer?.Str("Name")).Set(mappingField, row.Int(mappingField)).Set("Data", row.Copy());
        }
    }
}
