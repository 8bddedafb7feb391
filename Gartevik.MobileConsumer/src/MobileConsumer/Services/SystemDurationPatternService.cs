/*
 * Supplies the fixed set of duration patterns, each with an ID, display text, resource file name,
 * sort position and, for most, a default calendar type. A new list and new objects are built on
 * every call, so a caller that edits the result does not change what later calls return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gartevik.Core.Exceptions;
using Gartevik.Models;

namespace Gartevik.MobileConsumer.Services
{
   /// <summary>
   /// The list is fixed in code, with no service call. The returned order is by SortOrder, not ID,
   /// so Nightly (ID 6) comes third.
   /// </summary>
   public class SystemDurationPatternService : ISystemDurationPatternService
    {
        public List<SystemDurationPattern> GetAll()
        {
            try
            {
                // After sorting by SortOrder the order is Hourly (1), Daily (2), Nightly (3),
                // Weekly (4), Monthly (5), Yearly (6), Session (100). Monthly and Yearly leave
                // DefaultSystemCalendarTypeID unset.
                return new List<SystemDurationPattern>
                {
                    new SystemDurationPattern { ID = 1, Description = "Hourly", ResourceFileName = "SystemDurationPattern_Hourly", SortOrder = 1, DefaultSystemCalendarTypeID = 1 },
                    new SystemDurationPattern { ID = 2, Description = "Daily", ResourceFileName = "SystemDurationPattern_Daily", SortOrder = 2, DefaultSystemCalendarTypeID = 2 },
                    new SystemDurationPattern { ID = 3, Description = "Weekly", ResourceFileName = "SystemDurationPattern_Weekly", SortOrder = 4, DefaultSystemCalendarTypeID = 2 },
                    new SystemDurationPattern { ID = 4, Description = "Monthly", ResourceFileName = "SystemDurationPattern_Monthly", SortOrder = 5 },
                    new SystemDurationPattern { ID = 5, Description = "Yearly", ResourceFileName = "SystemDurationPattern_Yearly", SortOrder = 6 },
                    new SystemDurationPattern { ID = 6, Description = "Nightly", ResourceFileName = "SystemDurationPattern_Nightly", SortOrder = 3, DefaultSystemCalendarTypeID = 2 },
                    new SystemDurationPattern { ID = 7, Description = "Session", ResourceFileName = "SystemDurationPattern_Session", SortOrder = 100, DefaultSystemCalendarTypeID = 3 },
                }.OrderBy(x => x.SortOrder).ToList();
            }
            catch (Exception ex)
            {
                // Failures are logged and then passed on to the caller.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
