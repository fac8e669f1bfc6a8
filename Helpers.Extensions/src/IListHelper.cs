/*
 * Adds to non-generic lists only when a value is absent, by list equality or by string comparison,
 * and finds a named item in a typed list or creates and appends one. The named lookup is delegated
 * to FindByName, and a new item is created only when that returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Helpers.Extensions
{
    public static class IListHelper
    {
        #region AddUnique

        /// <summary>
        /// Presence is decided by the list's own Contains. Returns false without adding when the
        /// value is already there.
        /// </summary>
        public static bool AddUnique(this IList list, object newItem)
        {
            if (list == null) { throw new ArgumentNullException("list"); }

            if (list.Contains(newItem))
            {
                return false;
            }

            list.Add(newItem);
            return true;
        }

        /// <summary>
        /// Compares each element's ToString() text with newText, so a list holding the int 5
        /// rejects "5" and the int is never replaced.
        /// </summary>
        public static bool AddUnique(this IList list, string newText, StringComparison comparison)
        {
            if (list == null) { throw new ArgumentNullException("list"); }

            foreach (object s in list)
            {
                if (s.ToString().Equals(newText, comparison))
                {
                    return false;
                }
            }

            list.Add(newText);
            return true;
        }

        #endregion

        public static TValue FindOrAddByName<TValue>(this IList<TValue> values, string name)
            where TValue : class, INameProperty, new()
        {
            return FindOrAddByName(values, name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// When FindByName finds nothing, a new TValue is created with Name set to the name exactly
        /// as passed, appended, and returned. Otherwise the existing item is returned with its own
        /// casing: searching "Foo" under OrdinalIgnoreCase returns an item named "foo". A null name
        /// matches an item whose Name is null.
        /// </summary>
        public static TValue FindOrAddByName<TValue>(this IList<TValue> values, string name, 
            StringComparison stringComparison)
            where TValue : class, INameProperty, new()
        {
            if (values == null) { throw new ArgumentNullException("values"); }

            TValue value = values.FindByName(name, stringComparison);
            if (value == null)
            {
                value = new TValue();
                value.Name = name;
                values.Add(value);
            }

            return value;
        }
    }
}
