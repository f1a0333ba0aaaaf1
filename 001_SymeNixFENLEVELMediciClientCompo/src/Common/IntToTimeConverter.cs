/*
 * Shows a count of minutes stored as a short as hh:mm text, and turns a DateTime back into minutes
 * since midnight.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class IntToTimeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                short? object_value = value as short?;
                string s = null;
                // A value that is not a short, such as a boxed int, gives null text.
                if (object_value != null)
                {
                    // 90 becomes "01:30"; hh holds only the hours part, so 1500 minutes (one day
                    // and one hour) shows "01:00".
                    s = TimeSpan.FromMinutes((int)object_value).ToString("hh\\:mm");
                }


                return s;
            }
            catch (System.InvalidCastException)
            {
                return -1;
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Only the time of day counts: 14:45 on any date returns 885.0; a non-DateTime
                // value reaches the catch and returns null.
                return value != null ? (double?)((DateTime)value).TimeOfDay.TotalMinutes : null;
            }
            catch (System.InvalidCastException)
            {
                return null;
            }            
        }

        #endregion
    }
}
