// Stand-in for the XamForms.Controls.Calendar package (not served here): only the members Gartevik uses.
using System;

namespace XamForms.Controls
{
    /// <summary>
    /// A day that a calendar marks out (Gartevik keeps a list of them for attendances).
    /// </summary>
    public class SpecialDate
    {
        /// <summary>Creates the mark for the given day.</summary>
        public SpecialDate(DateTime date)
        {
            Date = date;
        }

        /// <summary>The marked day.</summary>
        public DateTime Date { get; set; }
    }
}
