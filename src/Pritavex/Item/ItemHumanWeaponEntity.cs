/*
 * Weapon item entity built like the protector entity: the owner is kept as an entity id string,
 * and the master record comes from MasterManager's ItemHumanWeapons table, cast to
 * MmItemHumanWeapon.Param. Create fills only the item and entity ids, so rarity stays -1.
 */
using System;
using UnityEngine;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.Item {
	[Serializable]
	public class ItemHumanWeaponEntity : ItemEntityBase, HumanEntity.IHumanOwnership, BattleBrainBase.IBattleCalculateSource {
		[SerializeField]
		private string _owner = null;

		// マスターデータ参照
		public MmItemHumanWeapon.Param MasterData {
			get {
				return (MmItemHumanWeapon.Param)base.MasterData;
			}
		}

		// マスターデータ設定
		protected override void SetMasterData(out IItemMaster master) {
			master = Singleton<MasterManager>.Instance.ItemHumanWeapons.Find(_itemId);
		}

		public static ItemHumanWeaponEntity Create(string weaponId) {
			return new ItemHumanWeaponEntity {
				_itemId = weaponId,
				_entityId = MakeEntityId(weaponId),
			};
		}

		#region HumanEntity.IHumanOwnership

		public HumanEntity GetOwner() {
			if(!string.IsNullOrEmpty(_owner)) {
				// Looks the owner up by id through GameManager each time, passing true as the
				// second argument.
				return Singleton<GameManager>.Instance.GetHumanEntity(_owner, true);
			}
			return null;
		}

		void HumanEntity.IHumanOwnership.SetOwner(HumanEntity newOwner) {
			// This is reachable only through the interface; it stores the new owner's EntityId, or
			// null to clear ownership.
			_owner = (newOwner != null) ? newOwner.EntityId : null;
		}
		#endregion
	}
}
