/*
 * Weapon and engine crafting from WeaponRecipe master entries. A recipe is listed once the player
 * has encountered one of its materials. IsCreateableByMaterial computes how many crafts the held
 * materials, scrap and gold allow. CreateExecute relies on that count: it deducts scrap, gold,
 * then materials, and only then builds the results. It adds one inventory instance per craft and
 * returns the first. Ownerless instances are consumed as materials, so equipment attached to an
 * owner is never spent.
 */
using System.Collections.Generic;
using System.Linq;

using Pritavex.Master;
using Pritavex.Core;

using UnityEngine;

namespace Pritavex.Item
{
	public static class WeaponRecipe
	{
		public static List<string> GetCreateableList()
		{
			List<string> result = new List<string>();
			// Iterates the recipe dictionary, so results are recipe IDs rather than params.
			foreach (var item in Pritavex.Core.Singleton<MasterManager>.Instance.WeaponRecipe.Dict)
			{
				string id = item.Key;
				if (IsCreateable(item.Value))
				{
					result.Add(id);
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps recipes whose output ID is in the vehicle weapon table. searchId only changes
		/// whether the recipe is re-fetched by its Id before the same test.
		/// </summary>
		public static List<Pritavex.Master.MmWeaponRecipe.Param> GetCreateableListByWeapon(bool searchId = true)
		{
			List<Pritavex.Master.MmWeaponRecipe.Param> result = new List<Pritavex.Master.MmWeaponRecipe.Param>();
			foreach (var pair in Pritavex.Core.Singleton<MasterManager>.Instance.WeaponRecipe.List)
			{
				if(Pritavex.Core.Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(pair.WeaponId))
				{
					if(searchId)
					{
						if (IsCreateable(pair.Id))
						{
							result.Add(pair);
						}
					}
					else
					{
						if (IsCreateable(pair))
						{
							result.Add(pair);
						}
					}
				}
			}
			return result;
		}

		public static List<Pritavex.Master.MmWeaponRecipe.Param> GetCreateableListByEngine(bool searchId = true)
		{
			List<Pritavex.Master.MmWeaponRecipe.Param> result = new List<Pritavex.Master.MmWeaponRecipe.Param>();
			foreach (var pair in Pritavex.Core.Singleton<MasterManager>.Instance.WeaponRecipe.List)
			{
				// Same as the weapon list, but for outputs found in the engine table.
				if(Pritavex.Core.Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(pair.WeaponId))
				{
					if (searchId)
					{
						if (IsCreateable(pair.Id))
						{
							result.Add(pair);
						}
					}
					else
					{
						if (IsCreateable(pair))
						{
							result.Add(pair);
						}
					}
				}
			}
			return result;
		}

		public static bool IsCreateable(Pritavex.Master.MmWeaponRecipe.Param param)
		{
			if (param == null) { return false; }
			// Based on items the player has ever known, not on held quantity. Material A alone, or
			// a nonempty known material B, is enough.
			bool flg1 = Singleton<GameManager>.Instance.IsKnownItem(param.MaterialA);
			bool flg2 = string.IsNullOrEmpty(param.MaterialB) == false && Singleton<GameManager>.Instance.KnownItemIdSet.Contains(param.MaterialB);
			if( flg1 || flg2) { return true; }
			return false;
		}

		public static bool IsCreateable(string recipe_id)
		{
			return ( IsCreateable( Singleton<Core.MasterManager>.Instance.WeaponRecipe.Find(recipe_id)));
		}
		
		public static int IsCreateableByMaterial(string recipe_id)
		{
            // Returns the number of crafts affordable now, as the minimum over each requirement of
            // held divided by needed. Requirements of 0 are skipped, so a recipe with no costs
            // returns int.MaxValue. The first zero returns early.
            if (!IsCreateable(recipe_id) ) { return 0; }
			
			var recipe = Core.Singleton<MasterManager>.Instance.WeaponRecipe.Find(recipe_id);
			float howmany = 0;
			int max_num = int.MaxValue;

			// Example: 7 of material A held and NumA 3 gives 7 / 3 = 2 crafts by that limit.
			howmany = Singleton<GameManager>.Instance.HasItem(recipe.MaterialA) ? Singleton<GameManager>.Instance.GetItemCount(recipe.MaterialA) : 0;
			if(recipe.NumA > 0)
			{
				int tmp = (howmany > 0) ? (int)howmany / recipe.NumA : 0;
				if (max_num > tmp)
				{
					max_num = tmp;
				}

				if(max_num == 0)
				{
					return max_num;
				}
			}

			if(string.IsNullOrEmpty(recipe.MaterialB) == false)
			{
				howmany = Singleton<GameManager>.Instance.HasItem(recipe.MaterialB) ? Singleton<GameManager>.Instance.GetItemCount(recipe.MaterialB) : 0;
				if(recipe.NumB > 0)
				{
					int tmp = (howmany > 0) ? (int)howmany / recipe.NumB : 0;
					if (max_num > tmp)
					{
						max_num = tmp;
					}

					if(max_num == 0)
					{
						return max_num;
					}

				}
			}

			// The scrap count is read only if at least one ItemHumanOtherEntity with that ID is
			// held; otherwise it is taken as 0.
			howmany = (Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanOtherEntity>().Cast<ItemHumanOtherEntity>().Where((item) => (item.ItemId == Const.HOID_IRON_SCRAP)).ToList().Count != 0) ? Singleton<GameManager>.Instance.GetItemCount(Const.HOID_IRON_SCRAP) : 0;
			if (recipe.IronScrap > 0)
			{
				int tmp = (howmany > 0) ? (int)(howmany / recipe.IronScrap) : 0;
				if (max_num > tmp)
				{
					max_num = tmp;
				}
				if(max_num == 0)
				{
					return max_num;
				}
			}

			howmany = (Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanOtherEntity>().Cast<ItemHumanOtherEntity>().Where((item) => (item.ItemId == Const.HOID_HIGHTECH_SCRAP)).ToList().Count != 0) ? Singleton<GameManager>.Instance.GetItemCount(Const.HOID_HIGHTECH_SCRAP) : 0;
			if (recipe.HighTechScrap > 0)
			{
				int tmp = (howmany > 0) ? (int)(howmany / recipe.HighTechScrap) : 0;
				if (max_num > tmp)
				{
					max_num = tmp;
				}

				if(max_num == 0)
				{
					return max_num;
				}
			}
			
			// Gold is the last limit: 1200 gold with Money 500 gives 2, so together with the
			// material A example the result is 2.
			howmany = Singleton<GameManager>.Instance.Gold;
			if (recipe.Money > 0)
			{
				int tmp = (howmany > 0) ? (int)howmany / recipe.Money : 0;
				if (max_num > tmp)
				{
					max_num = tmp;
				}
			}

			return max_num;
		}
        
		private static Item.ItemEntityBase[] GetItemEntities(string item_id, int countRequired)
		{
			var itemInventory = Pritavex.Core.Singleton<GameManager>.Instance.GetInventoryItems(item_id);
			var result =  new List<ItemEntityBase>();
			
			int count = 0;
			foreach(var item in itemInventory)
			{
				// Stops adding once countRequired is reached. It returns fewer than requested when
				// not enough ownerless instances exist.
				if(countRequired > count && IsOwner(item) == false)
				{
					result.Add(item);
					count++;
				}
			}
			return result.ToArray();
		}

		public static Item.ItemEntityBase CreateExecute(string recipe_id, int num = 1, int rarity = -1, ItemVehicleBase materialEntity = null)
		{
			// Refuses, returning null, when the held resources cannot cover num crafts; nothing is
			// deducted in that case.
			if ( IsCreateableByMaterial(recipe_id) < num){ return null; }
			var recipe = Core.Singleton<MasterManager>.Instance.WeaponRecipe.Find(recipe_id);

			//! スクラップしようするか
			if(recipe.IronScrap > 0)
			{
				// Scrap is removed through SubScrapInventory by ID string, per-craft amount times
				// num.
				Singleton<GameManager>.Instance.SubScrapInventory("HOID_IRON_SCRAP", recipe.IronScrap * num);
			}
			if(recipe.HighTechScrap > 0)
			{
				Singleton<GameManager>.Instance.SubScrapInventory("HOID_HIGHTECH_SCRAP", recipe.HighTechScrap * num);
			}
			//! 必要金額の減算
			if(recipe.Money > 0)
			{
				// The floor/100 pair cancels out for an integer num, so this is Money * num: Money
				// 500 with num 3 pays 1500.
				int gold = recipe.Money*Mathf.FloorToInt(num * 100)/100;
				Singleton<GameManager>.Instance.PayGold(gold);
			}
			//マテリアルＡを検索
			if (materialEntity == null && recipe.MaterialA != "")
			{
				// Skipped when the caller passes a materialEntity, so material A is not taken from
				// the inventory then.
				foreach(var item in GetItemEntities(recipe.MaterialA, recipe.NumA * num))
				{
					Singleton<GameManager>.Instance.RemoveItemFromInventory(item);
				}
			}

			//マテリアルＢを検索
			if (recipe.MaterialB != "")
			{
				// Material B uses the same ownerless selection as material A.
				foreach(var item in GetItemEntities(recipe.MaterialB, recipe.NumB * num))
				{
					Singleton<GameManager>.Instance.RemoveItemFromInventory(item);
				}
			}

			//! 作成
			Item.ItemEntityBase instance = null;
			if (recipe.WeaponId != "")
			{
				if(Core.Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(recipe.WeaponId))
				{
					// A rarity of -1 passes 0 and 4 as the bounds; any other value fixes both
					// bounds to that rarity.
					if (rarity == -1)
					{
						instance = ItemVehicleWeaponEntity.Create(recipe.WeaponId,0,4);
					}
					else
					{
						instance = ItemVehicleWeaponEntity.Create(recipe.WeaponId,rarity,rarity);
					}
				}
				else
				if(Core.Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(recipe.WeaponId))
				{
					if (rarity == -1)
					{
						instance = ItemVehicleEngineEntity.Create(recipe.WeaponId, 0, 4);
					}
					else
					{
						instance = ItemVehicleEngineEntity.Create(recipe.WeaponId, rarity, rarity);
					}
				}
				else
				{
					throw new System.ArgumentException(recipe.WeaponId);
				}

				if (instance != null)
				{
					// A separate instance is added for each of the num items, and the first one is returned.
					for (int i = 0; i < num; i++)
					{
						// Later copies go through CreateSingle with the caller's rarity, applying
						// the same -1 rule as the first instance.
						Item.ItemEntityBase created = (i == 0) ? instance : CreateSingle(recipe.WeaponId, rarity);
						if (created != null)
						{
							Singleton<GameManager>.Instance.AddItemIntoInventory(created);
						}
					}
				}
			}

			return instance;
		}
        
		private static Item.ItemEntityBase CreateSingle(string weaponId, int rarity)
		{
			// -1 maps to the 0–4 bounds, matching the first instance built in CreateExecute.
			int min = (rarity == -1) ? 0 : rarity;
			int max = (rarity == -1) ? 4 : rarity;
			if (Core.Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(weaponId))
			{
				return ItemVehicleWeaponEntity.Create(weaponId, min, max);
			}
			return ItemVehicleEngineEntity.Create(weaponId, min, max);
		}

		/// <summary>
		/// Same ownership test as the shop's: only the five equipment types can report an owner.
		/// </summary>
		private static bool IsOwner(ItemEntityBase itemEntity)
		{
			bool owned = false;

			if(itemEntity is ItemHumanWeaponEntity)
			{
				var person = (ItemHumanWeaponEntity)itemEntity;
				if(((Pritavex.Character.HumanEntity.IHumanOwnership)person).GetOwner() == null)
				{
					owned = false;
				}
				else
				{
					owned = true;
				}
			}
			else
			if(itemEntity is ItemHumanProtectorEntity)
			{
				var person = (ItemHumanProtectorEntity)itemEntity;
				if(((Pritavex.Character.HumanEntity.IHumanOwnership)person).GetOwner() == null)
				{
					owned = false;
				}
				else
				{
					owned = true;
				}
			}
			else
			if(itemEntity is ItemVehicleWeaponEntity)
			{
				var vehicle = (ItemVehicleWeaponEntity)itemEntity;
				if(((Pritavex.Character.VehicleEntity.IVehicleOwnership)vehicle).GetOwner() == null)
				{
					owned = false;
				}
				else
				{
					owned = true;
				}
			}
			else
			if(itemEntity is ItemVehicleEngineEntity)
			{
				var vehicle = (ItemVehicleEngineEntity)itemEntity;
				if(((Pritavex.Character.VehicleEntity.IVehicleOwnership)vehicle).GetOwner() == null)
				{
					owned = false;
				}
				else
				{
					owned = true;
				}
			}
			else
			if(itemEntity is ItemVehicleTraitChipEntity)
			{
				var vehicle = (ItemVehicleTraitChipEntity)itemEntity;
				if(((Pritavex.Character.VehicleEntity.IVehicleOwnership)vehicle).GetOwner() == null)
				{
					owned = false;
				}
				else
				{
					owned = true;
				}
			}
			return owned;
		}
	}
}
