/*
 * Renders a duration as localized text from resource strings: 60 days or more as months, exactly
 * one day with its own text, anything else as whole days.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Properties;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TimeSpan? ts = value as TimeSpan?;
            if (!ts.HasValue)
                return string.Empty;
            if (ts >= TimeSpan.FromDays(60))
                return string.Format(Resources.TIME_MESI, ts.Value.Days / 30);

            if (ts == TimeSpan.FromDays(1))
                return Resources.TIME_UN_GIORNO;
            // Fractions are dropped: 36 hours shows as 1 through the plural format, since only
            // exactly 24 hours matches the single-day text, and anything under a day shows 0.
            return string.Format(Resources.TIME_GIORNI, ts.Value.Days);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
