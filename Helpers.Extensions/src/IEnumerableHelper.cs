/*
 * Extension methods that test, search, count, copy and join sequences, most in generic and
 * non-generic forms. The non-generic copying methods keep only elements that pass `is T`, which
 * also drops nulls. Null sources are handled differently per method: Contains, FindFirst, ToArray
 * and the ToCollection and ToObservableCollection methods throw ArgumentNullException, while the
 * rest return 0, default, null, an empty list or an empty string. Search methods stop at the first
 * match, and a lazy sequence is only run as far as they read it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System;

namespace Helpers.Extensions
{
    public static class IEnumerableHelper
    {
        #region Contains

        /// <summary>
        /// True when every element of items occurs in source. Duplicates in items don't matter, and
        /// an empty items gives true. Example: source [1, 2, 3] with items [3, 1] gives true; with
        /// items [4] it gives false. Each check goes through Enumerable.Contains and enumerates
        /// source again.
        /// </summary>
        public static bool Contains<TSource>(this IEnumerable<TSource> source, IEnumerable<TSource> items)
        {
            if (source == null) { throw new ArgumentNullException("source"); }
            if (items == null) { throw new ArgumentNullException("items"); }

            foreach (var item in items)
            {
                if (!source.Contains(item)) { return false; }
            }

            return true;
        }

        #endregion

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "item")]
        public static int Count(this IEnumerable collection)
        {
            if (collection == null) { return 0; }

            int total = 0;
            foreach (var item in collection) { total++; }

            return total;
        }

        public static TValue FindByName<TValue>(this IEnumerable<TValue> values, string name)
            where TValue : INameProperty
        {
            return FindByName(values, name, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// A null name matches the first element whose Name is null. Otherwise elements with a null
        /// Name are skipped and the others are compared with stringComparison. Example: names ["a",
        /// "B"] searched for "b" return the second element under OrdinalIgnoreCase and default
        /// under Ordinal.
        /// </summary>
        public static TValue FindByName<TValue>(this IEnumerable<TValue> values, string name, 
            StringComparison stringComparison)
            where TValue : INameProperty
        {
            if (values == null) { return default(TValue); }

            foreach (var value in values)
            {
                if (name == null)
                {
                    if (value.Name == null)
                    {
                        return value;
                    }
                }
                else
                {
                    if ((value.Name != null) && (value.Name.Equals(name, stringComparison)))
                    {
                        return value;
                    }
                }
            }
            return default(TValue);
        }

        /// <summary>
        /// Unlike FirstOrNull, null arguments throw. When nothing matches, the result is default,
        /// the same value a matching default element would give.
        /// </summary>
        public static TItem FindFirst<TItem>(this IEnumerable<TItem> items, Func<TItem, bool> predicate)
        {
            if (items == null) { throw new ArgumentNullException("items"); }
            if (predicate == null) { throw new ArgumentNullException("predicate"); }

            foreach (TItem obj in items)
            {
                if (predicate(obj)) { return obj; }
            }

            return default(TItem);
        }

        /// <summary>
        /// Gets the first item in the source, or null.
        /// </summary>
        public static TSource FirstOrNull<TSource>(this IEnumerable<TSource> source)
        {
            if (source == null) { return default(TSource); }

            // Returns on the first element, so only one element is read; for value types the
            // "null" result is default, for example 0 for int.
            foreach (var item in source)
            {
                return item;
            }
            return default(TSource);
        }

        /// <summary>
        /// Gets the first item in the source matching with the predicate, or null.
        /// </summary>
        public static TSource FirstOrNull<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            // A null predicate gives default instead of throwing, unlike FindFirst.
            if (source == null) { return default(TSource); }
            if (predicate == null) { return default(TSource); }

            foreach (var item in source)
            {
                if (predicate(item)) { return item; }
            }
            return default(TSource);
        }

        /// <summary>
        /// Reads at most one element, so a lazy source runs only up to its first item.
        /// IsNullOrEmpty below is its exact negation.
        /// </summary>
        public static bool IsNotNullOrEmpty(this IEnumerable source)
        {
            if (source == null) { return false; }

            foreach (var item in source)
            {
                return true;
            }
            return false;
        }

        public static bool IsNullOrEmpty(this IEnumerable source)
        {
            if (source == null) { return true; }

            foreach (var item in source)
            {
                return false;
            }
            return true;
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static TItem[] ToArray<TItem>(this IEnumerable enumerable)
        {
            // Argument Validation
            if (enumerable == null) { throw new ArgumentNullException("enumerable"); }

            List<TItem> list = new List<TItem>();
            foreach (object item in enumerable)
            {
                if (item is TItem)
                {
                    list.Add((TItem)item);
                }
            }

            return (list.Count < 1) ? new TItem[] { } : list.ToArray();
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static Collection<T> ToCollection<T>(this IEnumerable enumerable)
        {
            if (enumerable == null) { throw new ArgumentNullException("enumerable"); }

            Collection<T> collection = new Collection<T>();

            foreach (object item in enumerable)
            {
                if (item is T)
                {
                    collection.Add((T)item);
                }
            }

            return collection;
        }

        /// <summary>
        /// Copies every element, nulls included, into a new Collection, so later changes to the
        /// source are not reflected in it.
        /// </summary>
        public static Collection<T> ToCollection<T>(this IEnumerable<T> enumerable)
        {
            if (enumerable == null) { throw new ArgumentNullException("enumerable"); }

            Collection<T> collection = new Collection<T>();
            foreach (T item in enumerable)
            {
                collection.Add(item);
            }
            return collection;
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            if (enumerable == null) { throw new ArgumentNullException("enumerable"); }

            ObservableCollection<T> collection = new ObservableCollection<T>();
            foreach (T item in enumerable)
            {
                collection.Add(item);
            }
            return collection;
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static T ToItem<T>(this IEnumerable enumerable)
            where T : class
        {
            if (enumerable == null) { return default(T); }

            foreach (object item in enumerable)
            {
                return item as T;
            }
            return default(T);
        }

        public static T ToItem<T>(this IEnumerable<T> enumerable)
            where T : class
        {
            if (enumerable == null) { return default(T); }

            foreach (T item in enumerable)
            {
                return item;
            }
            return default(T);
        }

        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter"),
        SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<T> ToList<T>(this IEnumerable enumerable)
        {
            if (enumerable == null) { return null; }

            List<T> list = new List<T>();
            foreach (object item in enumerable)
            {
                if (item is T)
                {
                    list.Add((T)item);
                }
            }

            return list;
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists"),
        SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static List<T> ToListOrNull<T>(this IEnumerable enumerable)
        {
            if (enumerable == null) { return null; }

            List<T> list = new List<T>();
            foreach (object item in enumerable)
            {
                if (item is T)
                {
                    list.Add((T)item);
                }
            }

            return list;
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<TSource> ToListOrNull<TSource>(this IEnumerable<TSource> source)
        {
            if (source == null) { return null; }

            List<TSource> list = new List<TSource>();
            foreach (var item in source)
            {
                // `item is TSource` is false only for null, so this copy drops null elements:
                // ["a", null] gives ["a"].
                if (item is TSource)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns at most totalElements items from the front, or fewer if the source is shorter.
        /// The break stops enumeration once the count is reached. Example: five items with
        /// totalElements 3 give the first three, and 0 or a negative count gives an empty list. The
        /// result is never null.
        /// </summary>
        public static List<TSource> Top<TSource>(this IEnumerable<TSource> source, int totalElements)
            where TSource : class
        {
            List<TSource> resultList = new List<TSource>();
            if (source == null) { return resultList; }
            if (totalElements < 1) { return resultList; }

            int i = 0;
            foreach (TSource item in source)
            {
                i++;
                resultList.Add(item);
                if (i == totalElements) { break; }
            }
            return resultList;
        }

        /// <summary>
        /// Concatenates the items' ToString results with no separator. A plain seq.ToString() call
        /// binds to the instance method object.ToString, so this overload is reached only with an
        /// explicit type argument or a static call.
        /// </summary>
        public static string ToString<T>(this IEnumerable<T> enumerable)
            where T : class 
        {
            if (enumerable == null) { return string.Empty; }

            StringBuilder text = new StringBuilder();
            foreach (T obj in enumerable)
            {
                text.Append(obj.ToString());
            }

            return text.ToString();
        }

        public static string ToString<T>(this IEnumerable<T> enumerable, string separator)
            where T : class
        {
            if (enumerable == null) { return string.Empty; }
            if (separator == null) { separator = string.Empty; }

            StringBuilder text = new StringBuilder();
            foreach (T obj in enumerable)
            {
                // A separator is written only once the text is non-empty, so leading items that
                // render as empty strings add none: ["", "a", "b"] with "," gives "a,b".
                if (text.Length < 1)
                {
                    text.Append(obj.ToString());
                }
                else
                {
                    text.Append(separator);
                    text.Append(obj.ToString());
                }
            }

            return text.ToString();
        }
    }
}
