/*
 * Edits a time off for a tenant outlet: either a new one seeded from the outlet or a clone of an
 * existing one, as chosen by ProTimeOffViewModelParameter. LoadConflictBookings looks up confirmed
 * bookings at the outlet that overlap the time off and stores them on TimeOff. Save then
 * validates, asks for confirmation only if such bookings were loaded, and sends the TimeOff to
 * ITimeOffService.Insert. On success the page goes back with the returned TimeOff. IsBusy stops
 * save and the conflict lookup from overlapping.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Services;
using Gartevik.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using Gartevik.Core.Exceptions;
using Gartevik.MobileConsumer.Services;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Shared.Models;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.ViewModels
{
    /// <summary>
    /// Navigation payload: IsAddNew together with TenantOutlet starts a new time off, and otherwise
    /// TimeOff is edited.
    /// </summary>
    public class ProTimeOffViewModelParameter
    {
        public bool IsAddNew { get; set; }
        public TimeOff TimeOff { get; set; }
        public TenantOutlet TenantOutlet { get; set; }
    }


    public class ProTimeOffViewModel : ViewModelBase
    {
        private TimeOff _timeOff;
        public TimeOff TimeOff
        {
            get { return _timeOff; }
            set
            {
                _timeOff = value;
                OnPropertyChanged(nameof(TimeOff));
            }
        }

        public bool IsAddNew { get; set; }
        List<Booking> _conflictBookings = null;

        public ICommand CommandSave => new Command(() => { Save(); });

        public ICommand CommandDiscard => new Command(() => { Discard(); });

        public ICommand CommandLoadConflictBookings => new Command(() => { LoadConflictBookings(); });

        public ProTimeOffViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                if (navigationData is ProTimeOffViewModelParameter param)
                {
                    // IsAddNew takes precedence, and it reads TenantOutlet, so that must be set.
                    // If neither the flag nor TimeOff is given, TimeOff stays null.
                    if (param.IsAddNew)
                    {
                        IsAddNew = true;
                        TimeOff = new TimeOff();
                        TimeOff.TenantOutletID = param.TenantOutlet.ID;
                        TimeOff.TenantOutlet_UtcOffset = param.TenantOutlet.UtcOffset;
                    }
                    else if (param.TimeOff != null)
                    {
                        IsAddNew = false;
                        TimeOff = param.TimeOff.Clone();
                    }
                }

                await base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }


        async void Save()
        {
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                // RefreshTimes runs before Validate reads StartAt and EndAt. A failed check
                // returns from inside the try, so finally still clears IsBusy.
                TimeOff.RefreshTimes();
                if (await Validate() == false) { return; }


                // Insert is called for both new and edited time offs. A null result keeps the page
                // open.
                var returnObj= await ViewModelLocator.Resolve<ITimeOffService>().Insert(TimeOff);
                if (returnObj != null)
                {
                    TimeOff = returnObj;
                    await GoBackAsync(TimeOff, true);
                }
                    
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns false with no message for an empty title or for a StartAt that is not before
        /// EndAt. Conflicting bookings trigger a prompt only once LoadConflictBookings has
        /// succeeded, and otherwise none are checked. Exceptions are logged and rethrown to Save,
        /// which handles them.
        /// </summary>
        async Task<bool> Validate()
        {

            try
            {
                if (string.IsNullOrEmpty(TimeOff.Title)) { return false; }
                if (TimeOff.StartAt >= TimeOff.EndAt) { return false; }

                if (TimeOff.HasConflictBookingsLoaded == true && TimeOff.ConflictBookings.Any())
                {
                    string message = "";
                    // The message key depends on whether any conflicting booking has no
                    // ConsumerID. Otherwise the other key is used.
                    if (TimeOff.ConflictBookings.Where(x => x.ConsumerID.HasValue == false).Any())
                    {
                        message = Translator.Translate("MSG_ConfirmTimeOffConflict_Consumers");
                    }
                    else if (TimeOff.ConflictBookings.Where(x => x.ConsumerID.HasValue == true).Any())
                    {
                        message = Translator.Translate("MSG_ConfirmTimeOffConflict_NoneConsumer");
                    }
                    else
                    {
                        message = Translator.Translate("MSG_ConfirmTimeOffConflict_NoneConsumer");
                    }


                    // Cancelling the confirmation stops the save.
                    if (await CoreMessageDialog.ConfirmAsync(message, Translator.Translate("PAGE_TimeOff"), Translator.Translate("BTN_YesConfirm"), Translator.Translate("BTN_Cancel")) == false)
                    { return false; }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
            return true;
        }
        async void Discard()
        {
            if (IsBusy) { return; }

            try
            {
                await GoBackAsync(null, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }


        /// <summary>
        /// Clears earlier conflicts, then searches for confirmed bookings at this outlet whose
        /// times overlap StartAt–EndAt, sorted by StartAt ascending. HasConflictBookingsLoaded is
        /// set only when the search returns a list. A failed search leaves ConflictBookings empty
        /// and the flag as it was.
        /// </summary>
        async void LoadConflictBookings()
        {
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                TimeOff.ConflictBookings = new List<Booking>();
                TimeOff.RefreshTimes();

                var strStart = TimeOff.StartAt.ToHttpParameterDateTime(true);
                var strEnd = TimeOff.EndAt.ToHttpParameterDateTime(true);

                // Clauses take the form (field:operator:value), joined by :and: or :or:. They are
                // built with nameof, so field names follow the Booking properties.
                var strWhere = $"({nameof(Booking.TenantOutletID)}:equals:{TimeOff.TenantOutletID})";
                strWhere += ":and:" + $"({nameof(Booking.SystemBookingStatusID)}:equals:{(int)EnumSystemBookingStatus.BookingConfirmed})";

                //Overlap
                strWhere += ":and:" + $"((({nameof(Booking.StartAt)}:strictly_greater_than:{strStart})" + ":and:";
                // Together with the clause before it, a booking matches if it starts strictly
                // inside the range, ends strictly inside it, spans it, or shares its exact start
                // or end. Example: for 10:00–12:00, a 09:00–11:00 booking matches by its end and a
                // 10:00–11:00 booking matches by its equal start. A 12:00–13:00 booking only
                // touches the end and does not match.
                strWhere += $"({nameof(Booking.StartAt)}:strictly_less_than:{strEnd}))" + ":or:";
                strWhere += $"(({nameof(Booking.EndAt)}:strictly_greater_than:{strStart})" + ":and:";
                strWhere += $"({nameof(Booking.EndAt)}:strictly_less_than:{strEnd}))" + ":or:";
                strWhere += $"(({nameof(Booking.StartAt)}:strictly_less_than:{strStart})" + ":and:";
                strWhere += $"({nameof(Booking.EndAt)}:strictly_greater_than:{strEnd}))" + ":or:";
                strWhere += $"({nameof(Booking.StartAt)}:equals:{strStart})" + ":or:";
                strWhere += $"({nameof(Booking.EndAt)}:equals:{strEnd}))";

                var response= await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync_Search<Booking>(strWhere, sort_by: nameof(Booking.StartAt), sort_order: Shared.Enumerations.ApiSortOrder.ASC);
                    if (response != null)
                {
                    TimeOff.ConflictBookings = response;
                    TimeOff.HasConflictBookingsLoaded = true;
                }
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
