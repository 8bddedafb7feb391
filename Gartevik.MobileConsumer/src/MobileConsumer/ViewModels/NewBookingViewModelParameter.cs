/*
 * Holds the values passed when opening a new booking: the chosen item and similar items, the
 * outlet, any booking being updated, default date and start time, a category, and two flags.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.Views;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class NewBookingViewModelParameter
    {
        public BookingItem SelectedBookingItem { get; set; }
        public List<BookingItem> SimilarBookingItems { get; set; }
        public TenantOutlet Outlet { get; set; }
        public Booking UpdatingBooking { get; set; }
        public bool IsPro { get; set; }
        /// <summary>
        /// DefaultDate and StartAt are nullable, so a caller can leave either one unset.
        /// </summary>
        public DateTime? DefaultDate { get; set; }
        public TimeSpan? StartAt { get; set; }
        public bool ShowAllEvents { get; set; }
        public Category Category { get; set; }
    }
}
