/*
 * Multi-binding converter that takes text in values[0] and a CharacterCasing in values[1], and
 * returns the text lowercased, uppercased or unchanged. Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    /// <summary>
    /// Converte la text trasnformandola  in minuscola o maiuscola
    /// </summary>
    public class TextCaseConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or unset first value gives an empty string. A non-string value becomes null
            // through the as cast and is returned as null.
            if (values[0] != null && values[0] != DependencyProperty.UnsetValue)
            {
                string text = values[0] as string;
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }
                CharacterCasing textCase = CharacterCasing.Normal;
                // A null or unset casing value keeps Normal. The array must have at least two
                // entries, or indexing throws.
                if (values[1] != null && values[1] != DependencyProperty.UnsetValue)
                {
                    textCase = (CharacterCasing)values[1];
                }
                switch (textCase)
                {
                    case CharacterCasing.Lower:
                        // ToLower and ToUpper use the current culture, not the culture parameter.
                        return text.ToLower();
                    case CharacterCasing.Normal:
                        return text;
                    case CharacterCasing.Upper:
                        return text.ToUpper();
                    default:
                        return text;
                }
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
