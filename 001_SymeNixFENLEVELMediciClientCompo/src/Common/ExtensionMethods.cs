/*
 * Extension helpers that sort an ObservableCollection in place by a key, and that capitalise the
 * first letter of a string.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Sorta ASC
        /// </summary>
        public static void SortBy<T, Tkey>(this ObservableCollection<T> observable, Func<T, Tkey> keySelector)
        {
            // The sorted order is built in a separate list first, because assigning by index while
            // enumerating would change the source. OrderBy is stable, so items with equal keys
            // keep their relative order.
            var list = observable.OrderBy(keySelector).ToList();
            for (int i = 0; i < list.Count; i++)
            {
                // Assigning by index keeps the same collection instance, so bindings stay
                // attached, and each slot raises a replace notification.
                observable[i] = list[i];
            }
        }

        /// <summary>
        /// Sorta DESC
        /// </summary>
        public static void SortDescendingBy<T, Tkey>(this ObservableCollection<T> observable, Func<T, Tkey> keySelector)
        {
            var list = observable.OrderByDescending(keySelector).ToList();
            for (int i = 0; i < list.Count; i++)
            {
                observable[i] = list[i];
            }
        }

        /// <summary>
        /// Null or empty input gives an empty string. For example, "rossi" becomes "Rossi", using
        /// the current culture's upper-case rule.
        /// </summary>
        public static string ToUpperFirstLetter(this string s)
        {
            // Check for empty string.
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // Return char and concat substring.
            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }
}
