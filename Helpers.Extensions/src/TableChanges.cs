using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Runtime.Serialization;
namespace Helpers.Extensions
{
	/// <summary>
	/// "{0}" in the contract name is replaced by the name of T, so TableChanges&lt;Order, int&gt;
	/// serializes as OrderTable.
	/// </summary>
	[DataContract(Name = "{0}Table")]
	public class TableChanges<T, TKey> where TKey : IEquatable<TKey>
	{
		#region [ Instance Members ]

		#region [ Change Tracking ]

		#region [ ChangeTracking Properties ]

		[DataMember]
		public List<T> AddedOrUpdated { get { return _addedOrUpdated; } set { if (value == null) { _addedOrUpdated = null; } else { if ((_addedOrUpdated != null && (Object)_addedOrUpdated == (Object)value)) { return; } _addedOrUpdated = value; } } }

		[DataMember]
		public Binary AddedOrUpdatedTimestamp { get { return _addedOrUpdatedTimestamp; } set { _addedOrUpdatedTimestamp = value; } }

		[DataMember]
		public List<TKey> Deleted { get { return _deleted; } set { _deleted = value; } }

		[DataMember]
		public Binary DeletedTimestamp { get { return _deletedTimestamp; } set { _deletedTimestamp = value; } }

		/// <summary>Returns true if any Collections within the structure have changed.</summary>
		public Boolean HasChanges
		{
			get
			{
				if ((AddedOrUpdated != null && AddedOrUpdated.Count > 0) || (Deleted != null && Deleted.Count > 0))
					return true;
				return false;
			}
		}

		#endregion

		#region [ ChangeTracking Fields ]

		private List<T> _addedOrUpdated;

		private Binary _addedOrUpdatedTimestamp;

		private List<TKey> _deleted;

		private Binary _deletedTimestamp;

		#endregion

		public void Load(FuncGetLatest<IEnumerable<T>> updatedItemSelector)
		{
			if (updatedItemSelector == null)
				throw new ArgumentNullException("updatedItemSelector");

			// get collection of items
			var items = updatedItemSelector.Invoke(ref _addedOrUpdatedTimestamp);
			_addedOrUpdated = items.ToList();
		}

		/// <summary>
		/// Soft-deleted rows are moved from AddedOrUpdated into Deleted by key. Deleted keeps its
		/// earlier keys, and AddUnique avoids duplicates.
		/// </summary>
		public void Load(FuncGetLatest<IEnumerable<T>> updatedItemSelector, Func<T, Boolean> isDeleted, Func<T, TKey> getKey)
		{
			if (updatedItemSelector == null)
				throw new ArgumentNullException("updatedItemSelector");
			if (isDeleted == null)
				throw new ArgumentNullException("isDeleted");
			if (getKey == null)
				throw new ArgumentNullException("getKey");

			// get collection of items
			var items = updatedItemSelector.Invoke(ref _addedOrUpdatedTimestamp);
			_addedOrUpdated = items.ToList();

			if (_deleted == null)
				_deleted = new List<TKey>();

			// find 'soft deleted' items in collection
			foreach (var item in _addedOrUpdated.ToList())
			{
				if (isDeleted(item) == false)
					continue;

				// if found, remove from AddedOrUpdated and add to Deleted
				_addedOrUpdated.Remove(item);
				_deleted.AddUnique(getKey(item));
			}
		}

		public void Load<TItem>(FuncGetLatest<IEnumerable<TItem>> deletedItemSelector, Func<TItem, TKey> deletedKeySelector)
		{
			if (deletedItemSelector != null)
			{
				var deletedItem = deletedItemSelector.Invoke(ref _deletedTimestamp);
				var deletedKeys = deletedItem.Select(deletedKeySelector);
				// This replaces any earlier Deleted list. With a null selector, Deleted and its
				// timestamp stay unchanged.
				_deleted = deletedKeys.ToList();
			}
		}

		public void Load<TItem>(FuncGetLatest<IEnumerable<T>> updatedItemSelector, FuncGetLatest<IEnumerable<TItem>> deletedItemSelector, Func<TItem, TKey> deletedKeySelector)
		{
			if (updatedItemSelector == null)
				throw new ArgumentNullException("updatedItemSelector");

			if (deletedItemSelector != null)
			{
				// Deleted keys are loaded before the updates so that RemoveReplacedItems can
				// compare them with the fresh rows.
				var deletedItem = deletedItemSelector.Invoke(ref _deletedTimestamp);
				var deletedKeys = deletedItem.Select(deletedKeySelector);
				_deleted = deletedKeys.ToList();
			}

			var items = updatedItemSelector.Invoke(ref _addedOrUpdatedTimestamp);
			_addedOrUpdated = items.ToList();
			RemoveReplacedItems();
		}

		/// <summary>Removes Added and Deleted items that are clearly the same row.</summary>
		protected void RemoveReplacedItems()
		{
			// test for null
			if (_deleted == null)
				return;
			if (_addedOrUpdated == null)
				return;

			// The row's primary key column, for rows without IEquatable<TKey>.
			var keyProperty = typeof(T).GetProperties().FirstOrDefault(property => property.GetCustomAttributes(typeof(ColumnAttribute), true).Cast<ColumnAttribute>().Any(column => column.IsPrimaryKey));
			var itemsToRemove = new List<TKey>();
			foreach (var deletedKey in _deleted)
			{
				foreach (var item in _addedOrUpdated)
				{
					// A row is matched to a key through T's IEquatable<TKey>, as RemoveRange does;
					// without it, through its primary key column, and else through T's Equals.
					var equatableItem = item as IEquatable<TKey>;
					if ((equatableItem != null ? equatableItem.Equals(deletedKey)
						: keyProperty != null ? deletedKey.Equals(keyProperty.GetValue(item, null)) : item.Equals(deletedKey)) == false)
						continue;

					itemsToRemove.AddUnique(deletedKey);

					// found a match, stop the loop and advance to the next parent
					break;
				}
			}

			// Removal is done after both loops, because changing _deleted while iterating over it
			// would throw.
			foreach (var itemToRemove in itemsToRemove)
			{
				_deleted.Remove(itemToRemove);
			}
		}

		#endregion [ ChangeTracking ]

		#endregion [ Instance Members ]
	}
}
