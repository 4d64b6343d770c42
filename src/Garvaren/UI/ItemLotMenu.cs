/*
 * Menu over master data that lists item lotteries or item suppliers by id, with the function 3
 * button switching between the two lists. Deciding a lottery row creates one item, sends it to the
 * inventory and shows its description; function 2 opens that lottery's description menu. Deciding
 * a supplier row asks for a roll count, rolls that supplier that many times, and shows a tally of
 * money and item names in a dialog. The list reappears once that dialog is confirmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;
using Garvaren.Core;
using Rewired;
using UnityEngine;

namespace Garvaren.UI
{
	public class ItemLotMenu : MenuSequenceBase
	{
		/// <summary>
		/// Rebuilds the list from MasterManager.ItemLotteries, so a row index is an index into
		/// _lotList. An empty table yields one placeholder row that can only cancel or switch
		/// lists.
		/// </summary>
		private void MakeListLotItem()
		{
			this._listType = ItemLotMenu.ListType.LOT;
			this._lotList = MasterManager.ItemLotteries.List;
			List<MenuListModuleParameterBase> rows = new List<MenuListModuleParameterBase>();
			if (this._lotList.Count <= 0)
			{
				MenuListModuleParameterBase menuListModuleParameterBase = new MenuListModuleParameterBase();
				menuListModuleParameterBase.SetName("何もない");
				menuListModuleParameterBase.decideCallback = null;
				menuListModuleParameterBase.cancelCallback = new MenuListModuleParameterBase.Callback(this.CancelCallBack);
				menuListModuleParameterBase.focusCallback = null;
				menuListModuleParameterBase.function1CallBack = null;
				menuListModuleParameterBase.function2CallBack = null;
				menuListModuleParameterBase.function3CallBack = new MenuListModuleParameterBase.Callback(this.Function3Callback);
				rows.Add(menuListModuleParameterBase);
			}
			else
			{
				for (int i = 0; i < this._lotList.Count; i++)
				{
					MenuListModuleParameterBase menuListModuleParameterBase2 = new MenuListModuleParameterBase();
					menuListModuleParameterBase2.SetName(this._lotList[i].Id);
					menuListModuleParameterBase2.cancelCallback = new MenuListModuleParameterBase.Callback(this.CancelCallBack);
					menuListModuleParameterBase2.decideCallback = new MenuListModuleParameterBase.Callback(this.DecideCallback);
					menuListModuleParameterBase2.focusCallback = null;
					menuListModuleParameterBase2.function1CallBack = null;
					menuListModuleParameterBase2.function2CallBack = new MenuListModuleParameterBase.Callback(this.ShowLotteryDesctiption);
					menuListModuleParameterBase2.function3CallBack = new MenuListModuleParameterBase.Callback(this.Function3Callback);
					rows.Add(menuListModuleParameterBase2);
				}
			}
			this._menuListModule.Initialize(rows, 7, true);
		}

		/// <summary>
		/// Rebuilds the list from MasterManager.ItemSuppliers; row indices map into _dropList, and
		/// deciding a row leads to DecideCallbackDrop.
		/// </summary>
		private void MakeListDropItem()
		{
			this._listType = ItemLotMenu.ListType.DROP;
			this._dropList = MasterManager.ItemSuppliers.List;
			List<MenuListModuleParameterBase> rows = new List<MenuListModuleParameterBase>();
			if (this._dropList.Count <= 0)
			{
				MenuListModuleParameterBase menuListModuleParameterBase = new MenuListModuleParameterBase();
				menuListModuleParameterBase.SetName("何もない");
				menuListModuleParameterBase.decideCallback = null;
				menuListModuleParameterBase.cancelCallback = new MenuListModuleParameterBase.Callback(this.CancelCallBack);
				menuListModuleParameterBase.focusCallback = null;
				menuListModuleParameterBase.function1CallBack = null;
				menuListModuleParameterBase.function2CallBack = null;
				// Unlike the lottery placeholder, this row has no function 3 callback, so an empty
				// supplier list cannot switch back.
				menuListModuleParameterBase.function3CallBack = null;
				rows.Add(menuListModuleParameterBase);
			}
			else
			{
				for (int i = 0; i < this._dropList.Count; i++)
				{
					MenuListModuleParameterBase menuListModuleParameterBase2 = new MenuListModuleParameterBase();
					menuListModuleParameterBase2.SetName(this._dropList[i].Id);
					menuListModuleParameterBase2.cancelCallback = new MenuListModuleParameterBase.Callback(this.CancelCallBack);
					menuListModuleParameterBase2.decideCallback = new MenuListModuleParameterBase.Callback(this.DecideCallbackDrop);
					menuListModuleParameterBase2.focusCallback = null;
					menuListModuleParameterBase2.function1CallBack = null;
					menuListModuleParameterBase2.function2CallBack = null;
					menuListModuleParameterBase2.function3CallBack = new MenuListModuleParameterBase.Callback(this.Function3Callback);
					rows.Add(menuListModuleParameterBase2);
				}
			}
			this._menuListModule.Initialize(rows, 7, true);
		}

		/// <summary>
		/// id is a row index into _lotList. With a full inventory, only an OK dialog opens and no
		/// item is created.
		/// </summary>
		public void MakeItem(int id)
		{
			if (Singleton<InventoryManager>.Instance.IsInventoryMax())
			{
				Singleton<MenuManager>.Instance.DialogOpenOK("所持アイテムがいっぱいです", null, "CURSOR_DECIDE");
				return;
			}
			string id2 = this._lotList[id].Id;
			ItemEntity itemEntity = ItemLotUtils.CreateLotItem(id2);
			// The item goes into the inventory before it is shown. _isShowingDescription makes the
			// next decide or cancel hide the panel instead of acting on the list.
			Singleton<InventoryManager>.Instance.SendToInventoryAutoDivide(itemEntity);
			ItemLotUtils.GetLotteryData(id2);
			this._isShowingDescription = true;
			this._itemDescriptionRoot.SetActive(true);
			this._itemDescription.SetItemDescription(itemEntity, true);
		}

		/// <summary>
		/// Runs the selected supplier rolls times and tallies items by display name; rolls comes from
		/// the value dialog, 0 to 9999, and 0 reports zero rolls and zero money.
		/// </summary>
		public void DropTest(int rolls)
		{
			// _selectSupplierId was stored by DecideCallbackDrop before the count dialog opened.
			string id = this._dropList[this._selectSupplierId].Id;
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			int totalMoney = 0;
			int money;
			for (int i = 0; i < rolls; i++)
			{
				string[] lotIds;
				// Each roll adds its money and returns any lot ids it produced; each id becomes a
				// fresh item only so its display name can be read.
				ItemSupplier.Supply(id, out money, out lotIds, false, 1f);
				totalMoney += money;
				foreach (string id2 in lotIds)
				{
					string key = (string)ItemLotUtils.CreateLotItem(id2).PublicName;
					// Counts by display name, so different lot ids whose items share a name land
					// in one entry. For example, rolls yielding names A, A and then A, B report A
					// 3 and B 1.
					if (dictionary.ContainsKey(key))
					{
						Dictionary<string, int> dictionary2 = dictionary;
						string key2 = key;
						int tally = dictionary2[key2];
						dictionary2[key2] = tally + 1;
					}
					else
					{
						dictionary.Add(key, 1);
					}
				}
			}
			// The report lists the roll count, the money total, and then one line per item name
			// with its count.
			string report = "抽選回数：" + rolls + "回\n";
			report = report + "累計獲得金額：" + totalMoney + "\n";
			foreach (string name in dictionary.Keys)
			{
				report = string.Concat(new object[]
				{
					report,
					name,
					"：",
					dictionary[name],
					"個\n"
				});
			}
			base.StartCoroutine(this.DropResult(report));
		}

		/// <summary>
		/// Waits until no dialog is open, such as the count dialog, then shows the report.
		/// Confirming it calls ShowList to bring back the list that DecideCallbackDrop hid.
		/// </summary>
		private IEnumerator DropResult(string text)
		{
			while (Singleton<MenuManager>.Instance.IsDialogOpen())
			{
				yield return null;
			}
			Singleton<MenuManager>.Instance.DialogOpenOK(text, new MenuDialog.Callback(this.ShowList), "CURSOR_DECIDE");
			yield break;
		}

		private void ShowList()
		{
			this._menuListModule.gameObject.SetActive(true);
		}

		private void HideList()
		{
			this._menuListModule.gameObject.SetActive(false);
		}

		/// <summary>
		/// Opens the lottery description menu as an overlay for the row's lottery data; it is bound
		/// to function 2 on lottery rows only.
		/// </summary>
		public void ShowLotteryDesctiption(int id)
		{
			LotteryData lotteryData = ItemLotUtils.GetLotteryData(this._lotList[id].Id);
			Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.LOTTERY_DESCRIPTION, MenuManager.MenuOpenType.OVERRAY, lotteryData, null);
		}

		private void FocusCallback(int id)
		{
		}

		/// <summary>
		/// While an item description is shown, decide closes it instead of making another item.
		/// </summary>
		private void DecideCallback(int id)
		{
			if (this._isShowingDescription)
			{
				this._isShowingDescription = false;
				this._itemDescriptionRoot.SetActive(false);
				return;
			}
			this.MakeItem(id);
		}

		private void DecideCallbackDrop(int id)
		{
			this._selectSupplierId = id;
			this.HideList();
			// The count range is 0 to 9999 with 0 preselected. DropTest's report dialog brings the
			// hidden list back through ShowList.
			Singleton<MenuManager>.Instance.DialogOpenValue("テスト回数の選択", new MenuDialogValue.Callback(this.DropTest), 0, 9999, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
		}

		private void CancelCallBack(int id)
		{
			if (this._isShowingDescription)
			{
				this._isShowingDescription = false;
				this._itemDescriptionRoot.SetActive(false);
				return;
			}
			base.MenuClose();
		}

		private void Function1Callback(int id)
		{
		}

		private void Function2Callback(int id)
		{
		}

		/// <summary>
		/// Toggles between the lottery and supplier lists, rebuilding the target list from master
		/// data each time.
		/// </summary>
		private void Function3Callback(int id)
		{
			if (this._listType == ItemLotMenu.ListType.LOT)
			{
				this.MakeListDropItem();
				return;
			}
			if (this._listType != ItemLotMenu.ListType.DROP)
			{
				return;
			}
			this.MakeListLotItem();
		}

		private void CancelDialog()
		{
		}

		public override void MenuInitualize()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuStartWait()
		{
		}

		/// <summary>
		/// Every opening starts on the lottery list with the description panel hidden.
		/// </summary>
		public override void MenuStart()
		{
			this.MakeListLotItem();
			this._itemDescriptionRoot.SetActive(false);
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuIn()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuUpdate()
		{
			// The list module handles input each frame, and its callbacks drive everything else in
			// this menu.
			this._menuListModule.ModuleUpdate();
		}

		public override void MenuEnd()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuOut()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuFinish()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuDestroy()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		[SerializeField]
		[Header("リストモジュール")]
		private MenuListModule _menuListModule;

		[SerializeField]
		[Header("アイテム情報表示位置")]
		private GameObject _itemDescriptionRoot;

		[SerializeField]
		[Header("アイテム詳細")]
		private DogsItemDescription _itemDescription;

		private bool _isShowingDescription;

		private IReadOnlyList<MmItemLottery.Param> _lotList;

		private IReadOnlyList<MmItemSupplier.Param> _dropList;

		private ItemLotMenu.ListType _listType;

		private int _selectSupplierId;

		private enum ListType
		{
			LOT,
			DROP
		}
	}
}
