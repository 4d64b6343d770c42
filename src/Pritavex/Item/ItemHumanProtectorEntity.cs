/*
 * Protector item entity that records its owner as a human entity id string instead of a reference.
 * The master record comes from MasterManager's ItemHumanProtectors table, cast to
 * MmItemHumanProtector.Param, and Create sets both ids while rarity stays -1.
 */
using System;
using UnityEngine;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.Item {
	[Serializable]
	public class ItemHumanProtectorEntity : ItemEntityBase, HumanEntity.IHumanOwnership {
		[SerializeField]
		private string _owner = null;

		// マスターデータ参照
		public MmItemHumanProtector.Param MasterData {
			get {
				return (MmItemHumanProtector.Param)base.MasterData;
			}
		}

		// マスターデータ設定
		protected override void SetMasterData(out IItemMaster master) {
			master = Singleton<MasterManager>.Instance.ItemHumanProtectors.Find(_itemId);
		}
		
		public static ItemHumanProtectorEntity Create(string protectorId) {
			return new ItemHumanProtectorEntity {
				_itemId = protectorId,
				_entityId = MakeEntityId(protectorId),
			};
		}

		#region HumanEntity.IHumanOwnership

		public HumanEntity GetOwner() {
			if(!string.IsNullOrEmpty(_owner)) {
				// The owner is resolved through GameManager on every call rather than cached.
				return Singleton<GameManager>.Instance.GetHumanEntity(_owner, true);
			}
			return null;
		}

		void HumanEntity.IHumanOwnership.SetOwner(HumanEntity newOwner) {
			// This explicit implementation is callable only through IHumanOwnership, and a null
			// owner clears the stored id.
			_owner = (newOwner != null) ? newOwner.EntityId : null;
		}
		#endregion
	}
}
