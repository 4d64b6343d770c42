/*
 * Fills an armor item's description panel: name with mod score, rarity, mods, dog type icon, and
 * an HP line whose total adds the rounded ADD_MAX_HP mod bonus. Input comes as an ItemEntity, an
 * ItemEntity with the previous item for an up/down diff, or a master MmItem.Param without mods.
 * Null input of any kind shows the empty state. Titles loaded in OnInitialize feed SetTitle and
 * SetModEfficientsText, and one shared StringBuilder is cleared before each text build.
 */
using System.Collections.Generic;
using System.Text;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;
using TMPro;
using UnityEngine;

namespace Garvaren.UI
{
	public class ArmorDescription : EquipItemDescriptionBase
	{
		protected override void OnInitialize()
		{
			this.elementsTitle = new Dictionary<int, string>
			{
				{
					0,
					(string)MasterManager.MessageTexts.Find("ARMOR_HPADD").Text
				}
			};
			// These three titles prefix the extra mod effect lines written by
			// SetModEfficientsText.
			this.cureOfTimeTitle = (string)MasterManager.MessageTexts.Find("ARMOR_CURE_OF_TIME").Text;
			this.damageReductionTitle = (string)MasterManager.MessageTexts.Find("ARMOR_DAMAGE_REDUCTION").Text;
			this.quickDodgeTitle = (string)MasterManager.MessageTexts.Find("ARMOR_QUICK_DODGE").Text;
		}

		protected override void SetTitle()
		{
			this._hpAddUnit.SetTitle(this.elementsTitle[0]);
			// Shows or hides the plate holding the extra mod effect lines, according to the
			// inspector flag.
			this._modEfficientPlate.SetActive(this._visibleModEfficients);
		}

		public override void SetItemDescription(ItemEntity item, bool descriptionVisible = true)
		{
			if (item == null)
			{
				this.SetNullItem();
				return;
			}
			this.SetName((string)item.PublicName, item.GetModTotalScore());
			this.SetRarity(item.Rarity);
			this.SetMod(item.Mods, item.Rarity);
			this.SetDogTypeIcon(item.EquipableDogType);
			this.SetHpAdd(item.HpAdd, item.Mods);
			this.SetDescriptionVisible(false);
			this.SetModEfficientsText(item.Mods);
		}

		public override void SetItemDescription(ItemEntity item, ItemEntity preveiousItem, bool descriptionVisible = true)
		{
			if (item == null)
			{
				this.SetNullItem();
				return;
			}
			this.SetName((string)item.PublicName, item.GetModTotalScore());
			this.SetRarity(item.Rarity);
			this.SetMod(item.Mods, item.Rarity);
			this.SetDogTypeIcon(item.EquipableDogType);
			this.SetDescriptionVisible(false);
			this.SetModEfficientsText(item.Mods);
			// With nothing equipped before, the diff is marked UP by the new item's base HpAdd
			// alone, without its mod bonus.
			if (preveiousItem == null)
			{
				this.SetHpAdd(item.HpAdd, item.Mods, new EquipItemDescriptionBase.DiffParam(ItemDescriptionUnit.StatusDiff.UP, item.HpAdd));
				return;
			}
			// Both totals include the rounded ADD_MAX_HP bonus: a base of 100 with bonus 9.6 gives
			// 110, an old base of 120 without mods gives 120, and CompareDiff receives (110, 120).
			int newHp = item.HpAdd + Mathf.RoundToInt(this.ModEffecientSum(MmMod.ProcessType.ADD_MAX_HP, item.Mods));
			int oldHp = preveiousItem.HpAdd + Mathf.RoundToInt(this.ModEffecientSum(MmMod.ProcessType.ADD_MAX_HP, preveiousItem.Mods));
			this.SetHpAdd(item.HpAdd, item.Mods, this.CompareDiff(newHp, oldHp, false));
		}

		/// <summary>
		/// Shows the no-equipment state: the localized no-equip name, rarity -1, no mods,
		/// DogType.NONE and the hyphen string in place of the HP value.
		/// </summary>
		private void SetNullItem()
		{
			this.SetName(UiUtils.GetTextMessageMaster("COMMON_NO_EQUIP"), 0);
			this.SetRarity(-1);
			this.SetMod(null, 0);
			this.SetDogTypeIcon(DogType.NONE);
			this.SetHpAdd(this.hyphen);
			this.SetDescriptionVisible(false);
			this.SetModEfficientsText(null);
		}

		public override void SetItemDescription(MmItem.Param param, bool descriptionVisible = true)
		{
			if (param == null)
			{
				this.SetNullItem();
				return;
			}
			this.SetName((string)param.PublicName, 0);
			this.SetRarity(param.FixedRarity);
			this.SetMod(null, 0);
			this.SetDogTypeIcon(param.EquipableDogType);
			// Master parameters carry no mods, so only the initial HP value is shown.
			this.SetHpAdd(param.HpAddInit, null);
			this.SetDescriptionVisible(false);
			this.SetModEfficientsText(null);
		}

