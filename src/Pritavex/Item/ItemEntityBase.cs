/*
 * Serializable base for item instances, holding a master-data id, a per-instance entity id and a
 * rarity, with the master record loaded on first use through the subclass's SetMasterData. An
 * entity id is the item id, an underscore and the first eight hex digits of a new GUID; the copy
 * constructor builds a fresh one rather than reusing the source's.
 */
using System;
using UnityEngine;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.Item {
	[Serializable]
	public abstract class ItemEntityBase {
		[SerializeField]
		protected string _itemId = null;    // このアイテムのmasterID
		[SerializeField]
		protected string _entityId = null;  // アイテムのentityId
		[NonSerialized]
		private IItemMaster _master = null;
		[SerializeField]
		protected int _rarity = -1;

		// マスターデータ
		protected abstract void SetMasterData(out IItemMaster master);
		public IItemMaster MasterData {
			get {
				// An empty id drops any cached record; _master is NonSerialized, so it reloads
				// after deserialization, and a null lookup is retried on each access.
				if(string.IsNullOrEmpty(_itemId)) {
					_master = null;
				}
				else if(_master == null) {
					SetMasterData(out _master);
				}
				return _master;
			}
		}

		// アイテムのID
		public string ItemId {
			get {
				return _itemId;
			}
		}

		// エンティティID
		public string EntityId {
			get {
				return _entityId;
			}
		}

		public int Rarity {
			get {
				return _rarity;
			}
		}

		protected static string MakeEntityId(string itemId) {
			return itemId + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		public virtual string GetCountString(float count) {
			// Left-aligns the count in three characters: 5 gives "x 5  ".
			return string.Format("x {0,-3}", count);
		}

		protected ItemEntityBase() {
		}

		protected ItemEntityBase(string itemId) {
			_itemId = itemId;
			_entityId = MakeEntityId(itemId);
		}

		// コピー
		protected ItemEntityBase(ItemEntityBase src, string modifyItemId = null) {
			if(!string.IsNullOrEmpty(modifyItemId)) {
				_itemId = modifyItemId;
			}
			else {
				_itemId = src._itemId;  // 親のIDを退避
			}
			_master = null;         // ロード済みマスタデータはクリア
			_rarity = src._rarity;  // レアリティはそのままcopy
			_entityId = MakeEntityId(_itemId); // entityIdは重複しないように再作成
		}
	}
}
