/*
 * Extension methods that add to, test and remove from generic collections, plus AddUniqueRange for
 * any IList. The adding methods hand back the collection they were given, so calls can be chained.
 * AddRange throws ArgumentNullException on a null argument, while AddUnique, AddUniqueRange,
 * RemoveSafely and RemoveRange return without changing anything. Apart from RemoveRange's key
 * matching, presence checks and removals go through the collection's own Contains and Remove, so
 * they use whatever equality that collection applies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Helpers.Extensions
{
    public static class ICollectionHelper
    {
        #region AddRange

        /// <summary>
        /// The source is untyped, so each element is tested with `is T`; elements of another type
        /// and null elements are skipped without error. Example: adding { "a", 1, null } to an
        /// ICollection&lt;string&gt; adds only "a".
        /// </summary>
        public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable enumerableValue)
        {
            if (collection == null) { throw new ArgumentNullException("collection"); }
            if (enumerableValue == null) { throw new ArgumentNullException("enumerableValue"); }

            foreach (object item in enumerableValue)
            {
                if (item is T)
                {
                    collection.Add((T)item);
                }
            }

            return collection;
        }

        /// <summary>
        /// With a typed source every element is added, nulls and duplicates included. An argument
        /// typed as IEnumerable&lt;T&gt; binds to this overload rather than the filtering one
        /// above.
        /// </summary>
        public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> enumerableValue)
        {
            if (collection == null) { throw new ArgumentNullException("collection"); }
            if (enumerableValue == null) { throw new ArgumentNullException("enumerableValue"); }

            foreach (T item in enumerableValue)
            {
                collection.Add(item);
            }

            return collection;
        }

        #endregion

        #region AddUnique

        /// <summary>
        /// Returns true only when the item was added. A null collection, a null item, or an item
        /// the collection's Contains already finds each give false and leave the collection
        /// unchanged.
        /// </summary>
        public static bool AddUnique<TItem>(this ICollection<TItem> collection, TItem item)
        {
            if (collection == null) { return false; }
            if (item == null) { return false; }
            if (collection.Contains(item)) { return false; }

            collection.Add(item);
            return true;
        }

        /// <summary>
        /// Each candidate is checked against items as it grows, so duplicates inside newItems are
        /// added once: items [1] with newItems [1, 2, 2] becomes [1, 2]. A null argument returns
        /// items unchanged, which is null when items is null.
        /// </summary>
        public static TItems AddUniqueRange<TItems>(this TItems items, TItems newItems)
            where TItems : IList
        {
            if (items == null) { return items; }
            if (newItems == null) { return items; }

            foreach (var obj in newItems)
            {
                if (!items.Contains(obj))
                {
                    items.Add(obj);
                }
            }

            return items;
        }

        #endregion

        #region Is Not Empty

        /// <summary>
        /// Null counts as empty, so IsEmpty(null) is true while IsNotEmpty(null) and
        /// IsNotNullOrEmpty(null) are false. The last two evaluate the same expression.
        /// </summary>
        public static bool IsEmpty<T>(this ICollection<T> collection)
        {
            return (collection == null || collection.Count < 1);
        }

        public static bool IsNotEmpty<T>(this ICollection<T> collection)
        {
            return (collection != null && collection.Count > 0);
        }

        public static bool IsNotNullOrEmpty<T>(this ICollection<T> collection)
        {
            return (collection != null && collection.Count > 0);
        }

        #endregion

        #region Remove

        /// <summary>
        /// Removes at most one matching element, the one the collection's Remove picks. Null or
        /// empty collections and absent items return quietly.
        /// </summary>
        public static void RemoveSafely<T>(this ICollection<T> collection, T item)
        {
            if (collection == null) { return; }
            if (collection.Count < 1) { return; }
            if (!collection.Contains(item)) { return; }

            collection.Remove(item);
        }

        /// <summary>
        /// Matching uses T's IEquatable&lt;TKey&gt;.Equals, so elements can be compared with keys
        /// of another type. itemKeys is enumerated again for every element. Matches are gathered
        /// first because removing from a collection while enumerating it invalidates the
        /// enumerator, and List&lt;T&gt; throws InvalidOperationException.
        /// </summary>
        public static void RemoveRange<T, TKey>(this ICollection<T> collection, IEnumerable<TKey> itemKeys)
            where T : IEquatable<TKey>
        {
            if (collection == null) { return; }
            if (itemKeys == null) { return; }

            // Identifica os objetos que serão excluídos de acordo com as chaves informadas
            List<T> itemToRemove = new List<T>();
            foreach (var item in collection)
            {
                foreach (var key in itemKeys)
                {
                    if (item.Equals(key))
                    {
                        // Every matching element is queued, equal copies included; the break stops
                        // an element matching several keys from being queued twice.
                        itemToRemove.Add(item);
                        break;
                    }
                }
            }

            // Exclui os objetos localizados
            foreach (T obj in itemToRemove)
            {
                // Removal uses the collection's own equality for T, not the key match. Each call
                // removes one occurrence, but every equal copy was queued, so all copies go.
                collection.Remove(obj);
            }
        }

        #endregion
    }
}
