// Stand-in for the Gartevik app's REST backend (not available here): outlets, services, slots, bookings, events, time off, outlet members and payments.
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
        /// <summary>The booking fields a consumer or pro may write; the rest is the server's.</summary>
        private static readonly string[] BookingFields =
        {
            "Name", "StartAt", "EndAt", "Price", "CurrencyID", "Currency_Symbol", "ContactName", "ContactPhone", "ContactMobile", "ContactEmail",
            "InternalRemarks", "ConsumerRemarks", "IsDouble", "UtcOffset", "EventID", "BookingItemID", "SystemApplicationID", "LicenceKey", "LicenceID"
        };

        /// <summary>What a booking product row holds: the product, its price, quantity and amount (not the app's input fields).</summary>
        private static readonly string[] BookingProductFields = { "ProductID", "ItemCode", "ItemName", "UnitPrice", "Quantity", "NetAmount" };

        private static void MapBookings(WebApplication app, RouteGroupBuilder auth)
        {
            #region Outlets and favourites

            auth.MapGet("/TenantOutlet", (HttpContext c, State s) =>
            {
                int me = QInt(c, "consumerID") is int id && id > 0 ? id : Me(c);
                int? category = QInt(c, "categoryID");
                string search = Q(c, "search");
                var rows = s.Table("TenantOutlet").Where(o => o.Bool("IsActive") != false && !o.Is("IsDeleted")
                    && (category == null || InCategory(s, o.Int("CategoryID"), category)
                        || s.Table("BookingItem").Any(i => i.Int("TenantOutletID") == o.Id() && InCategory(s, i.Int("CategoryID"), category)))
                    && (search.Length == 0 || new[] { "Name", "Address", "CityLocation", "Description_EN", "Bio_EN" }.Any(f => (o.Str(f) ?? "").Contains(search, StringComparison.OrdinalIgnoreCase))))
                    .Select(o => s.Out("TenantOutlet", o, me));
                if (Q(c, "favoritesOnly") == "true") { rows = rows.Where(o => o.Is("IsFavorite")); }
                return Ok(Query.Apply(rows, c.Request.Query, false));
            });

            auth.MapPost("/TenantOutlet/AddFavorites", async (HttpContext c, State s) => Favourite(c, s, await Body(c), true));
            auth.MapPost("/TenantOutlet/RemoveFavorites", async (HttpContext c, State s) => Favourite(c, s, await Body(c), false));

            auth.MapGet("/TenantOutlet/BusinessHours", (HttpContext c, State s) =>
            {
                var outlet = s.ById("TenantOutlet", QInt(c, "tenantOutletID"));
                return outlet == null ? Fail(404, "No such outlet.") : Ok(outlet.Rows("BusinessHours"));
            });

            auth.MapPut("/TenantOutlet", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var outlet = s.ByGuid("TenantOutlet", b.Guid("GUID")) ?? s.ById("TenantOutlet", b.Int("ID"));
                if (outlet == null) { return Fail(404, "No such outlet."); }
                if (!s.IsPro(Me(c), outlet.Id())) { return Fail(403, "Only the outlet's staff may change it."); }
                outlet.Merge(b, "ID", "GUID", "IsActive", "IsDeleted", "CreatedBy", "CreatedDate", "LicenceID", "TenantID", "Rating", "DisplayRating",
                    "BookingItems", "NewIcon", "HasNewIcon", "IsFavorite", "AccountStatusText", "BusinessHours", "IconUrl");
                if (b["BusinessHours"] is JsonArray hours) { outlet.Set("BusinessHours", WithGuids(hours)); }
                StoreIcon(c, s, outlet, b);
                outlet.Set("ModifiedBy", Me(c)).Set("ModifiedDate", DateTimeOffset.Now);
                return Ok(s.Out("TenantOutlet", outlet, Me(c)));
            });

            #endregion

            #region Services (booking items) and slots

            auth.MapGet("/BookingItem", (HttpContext c, State s) =>
            {
                int? outletCategory = QInt(c, "outletCategoryID"), itemCategory = QInt(c, "bookingItemCategoryID");
                var date = Json.ParseDate(Q(c, "dateTimeOffset"));
                var rows = s.Table("BookingItem").Where(i => i.Bool("IsActive") != false && !i.Is("IsDeleted")
                    && (outletCategory == null || InCategory(s, s.OutletOf(i)?.Int("CategoryID"), outletCategory))
                    && (itemCategory == null || InCategory(s, i.Int("CategoryID"), itemCategory))
                    && (date == null || s.OpensOn(i, date.Value)));
                return Ok(Query.Apply(rows.Select(i => s.Out("BookingItem", i, Me(c))), c.Request.Query, false));
            });

            // The same route answers the consumer's price when a booking date is given.
            auth.MapGet("/BookingItem/OpeningHours", (HttpContext c, State s) =>
            {
                var item = s.ById("BookingItem", QInt(c, "bookingItemID"));
                if (item == null) { return Fail(404, "No such service."); }
                if (c.Request.Query.ContainsKey("bookingDate")) { return Ok(ConsumerPrice(s, item, Json.ParseDate(Q(c, "bookingDate")) ?? DateTimeOffset.Now, QInt(c, "consumerID") ?? Me(c))); }
                var own = item.Rows("OpeningHours").ToList();
                return Ok(own.Count > 0 ? own : s.Hours(item));
            });

            auth.MapPost("/BookingItem", async (HttpContext c, State s) => SaveItem(c, s, await Body(c), true));
            auth.MapPut("/BookingItem", async (HttpContext c, State s) => SaveItem(c, s, await Body(c), false));

            auth.MapGet("/BookingSlot", (HttpContext c, State s) =>
            {
                var item = s.ById("BookingItem", QInt(c, "bookingItemID"));
                if (item == null) { return Fail(404, "No such service."); }
                int pattern = QInt(c, "bookingDurationPatternID") == Codes.PatternHourly ? Codes.PatternHourly : item.Int("BookingDurationPatternID") ?? Codes.PatternDaily;
                return Ok(s.Slots(item, Json.ParseDate(Q(c, "date"))?.Date, pattern));
            });

            #endregion

            #region Bookings

            auth.MapGet("/Booking/{guid:guid}", (Guid guid, State s) => Ok(Found(s.ByGuid("Booking", guid)).Select(s.Enrich)));

            auth.MapGet("/Booking", (HttpContext c, State s) =>
            {
                var rows = s.Table("Booking").Where(b => (Q(c, "upcomingOnly") != "true" || (b.Date("StartAt") > DateTimeOffset.Now && b.Int("SystemBookingStatusID") != Codes.BookingCancelled))
                    && (QInt(c, "ConsumerID") == null || b.Int("ConsumerID") == QInt(c, "ConsumerID")));
                return Ok(Query.Apply(rows.Select(s.Enrich), c.Request.Query, false));
            });

            auth.MapPost("/Booking", async (HttpContext c, State s) => SaveBooking(c, s, await Body(c), true));
            auth.MapPut("/Booking", async (HttpContext c, State s) => SaveBooking(c, s, await Body(c), false));

            // Cancel: the body carries only the GUID.
            auth.MapPatch("/Booking", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var booking = s.ByGuid("Booking", b.Guid("GUID"));
                var result = Json.Obj().Set("IsSuccessful", false);
                int me = Me(c);
                if (booking == null) { return Ok(result.Set("ErrorMessage", "This booking does not exist.")); }
                bool pro = s.IsPro(me, booking.Int("TenantOutletID"));
                if (!pro && booking.Int("ConsumerID") != me && booking.Int("CreatedBy") != me) { return Ok(result.Set("ErrorMessage", "Only the booking's owner may cancel it.")); }
                int status = booking.Int("SystemBookingStatusID") ?? 0;
                if (status == Codes.BookingCancelled || status == Codes.BookingCompleted || status == Codes.BookingExpired) { return Ok(result.Set("ErrorMessage", "This booking can no longer be cancelled.")); }
                var now = DateTimeOffset.Now;
                var hours = s.ById("BookingItem", booking.Int("BookingItemID"))?.Int("MinimumHoursBeforeCancellation") ?? 0;
                if (!pro && booking.Date("StartAt") < now.AddHours(hours))
                {
                    return Ok(result.Set("ErrorMessage", hours > 0 ? $"A booking can be cancelled up to {hours} hours before it starts." : "This booking has already started."));
                }
                booking.Set("SystemBookingStatusID", Codes.BookingCancelled).Set("CancelledDate", now).Set("ModifiedBy", me).Set("ModifiedDate", now)
                    .Set("CancellationReasonID", b.Int("CancellationReasonID")).Set("CancellationReasonRemarks", b.Str("CancellationReasonRemarks"));
                var ev = s.ById("Event", booking.Int("EventID"));
                if (ev != null && booking.Int("ConsumerID") is int consumerID) { s.Attend(ev, consumerID, false, 0); }
                foreach (var open in s.Table("PaymentRequest").Where(p => p.Guid("TransactionGUID") == booking.Guid("GUID") && !p.Is("IsPaid") && !p.Is("IsCancelled")))
                {
                    open.Set("IsCancelled", true).Set("CancelledDate", now);
                }
                return Ok(result.Set("IsSuccessful", true).Set("Data", s.Enrich(booking)));
            });

            auth.MapPost("/Booking/SubmitReview", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var booking = s.ByGuid("Booking", b.Guid("GUID"));
                if (booking == null) { return Fail(404, "This booking does not exist."); }
                if (booking.Int("ConsumerID") != Me(c) && booking.Int("CreatedBy") != Me(c)) { return Fail(403, "Only the booking's owner may review it."); }
                if (!(b.Int("ConsumerRating") is int rating && rating >= 1 && rating <= 5)) { return Fail(400, "A rating from 1 to 5 is required."); }
                booking.Set("ConsumerRating", rating).Set("ConsumerFeedback", b.Str("ConsumerFeedback")).Set("ReviewDate", DateTimeOffset.Now);
                // The outlet's rating is the mean of its reviews.
                var outlet = s.OutletOf(booking);
                var ratings = s.Table("Booking").Where(x => x.Int("TenantOutletID") == outlet?.Id() && x.Int("ConsumerRating") > 0).Select(x => x.Dec("ConsumerRating").Value).ToList();
                outlet?.Set("Rating", Math.Round(ratings.Average(), 1));
                return Ok(new[] { s.Enrich(booking) });
            });

            #endregion

            #region Events and attendance

            auth.MapGet("/Event/GetSlots", (HttpContext c, State s) =>
            {
                DateTimeOffset? from = Json.ParseDate(Q(c, "dateFrom")), to = Json.ParseDate(Q(c, "dateTo"));
                int? item = QInt(c, "bookingItemID");
                var rows = s.Table("Event").Where(e => e.Bool("IsActive") != false && !e.Is("IsDeleted") && e.Int("BookingItemID") > 0
                    && (item == null || e.Int("BookingItemID") == item) && (from == null || e.Date("StartAt") >= from) && (to == null || e.Date("StartAt") < to));
                return Ok(rows.OrderBy(e => e.Date("StartAt")).Select(e => s.Out("Event", e, Me(c))));
            });

            // New and edited events are both posted.
            auth.MapPost("/Event", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                int me = Me(c);
                if (me == 0) { return Fail(403, "Sign in to organise events."); }
                if (string.IsNullOrWhiteSpace(b.Str("Name"))) { return Fail(400, "An event needs a name."); }
                if (!(b.Date("StartAt") is DateTimeOffset start && b.Date("EndAt") is DateTimeOffset end && end >= start)) { return Fail(400, "An event needs a start before its end."); }
                var ev = (b.Int("ID") ?? 0) > 0 ? s.ById("Event", b.Int("ID")) : s.ByGuid("Event", b.Guid("GUID"));
                if ((b.Int("ID") ?? 0) > 0 && ev == null) { return Fail(404, "No such event."); }
                int? community = b.Int("CommunityID") > 0 ? b.Int("CommunityID") : null;
                bool member = community == null || s.Table("CommunityMember").Any(m => m.Int("CommunityID") == community && m.Int("ConsumerID") == me && m.Is("IsMember") && !m.Is("IsDeleted"));
                if (!member || (ev != null && ev.Int("CreatedBy") != me && !(community != null && IsCommunityAdmin(s, community.Value, me))))
                {
                    return Fail(403, "Only the organiser or the community's administrators may do this.");
                }
                ev ??= s.Insert("Event", Json.Obj().Set("GUID", b.Guid("GUID")), me);
                ev.Merge(b, "ID", "GUID", "CreatedBy", "CreatedDate", "IsDeleted", "IsAttending", "ConsumerID", "EventAttendanceID", "BookedSeats", "AvailableSeats",
                    "StartDatePicker", "StartTimePicker", "EndDatePicker", "EndTimePicker", "Category_Description", "Community_Name");
                ev.Set("Category_Description", s.ById("Category", ev.Int("CategoryID"))?.Str("Name")).Set("ModifiedBy", me).Set("ModifiedDate", DateTimeOffset.Now);
                s.RefreshSeats(ev);
                return Ok(s.Out("Event", ev, me));
            });

            auth.MapPost("/EventAttendance", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                int me = Me(c);
                var result = Json.Obj().Set("IsValid", false);
                var ev = s.ById("Event", b.Int("EventID"));
                if (ev == null || ev.Bool("IsActive") == false || ev.Is("IsDeleted")) { return Ok(result.Set("IsEventInactive", true)); }
                if (me == 0) { return Ok(result.Set("ErrorMessage", "Sign in to attend events.")); }
                if (s.Consumer(me)?.Bool("IsActive") == false) { return Ok(result.Set("IsConsumerInactive", true)); }
                var now = DateTimeOffset.Now;
                if (ev.Date("EndAt") < now) { return Ok(result.Set("IsExpired", true)); }
                var item = s.ById("BookingItem", ev.Int("BookingItemID"));
                bool attending = b.Is("IsAttending");
                int seats = Math.Max(1, b.Int("NbOfSeats") ?? 1);
                var current = s.Table("EventAttendance").FirstOrDefault(a => a.Int("EventID") == ev.Id() && a.Int("ConsumerID") == me && !a.Is("IsDeleted") && a.Is("IsAttending"));
                if (attending)
                {
                    int held = current?.Int("NbOfSeats") ?? 0;
                    if ((ev.Int("TotalSeats") ?? 0) > 0 && (ev.Int("AvailableSeats") ?? 0) + held < seats) { return Ok(result.Set("IsMaxCapacityReached", true)); }
                    if (item?.Int("MaximumDaysBeforeBooking") is int max && max > 0 && ev.Date("StartAt") > now.AddDays(max))
                    {
                        return Ok(result.Set("MaximumDaysBeforeBookingInvalid", true).Set("MaximumDaysBeforeBooking", max));
                    }
                }
                else if (item?.Int("MinimumHoursBeforeCancellation") is int hours && hours > 0 && ev.Date("StartAt") < now.AddHours(hours))
                {
                    return Ok(result.Set("MinimumHoursBeforeCancellationInvalid", true).Set("MinimumHoursBeforeCancellation", hours));
                }
                var row = s.Attend(ev, me, attending, seats, b.Guid("GUID"));
                if (!attending)
                {
                    foreach (var booking in s.Table("Booking").Where(x => x.Int("EventID") == ev.Id() && x.Int("ConsumerID") == me && x.Int("SystemBookingStatusID") != Codes.BookingCancelled))
                    {
                        booking.Set("SystemBookingStatusID", Codes.BookingCancelled).Set("CancelledDate", now);
                    }
                }
                return Ok(result.Set("IsValid", true).Set("Data", row.Copy()));
            });

            #endregion

            #region Pro: time off and outlet members

            // New and edited time off are both posted; the answer lists the bookings it clashes with.
            auth.MapPost("/TimeOff", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                int me = Me(c);
                var row = s.ByGuid("TimeOff", b.Guid("GUID")) ?? ((b.Int("ID") ?? 0) > 0 ? s.ById("TimeOff", b.Int("ID")) : null);
                int outlet = row?.Int("TenantOutletID") ?? b.Int("TenantOutletID") ?? 0;
                if (!s.IsPro(me, outlet)) { return Fail(403, "Only the outlet's staff may set its time off."); }
                if (!(b.Date("StartAt") is DateTimeOffset start && b.Date("EndAt") is DateTimeOffset end && end > start)) { return Fail(400, "Time off needs a start before its end."); }
                row ??= s.Insert("TimeOff", Json.Obj().Set("GUID", b.Guid("GUID")), me);
                row.Merge(b, "ID", "GUID", "IsActive", "IsDeleted", "CreatedBy", "CreatedDate", "ConflictBookings", "HasConflictBookingsLoaded",
                    "StartDatePicker", "EndDatePicker", "StartTimePicker", "EndTimePicker", "DisplayTimeOffDates");
                row.Set("TenantOutletID", outlet).Set("ModifiedBy", me).Set("ModifiedDate", DateTimeOffset.Now);
                int item = row.Int("BookingItemID") ?? 0;
                var clashes = s.Table("Booking").Where(x => x.Int("TenantOutletID") == outlet && (item == 0 || x.Int("BookingItemID") == item)
                    && x.Int("SystemBookingStatusID") != Codes.BookingCancelled && x.Date("StartAt") < end && x.Date("EndAt") > start).Select(s.Enrich);
                return Ok(row.Copy().Set("ConflictBookings", Json.Array(clashes)));
            });

            auth.MapDelete("/TimeOff/{guid:guid}", (Guid guid, HttpContext c, State s) =>
            {
                var row = s.ByGuid("TimeOff", guid);
                if (row == null) { return Fail(404, "No such time off."); }
                if (!s.IsPro(Me(c), row.Int("TenantOutletID"))) { return Fail(403, "Only the outlet's staff may remove its time off."); }
                return Ok(s.SoftDelete(row, Me(c)).Copy());
            });

            auth.MapGet("/TenantOutletMember", (HttpContext c, State s) =>
            {
                int outlet = QInt(c, "tenantOutletID") ?? 0;
                if (!s.IsPro(Me(c), outlet)) { return Fail(403, "Only the outlet's staff may list its members."); }
                return Ok(Query.Apply(s.Table("TenantOutletMember").Where(m => m.Int("TenantOutletID") == outlet && !m.Is("IsDeleted")).Select(m => m.Copy()), c.Request.Query, false));
            });

            auth.MapPost("/TenantOutletMember", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var outlet = s.ById("TenantOutlet", b.Int("TenantOutletID"));
                if (outlet == null || !s.IsPro(Me(c), outlet.Id())) { return Ok(Json.Obj().Set("IsSuccessful", false).Set("InvalidTenant", true)); }
                return Ok(Invite(s, "TenantOutletMember", "TenantOutletID", outlet, b, Me(c), "TenantOutletConsumerMappingID", "TenantOutletConsumerInvitationID"));
            });

            auth.MapDelete("/TenantOutletMember/{guid:guid}", (Guid guid, HttpContext c, State s) =>
            {
                var row = s.ByGuid("TenantOutletMember", guid);
                if (row == null) { return Fail(404, "No such member."); }
                if (!s.IsPro(Me(c), row.Int("TenantOutletID"))) { return Fail(403, "Only the outlet's staff may remove its members."); }
                return Ok(s.SoftDelete(row, Me(c)).Copy());
            });

            #endregion

            #region Payment requests (the gateway stand-in never pays by itself)

            auth.MapGet("/PaymentRequest/TransactionGUID/{guid:guid}", (Guid guid, State s) =>
                Ok(s.Table("PaymentRequest").Where(p => p.Guid("TransactionGUID") == guid).OrderBy(p => p.Id())));
            auth.MapGet("/PaymentRequest/{guid:guid}", (Guid guid, State s) => Ok(Found(s.ByGuid("PaymentRequest", guid))));
            auth.MapGet("/PaymentRequest/GetQRCodeStatus/{guid:guid}", (Guid guid, State s) =>
                s.ByGuid("PaymentRequest", guid) is JsonObject p ? Ok(p.Copy()) : Fail(404, "No such payment request."));
            auth.MapGet("/PaymentRequest/GenerateQrCode/{guid:guid}", (Guid guid, State s) =>
            {
                var p = s.ByGuid("PaymentRequest", guid);
                if (p == null) { return Fail(404, "No such payment request."); }
                if (string.IsNullOrEmpty(p.Str("QrCode"))) { p.Set("QrCode", $"GARTEVIKPAY;{guid};{p.Dec("Amount"):0.00};{p.Str("Currency_Symbol")}").Set("QrCode_RequestUUID", Guid.NewGuid()); }
                return Ok(p.Copy());
            });

            auth.MapPost("/PaymentRequest", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                int me = Me(c);
                var booking = s.ByGuid("Booking", b.Guid("TransactionGUID")) ?? s.ById("Booking", b.Int("TransactionID"));
                if (booking == null) { return Fail(404, "No such booking."); }
                if (booking.Int("ConsumerID") != me && booking.Int("CreatedBy") != me) { return Fail(403, "Only the booking's owner may pay it."); }
                if (booking.Is("IsPaid") || (booking.Dec("AmountDue") ?? 0) <= 0 || booking.Int("SystemBookingStatusID") == Codes.BookingCancelled) { return Fail(409, "Nothing is due on this booking."); }
                var method = s.ById("PaymentMethod", b.Int("PaymentMethodID"));
                if (method == null) { return Fail(400, "Unknown payment method."); }
                int mode = method.Int("PaymentModeID") ?? 0;
                if (mode == Codes.PaymentModeCollection && string.IsNullOrWhiteSpace(b.Str("PaymentMobileNumber"))) { return Fail(400, "A mobile number is required."); }

                var row = s.Insert("PaymentRequest", Fresh(b, "IsPaid", "IsCancelled", "PaymentDate", "Interface_PaymentRequestUrl"), me);
                row.Set("Amount", booking.Dec("AmountDue")).Set("ConsumerID", booking.Int("ConsumerID")).Set("TransactionID", booking.Id())
                   .Set("TransactionGUID", booking.Guid("GUID")).Set("Transaction_TransactionNo", booking.Str("TransactionNo"))
                   .Set("Currency_Symbol", booking.Str("Currency_Symbol")).Set("PaymentModeID", mode).Set("IsPaid", false).Set("IsCancelled", false)
                   .Set("Interface_PaymentRequestGUID", Guid.NewGuid());
                if (mode == Codes.PaymentModeGateway) { row.Set("Interface_PaymentRequestUrl", $"{c.Request.Scheme}://{c.Request.Host}/payment-gateway/{row.Guid("GUID")}"); }
                else
                {
                    // Mobile money: approved on the phone the text goes to, or by scanning the request's QR code.
                    row.Set("QrCode", $"GARTEVIKPAY;{row.Guid("GUID")};{row.Dec("Amount"):0.00};{row.Str("Currency_Symbol")}").Set("QrCode_RequestUUID", Guid.NewGuid());
                    Console.WriteLine($"[text message to {b.Str("PaymentMobileNumber")}] Approve the payment of {row.Dec("Amount"):0.00} {row.Str("Currency_Symbol")} for booking {booking.Str("TransactionNo")}.");
                }
                return Ok(row.Copy());
            });

            app.MapGet("/payment-gateway/{guid:guid}", (Guid guid, State s) => s.ByGuid("PaymentRequest", guid) is JsonObject p
                ? Results.Text($"Payment gateway stand-in: request {guid} for {p.Dec("Amount"):0.00} {p.Str("Currency_Symbol")} is {(p.Is("IsPaid") ? "paid" : p.Is("IsCancelled") ? "cancelled" : "unpaid")}. No payment can be made here.", "text/plain")
                : Results.NotFound());

            app.MapGet("/media/{guid:guid}/{name?}", (Guid guid, State s) => s.Media.TryGetValue(guid, out var media)
                ? Results.File(media.Data, media.FileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg")
                : Results.NotFound());

            #endregion
        }

        private static IResult Favourite(HttpContext c, State s, JsonObject b, bool add)
        {
            int me = Me(c), outlet = b.Int("TenantOutletID") ?? 0;
            if (me == 0) { return Fail(403, "Sign in to keep favourites."); }
            if (s.ById("TenantOutlet", outlet) == null) { return Fail(404, "No such outlet."); }
            var row = s.Table("ConsumerFavoriteTenantOutlet").FirstOrDefault(f => f.Int("ConsumerID") == me && f.Int("TenantOutletID") == outlet);
            if (add)
            {
                row ??= s.Insert("ConsumerFavoriteTenantOutlet", Json.Obj().Set("GUID", b.Guid("GUID")).Set("ConsumerID", me).Set("TenantOutletID", outlet), me);
                row.Set("IsDeleted", false).Set("IsActive", true);
            }
            else if (row != null && !row.Is("IsDeleted"))
            {
                s.SoftDelete(row, me);
            }
            else
            {
                return Fail(404, "This outlet is not a favourite.");
            }
            return Ok(row.Set("ActionBy", me).Copy());
        }

        private static JsonArray WithGuids(JsonArray hours) =>
            Json.Array(hours.OfType<JsonObject>().Select(h => h.Copy().Set("GUID", h.Guid("GUID") ?? Guid.NewGuid())));

        private static IResult SaveItem(HttpContext c, State s, JsonObject b, bool isNew)
        {
            int me = Me(c);
            var item = isNew ? null : s.ByGuid("BookingItem", b.Guid("GUID")) ?? s.ById("BookingItem", b.Int("ID"));
            if (!isNew && item == null) { return Fail(404, "No such service."); }
            int outlet = item?.Int("TenantOutletID") ?? b.Int("TenantOutletID") ?? 0;
            if (!s.IsPro(me, outlet)) { return Fail(403, "Only the outlet's staff may change its services."); }
            if (string.IsNullOrWhiteSpace(b.Str("Name") ?? item?.Str("Name"))) { return Fail(400, "A service needs a name."); }
            item ??= s.Insert("BookingItem", Json.Obj().Set("GUID", b.Guid("GUID")).Set("TenantOutletID", outlet), me);
            item.Merge(b, "ID", "GUID", "TenantOutletID", "IsActive", "IsDeleted", "CreatedBy", "CreatedDate", "NewIcon", "HasNewIcon", "IconUrl",
                "OpeningHours", "IsSelected", "SelectedBookingDurationPattern", "SelectedCategory", "TenantOutlet_Name");
            if (b["OpeningHours"] is JsonArray hours) { item.Set("OpeningHours", WithGuids(hours)); }
            StoreIcon(c, s, item, b);
            item.Set("ModifiedBy", me).Set("ModifiedDate", DateTimeOffset.Now);
            return Ok(s.Out("BookingItem", item, me));
        }

        /// <summary>The consumer's own price of the day, else the membership's, else the default one.</summary>
        private static JsonObject ConsumerPrice(State s, JsonObject item, DateTimeOffset date, int consumerID)
        {
            var prices = s.Table("BookingItemConsumerMemberPrice").Where(p => p.Int("BookingItemID") == item.Id() && !p.Is("IsDeleted")
                && !(p.Date("EffectiveFrom") > date) && !(p.Date("EffectiveTo") < date)).ToList();
            int? membership = s.ById("ConsumerMember", consumerID)?.Int("MembershipID");
            var fallback = prices.FirstOrDefault(p => p.Int("ConsumerID") == null && p.Int("MembershipID") == null);
            var best = prices.FirstOrDefault(p => p.Int("ConsumerID") == consumerID)
                ?? prices.FirstOrDefault(p => p.Int("ConsumerID") == null && membership != null && p.Int("MembershipID") == membership) ?? fallback;
            return Json.Obj().Set("BookingItemPriceID", best?.Id()).Set("DefaultPrice", fallback?.Dec("Price") ?? item.Dec("Price"))
                .Set("DefaultCurrencyID", item.Int("CurrencyID")).Set("DefaultCurrency_Symbol", item.Str("Currency_Symbol"))
                .Set("Price", best?.Dec("Price") ?? item.Dec("Price")).Set("CurrencyID", best?.Int("CurrencyID") ?? item.Int("CurrencyID"))
                .Set("Currency_Symbol", best?.Str("Currency_Symbol") ?? item.Str("Currency_Symbol"));
        }

        /// <summary>Insert (POST) and reschedule (PUT) answer a BookingApiResult; the rules are in State.CheckBooking.</summary>
        private static IResult SaveBooking(HttpContext c, State s, JsonObject b, bool isNew)
        {
            int me = Me(c);
            var invalid = Json.Obj().Set("IsValid", false);
            var existing = isNew ? null : s.ByGuid("Booking", b.Guid("GUID")) ?? s.ById("Booking", b.Int("ID"));
            if (!isNew && existing == null) { return Ok(invalid.Set("ErrorMessage", "This booking does not exist.")); }
            if (me == 0) { return Ok(invalid.Set("ErrorMessage", "Sign in to book.")); }
            var item = s.ById("BookingItem", b.Int("BookingItemID") ?? existing?.Int("BookingItemID"));
            var outlet = s.OutletOf(item);
            bool pro = s.IsPro(me, outlet?.Id());
            if (existing != null && !pro && existing.Int("ConsumerID") != me && existing.Int("CreatedBy") != me) { return Ok(invalid.Set("ErrorMessage", "Only the booking's owner may change it.")); }

            // A consumer books for themself; a pro for the member they picked, or for a walk-in.
            int? consumerID = existing != null ? existing.Int("ConsumerID") : pro ? b.Int("ConsumerID") : me;
            b.Set("ConsumerID", consumerID > 0 ? consumerID : null);
            var refusal = s.CheckBooking(b, item, existing, me);
            if (refusal != null) { return Ok(refusal); }

            var now = DateTimeOffset.Now;
            var booking = existing ?? s.Insert("Booking", Json.Obj().Set("GUID", b.Guid("GUID")), me);
            foreach (var name in BookingFields.Where(b.ContainsKey)) { booking.Set(name, b[name]); }
            // Contact details default to the consumer's own.
            var consumer = s.Consumer(consumerID ?? 0);
            foreach (var (field, from) in new[] { ("ContactName", "Name"), ("ContactMobile", "Mobile"), ("ContactEmail", "Email") })
            {
                if (string.IsNullOrEmpty(booking.Str(field))) { booking.Set(field, consumer?.Str(from)); }
            }
            decimal price = b.Dec("Price") ?? item.Dec("Price") ?? 0;
            booking.Set("ConsumerID", b.Int("ConsumerID")).Set("Price", price).Set("Currency_Symbol", booking.Str("Currency_Symbol") ?? item.Str("Currency_Symbol"))
                .Set("CurrencyID", booking.Int("CurrencyID") ?? item.Int("CurrencyID")).Set("TenantOutletID", outlet?.Id()).Set("TenantID", outlet?.Int("TenantID"))
                .Set("AllowRescheduling", item.Bool("AllowRescheduling") ?? true).Set("IsDoubleParticipantAllowed", item.Is("IsDoubleParticipantAllowed"))
                .Set("IsDoubleParticipantPriceDivided", item.Is("IsDoubleParticipantPriceDivided"))
                .Set("AmountDue", Math.Max(0, price - (booking.Dec("AmountPaid") ?? 0)))
                .Set("BookingParticipants", Json.Array(b.Rows("BookingParticipants").Select((p, i) => p.Copy().Set("ID", i + 1).Set("GUID", p.Guid("GUID") ?? Guid.NewGuid()).Set("BookingID", booking.Id()))))
                .Set("BookingProducts", Json.Array(b.Rows("BookingProducts").Select((p, i) => BookingProductFields.Where(p.ContainsKey).Aggregate(Json.Obj(), (row, f) => row.Set(f, p[f])).Set("ID", i + 1).Set("GUID", p.Guid("GUID") ?? Guid.NewGuid()).Set("BookingID", booking.Id()))));
            if (isNew)
            {
                bool upfront = item.Is("IsUpfrontPaymentRequired") && price > 0;
                int status = item.Is("IsBookingApprovalRequired") && !pro ? Codes.BookingPending : upfront ? Codes.BookingAwaitingPayment : Codes.BookingUpcoming;
                var start = b.Date("StartAt").Value;
                booking.Set("TransactionNo", "BK" + booking.Id().ToString("000000")).Set("SystemBookingStatusID", status).Set("IsUpfrontPaymentRequired", upfront)
                    .Set("UpfrontPaymentDeadlineDateTime", upfront ? (start < now.AddMinutes(30) ? start : now.AddMinutes(30)) : (DateTimeOffset?)null)
                    .Set("IsPaid", false).Set("AmountPaid", 0m).Set("AmountDue", price).Set("CreatedDateOffline", b["CreatedDateOffline"]).Set("BookingPayments", new JsonArray(Json.Options));
                var ev = s.ById("Event", booking.Int("EventID"));
                if (ev != null && consumerID > 0) { s.Attend(ev, consumerID.Value, true, Math.Max(1, b.Rows("BookingParticipants").Count())); }
                s.Notify(consumerID ?? 0, status == Codes.BookingPending ? "Booking request received" : status == Codes.BookingAwaitingPayment ? "Booking awaiting payment" : "Booking confirmed",
                    $"{item.Str("Name")} at {outlet?.Str("Name")}, {start:ddd d MMM HH:mm}.", Codes.TransactionBooking, booking.Id(), booking.Guid("GUID"), outlet);
            }
            else
            {
                booking.Set("ModifiedBy", me).Set("ModifiedDate", now).Set("ModifiedDateOffline", b["ModifiedDateOffline"]);
            }
            return Ok(Json.Obj().Set("IsValid", true).Set("Data", s.Enrich(booking)));
        }
    }
}
