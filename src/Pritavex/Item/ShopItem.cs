/*
 * Static shop helpers that resolve item IDs against six master tables (human others, protectors,
 * human weapons, vehicle engines, trait chips, vehicle weapons), always checked in that order with
 * the first match winning. Prices come from the master Price and are scaled by rarity for engines
 * and vehicle weapons, and by a sale factor when selling. BuyExecute and SellExecute move gold and
 * inventory through GameManager. They check quantities before anything is changed. Item instances
 * with a recorded owner are excluded from bulk sales.
 */
using UnityEngine;

using System.Collections.Generic;

using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.Item
{
	/// <summary>
	/// ショップアイテムクラス
	/// </summary>
	public static class ShopItem
	{
		/// <summary>
		/// Index is the item rarity, so only 0–4 are valid; any other rarity throws
		/// IndexOutOfRangeException when the price of an engine or vehicle weapon is computed.
		/// </summary>
		private static readonly float[] rarity_correction = new float[]
		{
			Const.Get("SALE_CORRECTION_RARITY1"),
			Const.Get("SALE_CORRECTION_RARITY2"),
			Const.Get("SALE_CORRECTION_RARITY3"),
			Const.Get("SALE_CORRECTION_RARITY4"),
			Const.Get("SALE_CORRECTION_RARITY5"),
		};
		/// <summary>
		/// Read once from the Const table when the class is first used, like the rarity table
		/// above.
		/// </summary>
		private static readonly float sale_correction = Const.Get("SALE_CORRECTION");
		
		public static string GetItemName(string item_id)
		{
			// Returned when the ID is in none of the six tables.
			string result = "### NO DATA ###";
			if(Core.Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemHumanOthers.Find(item_id).PublicName;
			}
			else
			if(Core.Singleton<MasterManager>.Instance.ItemHumanProtectors.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemHumanProtectors.Find(item_id).PublicName;
			}
			else
			if(Core.Singleton<MasterManager>.Instance.ItemHumanWeapons.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemHumanWeapons.Find(item_id).PublicName;
			}
			else
			if(Core.Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(item_id).PublicName;
			}
			else
			if(Core.Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Find(item_id).PublicName;
			}
			else
			if(Core.Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(item_id).PublicName;
			}
			return result;
		}

		public static int GetItemBuyPrice(string item_id, int rarity = 0)
		{
			return ShopItem.GetItemPrice(item_id, rarity, false);
		}

		public static int GetItemSellPrice(string item_id, int rarity = 0)
		{
			return ShopItem.GetItemPrice(item_id, rarity, true);
		}

		/// <summary>
		/// An unknown ID yields a price of 0. Rarity is only read for engines and vehicle weapons;
		/// other kinds ignore it.
		/// </summary>
		private static int GetItemPrice(string item_id, int rarity, bool sale)
		{
			int result = 0;
			if(Core.Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemHumanOthers.Find(item_id).Price;
			}
			else
			if(Core.Singleton<MasterManager>.Instance.ItemHumanProtectors.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemHumanProtectors.Find(item_id).Price;
			}
			else
			if(Core.Singleton<MasterManager>.Instance.ItemHumanWeapons.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemHumanWeapons.Find(item_id).Price;
			}
			else
			if(Core.Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(item_id).Price;
				// The factor is truncated to hundredths and applied as integer math, multiplying
				// before dividing: price 1000 with factor 1.257 gives 1000 * 125 / 100 = 1250.
				result = result * Mathf.FloorToInt(ShopItem.rarity_correction[rarity] * 100f) / 100;
			}
			else
			if(Core.Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Find(item_id).Price;
			}
			else
			if(Core.Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(item_id))
			{
				result = Core.Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(item_id).Price;
				result = result * Mathf.FloorToInt(ShopItem.rarity_correction[rarity] * 100f) / 100;
			}
			if(sale)
			{
				// Applied after any rarity scaling, so a sold engine is scaled twice. For example,
				// 1250 with a factor of 0.5 gives 1250 * 50 / 100 = 625.
				result = result * Mathf.FloorToInt(ShopItem.sale_correction * 100.0f) / 100;
			}
			return result;
		}

		public static List<MmShop.ShopItem> GetShopItemList(string shop_id)
		{
			var result = new List<MmShop.ShopItem>();
			foreach(var item in Singleton<MasterManager>.Instance.Shops.Find(shop_id).ShopItems)
			{
				// A shop entry with an empty Flag is always listed; otherwise it appears only
				// while that integer game flag is nonzero.
				if (item.Flag == "" || Singleton<GameManager>.Instance.GetIntegerFlag(item.Flag) != 0)
				{
					result.Add(item);
				}
			}
			return result;
		}

		public static int GetNumOfPurchases(string item_id, int rarity, bool sale)
		{
			int item_price = ShopItem.GetItemPrice(item_id, rarity, sale);
			// Integer division, so it rounds down: 1000 gold at price 300 gives 3.
			int item_num = Singleton<GameManager>.Instance.Gold / item_price;
			return item_num;
		}

		public static bool BuyExecute(string item_id, int rarity, int num)
		{
			// Affordability is checked for the whole quantity before any gold is paid or items are
			// created.
			if (ShopItem.GetNumOfPurchases(item_id, rarity, false) < num)
			{
				return false;
			}

			int person_price = ShopItem.GetItemPrice(item_id, rarity, false);

			for (int j = 0; j < num; j++)
			{
				ItemEntityBase instance;
				if(Core.Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.ContainsKey(item_id))
				{
					instance = ItemHumanOtherEntity.Create(item_id);
				}
				else
				if(Core.Singleton<MasterManager>.Instance.ItemHumanProtectors.Dict.ContainsKey(item_id))
				{
					instance = ItemHumanProtectorEntity.Create(item_id);
				}
				else
				if(Core.Singleton<MasterManager>.Instance.ItemHumanWeapons.Dict.ContainsKey(item_id))
				{
					instance = ItemHumanWeaponEntity.Create(item_id);
				}
				else
				if(Core.Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(item_id))
				{
					// Engines and vehicle weapons are created with the requested rarity as both
					// bounds; other kinds take no rarity.
					instance = ItemVehicleEngineEntity.Create(item_id, rarity, rarity);
				}
				else
				if(Core.Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Dict.ContainsKey(item_id))
				{
					instance = ItemVehicleTraitChipEntity.Create(item_id);
				}
				else
				if(Core.Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(item_id))
				{
					instance = ItemVehicleWeaponEntity.Create(item_id, rarity, rarity);
				}
				else
				{
					throw new System.NotImplementedException(item_id);
				}

				// Gold is charged only when an instance was created, one price per instance.
				if (instance != null)
				{
					Singleton<GameManager>.Instance.PayGold(person_price);
					Singleton<GameManager>.Instance.AddItemIntoInventory(instance);
				}
			}
			return true;
		}

		public static bool SellExecute(ItemEntityBase item, int num)
		{
			if(item       == null) { throw new System.ArgumentNullException("item"); }
			// The limit is the total held under this ID, owned instances included.
			if (num > Singleton<GameManager>.Instance.GetItemCount(item.ItemId)) { throw new System.ArgumentOutOfRangeException(string.Format("item count is {0}", Singleton<GameManager>.Instance.GetItemCount(item.ItemId))); }

			int person_price = ShopItem.GetItemPrice(item.ItemId, item.Rarity, true);

			if (item != null)
			{
				// A single sale removes exactly the instance passed in, with no ownership check.
				if (num == 1)
				{
					Singleton<GameManager>.Instance.AddGold(person_price);
					Singleton<GameManager>.Instance.RemoveItemFromInventory( item);
				}
				else
				{
					List<ItemEntityBase> itemInventory = new List<ItemEntityBase>();
					// For bulk sales, other instances with the same ID are chosen instead,
					// skipping those with an owner. A second range check guards against owned
					// copies reducing the sellable count.
					foreach(var instance in Singleton<GameManager>.Instance.GetInventoryItems( item.ItemId))
					{
						if(!IsOwner(instance))
						{
							itemInventory.Add(instance);
						}
					}
					
					if (itemInventory.Count < num) { throw new System.ArgumentOutOfRangeException(string.Format("item count is {0}", itemInventory.Count)); }
					for (int m = 0; m < num; m++)
					{
						Singleton<GameManager>.Instance.AddGold(person_price);
						Singleton<GameManager>.Instance.RemoveItemFromInventory( itemInventory[m]);
					}
				}
			}
			return true;
		}
        
		/// <summary>
		/// True only for the five equipment types whose ownership interface reports an owner. Any
		/// other type, such as a human "other" item, counts as unowned.
		/// </summary>
		private static bool IsOwner(ItemEntityBase itemEntity)
		{
			bool flag = false;

			if(itemEntity is ItemHumanWeaponEntity)
			{
				var person = (ItemHumanWeaponEntity)itemEntity;
				if(((Pritavex.Character.HumanEntity.IHumanOwnership)person).GetOwner() == null)
				{
					flag = false;
				}
				else
				{
					flag = true;
				}
			}
			else
			if(itemEntity is ItemHumanProtectorEntity)
			{
				var person = (ItemHumanProtectorEntity)itemEntity;
				if(((Pritavex.Character.HumanEntity.IHumanOwnership)person).GetOwner() == null)
				{
					flag = false;
				}
				else
				{
					flag = true;
				}
			}
			else
			if(itemEntity is ItemVehicleWeaponEntity)
			{
				var vehicle = (ItemVehicleWeaponEntity)itemEntity;
				if(((Pritavex.Character.VehicleEntity.IVehicleOwnership)vehicle).GetOwner() == null)
				{
					flag = false;
				}
				else
				{
					flag = true;
				}
			}
			else
			if(itemEntity is ItemVehicleEngineEntity)
			{
				var vehicle = (ItemVehicleEngineEntity)itemEntity;
				if(((Pritavex.Character.VehicleEntity.IVehicleOwnership)vehicle).GetOwner() == null)
				{
					flag = false;
				}
				else
				{
					flag = true;
				}
			}
			else
			if(itemEntity is ItemVehicleTraitChipEntity)
			{
				var vehicle = (ItemVehicleTraitChipEntity)itemEntity;
				if(((Pritavex.Character.VehicleEntity.IVehicleOwnership)vehicle).GetOwner() == null)
				{
					flag = false;
				}
				else
				{
					flag = true;
				}
			}
			return flag;
		}
	}
}
