using System;
using System.Collections.Generic;
using System.Linq;

namespace Helpers.Extensions
{
    //NOTE* Placing this class inside of the StringHelper class would cause an ambiguity error when you had
    //a StringCollection, this is because StringCollection is enumerable, thus could cause the wrong
    //extension call to be used. By placing it seperate you avoid this error.
    public static class IEnumerableStringHelper
    {
        public static bool Contains(this IEnumerable<String> strings, String valueToFind, StringComparison stringComparison)
        {
            if (valueToFind == null)
            {
                return false;
            }

            if (strings == null)
            {
                return false;
            }

            // The count is taken before the loop, so the sequence is enumerated twice. A sequence
            // that can only be read once may come back empty in the loop.
            if (IEnumerableHelper.Count(strings) < 1)
            {
                return false;
            }

            foreach (String item in strings)
            {
                // A null item compares as less than a non-null value, so it never matches.
                // valueToFind is already non-null here.
                if (string.Compare(valueToFind, item, stringComparison) == 0)
                {
                    //We found the string.
                    return true;
                }
            }
            return false;
        }

        public static String Find(this IEnumerable<String> strings, String valueToFind, StringComparison stringComparison)
        {
            if (valueToFind == null)
            {
                return null;
            }

            if (strings == null)
            {
                return null;
            }

            if (IEnumerableHelper.Count(strings) < 1)
            {
                return null;
            }

            foreach (String item in strings)
            {
                // The stored item is returned, so the caller gets its casing, not that of
                // valueToFind.
                if (string.Compare(valueToFind, item, stringComparison) == 0)
                {
                    //We found the string, simply return it...
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Evaluates the item in the collection as a string, performing a substring against the given argument.
        /// </summary>
        public static IList<String> Substring(this IEnumerable<String> items, int startIndex)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (startIndex < 0)
            {
                throw new ArgumentOutOfRangeException("startIndex");
            }

            List<String> list = new List<String>();
            foreach (string item in items)
            {
                // Each item must be non-null and at least startIndex long, or Substring throws.
                list.Add(item.Substring(startIndex));
            }
            return list;
        }
    }
}
