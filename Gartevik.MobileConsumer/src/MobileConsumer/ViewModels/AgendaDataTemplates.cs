/*
 * Builds the rows of an agenda list and decides how each row is drawn. An AgendaItem is either a
 * date header made from a date alone, or a booking row filed under the booking's local start date
 * for an arrival and its local end date otherwise. AgendaDataTemplateSelector shows GroupTemplate
 * for header rows and ItemTemplate for booking rows.
 */
using System;
using Gartevik.Core.Exceptions;
using Gartevik.Models;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class AgendaItem
    {
        public bool IsGroup { get; set; }
        public DateTime GroupDate { get; set; }
        public Booking Booking { get; set; }
        public string DisplayDate
        {
            get
            {
                // The output depends on the current culture, for example Tue 05 Mar under an
                // English culture.
                return GroupDate.ToString("ddd dd MMM");
            }
        }
        public string WeekDay
        {
            get
            {
                try
                {
                    return GroupDate.ToString("ddd");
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
                    return GroupDate.ToString("dd");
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
                    return GroupDate.ToString("MMM");
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex);
                    return "N/A";
                }
            }
        }

        public bool IsSameDate { get; set; }
        public bool IsArrival { get; set; }
        public AgendaItem(Booking booking, bool isArrival)
        {
            try
            {
                this.IsGroup = false;
                this.Booking = booking;
                // Compares local calendar dates, so a booking from 23:00 to 01:00 the next local
                // day is not same-date. If StartAt or EndAt is null, the exception is handled and
                // GroupDate stays DateTime.MinValue.
                this.IsSameDate = booking.StartAt.Value.ToLocalTime().Date == booking.EndAt.Value.ToLocalTime().Date;
                this.IsArrival = isArrival;

                // A booking added once as an arrival and once as a departure appears under both of
                // its dates.
                if (isArrival)
                {
                    this.GroupDate = booking.StartAt.Value.ToLocalTime().Date;
                }
                else
                {
                    this.GroupDate = booking.EndAt.Value.ToLocalTime().Date;
                }
              
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);

            }
        }
        /// <summary>
        /// Booking stays null here, so group templates should bind only to the date properties.
        /// </summary>
        public AgendaItem(DateTime groupDate)
        {
            try
            {
                this.IsGroup = true;
                this.GroupDate = groupDate;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);

            }
        }
    }
    public class AgendaDataTemplateSelector:DataTemplateSelector
    {
        public DataTemplate GroupTemplate { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            try
            {
                // An item that is not an AgendaItem fails the cast, and the exception is logged
                // and rethrown.
                if (((AgendaItem)item).IsGroup==true)
                {
                    return GroupTemplate;
                }
                return ItemTemplate;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }

        }



    }
}
