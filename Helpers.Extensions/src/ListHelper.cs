/*
 * String-list helpers: Filter keeps the values that appear in an accepted list, PullFirst and
 * PullLast read an end element and remove it, and the two ToString overloads join items into one
 * string. Null list elements render as empty text in both join methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Helpers.Extensions
{
    public static class ListHelper
    {
        public static IList<string> Filter(this IList<string> values, IList<string> acceptedValues)
        {
            // The short Filter overloads default to OrdinalIgnoreCase.
            return Filter(values, acceptedValues, StringComparison.OrdinalIgnoreCase);
        }
        
        public static IList<string> Filter(this IList<string> values, StringCollection acceptedValues)
        {
            // A null StringCollection becomes null through the non-generic ToList, and Filter then
            // treats it as empty and returns an empty result.
            return Filter(values, acceptedValues.ToList<string>(), StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Only a null values argument throws. An empty values list, or a null or empty
        /// acceptedValues, gives an empty list. Kept values stay in their original order, and
        /// duplicates in values are kept each time.
        /// </summary>
        public static IList<string> Filter(this IList<string> values, IList<string> acceptedValues, 
            StringComparison stringComparison)
        {
            if (values == null) { throw new ArgumentNullException("values"); }

            List<string> result = new List<string>();

            if (values.IsNullOrEmpty()) { return result; }
            if (acceptedValues.IsNullOrEmpty()) { return result; }

            foreach (var value in values)
            {
                // A value is kept when acceptedValues.Contains reports it under stringComparison.
                if (acceptedValues.Contains(value, stringComparison))
                {
                    result.Add(value);
                    continue;
                }
            }

            return result;
        }

        public static TValue PullFirst<TValue>(this IList<TValue> list)
            where TValue : class
        {
            if (list == null) { return default(TValue); }
            if (list.Count < 1) { return default(TValue); }

            // Removing index 0 of a List<T> shifts every remaining element down one place.
            TValue item = list[0];
            list.RemoveAt(0);
            return item;
        }

        public static TValue PullLast<TValue>(this IList<TValue> list)
            where TValue : class
        {
            if (list == null) { return default(TValue); }
            if (list.Count < 1) { return default(TValue); }

            int lastObjectIndex = (list.Count - 1);
            TValue obj = list[lastObjectIndex];
            list.RemoveAt(lastObjectIndex);
            return obj;
        }

        /// <summary>
        /// Each item is rendered separately through itemFormat, with {0} receiving the item's text
        /// and no separator added. Example: "[{0}]" over ["a", "b"] gives "[a][b]".
        /// </summary>
        public static string ToString<TValue>(this IList<TValue> list, IFormatProvider cultureInfo, 
            string itemFormat)
        {
            if (list == null) { return string.Empty; }
            if (list.Count < 1) { return string.Empty; }

            StringBuilder text = new StringBuilder();
            foreach (var value in list)
            {
                object item = value;
                // The item is turned into a string first, so numeric specifiers such as {0:N2}
                // have no effect on it, and cultureInfo does not change how the item itself is
                // rendered.
                text.Append(string.Format(cultureInfo, itemFormat, new object[] { ((item == null) ? "" : item.ToString()) }));
            }

            return text.ToString();
        }

        public static string ToString<TValue>(this IList<TValue> list, string separator)
        {
            // The separator is checked before the list, so a null or empty separator throws even
            // when the list is null.
            if (separator.IsNullOrEmpty()) { throw new ArgumentNullOrEmptyException("separator"); }
            if (list == null) { return string.Empty; }

            int listCount = list.Count;
            if (listCount < 1) { return string.Empty; }
            // A single item returns just its text, with no separator.
            if (listCount == 1)
            {
                object obj = list[0];
                return (obj == null) ? "" : obj.ToString();
            }

            StringBuilder text = new StringBuilder();
            int previousIndex = listCount - 1;
            // Every item except the last is followed by the separator, and the last is appended on
            // its own: ["a", null, "c"] with ", " gives "a, , c".
            for (int i = 0; i < previousIndex; i++)
            {
                TValue value = list[i];
                text.Append((value == null) ? "" : value.ToString());
                text.Append(separator);
            }
            object item = list[previousIndex];
            text.Append((item == null) ? "" : item.ToString());

            return text.ToString();
        }
    }
}
