/*
 * Drives a screen for creating or editing a bookable item of a tenant outlet. InitializeAsync
 * reads a ProBookingItemViewModelParameter to load the child categories of the outlet's category,
 * then either takes a clone of the passed item or builds a new one stamped with the outlet's
 * tenant, outlet and currency IDs. Commands bound from the view let the user pick or undo a photo,
 * edit per-weekday opening hours when business hours are not used, and save or discard. Saving
 * validates, calls Update or Insert depending on IsAddNew, and navigates back with the returned
 * item. The photo and save handlers hold the IsBusy flag while they run so repeated taps are
 * ignored, and errors go to ExceptionHandler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Models;
using Xamarin.Forms;
using Gartevik.MobileConsumer.Services;
using Gartevik.Core.Base;
using Gartevik.Core.Models.Base;
using Gartevik.Core.Models;
using Gartevik.MobileConsumer.ViewModels;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class ProBookingItemViewModel : ViewModelBase
    {
        #region -------------- Properties ----------------
        private BookingItem _bookingItem;
        /// <summary>
        /// Replaced as a whole in InitializeAsync and after a successful save; only that
        /// replacement raises this notification, not changes to the item's own properties.
        /// </summary>
        public BookingItem BookingItem { get { return _bookingItem; } set { _bookingItem = value; OnPropertyChanged(); } }

        private List<SystemDurationPattern> _systemDurationPatterns;
        /// <summary>
        /// Loaded once in the constructor; if that lookup throws, it stays null. InitializeAsync
        /// uses it to turn BookingDurationPatternID into SelectedBookingDurationPattern.
        /// </summary>
        public List<SystemDurationPattern> SystemDurationPatterns { get { return _systemDurationPatterns; } set { _systemDurationPatterns = value; OnPropertyChanged(); } }

        private ObservableCollection<Category> _categories;
        public ObservableCollection<Category> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                OnPropertyChanged("Categories");
            }
        }
        #endregion

        #region -------------- ICommands ---------------
        /// <summary>
        /// Each read of these expression-bodied properties builds a new Command. The generic ones
        /// receive the tapped Occurrence row as their parameter.
        /// </summary>
        public ICommand CommandEditPhoto => new Command(() => OnEditPhoto());
        public ICommand CommandSaveBookingItem => new Command(() => SaveBookingItem());
        public ICommand CommandDiscard => new Command(() => Discard());
        public ICommand CommandUseBusinessHoursChanged => new Command(() => OnUseBusinessHoursChanged());
        public ICommand CommandAddBusinessHour => new Command<Occurrence>((param) => AddBusinessHourTapped(param));
        public ICommand CommandRemoveBusinessHour => new Command<Occurrence>((param) => RemoveBusinessHourTapped(param));
        #endregion

        public bool IsAddNew { get; set; }

        #region ------------ Constructors ---------------

        public ProBookingItemViewModel(INavigationService navigationService) : base(navigationService)
        {
            try
            {
                SystemDurationPatterns = ViewModelLocator.Resolve<ISystemDurationPatternService>().GetAll();
            }
            catch (Exception ex)
            {

                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region --------------- Overrides ----------------
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                // Any other navigationData skips all loading, so BookingItem stays unset and only
                // the base initialization runs.
                if (navigationData is ProBookingItemViewModelParameter param)
                {
                    IsAddNew = param.IsAddNew;

                    // Categories are fetched only while the list is empty, so a second
                    // initialization of the same instance keeps the first outlet's list.
                    if (Categories == null || Categories.Count <= 0 )
                    {
                        var cat = await ViewModelLocator.Resolve<IGenericService>().GetItemsLiveAsync<Category>();
                        if (cat != null)
                        {
                            // Keeps only categories whose ParentID equals the outlet's CategoryID,
                            // sorted by name.
                            List<Category> categories = cat.Where(x => x.ParentID == param.TenantOutlet.CategoryID).OrderBy(x => x.Name).ToList();
                            Categories = new ObservableCollection<Category>(categories);
                        }
                    }

                    if (!param.IsAddNew)
                    {
                        // Edits go to the object returned by Clone, not to the instance the caller
                        // passed in.
                        BookingItem = param.BookingItem.Clone();
                        // Needs Categories and SystemDurationPatterns to be non-null here.
                        // FirstOrDefault leaves the selection null when no entry has a matching
                        // ID.
                        BookingItem.SelectedCategory = Categories.Where(x => x.ID == BookingItem.CategoryID).FirstOrDefault();
                        BookingItem.SelectedBookingDurationPattern = SystemDurationPatterns.Where(x => x.ID == BookingItem.BookingDurationPatternID).FirstOrDefault();
                        // A null Price gives HasPrice false; any value, including zero, gives
                        // true.
                        BookingItem.HasPrice = BookingItem.Price.HasValue;
                        // Async void and not awaited, so InitializeAsync finishes first and
                        // OpeningHours are filled in later.
                        LoadOpeningHours();
                    } 
                    else
                    {
                        // A new item gets only the outlet's tenant, outlet and currency IDs; no
                        // opening hours are loaded for it.
                        BookingItem = new BookingItem();
                        BookingItem.TenantID = param.TenantOutlet.TenantID;
                        BookingItem.TenantOutletID = param.TenantOutlet.ID;
                        BookingItem.CurrencyID = param.TenantOutlet.CurrencyID;
                    }
                }

                await base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        #endregion

        #region ------------- Methods -------------------
        private async void OnEditPhoto()
        {
            if (IsBusy) return;

            try
            {
                IsBusy = true;

                // Stays null when the action sheet is dismissed or returns another answer, and
                // then nothing further happens.
                bool? isNewPhotoSelected = null;

                if (BookingItem.HasNewIcon)
                {
                    string actionSheetAnswer = await CoreMessageDialog.ActionSheetAsync("", "", "",
                        Translator.Translate("BTN_UndoChanges"), Translator.Translate("BTN_SelectNewPicture"));

                    // The answer is matched against translated button text, so the buttons and
                    // these comparisons must use the same translation keys.
                    if (actionSheetAnswer == Translator.Translate("BTN_UndoChanges"))
                    {
                        BookingItem.NewIcon = null;
                        BookingItem.HasNewIcon = false;

                        isNewPhotoSelected = false;
                    }
                    else if (actionSheetAnswer == Translator.Translate("BTN_SelectNewPicture"))
                    {
                        isNewPhotoSelected = true;
                    }
                }
                else
                {
                    isNewPhotoSelected = true;
                }

                if (isNewPhotoSelected == true)
                {
                    // A null result leaves the previous icon and HasNewIcon as they were.
                    var newContactPhoto = await Functions.PickPhotoAsync_V1();

                    if (newContactPhoto != null)
                    {
                        BookingItem.NewIcon = newContactPhoto;
                        BookingItem.HasNewIcon = true;
                    }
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

        private async void SaveBookingItem()
        {
            if (IsBusy) return;

            try
            {
                IsBusy = true;

                // A failed check returns without any message; the finally block still clears
                // IsBusy.
                if (!ValidateBookingItem()) return;

                BookingItem bi = null;

                // IsAddNew is the navigation parameter's flag, copied in InitializeAsync.
                if (!IsAddNew)
                {
                    bi = await ViewModelLocator.Resolve<IBookingItemService>().Update(BookingItem);
                }
                else
                {
                    bi = await ViewModelLocator.Resolve<IBookingItemService>().Insert(BookingItem);
                }

                // A null result keeps the user on the page with their edits intact.
                if (bi != null)
                {
                    BookingItem = bi;
                    // The saved item is handed back as the navigation result.
                    await GoBackAsync(BookingItem);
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

        private bool ValidateBookingItem()
        {
            try
            {
                
                // The first failing check returns false. For example, a minimum of 30 minutes with
                // a maximum of 15 passes the earlier checks and fails the comparison on the last
                // line.
                if (string.IsNullOrEmpty(BookingItem.Name)) return false;
                if (BookingItem.BookingDurationPatternID <= 0) return false;
                if (BookingItem.MinimumDurationTime.TotalMinutes <= 0) return false;
                if (BookingItem.MaximumDurationTime.TotalMinutes <= 0) return false;
                if (BookingItem.MaximumDurationTime.TotalMinutes < BookingItem.MinimumDurationTime.TotalMinutes) return false;

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                // Logged here and rethrown, so the exception reaches the catch in SaveBookingItem.
                throw ex;
            }

            return true;
        }

        private async void Discard()
        {
            try
            {
                // Discard only checks IsBusy and never sets it.
                if (IsBusy) return;

                await GoBackAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private async void OnUseBusinessHoursChanged()
        {
            try
            {
                // Acts only when business hours are switched off. Switching them back on leaves
                // OpeningHours as they are.
                if (!BookingItem.UseBusinessHours)
                {
                    bool loadClosedDayHours = false;

                    // Hours the item already has are kept; outlet hours are copied in only when
                    // the list is empty.
                    if (BookingItem.OpeningHours == null || BookingItem.OpeningHours.Count <= 0) loadClosedDayHours = true;

                    if (loadClosedDayHours)
                    {
                        var tolist = new List<Occurrence>();
                        var businessHours = await ViewModelLocator.Resolve<ITenantOutletService>().GetBusinessHoursAsync(BookingItem.TenantOutletID);
                        if (businessHours != null)
                        {
                            // Each fetched occurrence gets a new GUID before it joins the item's
                            // hours.
                            businessHours.ForEach(x => { x.GUID = Guid.NewGuid(); });
                            var defaultClosedDays = ViewModelLocator.Resolve<IOccurrenceService>().GetDefaultBusinessHoursClosed();
                            // The default closed list sets the order of days and gives one
                            // placeholder per day. For example, outlet hours of Monday 13:00-17:00
                            // and 08:00-12:00 and none on Sunday give Monday 08:00-12:00 and
                            // 13:00-17:00, then Sunday's closed placeholder. Days missing from the
                            // default list are dropped.
                            foreach (var closedWeekDay in defaultClosedDays)
                            {
                                var weekDayHours = businessHours.Where(x => x.WeeklyDayOfWeek == closedWeekDay.WeeklyDayOfWeek).ToList();
                                if (weekDayHours.Count > 0)
                                {
                                    tolist.AddRange(weekDayHours.OrderBy(x => x.StartTime));
                                }
                                else
                                {
                                    tolist.Add(closedWeekDay);
                                }
                            }

                            // Nothing changes when the outlet returns no business hours.
                            BookingItem.OpeningHours = new ObservableCollection<Occurrence>(tolist);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void RemoveBusinessHourTapped(Occurrence param)
        {
            if (param == null) return;

            try
            {
                List<Occurrence> weekDayHours = BookingItem.OpeningHours.Where(x => x.WeeklyDayOfWeek == param.WeeklyDayOfWeek).ToList();
                // The last remaining slot of a day is marked closed rather than removed, so every
                // weekday keeps a row.
                if (weekDayHours.Count == 1)
                {
                    param.IsClosed = true;
                }
                else if (weekDayHours.Count > 1)
                {
                    BookingItem.OpeningHours.Remove(param);
                    // When the first slot of the day is removed, the flag moves to the day's next
                    // slot. One still exists, because the day had more than one.
                    if (param.IsFirstOccurenceOfWeekDay)
                    {
                        BookingItem.OpeningHours.Where(x => x.WeeklyDayOfWeek == param.WeeklyDayOfWeek).FirstOrDefault().IsFirstOccurenceOfWeekDay = true;
                    }
                }
            }
            catch (Exception ex)
            {

                ExceptionHandler.HandleException(ex);
            }
        }

        private void AddBusinessHourTapped(Occurrence param)
        {
            if (param == null) return;

            try
            {
                List<Occurrence> weekDayHours = BookingItem.OpeningHours.Where(x => x.WeeklyDayOfWeek == param.WeeklyDayOfWeek).ToList();

                // 08:00-17:00 is used when no open slot exists on any day.
                TimeSpan startTime = TimeSpan.FromHours(8);
                TimeSpan endTime = TimeSpan.FromHours(17);

                // The first open slot in the whole list, on any day, supplies the template times.
                var firstOpenSlot = BookingItem.OpeningHours.Where(x => x.IsClosed == false).FirstOrDefault();
                if (firstOpenSlot != null)
                {
                    startTime = firstOpenSlot.StartTime;
                    endTime = firstOpenSlot.EndTime;
                }

                // The last slot of the tapped weekday decides the action: a closed placeholder is
                // reopened with the template times.
                Occurrence lastWeekDay = weekDayHours.LastOrDefault();
                if (lastWeekDay.IsClosed)
                {
                    lastWeekDay.IsClosed = false;
                    lastWeekDay.StartTime = startTime;
                    lastWeekDay.EndTime = endTime;
                }
                else
                {
                    // Otherwise a new slot starts where the day's last slot ends. For example,
                    // 08:00-12:00 with a template ending at 17:00 adds 12:00-17:00.
                    Occurrence po = new Occurrence
                    {
                        StartTime = lastWeekDay.EndTime,
                        EndTime = endTime,
                        WeeklyDayOfWeek = param.WeeklyDayOfWeek,
                        IsClosed = false,
                        IsFirstOccurenceOfWeekDay = false
                    };

                    // Inserted right after the day's last slot so each day's rows stay grouped in
                    // the list.
                    int lastIndex = BookingItem.OpeningHours.IndexOf(lastWeekDay);
                    BookingItem.OpeningHours.Insert(lastIndex + 1, po);

                }
            }
            catch (Exception ex)
            {

                ExceptionHandler.HandleException(ex);
            }
        }

        private async void LoadOpeningHours()
        {
            try
            {
                // Custom hours are loaded only for items that do not use business hours.
                if (BookingItem.UseBusinessHours) return;

                List<Occurrence> tolist = new List<Occurrence>();

                // Fetched by the item's ID, then merged with the default closed days the same way
                // as in OnUseBusinessHoursChanged, but without assigning new GUIDs.
                var logWorkedHours = await ViewModelLocator.Resolve<IBookingItemService>().GetOpeningHoursAsync(this.BookingItem.ID);
                if (logWorkedHours != null)
                {

                    foreach (var closedWeekDay in ViewModelLocator.Resolve<IOccurrenceService>().GetDefaultBusinessHoursClosed())
                    {
                        var weekDayHours = logWorkedHours.Where(x => x.WeeklyDayOfWeek == closedWeekDay.WeeklyDayOfWeek).ToList();
                        if (weekDayHours.Count > 0)
                        {
                            tolist.AddRange(weekDayHours.OrderBy(x => x.StartTime));
                        }
                        else
                        {
                            tolist.Add(closedWeekDay);
                        }
                    }

                    BookingItem.OpeningHours = new ObservableCollection<Occurrence>(tolist); 
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries the navigation input. TenantOutlet is read on both paths, for the category filter
    /// and the new item's IDs, while BookingItem is read only when editing.
    /// </summary>
    public class ProBookingItemViewModelParameter
    {
        public BookingItem BookingItem { get; set; }
        public TenantOutlet TenantOutlet { get; set; }
        public bool IsAddNew { get; set; }
    }
}
