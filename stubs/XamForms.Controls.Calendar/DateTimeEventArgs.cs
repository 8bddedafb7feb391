// Stand-in for the XamForms.Controls.Calendar package (not served here): only the members Gartevik uses.
using System;

namespace XamForms.Controls
{
    /// <summary>
    /// Arguments of <see cref="Calendar.DateClicked"/>: the day that was tapped.
    /// </summary>
    public class DateTimeEventArgs : EventArgs
    {
        /// <summary>The tapped day (date part only).</summary>
        public DateTime DateTime { get; set; }
    }
}
