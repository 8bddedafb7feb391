/*
 * Groups bookings into observable collections for grouped list display. BookingGroup keys its
 * bookings by a date and splits that date into weekday, day and month text; QueryBookingGroup keys
 * them by a name. Both copy the given list's elements into the collection when constructed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// Each text getter formats Date in the current culture and returns "N/A" if formatting fails.
    /// </summary>
    public class BookingGroup : ObservableCollection<Booking>
    {
        public DateTime Date { get; set; }
        /// <summary>
        /// Same "ddd dd MMM" pattern as Booking.DisplayBookingDates, but with no conversion to
        /// local time.
        /// </summary>
        public string DisplayDate  => Date.ToString("ddd dd MMM");
        public string WeekDay
        {
            get
            {
                try
                {
                    return Date.ToString("ddd");
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                    return "N/A";
                }
            }
        }
        public string Day
        {
            get
            {
                try
                {
                    return Date.ToString("dd");
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                    return "N/A";
                }
            }
        }
        public string Month
        {
            get
            {
                try
                {
                    return Date.ToString("MMM");
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                    return "N/A";
                }
            }
        }
        /// <summary>
        /// A null list makes the base constructor throw ArgumentNullException before Date is set.
        /// </summary>
        public BookingGroup(DateTime date, List<Booking> bookings) : base (bookings)
        {
            try
            {
                Date = date;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }

    public class QueryBookingGroup : ObservableCollection<Booking>
    {
        public string GroupName { get; set; }

        /// <summary>
        /// Same as BookingGroup but keyed by a free-text name instead of a date.
        /// </summary>
        public QueryBookingGroup(string groupName, List<Booking> bookings) : base(bookings)
        {
            try
            {
                GroupName = groupName;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
