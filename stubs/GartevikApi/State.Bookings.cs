// Stand-in for the Gartevik app's REST backend (not available here): opening hours, slots, booking rules and the rows as the app reads them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GartevikApi
{
    public sealed partial class State
    {
        #region Opening hours and slots

        public JsonObject OutletOf(JsonObject row) => ById("TenantOutlet", row?.Int("TenantOutletID"));

        private static TimeSpan Offset(JsonObject outlet) => TimeSpan.FromMinutes(outlet?.Int("UtcOffsetInMinutes") ?? 0);

        /// <summary>The item's own hours when it does not use the outlet's business hours.</summary>
        public List<JsonObject> Hours(JsonObject item)
        {
            var own = item.Rows("OpeningHours").ToList();
            return item.Bool("UseBusinessHours") == false && own.Count > 0 ? own : OutletOf(item).Rows("BusinessHours").ToList();
        }

        /// <summary>Open ranges of a local day, adjacent ones joined. Day 7 is Sunday, as the app's defaults write it; an end at or before the start means midnight.</summary>
        private static List<(TimeSpan From, TimeSpan To)> Open(List<JsonObject> hours, DateTime day)
        {
            var ranges = hours
                .Where(h => !h.Is("IsClosed") && (h.Int("WeeklyDayOfWeek") ?? -1) % 7 == (int)day.DayOfWeek)
                .Select(h => (From: h.Time("StartTime") ?? TimeSpan.Zero, To: h.Time("EndTime") ?? TimeSpan.FromDays(1)))
                .Select(r => r.To <= r.From ? (From: r.From, To: TimeSpan.FromDays(1)) : r)
                .OrderBy(r => r.From).ToList();
            var joined = new List<(TimeSpan From, TimeSpan To)>();
            foreach (var r in ranges)
            {
                if (joined.Count > 0 && r.From <= joined[^1].To) { joined[^1] = (joined[^1].From, r.To > joined[^1].To ? r.To : joined[^1].To); }
                else { joined.Add(r); }
            }
            return joined;
        }

        private static bool Holds(JsonObject booking)
        {
            var status = booking.Int("SystemBookingStatusID");
            return status != Codes.BookingCancelled && status != Codes.BookingExpired;
        }

        /// <summary>Free while fewer bookings than the item's instances overlap and no time off of the outlet or item covers the range.</summary>
        public bool IsFree(JsonObject item, DateTimeOffset from, DateTimeOffset to, Guid? except = null)
        {
            int taken = Table("Booking").Count(b => b.Int("BookingItemID") == item.Id() && b.Guid("GUID") != except && Holds(b)
                && b.Date("StartAt") < to && b.Date("EndAt") > from);
            if (taken >= Math.Max(1, item.Int("NbOfInstances") ?? 1)) { return false; }
            return !Table("TimeOff").Any(t => !t.Is("IsDeleted") && t.Int("TenantOutletID") == item.Int("TenantOutletID")
                && ((t.Int("BookingItemID") ?? 0) == 0 || t.Int("BookingItemID") == item.Id())
                && t.Date("StartAt") < to && t.Date("EndAt") > from);
        }

        /// <summary>The instants a day (or the night starting that day) covers, in the outlet's offset.</summary>
        private (DateTimeOffset From, DateTimeOffset To) DayRange(JsonObject item, DateTime day, int pattern)
        {
            var offset = Offset(OutletOf(item));
            if (pattern == Codes.PatternNightly)
            {
                return (new DateTimeOffset(day + (item.Time("DefaultCheckinTime") ?? TimeSpan.FromHours(14)), offset),
                        new DateTimeOffset(day.AddDays(1) + (item.Time("DefaultCheckOutTime") ?? TimeSpan.FromHours(11)), offset));
            }
            var open = Open(Hours(item), day);
            return open.Count == 0
                ? (new DateTimeOffset(day, offset), new DateTimeOffset(day.AddDays(1), offset))
                : (new DateTimeOffset(day + open[0].From, offset), new DateTimeOffset(day + open[^1].To, offset));
        }

        /// <summary>
        /// Hourly: the day's slots of StartTimeIncrement_Minutes inside the opening hours. Daily and
        /// nightly: one slot a day over the calendar window. Sessions are events (api/Event/GetSlots).
        /// </summary>
        public List<JsonObject> Slots(JsonObject item, DateTime? date, int pattern)
        {
            var offset = Offset(OutletOf(item));
            var now = DateTimeOffset.Now;
            var today = now.ToOffset(offset).Date;
            var hours = Hours(item);
            var slots = new List<JsonObject>();
            JsonObject Slot(DateTime day, TimeSpan start, TimeSpan end, bool available) => Json.Obj()
                .Set("GUID", Guid.NewGuid()).Set("Date", day).Set("StartTime", start).Set("EndTime", end)
                .Set("IsAvailable", available).Set("BookingDurationPatternID", pattern);

            if (pattern == Codes.PatternHourly)
            {
                var day = (date ?? today).Date;
                int step = item.Int("StartTimeIncrement_Minutes") is int i && i > 0 ? i
                    : item.Int("MinimumBookingDuration_TotalMinutes") is int m && m > 0 ? m : 60;
                foreach (var (from, to) in Open(hours, day))
                {
                    for (var t = from; t + TimeSpan.FromMinutes(step) <= to; t += TimeSpan.FromMinutes(step))
                    {
                        var start = new DateTimeOffset(day + t, offset);
                        slots.Add(Slot(day, t, t.Add(TimeSpan.FromMinutes(step)), start > now && IsFree(item, start, start.AddMinutes(step))));
                    }
                }
            }
            else if (pattern != Codes.PatternSession)
            {
                int window = item.Int("CalendarVisibilityInDays") ?? item.Int("CalendarVisibilityInWeeks") * 7
                    ?? item.Int("CalendarVisibilityInMonths") * 30 ?? item.Int("MaximumDaysBeforeBooking") ?? 90;
                for (int d = 0; d <= window; d++)
                {
                    var day = today.AddDays(d);
                    var (from, to) = DayRange(item, day, pattern);
                    bool open = hours.Count == 0 || Open(hours, day).Count > 0;
                    slots.Add(Slot(day, from.TimeOfDay, to.TimeOfDay, open && to > now && IsFree(item, from, to)));
                }
            }
            return slots;
        }

        /// <summary>For the browse date filter: the item's hours open on that day.</summary>
        public bool OpensOn(JsonObject item, DateTimeOffset date)
        {
            var hours = Hours(item);
            return hours.Count == 0 || Open(hours, date.ToOffset(Offset(OutletOf(item))).Date).Count > 0;
        }

        /// <summary>Hourly bookings lie inside one open range of their day; each day or night of the others is open.</summary>
        private bool WithinHours(JsonObject item, DateTimeOffset start, DateTimeOffset end, int pattern)
        {
            var hours = Hours(item);
            var local = start.ToOffset(Offset(OutletOf(item)));
            if (pattern == Codes.PatternHourly)
            {
                var from = local.TimeOfDay;
                var to = from + (end - start);
                return Open(hours, local.Date).Any(r => r.From <= from && to <= r.To);
            }
            if (hours.Count == 0) { return true; }
            // Nights are counted by the day they start; a day range includes its last day.
            var endLocal = end.ToOffset(local.Offset);
            var last = pattern == Codes.PatternNightly ? endLocal.Date.AddDays(-1) : endLocal.AddTicks(-1).Date;
            for (var day = local.Date; day <= last || day == local.Date; day = day.AddDays(1))
            {
                if (Open(hours, day).Count == 0) { return false; }
            }
            return true;
        }

        #endregion

        #region Booking rules

        public bool IsPro(int consumerID, int? outletID) =>
            Table("ConsumerPro").Any(p => p.Int("ConsumerID") == consumerID && p.Int("TenantOutletID") == outletID && !p.Is("IsDeleted"));

        public bool IsOutletMember(int consumerID, int outletID) =>
            Table("TenantOutletMember").Any(m => m.Int("TenantOutletID") == outletID && m.Int("ConsumerID") == consumerID && m.Is("IsMember") && !m.Is("IsDeleted"));

        /// <summary>The BookingApiResult refusing the booking (one flag, as the app reads them), or null when it may be stored.</summary>
        public JsonObject CheckBooking(JsonObject booking, JsonObject item, JsonObject existing, int caller)
        {
            var result = Json.Obj().Set("IsValid", false);
            JsonObject Flag(string name, string valueName = null, int value = 0) => valueName == null ? result.Set(name, true) : result.Set(name, true).Set(valueName, value);

            if (item == null || item.Bool("IsActive") == false || item.Is("IsDeleted")) { return Flag("BookingItemInactive"); }
            var outlet = OutletOf(item);
            int consumerID = booking.Int("ConsumerID") ?? caller;
            bool pro = IsPro(caller, outlet?.Id());
            if (Consumer(consumerID)?.Bool("IsActive") == false) { return Flag("IsConsumerInactive"); }
            if (outlet != null && outlet.Is("IsPrivate") && !pro && !IsOutletMember(consumerID, outlet.Id())) { return Flag("IsInvalidMembership"); }
            if (existing == null && ByGuid("Booking", booking.Guid("GUID")) != null) { return Flag("BookingAlreadyExists"); }
            if (existing != null && !Holds(existing)) { return result.Set("ErrorMessage", "This booking is no longer active."); }

            DateTimeOffset? start = booking.Date("StartAt"), end = booking.Date("EndAt");
            if (start == null || end == null || end <= start) { return result.Set("ErrorMessage", "A booking needs a start before its end."); }
            var now = DateTimeOffset.Now;
            int pattern = item.Int("BookingDurationPatternID") ?? Codes.PatternHourly;
            if (existing != null && !pro && item.Int("MinimumHoursBeforeCancellation") is int h && h > 0 && existing.Date("StartAt") < now.AddHours(h))
            {
                return Flag("MinimumHoursBeforeCancellationInvalid", "MinimumHoursBeforeCancellation", h);
            }
            // An hourly booking may not start in the past; a day or night may be today's.
            if (end <= now || (pattern == Codes.PatternHourly ? start < now : start.Value.Date < now.ToOffset(start.Value.Offset).Date)) { return Flag("IsBookingInThePast"); }
            if (item.Int("MaximumDaysBeforeBooking") is int max && max > 0 && start > now.AddDays(max)) { return Flag("MaximumDaysBeforeBookingInvalid", "MaximumDaysBeforeBooking", max); }

            var guid = booking.Guid("GUID");
            var mine = Table("Booking").Where(b => b.Guid("GUID") != guid && Holds(b) && b.Int("ConsumerID") == consumerID).ToList();
            if (booking.Int("EventID") is int eventID && eventID > 0)
            {
                var ev = ById("Event", eventID);
                int seats = Math.Max(1, booking.Rows("BookingParticipants").Count());
                if (ev == null || ev.Bool("IsActive") == false || ev.Date("EndAt") < now) { return Flag("SlotUnavailable"); }
                if (mine.Any(b => b.Int("EventID") == eventID)) { return Flag("IsDuplicateBooking"); }
                if ((ev.Int("TotalSeats") ?? 0) > 0 && (ev.Int("AvailableSeats") ?? 0) < seats) { return Flag("SlotUnavailable"); }
            }
            else
            {
                double minutes = (end.Value - start.Value).TotalMinutes;
                if (pattern == Codes.PatternHourly && item.Int("MinimumBookingDuration_TotalMinutes") is int min && min > 0 && minutes < min) { return Flag("MinimumDurationInvalid"); }
                if (pattern == Codes.PatternHourly && item.Int("MaximumBookingDuration_TotalMinutes") is int longest && longest > 0 && minutes > longest) { return Flag("MaximumDurationInvalid"); }
                if (mine.Any(b => b.Int("BookingItemID") == item.Id() && b.Date("StartAt") < end && b.Date("EndAt") > start)) { return Flag("IsDuplicateBooking"); }
                if (!WithinHours(item, start.Value, end.Value, pattern) || !IsFree(item, start.Value, end.Value, guid)) { return Flag("SlotUnavailable"); }
            }
            if (existing == null && item.Int("MaximumUpcomingBookingsPerConsumer") is int most && most > 0
                && mine.Count(b => b.Int("TenantOutletID") == outlet?.Id() && b.Date("StartAt") > now) >= most)
            {
                return Flag("IsMaxUpcomingBookingPerConsumerReached", "MaximumUpcomingBookingsPerConsumer", most);
            }
            return null;
        }

        /// <summary>An article's likes and comments follow its reactions and comments.</summary>
        public void Recount(JsonObject article)
        {
            bool Mine(JsonObject r) => r.Int("TransactionID") == article.Id() && r.Int("SystemTransactionTypeID") == Codes.TransactionArticle && !r.Is("IsDeleted");
            article.Set("TotalLikes", Table("UserReaction").Count(Mine)).Set("TotalComments", Table("UserComment").Count(Mine));
        }

        /// <summary>Seats of an event follow its attendances.</summary>
        public void RefreshSeats(JsonObject ev)
        {
            int booked = Table("EventAttendance").Where(a => a.Int("EventID") == ev.Id() && a.Is("IsAttending") && !a.Is("IsDeleted")).Sum(a => Math.Max(1, a.Int("NbOfSeats") ?? 1));
            ev.Set("BookedSeats", booked);
            if ((ev.Int("TotalSeats") ?? 0) > 0) { ev.Set("AvailableSeats", Math.Max(0, ev.Int("TotalSeats").Value - booked)); }
        }

        /// <summary>Books or frees the consumer's seats on an event, as a booking of a session does.</summary>
        public JsonObject Attend(JsonObject ev, int consumerID, bool attending, int seats, Guid? guid = null)
        {
            var row = ByGuid("EventAttendance", guid)
                ?? Table("EventAttendance").FirstOrDefault(a => a.Int("EventID") == ev.Id() && a.Int("ConsumerID") == consumerID && !a.Is("IsDeleted"))
                ?? Insert("EventAttendance", Json.Obj().Set("GUID", guid).Set("EventID", ev.Id()).Set("ConsumerID", consumerID), consumerID);
            row.Set("IsAttending", attending).Set("NbOfSeats", attending ? Math.Max(1, seats) : 0)
               .Set("ContactName", Consumer(consumerID)?.Str("Name")).Set("LastModifiedDate", DateTimeOffset.Now);
            RefreshSeats(ev);
            return row;
        }

        public JsonObject Notify(int consumerID, string subject, string content, int? type, int? itemID, Guid? itemGUID, JsonObject sender)
        {
            if (consumerID <= 0) { return null; }
            var n = Insert("MobileNotification", Json.Obj().Set("ConsumerID", consumerID).Set("Subject", subject).Set("Content", content)
                .Set("NotificationDateTime", DateTimeOffset.Now).Set("SystemTransactionTypeID", type).Set("ItemID", itemID).Set("ItemGUID", itemGUID)
                .Set("HasAction", type != null).Set("ActionButtonText", type == Codes.TransactionBooking ? "View booking" : type == Codes.TransactionArticle ? "Read article" : null)
                .Set("Sender_FullName", sender?.Str("Name")).Set("IconUrl", sender?.Str("IconUrl")).Set("IsRead", false));
            return n.Set("MobileNotificationDetailID", n.Id());
        }

        private JsonObject Settle(Guid guid, bool paid)
        {
            var request = ByGuid("PaymentRequest", guid);
            if (request == null || request.Is("IsPaid") || request.Is("IsCancelled")) { return request; }
            var now = DateTimeOffset.Now;
            if (!paid) { return request.Set("IsCancelled", true).Set("CancelledDate", now); }

            request.Set("IsPaid", true).Set("PaymentDate", now);
            decimal amount = request.Dec("Amount") ?? 0;
            var method = ById("PaymentMethod", request.Int("PaymentMethodID"));
            var booking = ByGuid("Booking", request.Guid("TransactionGUID"));
            if (booking != null)
            {
                booking.Set("IsPaid", true).Set("PaidAt", now).Set("AmountPaid", (booking.Dec("AmountPaid") ?? 0) + amount)
                    .Set("AmountDue", Math.Max(0, (booking.Dec("AmountDue") ?? 0) - amount));
                if (booking.Int("SystemBookingStatusID") == Codes.BookingAwaitingPayment) { booking.Set("SystemBookingStatusID", Codes.BookingUpcoming); }
                var payments = booking["BookingPayments"] as JsonArray ?? new JsonArray(Json.Options);
                payments.Add(Json.Obj().Set("ID", payments.Count + 1).Set("GUID", Guid.NewGuid()).Set("BookingID", booking.Id())
                    .Set("Reference", request.Str("Reference")).Set("Amount", amount).Set("Currency_Symbol", request.Str("Currency_Symbol"))
                    .Set("PaymentMethod_Description", method?.Str("Description")).Set("CreatedDate", now));
                booking.Set("BookingPayments", payments);
            }
            int consumerID = request.Int("ConsumerID") ?? 0;
            Insert("AccountingTransaction", Json.Obj().Set("ConsumerID", consumerID).Set("Consumer_Name", Consumer(consumerID)?.Str("Name"))
                .Set("BillingProfileID", ById("ConsumerMember", consumerID)?.Int("BillingProfileID")).Set("TransactionNo", "PAY" + request.Id().ToString("000000"))
                .Set("TransactionDate", now).Set("Description", "Payment " + request.Str("Reference")).Set("Amount", amount)
                .Set("Currency_Symbol", request.Str("Currency_Symbol")).Set("PaymentMethod_Description", method?.Str("Description"))
                .Set("SystemAccountingTransactionTypeID", Codes.AccountingCredit), consumerID);
            return request;
        }

        #endregion

        #region Rows as the app reads them

        /// <summary>A booking with the names and places of its item and outlet.</summary>
        public JsonObject Enrich(JsonObject booking)
        {
            var b = booking.Copy();
            var item = ById("BookingItem", b.Int("BookingItemID"));
            var outlet = ById("TenantOutlet", b.Int("TenantOutletID")) ?? OutletOf(item);
            if (item != null)
            {
                b.Set("BookingItem_Name", item.Str("Name")).Set("BookingItem_IconUrl", item.Str("IconUrl"))
                 .Set("BookingItem_CategoryID", item.Int("CategoryID") ?? 0).Set("BookingItem_Category", ById("Category", item.Int("CategoryID"))?.Str("Name"));
            }
            if (outlet != null)
            {
                b.Set("TenantOutlet_Name", outlet.Str("Name")).Set("TenantOutlet_IconUrl", outlet.Str("IconUrl")).Set("TenantOutlet_Address", outlet.Str("Address"))
                 .Set("TenantOutlet_Rating", outlet.Dec("Rating")).Set("TenantOutlet_Latitude", outlet.Dec("Latitude")).Set("TenantOutlet_Longitude", outlet.Dec("Longitude"))
                 .Set("TenantOutlet_CategoryID", outlet.Int("CategoryID") ?? 0).Set("TenantOutlet_Category", ById("Category", outlet.Int("CategoryID"))?.Str("Name"))
                 .Set("TenantOutlet_Phone", outlet.Str("ContactPhone")).Set("TenantOutlet_Email", outlet.Str("ContactEmail"));
            }
            return b;
        }

        /// <summary>A copy of the row with what depends on the caller: liked, attending, favourite.</summary>
        public JsonObject Out(string module, JsonObject row, int caller)
        {
            if (module.Equals("Booking", StringComparison.OrdinalIgnoreCase)) { return Enrich(row); }
            var o = row.Copy();
            switch (module.ToLowerInvariant())
            {
                case "article":
                    o.Set("IsSelfLiked", Table("UserReaction").Any(r => r.Int("TransactionID") == o.Id() && r.Int("SystemTransactionTypeID") == Codes.TransactionArticle
                        && r.Int("CreatedBy") == caller && !r.Is("IsDeleted")));
                    break;
                case "event":
                    var attendance = Table("EventAttendance").FirstOrDefault(a => a.Int("EventID") == o.Id() && a.Int("ConsumerID") == caller && !a.Is("IsDeleted"));
                    var item = ById("BookingItem", o.Int("BookingItemID"));
                    o.Set("IsAttending", attendance?.Is("IsAttending") == true).Set("EventAttendanceID", attendance?.Id())
                     .Set("BookingItem_IconUrl", item?.Str("IconUrl")).Set("TenantOutlet_IconUrl", (ById("TenantOutlet", o.Int("TenantOutletID")) ?? OutletOf(item))?.Str("IconUrl"))
                     .Set("Community_Name", ById("Community", o.Int("CommunityID"))?.Str("Name"));
                    break;
                case "bookingitem":
                    o.Set("TenantOutlet_Name", OutletOf(o)?.Str("Name"));
                    break;
                case "tenantoutlet":
                    o.Set("IsFavorite", Table("ConsumerFavoriteTenantOutlet").Any(f => f.Int("ConsumerID") == caller && f.Int("TenantOutletID") == o.Id() && !f.Is("IsDeleted")));
                    break;
            }
            return o;
        }

        /// <summary>
        /// The rows genericv2 searches. BookingPerConsumer has a row per consumer and participant of a
        /// booking when the search asks for ConsumerID_Participant, else one per booking.
        /// </summary>
        public IEnumerable<JsonObject> View(string module, int caller, bool perParticipant)
        {
            if (module.Equals("BookingPerConsumer", StringComparison.OrdinalIgnoreCase))
            {
                return Table("Booking").SelectMany(b => (perParticipant
                        ? new[] { b.Int("ConsumerID") }.Concat(b.Rows("BookingParticipants").Select(p => p.Int("ConsumerID"))).Where(id => id > 0).Distinct()
                        : new[] { b.Int("ConsumerID") })
                    .Select(id => Enrich(b).Set("ConsumerID_Participant", id)));
            }
            if (module.Equals("ConsumerMembershipBookingItem", StringComparison.OrdinalIgnoreCase))
            {
                return Table("ConsumerMember").Where(m => m.Int("MembershipID") > 0 && !m.Is("IsDeleted")).SelectMany(m =>
                    Table("BookingItem").Where(i => i.Is("AllowMemberBooking"))
                        .Select(i => i.Copy().Set("ConsumerID", m.Int("ConsumerID") ?? m.Id()).Set("ConsumerMemberID", m.Int("ConsumerMemberID") ?? m.Id())));
            }
            return Table(module).Select(r => Out(module, r, caller));
        }

        #endregion
    }
}
