/*
 * Extension methods that copy an array into a new List or Collection; a null array gives an empty
 * result instead of an exception, and ToUniqueList also drops repeated items, keeping the first
 * occurrence in array order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Helpers.Extensions
{
    public static class ArrayHelper
    {
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<TArrayItem> ToUniqueList<TArrayItem>(this TArrayItem[] array)
        {
            if(array == null) return new List<TArrayItem>();

            List<TArrayItem> newList = new List<TArrayItem>();
            foreach(var item in array)
            {
                // Contains uses the default equality comparer, so duplicates are judged by Equals;
                // for example {3, 1, 3, 2} gives [3, 1, 2].
                if(!newList.Contains(item))
                {
                    newList.Add(item);
                }
            }

            return newList;
        }

        public static System.Collections.ObjectModel.Collection<TCollectionItem> ToCollection<TCollectionItem>(this TCollectionItem[] array)
        {
            System.Collections.ObjectModel.Collection<TCollectionItem> collection = new System.Collections.ObjectModel.Collection<TCollectionItem>();
            if(array == null) return collection;

            foreach(TCollectionItem item in array)
            {
                // The is test is false for a null element, so nulls in the array are not copied;
                // {a, null, b} gives a collection of two items.
                if(item is TCollectionItem)
                {
                    collection.Add((TCollectionItem)item);
                }
            }

            return collection;
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<TListItem> ToList<TListItem>(this TListItem[] array)
        {
            List<TListItem> list = new List<TListItem>();
            if(array == null) return list;

            foreach(TListItem item in array)
            {
                // As in ToCollection, null elements fail the is test and are skipped.
                if(item is TListItem)
                {
                    list.Add((TListItem)item);
                }
            }

            return list;
        }
    }
}
