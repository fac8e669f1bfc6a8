using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Helpers.Extensions
{
    public static class StringCollectionHelper
    {
        /// <summary>
        /// Evaluates if the any of the string values considered equal to any of the accepted values.
        /// </summary>
        public static IList<string> Filter(this StringCollection values, IList<String> acceptedValues)
        {
            // OrdinalIgnoreCase is the default comparison.
            return ListHelper.Filter(IEnumerableHelper.ToList<string>(values), acceptedValues, StringComparison.OrdinalIgnoreCase);
        }

        public static IList<string> Filter(this StringCollection values, IList<String> acceptedValues, StringComparison stringComparison)
        {
            return ListHelper.Filter(IEnumerableHelper.ToList<string>(values), acceptedValues, stringComparison);
        }
        
        public static bool Contains(this StringCollection stringCollection, String valueToFind, StringComparison stringComparison)
        {
            if (valueToFind == null)
            {
                return false;
            }

            if (stringCollection == null)
            {
                return false;
            }

            if (stringCollection.Count < 1)
            {
                return false;
            }

            //Instead of relying on the default Contains function that compares strings with strict case (StringComparison.Ordinal);
            //We wrote this loop that performs the check with 'stringComparison' parameter - which for strings you'd likely
            //use 'StringComparison.OrdinalIgnoreCase'.
            foreach (string item in stringCollection)
            {
                // This compares with stringComparison instead of StringCollection.Contains, which
                // is ordinal and case-sensitive.
                if (string.Compare(valueToFind, item, stringComparison) == 0)
                {
                    //We found the string.
                    return true;
                }
            }
            return false;
        }
    }
}
