/*
 * Builds and runs the item-selection page of the action menu. InitActionMenu hides the list, shows
 * a loading icon and starts the MakeItemList coroutine. That coroutine reads the human's inventory
 * a frame-slice at a time, filters it by menu mode, action type and skill, merges duplicates, and
 * hands sorted rows to _listController. Focus, Decide and Cancel are the list's callbacks: Focus
 * tracks the cursor, Decide writes the chosen item into _info and sends the menu to the next
 * target menu, and Cancel backs out. _nowLoadingFlag keeps input handling off until the rows
 * exist.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using UnityEngine;

namespace Pritavex.UI
{
	public class ActionMenuItem : ActionMenuBase
	{
		/// <summary>
		/// One list row; itemEntity is the inventory instance the row stands for, and is left null
		/// on the placeholder row.
		/// </summary>
		private class ListControllerParamItem : ListControllerParameterBase
		{
			public ItemHumanOtherEntity itemEntity;
		}

		[SerializeField]
		[Header("ローディングアイコン")]
		private GameObject _nowLoadingIcon;

		private Coroutine _loadingCoroutine;

		/// <summary>
		/// Maps each PublicName to how many inventory instances share it, counted over the whole
		/// inventory before any filtering.
		/// </summary>
		private Dictionary<string, int> itemCountDictionary = new Dictionary<string, int>();

		/// <summary>
		/// Rows in the order they were added; Decide, ActionMenuUpdate and Focus index into it with
		/// the list controller's id.
		/// </summary>
		private List<ListControllerParamItem> _itemListData = new List<ListControllerParamItem>();

		/// <summary>
		/// Starts true so ActionMenuUpdate ignores input until the first list build finishes.
		/// </summary>
		private bool _nowLoadingFlag = true;

		private const int ONE_PAGE_COUNT = 5;

		private ProcessType _extractionType;

		/// <summary>
		/// Row index under the cursor, kept current by Focus and read by ActionMenuUpdate.
		/// </summary>
		private int _cursorID;

		protected override void InitActionMenu()
		{
			_itemListData.Clear();
			_listController.gameObject.SetActive(value: false);
			_nowLoadingIcon.SetActive(value: true);
			Singleton<MenuCursor>.Instance.Move(_nowLoadingIcon.GetComponent<MenuCursorTarget>());
			_loadingCoroutine = StartCoroutine(MakeItemList());
		}

		/// <summary>
		/// Both loops share loadWaitCount, so the coroutine yields one frame after every 61 items.
		/// For example, 150 items give yields after items 61 and 122 in the counting loop, then
		/// carry on counting from 28 in the second loop.
		/// </summary>
		private IEnumerator MakeItemList()
		{
			_nowLoadingFlag = true;
			int loadWaitCount = 0;
			IReadOnlyList<ItemHumanOtherEntity> items = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanOtherEntity>().Cast<ItemHumanOtherEntity>().ToList();
			// Resetting to NONE here means a filter set beforehand through SetExtractionType does
			// not reach this pass.
			SetExtractionType(ProcessType.NONE);
			itemCountDictionary.Clear();
			for (int j = 0; j < items.Count; j++)
			{
				ItemHumanOtherEntity itemHumanOtherEntity = items[j];
				if (itemCountDictionary.ContainsKey(itemHumanOtherEntity.MasterData.PublicName))
				{
					itemCountDictionary[itemHumanOtherEntity.MasterData.PublicName]++;
				}
				else
				{
					itemCountDictionary.Add(itemHumanOtherEntity.MasterData.PublicName, 1);
				}
				if (loadWaitCount < 60)
				{
					loadWaitCount++;
					continue;
				}
				loadWaitCount = 0;
				yield return null;
			}
			// The second pass keeps an item only if it is not unlisted, suits the menu mode and
			// passes the extraction filter. It adds one row per PublicName, showing the full count
			// from the first pass; for example, three instances of the same item give one row with
			// count 3.
			for (int i = 0; i < items.Count; i++)
			{
				ItemHumanOtherEntity itemHumanOtherEntity2 = items[i];
				if (itemHumanOtherEntity2 != null && !IsNotListUpItem(itemHumanOtherEntity2.MasterData.ItemId) && IsSelectableItem(itemHumanOtherEntity2))
				{
					// A name already in the list is skipped, so the row keeps the first matching
					// instance as its itemEntity.
					bool listed = false;
					foreach (ListControllerParamItem item in _itemListData)
					{
						if (item.GetName() == itemHumanOtherEntity2.MasterData.PublicName)
						{
							listed = true;
						}
					}
					if (!listed && IsExtractionType(itemHumanOtherEntity2))
					{
						ListControllerParamItem listControllerParamItem = new ListControllerParamItem();
						listControllerParamItem.Initialize(ListController.FactorType.ITEM, itemHumanOtherEntity2.MasterData.PublicName, false, itemCountDictionary[itemHumanOtherEntity2.MasterData.PublicName], -1, i);
						listControllerParamItem.itemEntity = itemHumanOtherEntity2;
						// With a skill action, an item is listed only if the skill's flag on the
						// item is set, or if it is an INUNOESA item and the skill is
						// BIZARRE_FOOD_BITES. Other actions list everything except INUNOESA and
						// WANWAN_GURUME items.
						if (_info.actionType == ActionType.SKILL)
						{
							if (IsSkillItem(itemHumanOtherEntity2))
							{
								_itemListData.Add(listControllerParamItem);
							}
							else if (itemHumanOtherEntity2.MasterData.ProcessType == ProcessType.INUNOESA)
							{
								SkillEntity skillEntity = _info.data1 as SkillEntity;
								if (skillEntity != null && skillEntity.SkillId == "BIZARRE_FOOD_BITES")
								{
									_itemListData.Add(listControllerParamItem);
								}
							}
						}
						else if (itemHumanOtherEntity2.MasterData.ProcessType != ProcessType.INUNOESA && itemHumanOtherEntity2.MasterData.ProcessType != ProcessType.WANWAN_GURUME)
						{
							_itemListData.Add(listControllerParamItem);
						}
					}
				}
				if (loadWaitCount < 60)
				{
					loadWaitCount++;
					continue;
				}
				loadWaitCount = 0;
				yield return null;
			}
			// An empty result is replaced by one BLANK row, so the list is never empty.
			if (_itemListData.Count == 0)
			{
				SetDummyData();
			}
			List<ListControllerParameterBase> rows = new List<ListControllerParameterBase>();
			foreach (ListControllerParamItem itemListDatum in _itemListData)
			{
				// The placeholder row has no entity and keeps no sort text.
				if (_itemListData.Count > 0 && itemListDatum.itemEntity != null)
				{
					itemListDatum.SetSortText(itemListDatum.itemEntity.MasterData.SortName);
				}
				rows.Add(itemListDatum);
			}
			_cursorID = _cursorPositon;
			_listController.SetPageFowerdIcon(false);
			_listController.SetSortType(ListController.SortType.TEXT_A);
			_listController.Initialize(rows, 0, 5, Decide, Cancel, Focus);
			_listController.gameObject.SetActive(value: true);
			_nowLoadingIcon.SetActive(value: false);
			_nowLoadingFlag = false;
		}

		/// <summary>
		/// Stops the build part-way, restores the list's visibility and then backs out through
		/// Cancel, so the cancel callback and Exit still run.
		/// </summary>
		public void CancelLoading()
		{
			if (_loadingCoroutine != null)
			{
				StopCoroutine(_loadingCoroutine);
			}
			_nowLoadingIcon.SetActive(value: false);
			_listController.gameObject.SetActive(value: true);
			_nowLoadingFlag = false;
			Cancel(0);
		}

		protected override void ActionMenuUpdate()
		{
			// The information panel opens only for real ITEM rows; the BLANK placeholder is
			// ignored.
			if (!_nowLoadingFlag && Input.GetButtonDown("ActionMenuInformation") && _itemListData[_cursorID].GetFactorType() == ListController.FactorType.ITEM)
			{
				_InformationComponent.Initialize(_itemListData[_cursorID].itemEntity);
				_InformationComponent.ChangeActive(false);
			}
		}

		protected override void Decide(int id)
		{
			// Counts the live inventory; if it is empty, the choice is treated as a cancel.
			int count = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanOtherEntity>().Cast<ItemHumanOtherEntity>().ToList().Count;
			bool infoPanelClose = true;
			if (count == 0)
			{
				_cancelCallBack(id);
				Exit(id, infoPanelClose);
				return;
			}
			// The item's target type is the default; a skill action replaces it with the skill's
			// own target type. The item is stored in data1 for ITEM actions and in data2
			// otherwise.
			TargetType targetType = _itemListData[id].itemEntity.MasterData.TargetType;
			if (_info.actionType == ActionType.ITEM)
			{
				_info.data1 = _itemListData[id].itemEntity;
				_info.data2 = null;
			}
			else if (_info.actionType == ActionType.SKILL)
			{
				targetType = ((SkillEntity)_info.data1).MasterData.TargetType;
				_info.data2 = _itemListData[id].itemEntity;
			}
			else
			{
				_info.data2 = _itemListData[id].itemEntity;
			}
			switch (targetType)
			{
			case TargetType.ENEMY_ALL:
			case TargetType.ENEMY_SINGLE:
			{
				bool opensEnemyMenu = true;
				// WILD_THROW does not go to the enemy menu; it fills actionCharacter and goes
				// straight to ACTION.
				if (_info.actionType == ActionType.SKILL && ((SkillEntity)_info.data1).MasterData.SkillId == "WILD_THROW")
				{
					opensEnemyMenu = false;
				}
				if (!opensEnemyMenu)
				{
					CharacterBrainBase characterBrainBase = Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity);
					_info.actionCharacter = ReferenceHelper.Get(characterBrainBase.gameObject, true, true);
					_decideCallBack(ActionMenuRoot.MenuListType.ACTION, 0);
				}
				else
				{
					_decideCallBack(ActionMenuRoot.MenuListType.ENEMY, id);
					// The info panel is kept open only when the flow moves on to the enemy menu.
					infoPanelClose = false;
				}
				break;
			}
			case TargetType.MYSELF:
			{
				// For self-targeting, the acting human is the actor, the selected target and the
				// only decided target.
				CharacterBrainBase characterBrainBase = Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity);
				_info.actionCharacter = ReferenceHelper.Get(characterBrainBase.gameObject, true, true);
				_info.selectTarget = ReferenceHelper.Get(Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity).gameObject, true, true);
				_info.decidedTargets = new List<ReferenceHelper>
				{
					ReferenceHelper.Get(Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity).gameObject, true, true)
				};
				_decideCallBack(ActionMenuRoot.MenuListType.ACTION, 0);
				break;
			}
			case TargetType.PARTY_SINGLE:
				_decideCallBack(ActionMenuRoot.MenuListType.HUMAN, id);
				break;
			case TargetType.PARTY_ALL:
			case TargetType.PARTY_WALKING_ALL:
				// PARTY_ALL and PARTY_WALKING_ALL target every party member, with the acting human
				// as actor and selected target.
				_info.actionCharacter = ReferenceHelper.Get(Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity).gameObject, true, true);
				_info.selectTarget = ReferenceHelper.Get(Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity).gameObject, true, true);
				_info.decidedTargets = new List<ReferenceHelper>();
				{
					foreach (HumanEntity allPartyMember in Singleton<GameManager>.Instance.GetAllPartyMembers())
					{
						_info.decidedTargets.Add(ReferenceHelper.Get(Singleton<GameManager>.Instance.FindHumanGameObject(allPartyMember).gameObject, true, true));
					}
					_decideCallBack(ActionMenuRoot.MenuListType.ACTION, 0);
					break;
				}
			case TargetType.PARTY_VEHICLE_SINGLE:
				_decideCallBack(ActionMenuRoot.MenuListType.VEHICLE, id);
				break;
			case TargetType.PARTY_VEHICLE_ALL:
			{
				CharacterBrainBase characterBrainBase = Singleton<GameManager>.Instance.FindHumanGameObject(_humanEntity);
				_info.actionCharacter = ReferenceHelper.Get(characterBrainBase.gameObject, true, true);
				// Collects the last vehicle of each member that has one and whose CanRide is true;
				// members without either add nothing.
				IReadOnlyList<HumanEntity> allPartyMembers = Singleton<GameManager>.Instance.GetAllPartyMembers();
				List<ReferenceHelper> vehicles = new List<ReferenceHelper>();
				foreach (HumanEntity item in allPartyMembers)
				{
					VehicleEntity lastVehicle = item.GetLastVehicle();
					if (lastVehicle != null && item.CanRide)
					{
						GameObject gameObject = Singleton<GameManager>.Instance.FindVehicleGameObject(lastVehicle).gameObject;
						vehicles.Add(ReferenceHelper.Get(gameObject, true, true));
					}
				}
				_info.decidedTargets = vehicles;
				_decideCallBack(ActionMenuRoot.MenuListType.ACTION, 0);
				break;
			}
			case TargetType.PARTY_VEHICLE_PARTS:
			case TargetType.PARTY_VEHICLE_GUN:
			case TargetType.PARTY_VEHICLE_SE:
				_decideCallBack(ActionMenuRoot.MenuListType.VEHICLE_PARTS, id);
				break;
			}
			// Every target type that has a case reaches Exit; the early-return path above has
			// already exited.
			Exit(id, infoPanelClose);
		}

		protected override void Cancel(int id)
		{
			_cancelCallBack(id);
			Exit(id, true);
		}

		protected override void Focus(int id)
		{
			_cursorID = id;
			_InformationComponent.ForceClose();
		}

		/// <summary>
		/// True for the five stat-raising process types; FREE mode uses this to hide them.
		/// </summary>
		private bool IsBuffItem(ItemHumanOtherEntity itemEntity)
		{
			bool result = false;
			if (itemEntity.MasterData.ProcessType == ProcessType.KOUGEKI_UP)
			{
				result = true;
			}
			if (itemEntity.MasterData.ProcessType == ProcessType.SYUBI_UP)
			{
				result = true;
			}
			if (itemEntity.MasterData.ProcessType == ProcessType.SUBAYASA_UP)
			{
				result = true;
			}
			if (itemEntity.MasterData.ProcessType == ProcessType.MEICYUU_UP)
			{
				result = true;
			}
			if (itemEntity.MasterData.ProcessType == ProcessType.KAIHI_UP)
			{
				result = true;
			}
			return result;
		}

		private bool IsSelectableItem(ItemHumanOtherEntity itemEntity)
		{
			bool result = false;
			// FREE lists RECOVER, BATTLE and OTHER items but not buffs, BATTLE lists only RECOVER
			// and BATTLE, and any other mode lists all three types.
			switch (_mode)
			{
			case ActionMenu.MenuMode.FREE:
				if ((itemEntity.MasterData.Type == Master.MmItemHumanOther.OtherItemType.RECOVER || itemEntity.MasterData.Type == Master.MmItemHumanOther.OtherItemType.BATTLE || itemEntity.MasterData.Type == Master.MmItemHumanOther.OtherItemType.OTHER) && !IsBuffItem(itemEntity))
				{
					result = true;
				}
				break;
			case ActionMenu.MenuMode.BATTLE:
				if (itemEntity.MasterData.Type == Master.MmItemHumanOther.OtherItemType.RECOVER || itemEntity.MasterData.Type == Master.MmItemHumanOther.OtherItemType.BATTLE)
				{
					result = true;
				}
				break;
			default:
				if (itemEntity.MasterData.Type == Master.MmItemHumanOther.OtherItemType.RECOVER || itemEntity.MasterData.Type == Master.MmItemHumanOther.OtherItemType.BATTLE || itemEntity.MasterData.Type == Master.MmItemHumanOther.OtherItemType.OTHER)
				{
					result = true;
				}
				break;
			}
			return result;
		}

		public void SetExtractionType(ProcessType setType)
		{
			_extractionType = setType;
		}

		/// <summary>
		/// WANWAN_GURUME items never pass. NONE passes every other item; any other value passes
		/// only items with that same process type.
		/// </summary>
		private bool IsExtractionType(ItemHumanOtherEntity itemEntity)
		{
			bool result = false;
			if (itemEntity.MasterData.ProcessType == ProcessType.WANWAN_GURUME)
			{
				result = false;
			}
			else if (_extractionType == ProcessType.NONE)
			{
				result = true;
			}
			else if (itemEntity.MasterData.ProcessType == _extractionType)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Requires _info.data1 to be a SkillEntity or null, and requires Skills to have at least
		/// six entries, since all six are read by index before the lookup. Skill ids outside the
		/// six known ones return false.
		/// </summary>
		private bool IsSkillItem(ItemHumanOtherEntity itemEntity)
		{
			SkillEntity skillEntity = (SkillEntity)_info.data1;
			if (skillEntity == null)
			{
				return false;
			}
			if (!new Dictionary<string, bool>
			{
				{
					"BIZARRE_FOOD_BITES",
					itemEntity.MasterData.Skills[0]
				},
				{
					"PARTY_CARE",
					itemEntity.MasterData.Skills[1]
				},
				{
					"GROUP_DOPING",
					itemEntity.MasterData.Skills[2]
				},
				{
					"WILD_THROW",
					itemEntity.MasterData.Skills[3]
				},
				{
					"SILENT_BOMBER",
					itemEntity.MasterData.Skills[4]
				},
				{
					"ARMOR_SMITH",
					itemEntity.MasterData.Skills[5]
				}
			}.ContainsKey(skillEntity.MasterData.SkillId))
			{
				return false;
			}
			return new Dictionary<string, bool>
			{
				{
					"BIZARRE_FOOD_BITES",
					itemEntity.MasterData.Skills[0]
				},
				{
					"PARTY_CARE",
					itemEntity.MasterData.Skills[1]
				},
				{
					"GROUP_DOPING",
					itemEntity.MasterData.Skills[2]
				},
				{
					"WILD_THROW",
					itemEntity.MasterData.Skills[3]
				},
				{
					"SILENT_BOMBER",
					itemEntity.MasterData.Skills[4]
				},
				{
					"ARMOR_SMITH",
					itemEntity.MasterData.Skills[5]
				}
			}[skillEntity.MasterData.SkillId];
		}

		private void SetDummyData()
		{
			_itemListData.Clear();
			ListControllerParamItem listControllerParamItem = new ListControllerParamItem();
			// A non-selectable BLANK row with the placeholder text and no counts.
			listControllerParamItem.Initialize(ListController.FactorType.BLANK, "使えるアイテムがありません", true, -1, -1, 0, false, false);
			_itemListData.Add(listControllerParamItem);
		}

		private bool IsNotListUpItem(string targetItemID)
		{
			bool result = false;
			// Items with these ids are never listed in any mode.
			List<string> unlisted = new List<string>();
			unlisted.Clear();
			unlisted.Add("HOID_NEPH_MATERIAL");
			unlisted.Add("HOID_METAL_DETECTOR");
			if (unlisted.Contains(targetItemID))
			{
				result = true;
			}
			return result;
		}
	}
}
