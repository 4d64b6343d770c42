/*
 * Builds three pieces of the in-game menus: a paged list of items for choosing equipment, a panel
 * showing what a recipe costs against what the player holds, and the lifecycle that hosts and
 * closes menus. ChangeEquipmentCategory gets its item list from SetItemEntity, which sets the page
 * count, then RefreshElements fills the slots for the current page. MaterialsPanel.Initialize
 * writes cost, material and scrap rows and colours each one from GameManager totals. MenuRoot.Open
 * creates the root, blurs the screen, builds the first MenuBase through a factory, waits for that
 * menu to be destroyed, then animates out and destroys itself. MenuBase moves its state from INIT
 * to OPERATION to CLOSE, and MenuRoot's close key is blocked while any child menu cannot close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static Pritavex.Character.HumanEntity;
using static Pritavex.Character.VehicleEntity;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.UI.Hud;
using Pritavex.UI.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Pritavex.UI
{
	/// <summary>
	/// Lists items across pages of MAX_ELEMENTS_COUNT slots, with optional icon, count and equipped
	/// marker per slot; every slot is cast to MainMenuItemElement.
	/// </summary>
	public class ChangeEquipmentCategory : MenuCategoryBase
	{
		private List<ItemEntityBase> _itemEntities;

		private bool _isFocusElement;

		private bool _isIconView;

		private bool _isCountView;

		private bool _isEquipmentView;

		/// <summary>
		/// Paging is only allowed when the page count is not exactly one and a slot currently has
		/// focus.
		/// </summary>
		public override bool AbleToChangePage => _pageCount != 1 && _isFocusElement;

		/// <summary>
		/// Stores the list and recomputes _pageCount, so it must run before RefreshElements; with a
		/// page size of 8, 17 items give 1 + 16/8 = 3 pages, and an empty list gives 1 page.
		/// </summary>
		public void SetItemEntity(List<ItemEntityBase> itemEntities)
		{
			_itemEntities = itemEntities;
			// A positive fixed page count replaces the computed one, whatever the list length.
			if (_pageCountFixed > 0)
			{
				_pageCount = _pageCountFixed;
			}
			else
			{
				_pageCount = ((_itemEntities.Count != 0) ? (1 + Mathf.FloorToInt((_itemEntities.Count - 1) / MAX_ELEMENTS_COUNT)) : 1);
			}
		}

		public void SetIsFocusElement(bool isFocusElement)
		{
			_isFocusElement = isFocusElement;
		}

		public void SetIsIconView(bool isIconView)
		{
			_isIconView = isIconView;
		}

		public void SetIsCountView(bool isCountView)
		{
			_isCountView = isCountView;
		}

		public void SetIsEquipmentView(bool isEquipmentView)
		{
			_isEquipmentView = isEquipmentView;
		}

		/// <summary>
		/// Clears every slot, works out how many slots the current page fills, fills those and
		/// hides the rest, then returns the base class's SelectableElementsCount.
		/// </summary>
		public override int RefreshElements()
		{
			int lastPage = _pageCount - 1;
			// Reset pass: slots keep no entity or index from a previously shown page.
			for (int i = 0; i < _elements.Count; i++)
			{
				_elements[i].HideAll();
				_elements[i].Index = i;
				((MainMenuItemElement)(object)_elements[i]).SetItemEntity(null);
			}
			int filledCount;
			// The last page holds the remainder; with page size 8, 17 items leave 17 % 8 = 1 slot,
			// while 16 items give 0, which is then corrected to a full page of 8. An empty list
			// leaves 0 slots filled.
			if (_currentPage == lastPage)
			{
				filledCount = _itemEntities.Count % MAX_ELEMENTS_COUNT;
				if (filledCount == 0 && _itemEntities.Count != 0)
				{
					filledCount = MAX_ELEMENTS_COUNT;
				}
			}
			else
			{
				filledCount = MAX_ELEMENTS_COUNT;
			}
			// Indexes _elements up to MAX_ELEMENTS_COUNT, so the element list must hold at least
			// that many slots.
			for (int j = 0; j < MAX_ELEMENTS_COUNT; j++)
			{
				if (j < filledCount)
				{
					// Position in the flat list is page times page size plus slot, e.g. page 2,
					// slot 0 with size 8 reads item 16.
					ItemEntityBase itemEntityBase = _itemEntities[_currentPage * MAX_ELEMENTS_COUNT + j];
					_elements[j].SetName(itemEntityBase.MasterData.PublicName);
					if (_isIconView && itemEntityBase != null)
					{
						((MainMenuItemElement)(object)_elements[j]).ShowIcon();
						((MainMenuItemElement)(object)_elements[j]).SetIcon(itemEntityBase.MasterData.IconFocusName, itemEntityBase.MasterData.IconDefocusName);
					}
					else
					{
						((MainMenuItemElement)(object)_elements[j]).HideIcon();
					}
					// The count comes from GameManager by ItemId and is formatted by the entity
					// itself.
					if (_isCountView && itemEntityBase != null)
					{
						float itemCount = Singleton<GameManager>.Instance.GetItemCount(itemEntityBase.ItemId);
						string countString = itemEntityBase.GetCountString(itemCount);
						((MainMenuItemElement)(object)_elements[j]).ShowCount(countString);
					}
					else
					{
						((MainMenuItemElement)(object)_elements[j]).HideCount();
					}
					// The equipped marker is on when the item has an owner; human gear is read
					// through IHumanOwnership and vehicle parts through IVehicleOwnership.
					if (_isEquipmentView && itemEntityBase != null)
					{
						if (itemEntityBase is ItemHumanWeaponEntity)
						{
							if (((IHumanOwnership)itemEntityBase).GetOwner() == null)
							{
								((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: false);
							}
							else
							{
								((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: true);
							}
						}
						else if (itemEntityBase is ItemHumanProtectorEntity)
						{
							if (((IHumanOwnership)itemEntityBase).GetOwner() == null)
							{
								((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: false);
							}
							else
							{
								((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: true);
							}
						}
						else if (itemEntityBase is ItemVehicleWeaponEntity)
						{
							if (((IVehicleOwnership)itemEntityBase).GetOwner() == null)
							{
								((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: false);
							}
							else
							{
								((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: true);
							}
						}
						else if (itemEntityBase is ItemVehicleEngineEntity)
						{
							if (((IVehicleOwnership)itemEntityBase).GetOwner() == null)
							{
								((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: false);
							}
							else
							{
								((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: true);
							}
						}
						else if (itemEntityBase is ItemVehicleTraitChipEntity)
						{
							if (((IVehicleOwnership)itemEntityBase).GetOwner() == null)
							{
								((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: false);
							}
							else
							{
								((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: true);
							}
						}
					}
					else
					{
						((MainMenuItemElement)(object)_elements[j]).SetEquip(equip: false);
					}
					((MainMenuItemElement)(object)_elements[j]).SetItemEntity(itemEntityBase);
				}
				else
				{
					// Slots past the filled count stay hidden.
					_elements[j].HideAll();
				}
			}
			return SelectableElementsCount;
		}
	}
	/// <summary>
	/// Shows the money, material and scrap a recipe needs and marks in red any amount the player
	/// cannot cover.
	/// </summary>
	public class MaterialsPanel : MonoBehaviour
	{
		[SerializeField]
		[Header("費用")]
		private TextMeshProUGUI _textCost;

		[SerializeField]
		[Header("素材A")]
		private TextMeshProUGUI _textMaterialA;

		[SerializeField]
		[Header("素材A_必要数")]
		private TextMeshProUGUI _textMaterialA_Possesion;

		[SerializeField]
		[Header("素材B")]
		private TextMeshProUGUI _textMaterialB;

		[SerializeField]
		[Header("素材B_必要数")]
		private TextMeshProUGUI _textMaterialB_Possesion;

		[SerializeField]
		[Header("鉄くず")]
		private TextMeshProUGUI _textScrapTag;

		[SerializeField]
		[Header("ハイテクスクラップ")]
		private TextMeshProUGUI _textHighTecScrapTag;

		[SerializeField]
		[Header("鉄くず数")]
		private TextMeshProUGUI _textScrap;

		[SerializeField]
		[Header("ハイテクスクラップ数")]
		private TextMeshProUGUI _textHighTecScrap;

		[SerializeField]
		[Header("項目名")]
		private TextMeshProUGUI[] _textTag;

		[SerializeField]
		[Header("項目ゲームオブジェクト")]
		private GameObject[] _tagObject;

		/// <summary>
		/// A null entity switches to showing only commandCost; otherwise every row is first shown,
		/// then filled and coloured, and finally rows with no material or a near-zero amount are
		/// hidden again.
		/// </summary>
		public void Initialize(ItemVehicleBase entity, MmWeaponRecipe.Param recipeParam, int commandCost = -1)
		{
			if (entity == null)
			{
				SetCostOnly(commandCost);
				return;
			}
			_textMaterialA.transform.parent.gameObject.SetActive(true);
			_textMaterialB.transform.parent.gameObject.SetActive(true);
			_textScrap.transform.parent.gameObject.SetActive(true);
			_textHighTecScrap.transform.parent.gameObject.SetActive(true);
			// _textTag[1] labels the cost and _textTag[2] and [3] label materials A and B, so that
			// array needs at least four entries and _tagObject at least three.
			bool hasMaterialA = SetMaterialText(_textTag[2], _textMaterialA, _textMaterialA_Possesion, recipeParam.MaterialA, recipeParam.NumA);
			bool hasMaterialB = SetMaterialText(_textTag[3], _textMaterialB, _textMaterialB_Possesion, recipeParam.MaterialB, recipeParam.NumB);
			_tagObject[1].SetActive(hasMaterialA);
			_tagObject[2].SetActive(hasMaterialB);
			// Scrap amounts use two decimals, e.g. 1.5 shows as "1.50".
			_textScrap.text = $"{recipeParam.IronScrap:0.00}";
			_textHighTecScrap.text = $"{recipeParam.HighTechScrap:0.00}";
			_textCost.text = recipeParam.Money.ToString();
			// Gold is compared with Money, so with 100 gold and a cost of 150 both the label and
			// the value turn red.
			ChangeTextColor(Singleton<GameManager>.Instance.Gold, recipeParam.Money, _textTag[1]);
			ChangeTextColor(Singleton<GameManager>.Instance.Gold, recipeParam.Money, _textCost);
			ChangeTextColor(Singleton<GameManager>.Instance.GetAllIronScrapWeight(), recipeParam.IronScrap, _textScrapTag);
			ChangeTextColor(Singleton<GameManager>.Instance.GetAllHighTechScrapWeight(), recipeParam.HighTechScrap, _textHighTecScrapTag);
			ChangeTextColor(Singleton<GameManager>.Instance.GetAllIronScrapWeight(), recipeParam.IronScrap, _textScrap);
			ChangeTextColor(Singleton<GameManager>.Instance.GetAllHighTechScrapWeight(), recipeParam.HighTechScrap, _textHighTecScrap);
			if (recipeParam.MaterialA == "")
			{
				_textMaterialA.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				_textMaterialA.transform.parent.gameObject.SetActive(true);
			}
			if (recipeParam.MaterialB == "")
			{
				_textMaterialB.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				_textMaterialB.transform.parent.gameObject.SetActive(true);
			}
			// Amounts below 0.001 count as none, so a recipe with Money 0 shows no cost row.
			if (recipeParam.Money < 0.001f)
			{
				_textCost.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				_textCost.transform.parent.gameObject.SetActive(true);
			}
			if (recipeParam.IronScrap < 0.001f)
			{
				_textScrap.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				_textScrap.transform.parent.gameObject.SetActive(true);
			}
			if (recipeParam.HighTechScrap < 0.001f)
			{
				_textHighTecScrap.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				_textHighTecScrap.transform.parent.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Returns false and leaves the texts untouched when ItemID is null or empty; otherwise
		/// writes the item name, the held count (the number of inventory entries for that id) and
		/// the needed count. Holding 3 of 5 turns all three texts red.
		/// </summary>
		private bool SetMaterialText(TextMeshProUGUI nameText, TextMeshProUGUI countTextA, TextMeshProUGUI countTextB, string ItemID, int needCount)
		{
			bool result = true;
			if (!string.IsNullOrEmpty(ItemID))
			{
				nameText.text = UiUtils.GetItemName(ItemID);
				IReadOnlyList<ItemEntityBase> inventoryItems = Singleton<GameManager>.Instance.GetInventoryItems(ItemID);
				int heldCount = 0;
				using (IEnumerator<ItemEntityBase> enumerator = inventoryItems.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ItemEntityBase current = enumerator.Current;
						ItemVehicleWeaponEntity itemVehicleWeaponEntity = current as ItemVehicleWeaponEntity;
						ItemVehicleEngineEntity itemVechicleEntity = current as ItemVehicleEngineEntity;
						if (itemVehicleWeaponEntity != null)
						{
							heldCount++;
						}
						else if (itemVechicleEntity != null)
						{
							heldCount++;
						}
						else
						{
							heldCount++;
						}
					}
				}
				countTextA.text = heldCount.ToString();
				countTextB.text = needCount.ToString();
				ChangeTextColor(heldCount, needCount, nameText);
				ChangeTextColor(heldCount, needCount, countTextA);
				ChangeTextColor(heldCount, needCount, countTextB);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Compares what is needed (before) with what is held (after) and puts a colour tag in
		/// front of the text.
		/// </summary>
		private void ChangeTextColor(float after, float before, TextMeshProUGUI text, bool reverseColorFlag = false)
		{
			string normalTag = UiUtils.GetTextColorTag(UiUtils.ColorType.NORMAL);
			string otherTag = UiUtils.GetTextColorTag(UiUtils.ColorType.BLUE);
			string shortfallTag = UiUtils.GetTextColorTag(UiUtils.ColorType.RED);
			// With the flag set, the shortfall case gets the blue tag instead of red.
			if (reverseColorFlag)
			{
				string swap = otherTag;
				otherTag = shortfallTag;
				shortfallTag = swap;
			}
			string input = text.text;
			// Existing tags are stripped first, so calling this again on the same text swaps the
			// colour instead of stacking tags.
			string plainText = Regex.Replace(input, "<[^>]*?>", string.Empty);
			if (before > after)
			{
				text.text = shortfallTag + plainText;
			}
			else
			{
				text.text = normalTag + plainText;
			}
		}

		public void SetVisible(bool setFlag)
		{
			this.gameObject.SetActive(setFlag);
		}

		/// <summary>
		/// Hides the material and scrap rows, shows the cost row and colours it against current
		/// Gold.
		/// </summary>
		private void SetCostOnly(int cost)
		{
			_textMaterialA.transform.parent.gameObject.SetActive(false);
			_textMaterialB.transform.parent.gameObject.SetActive(false);
			_textScrap.transform.parent.gameObject.SetActive(false);
			_textHighTecScrap.transform.parent.gameObject.SetActive(false);
			_textCost.transform.parent.gameObject.SetActive(true);
			_textCost.text = cost.ToString();
			ChangeTextColor(Singleton<GameManager>.Instance.Gold, cost, _textTag[1]);
			ChangeTextColor(Singleton<GameManager>.Instance.Gold, cost, _textCost);
		}

		private void SetDefaultStatus()
		{
			_textScrap.text = "0";
			_textHighTecScrap.text = "0";
			_textCost.text = "0";
			_textMaterialA.text = "0";
			_textMaterialB.text = "0";
			_textMaterialA_Possesion.text = "0";
			_textMaterialB_Possesion.text = "0";
		}
	}
	/// <summary>
	/// Base for menus hosted under MenuRoot; a subclass supplies MenuStart and MenuEnd, which run
	/// around the in and out animations.
	/// </summary>
	public abstract class MenuBase : MonoBehaviour
	{
		/// <summary>
		/// SAFETY and INIT both make CanClose return false; CLOSE is set once the out animation has
		/// finished.
		/// </summary>
		public enum MenuState
		{
			INIT,
			OPERATION,
			SAFETY,
			CLOSE
		}

		[SerializeField]
		protected Animator _menuInOutAnimator;

		[SerializeField]
		protected CanvasGroup _canvasGroup;

		protected MenuState _state;

		protected UnityAction _onHideComplete;

		public CanvasGroup MenuCanvas => _canvasGroup;

		protected Transform _menuRoot;

		public MenuState State => _state;

		public abstract void MenuStart();

		public abstract void MenuEnd();

		protected abstract void OnDestroy();

		/// <summary>
		/// Keeps user input locked during the out animation, runs _onHideComplete, moves the cursor
		/// back, then destroys this object, which ends MenuRoot's wait in Done.
		/// </summary>
		protected virtual IEnumerator HideMenu()
		{
			Singleton<MenuCursor>.Instance.LockUserInput();
			yield return StartCoroutine(MenuOut());
			_onHideComplete?.Invoke();
			Singleton<MenuCursor>.Instance.MoveBack();
			Singleton<MenuCursor>.Instance.UnlockUserInput();
			UnityEngine.Object.Destroy(this.gameObject);
		}

		/// <summary>
		/// Only a menu in OPERATION plays its out animation; in every other state this returns at
		/// once.
		/// </summary>
		public virtual IEnumerator Close()
		{
			switch (_state)
			{
			case MenuState.OPERATION:
				yield return StartCoroutine(MenuOut());
				break;
			case MenuState.INIT:
				break;
			case MenuState.SAFETY:
				break;
			case MenuState.CLOSE:
				break;
			}
		}

		public bool CanClose()
		{
			if (State == MenuState.SAFETY)
			{
				return false;
			}
			if (State == MenuState.INIT)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// MenuStart runs while the state is still INIT; OPERATION is set only after it returns.
		/// </summary>
		protected void MenuIn()
		{
			_menuInOutAnimator?.SetTrigger(MenuDefines.MenuInAnimationName);
			MenuStart();
			_state = MenuState.OPERATION;
		}

		/// <summary>
		/// Waits until the animator brings the canvas alpha to 0, then calls MenuEnd, sets CLOSE
		/// and runs the callback; with no animator it returns at once and changes nothing.
		/// </summary>
		public IEnumerator MenuOut(UnityAction complete = null)
		{
			if ((bool)_menuInOutAnimator)
			{
				_menuInOutAnimator.SetTrigger(MenuDefines.MenuOutAnimationName);
				yield return new WaitWhile(() => _canvasGroup.alpha > 0f);
				MenuEnd();
				_state = MenuState.CLOSE;
				complete?.Invoke();
			}
		}
	}
	/// <summary>
	/// Hosts one menu stack: blurs the screen, hides HUD pieces, pauses system time and closes on a
	/// configurable button.
	/// </summary>
	public class MenuRoot : MonoBehaviour
	{
		/// <summary>
		/// Set by Open and cleared when the root hides or is destroyed.
		/// </summary>
		protected static MenuRoot _instance;

		[SerializeField]
		protected Animator _menuInOutAnimator;

		[SerializeField]
		protected CanvasGroup _canvasGroup;

		[SerializeField]
		protected StaticBluredScreen _bluredScreen;

		[SerializeField]
		protected Transform _parent;

		protected string _closeKey;

		protected MenuBase _currentMenu;

		protected Func<Transform, MenuBase> _defaultMenuInitialize;

		protected MenuBase _menu;

		private string _sound = "MenuIn";

		private bool _blured;

		/// <summary>
		/// Locks input while the root prefab is loaded from Resources and set up; alpha starts at 0
		/// so nothing shows until the in animation raises it.
		/// </summary>
		public static MenuRoot Open(Func<Transform, MenuBase> defaultMenuInitialize, string closeKey = null, string menuInSound = "")
		{
			Singleton<MenuCursor>.Instance.LockUserInput();
			_instance = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Common/MenuRoot")).GetComponent<MenuRoot>();
			_instance._canvasGroup.alpha = 0f;
			_instance._defaultMenuInitialize = defaultMenuInitialize;
			_instance._closeKey = closeKey;
			_instance.SetMenuInSound(menuInSound);
			_instance.Init();
			Singleton<MenuCursor>.Instance.UnlockUserInput();
			return _instance;
		}

		/// <summary>
		/// After the blur capture, the factory builds the first menu under _parent; once that menu
		/// is gone, the root hides itself.
		/// </summary>
		protected virtual void Init()
		{
			Singleton<MenuCursor>.Instance.ResetCurrent();
			StartCoroutine(ShowBlur(delegate
			{
				_menu = _defaultMenuInitialize(_parent);
				MenuIn();
				StartCoroutine(Done(delegate
				{
					StartCoroutine(HideMenu());
				}));
			}));
		}

		/// <summary>
		/// Relies on Unity's null comparison, which treats a destroyed MenuBase as null, so this
		/// ends when the hosted menu destroys itself.
		/// </summary>
		protected IEnumerator Done(UnityAction done)
		{
			yield return new WaitWhile(() => _menu != null);
			done();
		}

		protected void SetMenuInSound(string menuInSound)
		{
			if (!string.IsNullOrEmpty(menuInSound))
			{
				_sound = menuInSound;
			}
		}

		/// <summary>
		/// Each hide, sound stop, control lock and pause here has a matching release in OnDisable;
		/// the two methods must stay paired.
		/// </summary>
		protected void OnEnable()
		{
			Singleton<MiniMapController>.Instance.RequestHide();
			MemberParameter.RequestHide("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\MenuRoot.cs");
			Singleton<EnemyCautionIndicator>.Instance.RequestHide("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\MenuRoot.cs");
			Singleton<QuestMarkerManager>.Instance.RequestHide();
			MapNameController.ForceDisable();
			Singleton<PerspectiveCanvas>.Instance.RequestCanvasHide();
			QuestFieldSub.SetVisible(visible: false);
			Singleton<ExpHudController>.Instance.RequestSoundStop();
			Singleton<ItemHudController>.Instance.RequestSoundStop();
			Singleton<GoldHudController>.Instance.RequestSoundStop();
			Singleton<GameManager>.Instance.LockPlayerControl("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\MenuRoot.cs", 156, "OnEnable");
			TimeManager.SystemTime.Pause("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\MenuRoot.cs");
		}

		protected void OnDisable()
		{
			Singleton<MiniMapController>.Instance?.ReleaseHide();
			MemberParameter.ReleaseHide("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\MenuRoot.cs");
			Singleton<EnemyCautionIndicator>.Instance.ReleaseHide("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\MenuRoot.cs");
			Singleton<QuestMarkerManager>.Instance.ReleaseHide();
			Singleton<PerspectiveCanvas>.Instance.ReleaseCanvasHide();
			QuestFieldSub.SetVisible(visible: true);
			Singleton<ExpHudController>.Instance.ReleaseSoundStop();
			Singleton<ItemHudController>.Instance.ReleaseSoundStop();
			Singleton<GoldHudController>.Instance.ReleaseSoundStop();
			Singleton<GameManager>.Instance?.UnlockPlayerControl("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\MenuRoot.cs", 183, "OnDisable");
			TimeManager.SystemTime.Resume("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\MenuRoot.cs");
		}

		/// <summary>
		/// Releases the blur if it is still captured and clears the cursor history, covering
		/// teardown that skipped HideMenu.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if (_blured)
			{
				SetMenuBlur(isShow: false);
			}
			Singleton<MenuCursor>.Instance.HistoryClearAll();
			if ((bool)_instance)
			{
				_instance = null;
			}
		}

		protected IEnumerator ShowBlur(UnityAction action)
		{
			SetMenuBlur(isShow: true);
			// Unscaled real time, so the delay still passes while game time is paused.
			yield return new WaitForSecondsRealtime(0.1f);
			action();
		}

		protected void HideBlur()
		{
			SetMenuBlur(isShow: false);
		}

		/// <summary>
		/// Plays the out sound and animation, releases the blur, then destroys the root; Destroy
		/// takes effect at the end of the frame, so the input unlock after it still runs.
		/// </summary>
		protected virtual IEnumerator HideMenu()
		{
			Singleton<MenuCursor>.Instance.ResetCurrent();
			Singleton<MenuCursor>.Instance.LockUserInput();
			AkSoundEngine.PostEvent("MenuOut", Singleton<CamController>.Instance.Camera.gameObject);
			yield return StartCoroutine(MenuOut());
			HideBlur();
			_instance = null;
			UnityEngine.Object.Destroy(this.gameObject);
			Singleton<MenuCursor>.Instance.UnlockUserInput();
		}

		/// <summary>
		/// Closing needs a close key, unlocked input, the button pressed this frame, and every
		/// child menu able to close.
		/// </summary>
		protected virtual void Update()
		{
			if (!string.IsNullOrEmpty(_closeKey) && !Singleton<MenuCursor>.Instance.IsUserInputLocked && Input.GetButtonDown(_closeKey) && CanCloseParentMenu())
			{
				StartCoroutine(HideMenu());
			}
		}

		protected void SetMenuBlur(bool isShow)
		{
			if (isShow)
			{
				_bluredScreen.Capture();
			}
			else
			{
				_bluredScreen.Release();
			}
			_blured = isShow;
		}

		protected virtual void MenuIn()
		{
			_menuInOutAnimator?.SetTrigger(MenuDefines.MenuInAnimationName);
			AkSoundEngine.PostEvent(_sound, Singleton<CamController>.Instance.Camera.gameObject);
		}

		/// <summary>
		/// A fixed 0.2 second real-time wait stands in for the length of the out animation.
		/// </summary>
		protected virtual IEnumerator MenuOut()
		{
			_menuInOutAnimator?.SetTrigger(MenuDefines.MenuOutAnimationName);
			yield return new WaitForSecondsRealtime(0.2f);
		}

		/// <summary>
		/// Checks only the direct children of _parent, each of which must carry a MenuBase; with no
		/// children, closing is allowed.
		/// </summary>
		private bool CanCloseParentMenu()
		{
			foreach (Transform item in _parent.transform)
			{
				if (!item.gameObject.GetComponent<MenuBase>().CanClose())
				{
					return false;
				}
			}
			return true;
		}
	}
}
