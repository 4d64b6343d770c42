/*
 * Shows the shop's top-level action list and opens the chosen submenu as an overlay.
 * MakeShopMenuList builds rows for buy, sell and exchange, plus a buy-to-storage row only when the
 * SF_CAMP_EVENT_STORAGE flag is at least 1, and tags each row with a ShopRoot value. Most
 * lifecycle methods finish by calling MenuSequenceNext; MenuIn and MenuOut do so only after their
 * animation ends. The decide/back button guide is set in MenuStart, set again in ResumeMenuOverRay
 * and closed in MenuFinish.
 */
using Dogs.Core;
using Dogs.DLC;
using Dogs.Item;
using Dogs.Master;
using Garvaren.Core;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
	//ショップ
	public class ShopMenuRoot : MenuSequenceBase
	{
		/// <summary>
		/// A list row that records which ShopRoot action it stands for, so rows sharing one decide
		/// callback can be told apart.
		/// </summary>
		private class ShopMenuRootParameter : MenuListModuleParameterBase
		{
			public ShopRoot shopRootCategory;
		}
		/// <summary>ショップメニューの種類</summary>
		public enum ShopRoot
		{
			/// <summary>購入メニュー</summary>
			BUY,
			/// <summary>売却メニュー</summary>
			SELL,
			/// <summary>キャンプ預かり箱に購入）</summary>
			BUY_TO_STORAGE,
			/// <summary>交換所</summary>
			EXCHANGE,
		}
		/// <summary>
		/// Rebuilt by MakeShopMenuList; the decide callbacks use their id argument as an index into
		/// this list.
		/// </summary>
		private List<ShopMenuRootParameter> _shopMenuModuleList = new List<ShopMenuRootParameter>(3);

		/// <summary>店内行動メニューリスト</summary>
		[SerializeField]
		[Header("店内行動メニュー")]
		private MenuListModule _shopMenuList;
		
		/// <summary>メニュー呼び出しインスタンス</summary>
		[SerializeField]
		private MenuListPosition _menuListPosition;
		
		/// <summary>メニューアニメーター</summary>
		[SerializeField]
		private Animator _menuInOutAnimator;

		/// <summary>変数初期化</summary>
		private void Initialize()
		{
			//店舗メニュー初期化
			this._shopMenuList.gameObject.SetActive(false);
		}

		/// <summary>店内行動メニュー作成</summary>
		private void MakeShopMenuList()
		{
			this._shopMenuModuleList = new List<ShopMenuRootParameter>(3);

			//購入
			var shopMenuParameter = new ShopMenuRootParameter();
			shopMenuParameter.SetName(MasterManager.MessageTexts.Find("SHOP_MENU_BUY").Text);
			shopMenuParameter.decideCallback = this.OpenBuyMenu;
			shopMenuParameter.cancelCallback = this.CloseCallBack;
			shopMenuParameter.shopRootCategory = ShopRoot.BUY;

			// The buy row gets the new marker, using QuestMenuListFactor's key, when UiUtils
			// reports new shop items.
			if (UiUtils.NewShopItemExist())
			{
				shopMenuParameter.extensionText.Add(QuestMenuListFactor._newKey);
			}

			this._shopMenuModuleList.Add(shopMenuParameter);

			//売却
			ShopMenuRootParameter shopMenuParameter2 = new ShopMenuRootParameter();
			shopMenuParameter2.SetName(MasterManager.MessageTexts.Find("SHOP_MENU_SELL").Text);
			shopMenuParameter2.decideCallback = this.OpenSellMenu;
			shopMenuParameter2.cancelCallback = this.CloseCallBack;
			shopMenuParameter2.shopRootCategory = ShopRoot.SELL;
			this._shopMenuModuleList.Add(shopMenuParameter2);

			//キャンプ預かり箱へ購入
			if (FlagManager.GetIntegerFlag("SF_CAMP_EVENT_STORAGE") >= 1)
			{
				ShopMenuRootParameter shopMenuParameter3 = new ShopMenuRootParameter();
				shopMenuParameter3.SetName(MasterManager.MessageTexts.Find("SHOP_MENU_BUY_TO_STORAGE").Text);
				// Shares OpenBuyMenu with the plain buy row; the category tells the two apart.
				shopMenuParameter3.decideCallback = this.OpenBuyMenu;
				shopMenuParameter3.cancelCallback = this.CloseCallBack;
				shopMenuParameter3.shopRootCategory = ShopRoot.BUY_TO_STORAGE;
				this._shopMenuModuleList.Add(shopMenuParameter3);
			}

			// アイテム交換
			var exchangeMenuParam = new ShopMenuRootParameter();
			exchangeMenuParam.SetName(UiUtils.GetTextMessageMaster("SHOP_MENU_EXCHANGE"));
			exchangeMenuParam.decideCallback = this.OpenExchangeMenu;
			exchangeMenuParam.cancelCallback = this.CloseCallBack;
			exchangeMenuParam.shopRootCategory = ShopRoot.EXCHANGE;
			this._shopMenuModuleList.Add(exchangeMenuParam);

			var castParameters = new List<MenuListModuleParameterBase>();
			castParameters.AddRange(this._shopMenuModuleList);
			this._shopMenuList.Initialize(castParameters, 4, false);
			this._shopMenuList.gameObject.SetActive(true);
		}

		/// <summary>購入メニュー起動</summary>
		private void OpenBuyMenu(int id)
		{
			var isBuyToStorage = false;
			// BUY_TO_STORAGE passes true as the extra argument to the SHOP_BUY menu, and plain BUY
			// passes false.
			if (this._shopMenuModuleList[id].shopRootCategory == ShopRoot.BUY_TO_STORAGE)
			{
				isBuyToStorage = true;
			}

			MenuManager.Instance.MenuOpen(MenuManager.MenuID.SHOP_BUY, MenuManager.MenuOpenType.OVERRAY, isBuyToStorage);
		}

		/// <summary>売却メニュー起動</summary>
		private void OpenSellMenu(int id)
		{
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.SHOP_SELL, MenuManager.MenuOpenType.OVERRAY);

		}

		/// <summary>交換所メニュー起動</summary>
		private void OpenExchangeMenu(int id)
		{
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.SHOP_EXCHANGE, MenuManager.MenuOpenType.OVERRAY);
		}

		/// <summary>メニューを初期化する</summary>
		public override void MenuInitualize()
		{
			this.Initialize();

			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>メニューのメイン画面が移動してくるまでの待ち時間</summary>
		public override void MenuStartWait()
		{
		}
		
		/// <summary>メニューが開始される際の処理を行う</summary>
		public override void MenuStart()
		{
			this.MakeShopMenuList();

			this._menuListPosition.ShowPosition1();

			MenuManager.Instance.OpenButtonGuide();
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.UpdateButtonGuide();

			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>メニューのメイン画面が入ってくる場合の処理を行う</summary>
		public override void MenuIn()
		{
			// The sequence advances only when WaitAnimation calls back, so the menu stays in this
			// phase while the animation plays.
			this._menuInOutAnimator.SetTrigger("MenuIn");
			this.StartCoroutine(WaitAnimation(_menuInOutAnimator, ()=>
			{
				MenuManager.Instance.MenuSequenceNext(this);
			}));
		}

		/// <summary>メニュー動作中の処理を行う</summary>
		public override void MenuUpdate()
		{
			this._shopMenuList.ModuleUpdate();
		}

		/// <summary>メニューが終了の処理を行う</summary>
		public override void MenuEnd()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>メニューのメイン画面が退場する場合の処理を行う</summary>
		public override void MenuOut()
		{
			this._menuInOutAnimator.SetTrigger("MenuOut");
			this.StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
			{
				MenuManager.Instance.MenuSequenceNext(this);
			}));
		}

		/// <summary>メニューの後処理を行う</summary>
		public override void MenuFinish()
		{
			// Closes the button guide opened in MenuStart.
			MenuManager.Instance.CloseButtonGuide();
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>インスタンスを破棄する処理を行う</summary>
		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
		/// <summary>親メニューに戻ってきた時に呼び出される</summary>
		public override void ResumeMenuOverRay()
		{
			// Restores the decide/back guide after an overlay returns. The exchange menu's focus
			// handler, for one, sets its own guide.
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.UpdateButtonGuide();
		}
		/// <summary>戻るボタンが押された</summary>
		private void CloseCallBack(int id)
		{
			// The back button on any row closes the whole shop menu.
			this.MenuClose();
		}
	}
}
