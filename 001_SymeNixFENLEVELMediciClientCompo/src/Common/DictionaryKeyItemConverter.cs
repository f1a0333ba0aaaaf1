/*
 * Returns the dictionary entry picked by the converter parameter, which may be a string key or an
 * int key; if the value is not an IDictionary or the key is absent or of another type, it returns
 * Binding.DoNothing, so the target keeps its current value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class DictionaryKeyItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,CultureInfo culture)
        {   
            if (value != null)
            {
                IDictionary dictionary = value as IDictionary;
                // A string parameter is looked up as is: a XAML parameter "3" looks for the string
                // key "3", never the integer 3.
                if (parameter is string)
                {
                    string key = (parameter as string);
                    if (dictionary != null && dictionary.Contains(key))
                    {
                        return dictionary[key];
                    }
                }
                else
                {
                    // A parameter that is neither string nor int gives a null key and ends at
                    // DoNothing.
                    int? key = parameter as int?;
                    if (dictionary != null && key.HasValue && dictionary.Contains(key))
                    {
                        return dictionary[key];
                    }
                }
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
