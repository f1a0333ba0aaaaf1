/*
 * Maps a nullable integer score to a traffic-light brush: above 25 green, below 15 red, 15 through
 * 25 dark orange, and no score transparent.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class ScoreQColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast needs a boxed int or null; a score of 20 fails both tests below and
            // ends as DarkOrange.
            int? result = (int?)value;
            if (!result.HasValue)
                return System.Windows.Media.Brushes.Transparent;

            if (result > 25)
                return System.Windows.Media.Brushes.Green;

            if (result < 15)
                return System.Windows.Media.Brushes.Red;


            return System.Windows.Media.Brushes.DarkOrange;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
