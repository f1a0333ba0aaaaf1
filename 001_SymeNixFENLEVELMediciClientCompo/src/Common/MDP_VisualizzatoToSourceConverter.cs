/*
 * Maps a nullable short flag to an image path. 1 gives the blue check-mark image, and every other
 * case, including null, 0 and non-short values, gives the grey one.
 */
using System;

using System.Windows.Data;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class MDP_VisualizzatoToSourceConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short? isRead = value as short?;
            if (isRead == 1)
            {
                // The converter returns a path string into the Images folder of the CommonControls
                // assembly, not an image object.
                return "/CommonControls;component/Images/spunte-blu.png";
            }
            else
            {
                return "/CommonControls;component/Images/spunte-grigie.png";
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
