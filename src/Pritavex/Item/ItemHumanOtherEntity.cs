/*
 * Item entity whose master record is found by item id in MasterManager's ItemHumanOthers table;
 * its MasterData hides the base property and casts the cached record to MmItemHumanOther.Param,
 * throwing InvalidCastException for any other record type.
 */
using System;
using UnityEngine;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using Random = UnityEngine.Random;

namespace Pritavex.Item {
	[Serializable]
	public class ItemHumanOtherEntity : ItemEntityBase, BattleBrainBase.IBattleCalculateSource {
		// マスターデータ参照
		public MmItemHumanOther.Param MasterData {
			get {
				return (MmItemHumanOther.Param)base.MasterData;
			}
		}

		// マスターデータ設定
		protected override void SetMasterData(out IItemMaster master) {
			master = Singleton<MasterManager>.Instance.ItemHumanOthers.Find(_itemId);
		}

		public static ItemHumanOtherEntity Create(string itemId) {
			return new ItemHumanOtherEntity {
				_itemId = itemId,
				_entityId = MakeEntityId(itemId)
			};
		}
	}
}
