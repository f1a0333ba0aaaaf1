/*
 * Turns a string into a text element, so a property using this converter can take plain text and
 * receive a TextBlockEx holding it. Only strings are accepted as a source; other types are left to
 * the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.WindowEx
{
    public class TypeConverterStringToUIElement : TypeConverter
    {
        #region METHODS
        /// <summary>
        /// CanConvertFrom
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only string sources are accepted; every other type reports false.
            if (sourceType == typeof(string))
                return true;
            return false;
        }

        /// <summary>
        /// ConvertFrom
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Non-null values that are not strings go to the base converter, which throws for
            // types it cannot convert; null falls through and gives a TextBlockEx with null Text.
            if (value != null && 
                value.GetType() != typeof(string))
                return base.ConvertFrom(context, culture, value);
            // Vertically centered, with a 3-unit left margin.
            var tb = new TextBlockEx
                         {
                             Text = (string)value, 
                             VerticalAlignment = System.Windows.VerticalAlignment.Center, 
                             Margin = new System.Windows.Thickness(3, 0, 0, 0)
                         };
            return tb;
        }
        #endregion
    }
}
