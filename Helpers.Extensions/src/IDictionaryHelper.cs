/*
 * Read-and-remove helpers over IDictionary: Pull returns a value and deletes its entry, PullAll
 * empties the dictionary into a copy, GetValueOrNull reads without removing, and GetNewOrExisting
 * creates entries on demand. The string-keyed overloads scan Keys linearly with a StringComparison
 * instead of using the dictionary's own key lookup. Apart from GetNewOrExisting, which throws on a
 * null dictionary, missing data gives default rather than an exception, so a stored default value
 * looks the same as a missing key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Helpers.Extensions
{
    public static class IDictionaryHelper
    {
        /// <summary>
        /// The created instance is stored before it is returned, so every later call with the same
        /// key returns that same object. A lookup costs two probes, ContainsKey and then the
        /// indexer.
        /// </summary>
        public static TValue GetNewOrExisting<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
            where TValue : new()
        {
            if (dictionary == null) { throw new ArgumentNullException("dictionary"); } 

            // Se já houver uma instância registrada, retorná-la
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }

            // Se não houver, criar uma instância de TValue, incluí-la na lista e retorná-la 
            TValue item = new TValue();
            dictionary.Add(key, item);
            return item;
        }

        public static ICollection<TValue> PullAll<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
            where TValue : class
        {
            if (dictionary == null) { return null; }

            // Values is copied into a new Collection before Clear because it can be a live view of
            // the dictionary, as it is for Dictionary<TKey, TValue>. Without the copy, the
            // returned values would disappear along with the entries.
            var objects = dictionary.Values.ToCollection();
            dictionary.Clear();

            return objects;
        }

        public static TValue Pull<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary == null) { return default(TValue); }
            if (dictionary.Count < 1) { return default(TValue); }
            if (!dictionary.ContainsKey(key)) { return default(TValue); }

            TValue value = dictionary[key];
            dictionary.Remove(key);
            return value;
        }

        /// <summary>
        /// Under a comparison such as OrdinalIgnoreCase, keys "Id" and "ID" both match "id". Only
        /// the first one met in the dictionary's enumeration order is read and removed.
        /// </summary>
        public static TValue Pull<TValue>(this IDictionary<string, TValue> dictionary, string key, StringComparison comparison)
        {
            if (dictionary == null) { return default(TValue); }
            if (dictionary.Count < 1) { return default(TValue); }

            string keyFound = null;
            foreach (var keyItem in dictionary.Keys)
            {
                if (keyItem.Equals(key, comparison))
                {
                    keyFound = keyItem;
                    break;
                }
            }
            // keyFound stays null when no key matched, which leads to the default return.
            if (keyFound.IsNullOrEmpty()) { return default(TValue); }

            // The stored key, not the argument, is used for the indexer and Remove, so the
            // dictionary's own comparer finds the entry.
            var value = dictionary[keyFound];
            dictionary.Remove(keyFound);
            return value;
        }

        /// <summary>
        /// The class constraint makes default null, so a missing key yields null and the entry is
        /// left in place.
        /// </summary>
        public static TValue GetValueOrNull<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
            where TValue : class
        {
            if (dictionary == null) { return default(TValue); }
            if (dictionary.Count < 1) { return default(TValue); }
            if (!dictionary.ContainsKey(key)) { return default(TValue); }

            return dictionary[key];
        }

        public static TValue GetValueOrNull<TValue>(this IDictionary<string, TValue> dictionary, string key, 
            StringComparison stringComparison)
            where TValue : class
        {
            if (dictionary == null) { return default(TValue); }
            if (dictionary.Count < 1) { return default(TValue); }

            // Linear scan in Keys order; the first key equal under stringComparison wins, as in
            // the matching Pull overload.
            foreach (var thisKey in dictionary.Keys)
            {
                if (thisKey.Equals(key, stringComparison))
                {
                    return dictionary[thisKey];
                }
            }
            return default(TValue);
        }
    }
}
