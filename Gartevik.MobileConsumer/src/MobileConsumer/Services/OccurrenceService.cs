/*
 * Builds fixed weekly business-hour templates as new lists of seven Occurrence entries, so each
 * call gets its own copies. Every entry runs from 08:00 to 17:00 and is marked as the first
 * occurrence of its weekday. The entries are ordered Tuesday through Saturday, then an entry with
 * WeeklyDayOfWeek set to the literal 7, then Monday. DayOfWeek values only run from 0 (Sunday) to
 * 6, so that one day is written outside the enum's range instead of as DayOfWeek.Sunday. The two
 * lists differ only in IsClosed.
 */
using System;
using Gartevik.Core.Exceptions;
using System.Collections.Generic;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
    public class OccurrenceService : IOccurrenceService
    {
        #region IOccurrenceService Implementation
        /// <summary>
        /// Tuesday through Saturday are open. The entry with day 7 and the Monday entry are closed,
        /// but they still carry the 08:00 to 17:00 times.
        /// </summary>
        public List<Occurrence> GetDefaultBusinessHours()
        {
            try
            {
                // Each Occurrence is created inline here, so changing one template's hours means
                // editing each of its seven entries.
                return new List<Occurrence>() {
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Tuesday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = false, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Wednesday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = false, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Thursday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = false, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Friday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = false, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Saturday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = false, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = 7, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = true, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Monday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = true, IsFirstOccurenceOfWeekDay = true},

                };
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }


        /// <summary>
        /// Same seven days, order and hours as GetDefaultBusinessHours, but every entry has
        /// IsClosed set to true.
        /// </summary>
        public List<Occurrence> GetDefaultBusinessHoursClosed()
        {
            try
            {
                return new List<Occurrence>() {
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Tuesday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = true, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Wednesday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = true, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Thursday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = true, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Friday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = true, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Saturday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = true, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = 7, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = true, IsFirstOccurenceOfWeekDay = true},
                    new Occurrence(){WeeklyDayOfWeek = (int)DayOfWeek.Monday, StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17), IsClosed = true, IsFirstOccurenceOfWeekDay = true},

                };
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
        #endregion
    }
}
