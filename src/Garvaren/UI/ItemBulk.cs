/*
 * Keeps a toggled selection of inventory entries, matching stackable entries by item id and
 * non-stackable ones by entity id. SetItem is the single entry point: if a matching entry is
 * already present it removes every entry with that key and raises OnRemove, otherwise it asks the
 * optional CanAdd predicate and, if allowed, appends the entry and raises OnAdd. Items exposes the
 * current list read-only, while Count and Clear work on it directly.
 */
using System;
using System.Collections.Generic;

namespace Garvaren.UI
{
    public class ItemBulk<T> where T : InventoryManager.InventoryInfo
    {
        /// <summary>
        /// Insertion order is kept; removal by key can take out more than one entry when several
        /// share the same id or entity id.
        /// </summary>
        private List<T> _items = new List<T>();
        public IReadOnlyList<T> Items => _items;

        public Func<T, bool> CanAdd; // 追加できる条件。nullならいつでも可。
        public Action<T> OnAdd; // アイテムが入った時に呼ばれる。
        public Action<T> OnRemove; // アイテムが外れた時に呼ばれる。

        /// <summary>
        /// Returns true on the first stackable entry with this id; a null or empty id returns false
        /// without scanning, and non-stackable entries with the same id are ignored.
        /// </summary>
        public bool ContainsDisposableItem(string itemId)
        {
            bool result = false;

            if (string.IsNullOrEmpty(itemId))
            {
                return result;
            }

            foreach (var item in _items)
            {
                if (item.id == itemId && item.stack == true)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Entity id 0 returns false without scanning, and only non-stackable entries are matched,
        /// so a stackable entry carrying the same entity id does not count.
        /// </summary>
        public bool ContainsEntity(ulong entityId)
        {
            bool result = false;

            if (entityId == 0)
            {
                return result;
            }

            foreach (var item in _items)
            {
                if (item.entityID == entityId && item.stack == false)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// An empty list returns false. Otherwise the result comes from the id lookup or the entity
        /// lookup, chosen by the argument's stack flag.
        /// </summary>
        public bool Contains(T item)
        {
            bool result = false;

            foreach (var item2 in _items)
            {
                if(item.stack)
                {
                    result = ContainsDisposableItem(item.id);
                }
                else
                {
                    result = ContainsEntity(item.entityID);
                }
            }

            return result;
        }

        public void SetItem(T item)
        {
            // Entries with no id are ignored entirely and are neither added nor removed.
            if (string.IsNullOrEmpty(item.id))
            {
                return;
            }

            // 既に登録されていたら解除する。
            if (Contains(item))
            {
                if (item.stack == true)
                {
                    // RemoveAll drops every stackable-keyed match, so two entries with id "A" both
                    // go on a single toggle.
                    _items.RemoveAll(containedItem => containedItem.id == item.id);
                }
                else
                {
                    _items.RemoveAll(containedItem => containedItem.entityID == item.entityID);
                }

                // The callback receives the argument passed in, not the instance that was removed
                // from the list.
                OnRemove?.Invoke(item);
            }
            else             // 登録されていなかったら、登録する。
            {
                // アイテムが登録可能か調べる。
                var canAdd = true;
                // With no predicate assigned, every entry that is not already present is accepted.
                if (CanAdd != null)
                {
                    canAdd = CanAdd(item);
                }

                if (canAdd == true)
                {
                    _items.Add(item);

                    OnAdd?.Invoke(item);
                }
            }
        }

        public int Count()
        {
            return _items.Count;
        }

        /// <summary>
        /// Empties the list without raising OnRemove for the entries it drops.
        /// </summary>
        public void Clear()
        {
            _items.Clear();
        }
    }
}
