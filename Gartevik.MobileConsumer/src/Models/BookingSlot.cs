/*
 * Models one selectable time slot on a booking calendar. Colours come from application resources
 * according to whether the slot is selected or available. The IsSelected setter notifies
 * BackgroundColor and TextColor so bound views repaint. Duration and DurationTime branch on the
 * raw BookingDurationPatternID values 1, 2 and 6: pattern 1 measures from StartTime to EndTime, 2
 * and 6 count as a whole day, and any other value gives zero.
 */
using System;
using Newtonsoft.Json;
using Gartevik.Core.Extensions;
using Gartevik.Core.Models.Base;
using Xamarin.Forms;

namespace Gartevik.Models
{
    public class BookingSlot : BaseModel
    {
        private bool _isSelected;
        private string _text;
        private bool _isExtensible;

        /// <summary>
        /// Plain property without notification, so changing it does not repaint the colours until
        /// IsSelected changes.
        /// </summary>
        public bool IsAvailable { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public DateTime? Date { get; set; }


        public int BookingDurationPatternID { get; set; }


        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                OnPropertyChanged();
            }
        }

        public int? OccurrencePriceTypeID { get; set; }
        public string OccurrencePriceType_Name { get; set; }
        public string OccurrencePriceType_Color { get; set; }

        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(BackgroundColor));
                OnPropertyChanged(nameof(TextColor));
            }
        }

        [JsonIgnore]
        public Color BackgroundColor
        {
            get
            {
                // Selection wins over availability: a selected slot takes the selected colour even
                // when it is unavailable.
                if(IsSelected)
                {
                    return ((Color)Xamarin.Forms.Application.Current.Resources["CalendarSlotSelectedColor"]);
                }else if(!IsAvailable)
                {
                    return ((Color)Xamarin.Forms.Application.Current.Resources["CalendarSlotUnavailableColor"]);
                }

                return ((Color)Xamarin.Forms.Application.Current.Resources["CalendarSlotAvailableColor"]);
            }
        }

        [JsonIgnore]
        public Color TextColor
        {
            get
            {
                if (IsSelected)
                {
                    return ((Color)Xamarin.Forms.Application.Current.Resources["CalendarSlotSelectedTextColor"]);
                }
                else if (!IsAvailable)
                {
                    return ((Color)Xamarin.Forms.Application.Current.Resources["CalendarSlotUnavailableTextColor"]);
                }
                return ((Color)Xamarin.Forms.Application.Current.Resources["CalendarSlotAvailableTextColor"]);
            }
        }

        [JsonIgnore]
        public double Duration
        {
            get
            {
                if (BookingDurationPatternID == 1)
                {
                    // Requires both StartTime and EndTime, because Value on an empty nullable
                    // throws. Example: 09:00 to 10:30 gives 1.5.
                    return (EndTime.Value - StartTime.Value).TotalHours;
                }
                else if (BookingDurationPatternID == 2 || BookingDurationPatternID == 6)
                {
                    // Patterns 2 and 6 count as one unit regardless of the times.
                    return 1;
                }

                return 0;
            }
        }
        [JsonIgnore]
        public TimeSpan DurationTime
        {
            get
            {
                if (BookingDurationPatternID == 1)
                {
                    var duration = EndTime.Value - StartTime.Value;
                    // Same times as Duration, returned as a TimeSpan; patterns 2 and 6 give a full
                    // day.
                    return TimeSpan.FromMinutes(duration.TotalMinutes);
                }
                else if (BookingDurationPatternID == 2 || BookingDurationPatternID == 6)
                {
                    return TimeSpan.FromDays(1);
                }

                return new TimeSpan();
            }
        }

        [JsonIgnore]
        public Color? OccurrencePriceTypeColor
        {
            get
            {
                // An empty or null colour gives Transparent. Otherwise the hex is parsed as given
                // and, if that throws, parsed again with every '#' removed; a second failure is
                // not caught.
                if (OccurrencePriceType_Color.EmptyIfNull().Length > 0)
                {
                    try
                    {
                        return Color.FromHex(OccurrencePriceType_Color);
                    } catch (Exception ex)
                    {
                        return Color.FromHex(OccurrencePriceType_Color.Replace("#", ""));
                    }
                }
                return Color.Transparent;
            }
           
                
        }


        [JsonIgnore]
        public bool IsExtensible
        {
            get => _isExtensible;
            set
            {
                _isExtensible = value;
                OnPropertyChanged();
            }
        }

    }
}
