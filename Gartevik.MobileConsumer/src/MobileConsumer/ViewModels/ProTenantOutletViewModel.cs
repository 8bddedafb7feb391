/*
 * Lets a pro user edit a tenant outlet, including its icon and weekly business hours, and save it.
 * Navigation passes in a TenantOutlet, which is cloned. The clone is then given business hours
 * fetched from ITenantOutletService and laid out against the default closed week. The add and
 * remove commands change TenantOutlet.BusinessHours in place, so each weekday keeps at least one
 * entry. Save sends the whole outlet to Update and goes back with the returned object, while
 * Discard goes back with null. IsBusy stops the photo, save and discard actions from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Core.Models;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.Views;
using Gartevik.Shared.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.Shared.Enumerations;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class ProTenantOutletViewModel : ViewModelBase
    {
        TenantOutlet _tenantOutlet;
        public TenantOutlet TenantOutlet
        {
            get { return _tenantOutlet; }
            set
            {
                _tenantOutlet = value;
                OnPropertyChanged(nameof(TenantOutlet));
            }
        }

        /// <summary>
        /// Each read of these command properties builds a new Command. The async void handlers
        /// report their own errors through ExceptionHandler.
        /// </summary>
        public ICommand CommandEditPhoto => new Command(() => OnEditPhoto());

        public ICommand CommandSaveTenantOutlet => new Command(() => { SaveTenantOutlet(); });
        public ICommand CommandDiscard => new Command(() => { Discard(); });

        public ICommand CommandAddBusinessHour => new Command<Occurrence>((Occurrence param) =>
                {
                    AddBusinessHourTapped(param);
                });
        public ICommand CommandRemoveBusinessHour => new Command<Occurrence>((Occurrence param) =>
                {
                    RemoveBusinessHourTapped(param);
                });

        public ProTenantOutletViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                if (navigationData is TenantOutlet tenantOutlet)
                {
                    // The page binds to the result of Clone(), not to the instance that was passed
                    // in.
                    TenantOutlet = tenantOutlet.Clone();
                    // LoadBusinessHours is async void and is not awaited, so base initialization
                    // goes on while the hours are still being fetched. They show up when
                    // BusinessHours is replaced.
                    LoadBusinessHours();
                }

                await base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        async void OnEditPhoto()
        {
            // Ignores taps while another operation holds IsBusy. The finally block clears it on
            // success, on error and after any path through the try.
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                bool canSelectNew = false;
                // With a new icon pending, the user first chooses between undoing it and picking
                // another. An answer that matches neither label, such as dismissing the sheet,
                // changes nothing and opens no picker.
                if (TenantOutlet.HasNewIcon)
                {
                    var answer = await CoreMessageDialog.ActionSheetAsync("", "", "", new string[] { Translator.Translate("BTN_UndoChanges"), Translator.Translate("BTN_SelectNewPicture") });
                    if (answer == Translator.Translate("BTN_UndoChanges"))
                    {
                        // Undo clears the picked image and the flag together.
                        TenantOutlet.NewIcon = null;
                        TenantOutlet.HasNewIcon = false;
                    }
                    else if (answer == Translator.Translate("BTN_SelectNewPicture"))
                    {
                        canSelectNew = true;
                    }
                }
                else
                {
                    canSelectNew = true;
                }

                if (canSelectNew)
                {
                    var photo = await Functions.PickPhotoAsync_V1();
                    // A null result, such as a cancelled picker, keeps the icon state as it was.
                    if (photo != null)
                    {
                        TenantOutlet.NewIcon = photo;
                        TenantOutlet.HasNewIcon = true;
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

        async void SaveTenantOutlet()
        {
            if (IsBusy) { return; }

            try
            {
                IsBusy = true;

                // Records the current consumer as the editor before the outlet is sent.
                TenantOutlet.ModifiedBy = App.SettingsService.ConsumerID; 

                var tenantOutlet = await ViewModelLocator.Resolve<ITenantOutletService>().Update(TenantOutlet);
                // Only a non-null result replaces TenantOutlet and closes the page with it. On
                // null the page stays open with the edits intact.
                if(tenantOutlet != null)
                {
                    TenantOutlet = tenantOutlet;
                    await GoBackAsync(TenantOutlet, true);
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

            return;
        }

        async void Discard()
        {
            // Discard checks IsBusy but does not set it, and it returns null to the previous page
            // instead of an outlet.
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
        /// When the tapped entry is the only one for its weekday, it is marked closed rather than
        /// removed, so the weekday stays in the list. With several entries the tapped one is
        /// removed. Example: with Monday 9–12 (first) and 13–17, removing 9–12 deletes it and moves
        /// IsFirstOccurenceOfWeekDay to 13–17.
        /// </summary>
        void RemoveBusinessHourTapped(Occurrence param)
        {
            if (param == null) { return; }

            try
            {
                var weekDayOccurrences = TenantOutlet.BusinessHours.Where(x => x.WeeklyDayOfWeek == param.WeeklyDayOfWeek).ToList();
                if (weekDayOccurrences.Count == 1)
                {
                    param.IsClosed = true;
                }
                else if (weekDayOccurrences.Count > 1)
                {
                    TenantOutlet.BusinessHours.Remove(param);
                    if (param.IsFirstOccurenceOfWeekDay)
                    {
                        TenantOutlet.BusinessHours.Where(x => x.WeeklyDayOfWeek == param.WeeklyDayOfWeek).FirstOrDefault().IsFirstOccurenceOfWeekDay = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Opens a closed weekday or adds another slot after its last entry. Default times come
        /// from the first open entry anywhere in the list, or are 8:00–17:00 when every entry is
        /// closed.
        /// </summary>
        void AddBusinessHourTapped(Occurrence param)
        {
            if (param == null) { return; }

            try
            {

                var startTime = TimeSpan.FromHours(8);
                var endTime = TimeSpan.FromHours(17);

                //Set default to previous start and end
                var previousOccurrence = TenantOutlet.BusinessHours.Where(x => x.IsClosed == false).FirstOrDefault();
                if (previousOccurrence != null)
                {
                    startTime = previousOccurrence.StartTime;
                    endTime = previousOccurrence.EndTime;
                }

                // Example: with defaults of 9:00–18:00 and Monday's last entry open at 9:00–12:00,
                // a new Monday entry of 12:00–18:00 is inserted right after it. If that last entry
                // is closed, it is reopened as 9:00–18:00 instead.
                var selectedOccurrence = TenantOutlet.BusinessHours.Where(x => x.WeeklyDayOfWeek == param.WeeklyDayOfWeek).LastOrDefault();
                if (selectedOccurrence.IsClosed)
                {
                    selectedOccurrence.IsClosed = false;
                    selectedOccurrence.StartTime = startTime;
                    selectedOccurrence.EndTime = endTime;
                }
                else
                {
                    var newOccurrence = new Occurrence()
                    {
                        StartTime = selectedOccurrence.EndTime,
                        EndTime = endTime,
                        WeeklyDayOfWeek = param.WeeklyDayOfWeek,
                        IsClosed = false,
                        IsFirstOccurenceOfWeekDay = false
                    };

                    var selectedOccurrenceIndex = TenantOutlet.BusinessHours.IndexOf(selectedOccurrence);
                    TenantOutlet.BusinessHours.Insert(selectedOccurrenceIndex + 1, newOccurrence);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

        }

        /// <summary>
        /// Rebuilds BusinessHours in the order of the default closed entries. For each one it uses
        /// the fetched occurrences with the same WeeklyDayOfWeek sorted by StartTime, or the closed
        /// default itself when none were fetched. Example: fetched Monday 13–17 and 9–12, with
        /// nothing for Tuesday, give Monday 9–12, Monday 13–17, then Tuesday's closed default.
        /// Fetched entries whose weekday has no default are dropped, and a null fetch leaves
        /// BusinessHours unchanged.
        /// </summary>
        async void LoadBusinessHours()
        {
            try
            {
                var businessHours = new List<Occurrence>();

                var bookingHoursOccurrences = await ViewModelLocator.Resolve<ITenantOutletService>().GetBusinessHoursAsync(TenantOutlet.ID);
                if (bookingHoursOccurrences != null)
                {
                    var defaultClosedBusinessHours = ViewModelLocator.Resolve<IOccurrenceService>().GetDefaultBusinessHoursClosed();
                    foreach (var closedWeekDay in defaultClosedBusinessHours)
                    {
                        var hours = bookingHoursOccurrences.Where(x => x.WeeklyDayOfWeek == closedWeekDay.WeeklyDayOfWeek).ToList();
                        if (hours.Count > 0)
                        {
                            businessHours.AddRange(hours.OrderBy(x => x.StartTime));
                        }
                        else
                        {
                            businessHours.Add(closedWeekDay);
                        }
                    }
                    TenantOutlet.BusinessHours = new ObservableCollection<Occurrence>(businessHours);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

    }
}
