/*
 * Builds the day-strip and month calendar controls under a bare Application and checks the day
 * buttons they make from MinDate, MaxDate and SelectedDate. It also checks how a tap on a day tile
 * flows back into SelectedDate and DateChangedCommand. The day strip adds its tiles through the
 * main thread, so those tests pump it before reading the layout. The month test reads
 * CalendarButtons and the grouped items as soon as the dates are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gartevik.Controls;
using Xamarin.Forms;
using Xunit;

namespace Gartevik.Tests.Controls
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class CalendarTests
    {
        /// <summary>
        /// A month in the future, so no day of it is past (and disabled).
        /// </summary>
        private static readonly DateTime Month = new DateTime(DateTime.Today.Year + 1, 3, 1);

        /// <summary>
        /// A new Application is made current for each test, so the FrameShadow lookup by the tiles
        /// finds a resource under that key.
        /// </summary>
        public CalendarTests()
        {
            // The day strip's tiles use the app's FrameShadow style.
            var app = new Application();
            app.Resources["FrameShadow"] = new Style(typeof(Frame));
            Application.Current = app;
        }

        [Fact]
        public void Day_calendar_builds_a_tile_per_day_with_the_selected_date_marked()
        {
            var calendar = new CustomCalendar_Day { SelectedDate = Month.AddDays(14) };
            calendar.MinDate = Month;
            calendar.MaxDate = Month.AddMonths(1).AddDays(-1);
            // The strip's tiles are added on the main thread.
            Forms.PumpMainThread();

            // March has 31 days, so a range from the 1st to the month's last day gives 31 entries
            // in the source and 31 children in the strip.
            Assert.Equal(31, calendar.HorizontalCalendarSource.Count);
            Assert.Equal(new[] { Month.AddDays(14) }, calendar.CalendarButtons.Where(x => x.IsSelected).Select(x => x.Date));
            var strip = (StackLayout)((ScrollView)calendar.Content).Content;
            Assert.Equal(31, strip.Children.Count);
        }

        [Fact]
        public void Tapping_a_day_tile_moves_the_selection_and_reports_the_date()
        {
            var changed = new List<DateTime?>();
            var calendar = new CustomCalendar_Day { DateChangedCommand = new Command<DateTime?>(d => changed.Add(d)) };
            calendar.MinDate = Month;
            calendar.MaxDate = Month.AddDays(9);
            calendar.SelectedDate = Month;
            Forms.PumpMainThread();

            var strip = (StackLayout)((ScrollView)calendar.Content).Content;
            // Child 4 of the strip is the fifth day, Month.AddDays(4); the Frame inside its Grid
            // holds the tap recognizer.
            var frame = (Frame)((Grid)strip.Children[4]).Children[0];
            ((TapGestureRecognizer)frame.GestureRecognizers[0]).SendTapped(frame);

            Assert.Equal(Month.AddDays(4), calendar.SelectedDate);
            Assert.Equal(new[] { Month.AddDays(4) }, calendar.CalendarButtons.Where(x => x.IsSelected).Select(x => x.Date));
            // The command runs twice: once when SelectedDate is set in code before the pump, and
            // once for the tap.
            Assert.Equal(new DateTime?[] { Month, Month.AddDays(4) }, changed);
        }

        [Fact]
        public void Month_calendar_builds_whole_months_starting_on_monday_with_the_selected_date_marked()
        {
            var calendar = new CustomCalendar_Month();
            calendar.MinDate = Month.AddDays(9);
            calendar.MaxDate = Month.AddDays(19);
            calendar.SelectedDate = Month.AddDays(14);

            // Only days 10 to 20 lie between MinDate and MaxDate, yet all 31 days of the month get
            // a button, starting on the 1st.
            Assert.Equal(31, calendar.CalendarButtons.Count);
            Assert.Equal(Month, calendar.CalendarButtons.First().Date);
            Assert.Equal(new[] { Month.AddDays(14) }, calendar.CalendarButtons.Where(x => x.IsSelected).Select(x => x.Date));

            var group = calendar.FindByName<CollectionView>("verticalCollectionView").ItemsSource.Cast<CustomCalendarGroup>().Single();
            // This is the Monday-based offset. DayOfWeek counts Sunday as 0, so (day + 6) % 7 maps
            // Monday to 0 and Sunday to 6. For example, a month that starts on a Wednesday (3)
            // gets (3 + 6) % 7 = 3 blank cells before its 1st.
            var blanks = ((int)Month.DayOfWeek + 6) % 7;
            Assert.Equal(blanks, group.Count(x => x.IsBlank));
            // With the blanks in front, the first cell of the group falls on a Monday.
            Assert.Equal(DayOfWeek.Monday, group.First().Date.DayOfWeek);
            Assert.Equal(Month.ToString("MMM yyyy"), group.Title);
        }
    }
}
