// Stand-in for the Gartevik app's REST backend (not available here): generic search, communities, articles and alerts.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GartevikApi
{
    internal static partial class Endpoints
    {
        private static void MapContent(RouteGroupBuilder auth)
        {
            #region genericv2: any module by id, list or search (criteria, sort_by, sort_order by name, per_page, page, fields)

            auth.MapGet("/genericv2/{module}", (string module, HttpContext c, State s) => Generic(c, s, module, false));
            auth.MapGet("/genericv2/{module}/search", (string module, HttpContext c, State s) => Generic(c, s, module, true));
            // By id the answer is a list, of which the app takes the first row.
            auth.MapGet("/genericv2/{module}/{id:int}", (string module, int id, HttpContext c, State s) =>
                Known(s, module) ? Ok(s.View(module, Me(c), false).Where(r => r.Id() == id && !r.Is("IsDeleted")).Take(1)) : Fail(404, "Unknown module " + module));

            #endregion

            #region Communities and their members

            auth.MapGet("/Community/GetByConsumer", (HttpContext c, State s) =>
            {
                int me = Me(c);
                var mine = s.Table("CommunityMember").Where(m => m.Int("ConsumerID") == me && m.Is("IsMember") && !m.Is("IsDeleted")).Select(m => m.Int("CommunityID")).ToList();
                return Ok(s.Table("Community").Where(x => me > 0 && x.Bool("IsActive") != false && !x.Is("IsDeleted") && (mine.Contains(x.Id()) || x.Int("CreatedBy") == me)));
            });

            // New and edited communities are both posted; the creator becomes its administrator.
            auth.MapPost("/Community", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                int me = Me(c);
                if (me == 0) { return Fail(403, "Sign in to create communities."); }
                if (string.IsNullOrWhiteSpace(b.Str("Name"))) { return Fail(400, "A community needs a name."); }
                var row = (b.Int("ID") ?? 0) > 0 ? s.ById("Community", b.Int("ID")) : s.ByGuid("Community", b.Guid("GUID"));
                if ((b.Int("ID") ?? 0) > 0 && row == null) { return Fail(404, "No such community."); }
                if (row != null && !IsCommunityAdmin(s, row.Id(), me)) { return Fail(403, "Only the community's administrators may change it."); }
                var consumer = s.Consumer(me);
                if (row == null)
                {
                    row = s.Insert("Community", Json.Obj().Set("GUID", b.Guid("GUID")).Set("CreatedBy_Name", consumer?.Str("Name")), me);
                    var admin = s.Insert("CommunityMember", Json.Obj().Set("CommunityID", row.Id()).Set("ConsumerID", me).Set("Consumer_Name", consumer?.Str("Name"))
                        .Set("Consumer_Email", consumer?.Str("Email")).Set("Consumer_Mobile", consumer?.Str("Mobile"))
                        .Set("IsAdministrator", true).Set("IsMember", true).Set("IsInvitation", false).Set("CommunityConsumerInvitationID", 0), me);
                    admin.Set("CommunityConsumerMappingID", admin.Id());
                }
                row.Set("Name", b.Str("Name").Trim()).Set("Description", b.Str("Description")).Set("ModifiedBy", me).Set("ModifiedDate", DateTimeOffset.Now);
                if (b.Str("IconUrl") != null) { row.Set("IconUrl", b.Str("IconUrl")); }
                return Ok(row.Copy());
            });

            auth.MapPost("/Community/CommunityMember", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var community = s.ById("Community", b.Int("CommunityID"));
                if (community == null || community.Is("IsDeleted") || !IsCommunityAdmin(s, community.Id(), Me(c))) { return Ok(Json.Obj().Set("IsSuccessful", false).Set("InvalidCommunity", true)); }
                return Ok(Invite(s, "CommunityMember", "CommunityID", community, b, Me(c), "CommunityConsumerMappingID", "CommunityConsumerInvitationID"));
            });

            // An administrator removes a member; a member may leave.
            auth.MapDelete("/Community/CommunityMember/{guid:guid}", (Guid guid, HttpContext c, State s) =>
            {
                var row = s.ByGuid("CommunityMember", guid);
                if (row == null || row.Is("IsDeleted")) { return Fail(404, "No such member."); }
                if (row.Int("ConsumerID") != Me(c) && !IsCommunityAdmin(s, row.Int("CommunityID") ?? 0, Me(c))) { return Fail(403, "Only the community's administrators may remove members."); }
                return Ok(s.SoftDelete(row, Me(c)).Copy());
            });

            #endregion

            #region Articles: comments, likes, reads

            auth.MapPost("/UserComment", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                int me = Me(c);
                var article = Article(s, b);
                if (me == 0) { return Fail(403, "Sign in to comment."); }
                if (article == null) { return Fail(404, "No such article."); }
                if (string.IsNullOrWhiteSpace(b.Str("Text"))) { return Fail(400, "A comment needs text."); }
                var row = s.Insert("UserComment", Json.Obj().Set("GUID", b.Guid("GUID")).Set("Text", b.Str("Text").Trim()).Set("SystemTransactionTypeID", Codes.TransactionArticle)
                    .Set("TransactionID", article.Id()).Set("SystemApplicationID", b.Int("SystemApplicationID")).Set("CreatedBy_Name", s.Consumer(me)?.Str("Name")).Set("IsApproved", true), me);
                s.Recount(article);
                return Ok(row.Copy());
            });

            auth.MapDelete("/UserComment/{guid:guid}", (Guid guid, HttpContext c, State s) => RemoveOwn(c, s, "UserComment", guid));

            // One like per consumer and article: a second like answers the first.
            auth.MapPost("/UserReaction", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                int me = Me(c);
                var article = Article(s, b);
                if (me == 0) { return Fail(403, "Sign in to like articles."); }
                if (article == null) { return Fail(404, "No such article."); }
                var row = s.Table("UserReaction").FirstOrDefault(r => r.Int("TransactionID") == article.Id() && r.Int("SystemTransactionTypeID") == Codes.TransactionArticle
                        && r.Int("CreatedBy") == me && !r.Is("IsDeleted"))
                    ?? s.Insert("UserReaction", Json.Obj().Set("GUID", b.Guid("GUID")).Set("TransactionID", article.Id()).Set("SystemTransactionTypeID", Codes.TransactionArticle)
                        .Set("SystemUserReactionTypeID", b.Int("SystemUserReactionTypeID") ?? 1), me);
                s.Recount(article);
                return Ok(row.Copy());
            });

            auth.MapDelete("/UserReaction/{guid:guid}", (Guid guid, HttpContext c, State s) => RemoveOwn(c, s, "UserReaction", guid));

            auth.MapPost("/UserArticleRead", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var article = s.ById("Article", b.Int("ArticleID"));
                if (article == null) { return Fail(404, "No such article."); }
                var row = s.Insert("UserArticleRead", Json.Obj().Set("GUID", b.Guid("GUID")).Set("ArticleID", article.Id()).Set("ConsumerID", Me(c)), Me(c));
                article.Set("TotalReads", s.Table("UserArticleRead").Count(r => r.Int("ArticleID") == article.Id()));
                return Ok(row.Copy());
            });

            #endregion

            #region Alerts (mobile notifications) of the signed-in consumer

            auth.MapGet("/MobileNotification", Inbox);
            auth.MapGet("/MobileNotification/Inbox", Inbox);
            auth.MapGet("/MobileNotification/{guid:guid}", (Guid guid, HttpContext c, State s) =>
                Ok(Found(s.ByGuid("MobileNotification", guid)).Where(n => n.Int("ConsumerID") == Me(c))));

            auth.MapMethods("/MobileNotification/MarkAllAsRead", new[] { "POST", "PUT" }, (HttpContext c, State s) =>
            {
                var unread = s.Table("MobileNotification").Where(n => n.Int("ConsumerID") == Me(c) && !n.Is("IsRead") && !n.Is("IsDeleted")).ToList();
                unread.ForEach(n => MarkRead(s, n, Me(c)));
                return Ok(Json.Obj().Set("Count", unread.Count));
            });

            auth.MapPost("/MobileNotificationRead", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var n = s.Table("MobileNotification").FirstOrDefault(x => x.Int("MobileNotificationDetailID") == b.Int("MobileNotificationDetailID") && x.Int("ConsumerID") == Me(c));
                return n == null ? Fail(404, "No such alert.") : Ok(MarkRead(s, n, Me(c)).Copy());
            });

            #endregion
        }

        private static bool Known(State s, string module) => s.HasTable(module) || State.Views.Contains(module, StringComparer.OrdinalIgnoreCase);

        private static IResult Generic(HttpContext c, State s, string module, bool search)
        {
            if (!Known(s, module)) { return Fail(404, "Unknown module " + module); }
            bool perParticipant = c.Request.Query["criteria"].ToString().Contains("ConsumerID_Participant", StringComparison.OrdinalIgnoreCase);
            return Ok(Query.Apply(s.View(module, Me(c), perParticipant), c.Request.Query, search));
        }

        private static IResult Inbox(HttpContext c, State s) =>
            Ok(Query.Apply(s.Table("MobileNotification").Where(n => n.Int("ConsumerID") == Me(c) && !n.Is("IsDeleted"))
                .OrderByDescending(n => n.Date("NotificationDateTime")).Select(n => n.Copy()), c.Request.Query, false));

        private static JsonObject MarkRead(State s, JsonObject n, int me)
        {
            var read = s.Table("MobileNotificationRead").FirstOrDefault(r => r.Int("MobileNotificationDetailID") == n.Int("MobileNotificationDetailID") && r.Int("ConsumerID") == me)
                ?? s.Insert("MobileNotificationRead", Json.Obj().Set("ConsumerID", me).Set("MobileNotificationDetailID", n.Int("MobileNotificationDetailID")), me);
            n.Set("IsRead", true).Set("DateRead", read.Date("CreatedDate"));
            return read;
        }

        private static JsonObject Article(State s, JsonObject body)
        {
            var article = s.ById("Article", body.Int("TransactionID"));
            return body.Int("SystemTransactionTypeID") == Codes.TransactionArticle && article != null && !article.Is("IsDeleted") ? article : null;
        }

        /// <summary>A consumer removes their own comment or like; the article's counts follow.</summary>
        private static IResult RemoveOwn(HttpContext c, State s, string table, Guid guid)
        {
            var row = s.ByGuid(table, guid);
            if (row == null || row.Is("IsDeleted")) { return Fail(404, "Nothing to remove."); }
            if (row.Int("CreatedBy") != Me(c)) { return Fail(403, "Only its author may remove it."); }
            s.SoftDelete(row, Me(c));
            var article = s.ById("Article", row.Int("TransactionID"));
            if (article != null && row.Int("SystemTransactionTypeID") == Codes.TransactionArticle) { s.Recount(article); }
            return Ok(row.Copy());
        }
    }
}
