/*
 * String-list helpers: the Add overloads format text with the current culture, append it, and
 * return it, and SortNumerically orders numeric-looking strings in place. The sort compares the
 * part before the first dot as a long, then the part from that dot onward as a decimal fraction.
 * Conversions go through ToLongOrZero, ToNumeric and ToDecimalOrZero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
namespace Helpers.Extensions
{
    public static class IListOfStringHelper
    {
        #region Add

        /// <summary>
        /// Formatting happens before Add, so a format that string.Format rejects throws and leaves
        /// the list unchanged. The other overloads behave the same for one to three arguments.
        /// </summary>
        public static string Add(this IList<string> strings, string format, params object[] args)
        {
            if (strings == null) { throw new ArgumentNullException("strings"); }
            
            // The current culture decides number and date rendering: "{0:N2}" with 1234.5 gives
            // "1,234.50" under en-US and "1.234,50" under pt-BR.
            string text = string.Format(CultureInfo.CurrentCulture, format, args);
            strings.Add(text);
            return text;
        }

        public static string Add(this IList<string> strings, string format, object arg0)
        {
            if (strings == null) { throw new ArgumentNullException("strings"); }

            string text = string.Format(CultureInfo.CurrentCulture, format, arg0);
            strings.Add(text);
            return text;
        }

        public static string Add(this IList<string> strings, string format, object arg0, object arg1)
        {
            if (strings == null) { throw new ArgumentNullException("strings"); }

            string text = string.Format(CultureInfo.CurrentCulture, format, arg0, arg1);
            strings.Add(text);
            return text;
        }

        public static string Add(this IList<string> strings, string format, object arg0, object arg1, object arg2)
        {
            if (strings == null) { throw new ArgumentNullException("strings"); }

            string text = string.Format(CultureInfo.CurrentCulture, format, arg0, arg1, arg2);
            strings.Add(text);
            return text;
        }

        #endregion

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", 
            MessageId = "Helpers.Extensions.StringHelper.ToDecimalOrZero(System.String)")]
        public static List<string> SortNumerically(this List<string> values)
        {
            if (values == null) { throw new ArgumentNullException("values"); }

            values.Sort(
                delegate(string source, string target)
                {
                    #region Source

                    // Only the first dot counts. Any later dots stay in the fractional text handed
                    // to ToNumeric.
                    int dotIndex = source.IndexOf('.');

                    // The test is > 0 here but >= 0 for the fraction, so a string starting with a
                    // dot sends the whole string to ToLongOrZero while still deriving a fractional
                    // part.
                    long sourceNumber = (dotIndex > 0)
                        ? source.Substring(0, dotIndex).ToLongOrZero()
                        : source.ToLongOrZero();

                    // The fraction is built from "." plus the ToNumeric result of the text from
                    // the dot onward, then converted. A string without a dot has fraction 0.
                    decimal sourceDecimal = (dotIndex >= 0)
                        ? ("." + source.Substring(dotIndex).ToNumeric()).ToDecimalOrZero()
                        : 0;

                    #endregion

                    #region Target

                    dotIndex = target.IndexOf('.');

                    long targetNumber = (dotIndex > 0)
                        ? target.Substring(0, dotIndex).ToLongOrZero()
                        : target.ToLongOrZero();

                    decimal targetDecimal = (dotIndex >= 0)
                        ? ("." + target.Substring(dotIndex).ToNumeric()).ToDecimalOrZero()
                        : 0;

                    #endregion

                    // Integer parts decide the order first, and fractions only break ties.
                    // Ordering therefore follows the values ToLongOrZero returns rather than
                    // characters, which is how "10" can land after "9" where an ordinal sort puts
                    // it before.
                    if (sourceNumber > targetNumber)
                    {
                        return 1;
                    }
                    else if (sourceNumber < targetNumber)
                    {
                        return -1;
                    }
                    else
                    {
                        if (sourceDecimal > targetDecimal)
                        {
                            return 1;
                        }
                        else if (sourceDecimal < targetDecimal)
                        {
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
            );
            return values;
        }
    }
}