		public void SetHpAdd(string hpAdd)
		{
			this._hpAddUnit.SetValues(hpAdd);
		}

		/// <summary>
		/// Builds the HP text as the total, then the bonus. A base of 120 with a mod sum of 14.6
		/// rounds to 15 and shows "135", then fontSizeTag, then "(+15)". A null list, or a sum that
		/// rounds to 0, shows the total alone.
		/// </summary>
		public void SetHpAdd(int hpAdd, List<ModEntity> mods = null)
		{
			float modBonus = 0f;
			if (mods != null)
			{
				modBonus = this.ModEffecientSum(MmMod.ProcessType.ADD_MAX_HP, mods);
			}
			this.stringBuilder.Clear();
			this.stringBuilder.Append(hpAdd);
			modBonus = Mathf.RoundToInt(modBonus);
			this.stringBuilder.Clear();
			this.stringBuilder.Append(hpAdd + (int)modBonus);
			if (modBonus != 0f)
			{
				this.stringBuilder.Append(this.fontSizeTag);
				this.stringBuilder.Append("(");
				this.stringBuilder.Append("+");
				this.stringBuilder.Append(modBonus);
				this.stringBuilder.Append(")");
			}
			this.SetHpAdd(this.stringBuilder.ToString());
		}

		public void SetHpAdd(int hpAdd, List<ModEntity> mods, EquipItemDescriptionBase.DiffParam diffParam)
		{
			float modBonus = 0f;
			if (mods != null)
			{
				modBonus = this.ModEffecientSum(MmMod.ProcessType.ADD_MAX_HP, mods);
			}
			modBonus = Mathf.RoundToInt(modBonus);
			this.stringBuilder.Clear();
			this.stringBuilder.Append(hpAdd + (int)modBonus);
			if (modBonus != 0f)
			{
				this.stringBuilder.Append(this.fontSizeTag);
				this.stringBuilder.Append("(");
				this.stringBuilder.Append("+");
				this.stringBuilder.Append(modBonus);
				this.stringBuilder.Append(")");
			}
			this._hpAddUnit.SetValues(this.stringBuilder.ToString(), diffParam);
		}

		/// <summary>
		/// Packs the nonzero mod effects into consecutive text slots in a fixed order: cure of
		/// time, damage reduction, quick dodge, the last two with a percent sign. With only damage
		/// reduction 5 and quick dodge 3, slot 0 gets the reduction line and slot 1 the dodge line.
		/// The array needs at least as many entries as there are nonzero effects, up to three.
		/// </summary>
		private void SetModEfficientsText(List<ModEntity> modList)
		{
			int slot = 0;
			float cureOfTime = this.ModEffecientSum(MmMod.ProcessType.CURE_OF_TIME, modList);
			if (cureOfTime != 0f)
			{
				this.stringBuilder.Clear();
				this.stringBuilder.Append(this.cureOfTimeTitle);
				this.stringBuilder.Append(" ");
				this.stringBuilder.Append(cureOfTime);
				this._modEfficientsText[slot].text = this.stringBuilder.ToString();
				slot++;
			}
			float damageReduction = this.ModEffecientSum(MmMod.ProcessType.DAMAGE_REDUCTION_RATIO, modList);
			if (damageReduction != 0f)
			{
				this.stringBuilder.Clear();
				this.stringBuilder.Append(this.damageReductionTitle);
				this.stringBuilder.Append(" ");
				this.stringBuilder.Append(damageReduction);
				this.stringBuilder.Append("%");
				this._modEfficientsText[slot].text = this.stringBuilder.ToString();
				slot++;
			}
			float quickDodge = this.ModEffecientSum(MmMod.ProcessType.QUICK_DODGE, modList);
			if (quickDodge != 0f)
			{
				this.stringBuilder.Clear();
				this.stringBuilder.Append(this.quickDodgeTitle);
				this.stringBuilder.Append(" ");
				this.stringBuilder.Append(quickDodge);
				this.stringBuilder.Append("%");
				this._modEfficientsText[slot].text = this.stringBuilder.ToString();
				slot++;
			}
			// Clears leftover lines from a previously shown item; slots that are already empty are
			// left untouched.
			for (int i = slot; i < this._modEfficientsText.Length; i++)
			{
				if (this._modEfficientsText[i].text != string.Empty)
				{
					this._modEfficientsText[i].text = string.Empty;
				}
			}
		}

		[SerializeField]
		private ItemDescriptionUnit _hpAddUnit;

		[SerializeField]
		private MenuText[] _modEfficientsText;

		[SerializeField]
		[Header("MOD追加効果を表示するか")]
		private bool _visibleModEfficients = true;

		private StringBuilder stringBuilder = new StringBuilder();

		private string cureOfTimeTitle;

		private string damageReductionTitle;

		private string quickDodgeTitle;

		private enum ArmorElements
		{
			HP_ADD
		}
	}
}
