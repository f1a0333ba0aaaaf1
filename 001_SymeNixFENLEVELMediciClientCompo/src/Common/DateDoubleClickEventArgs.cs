/*
 * Event data carrying one date, given to the constructor and settable afterwards.
 */
using System;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class DateDoubleClickEventArgs : EventArgs
    {
        public DateTime SelectedDate { get; set; }

        public DateDoubleClickEventArgs(DateTime date)
        {
            this.SelectedDate = date;
        }
    }
}
