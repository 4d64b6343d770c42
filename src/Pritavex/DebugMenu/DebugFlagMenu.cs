/*
 * Runs an in-game debug menu for viewing and editing game flags, driven by the shared MenuCursor.
 * Open shows a column of methods. Focusing a method shows its panel through OnFocusMethodCommon,
 * and deciding it rebuilds that panel's list from master data and moves the cursor into the list.
 * In the flag-count list, Update steps an integer flag with left and right while a row has focus.
 * The quest list opens per-quest toggles for active state and release/clear bits, and the pattern
 * list previews and applies preset flag values. Each list is rebuilt from prefab rows after
 * ClearItemList, with Up/Down links set by hand and handlers attached as closures.
 */
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.UI;
using Pritavex.UI.Hud;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.DebugMenu
{
	/// <summary>
	/// The first child of this object is the visible root that Open shows and Close hides; the
	/// sub-panels and lists below are wired through serialized fields.
	/// </summary>
	public class DebugFlagMenu : Singleton<DebugFlagMenu>
	{
		/// <summary>
		/// Column of method entries; Open puts the cursor on its first child and reads the base
		/// color from that child's Image.
		/// </summary>
		[SerializeField]
		private FollowSelectedNode _methodList;

		[SerializeField]
		private GameObject _flagCountPanel;

		[SerializeField]
		private FollowSelectedNode _flagCountList;

		[SerializeField]
		private GameObject _questFlagPanel;

		[SerializeField]
		private FollowSelectedNode _questFlagList;

		[SerializeField]
		private GameObject _flagPatternPanel;

		[SerializeField]
		private FollowSelectedNode _flagPatternList;

		[SerializeField]
		private GameObject _targetFlagPanel;

		[SerializeField]
		private FollowSelectedNode _targetFlagList;

		[SerializeField]
		private GameObject _questBitPanel;

		[SerializeField]
		private FollowSelectedNode _questBitList;

		/// <summary>
		/// Template for every generated row; code here needs a child named Text with a Text
		/// component, and a MenuCursorTarget on the instance.
		/// </summary>
		[SerializeField]
		private MenuCursorTarget _prefabItem;

		/// <summary>
		/// Last method entry that gained focus; Close repaints its Image with _baseColor.
		/// </summary>
		private MenuCursorTarget _currentMethod;

		/// <summary>
		/// Panel of the focused method, hidden again when another method gains focus.
		/// </summary>
		private GameObject _currentFlagPanel;

		/// <summary>
		/// Non-null only while a flag-count row has focus, set by OnFocusFlagCount and cleared on
		/// defocus and in Open; Update does nothing while it is null.
		/// </summary>
		private MenuCursorTarget _currentFlagCursor;

		/// <summary>
		/// Flag id paired with _currentFlagCursor, read and written by Update.
		/// </summary>
		private string _currentFlgId;

		/// <summary>
		/// Starts as the default Color with every component zero, which Open treats as not yet
		/// cached.
		/// </summary>
		private Color _baseColor;

		public void Open()
		{
			// Caches the first method entry's Image color on the first Open; if that color were
			// itself transparent black it would just be read again on each Open.
			if (_baseColor == new Color(0f, 0f, 0f, 0f))
			{
				_baseColor = _methodList.transform.GetChild(0).Find("Image").GetComponent<Image>()
					.color;
			}
			// Shows the root and hides every sub-panel, so a reopened menu shows only the method
			// column wherever it was closed.
			base.transform.GetChild(0).gameObject.SetActive(true);
			_flagCountPanel.SetActive(false);
			_questFlagPanel.SetActive(false);
			_questBitPanel.SetActive(false);
			_flagPatternPanel.SetActive(false);
			_targetFlagPanel.SetActive(false);
			// Clearing this keeps Update from editing a flag whose row still had focus when the
			// menu was last closed.
			_currentFlagCursor = null;
			Singleton<MenuCursor>.Instance.ResetCurrent(_methodList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		public void Update()
		{
			if (_currentFlagCursor != null)
			{
				if (Input.GetButtonDown("Cursor Right"))
				{
					// Right adds one with no upper bound; the label rereads the flag rather than
					// using the local value, so it shows what GameManager holds after the write.
					int value = Singleton<GameManager>.Instance.GetIntegerFlag(_currentFlgId);
					Singleton<GameManager>.Instance.SetFlag(_currentFlgId, ++value);
					string label = $"{_currentFlgId}({Singleton<GameManager>.Instance.GetIntegerFlag(_currentFlgId)})";
					_currentFlagCursor.transform.Find("Text").GetComponent<Text>().text = label;
				}
				// Left subtracts only while the value is positive, so a flag stops at 0: 1 becomes
				// 0, and a further press leaves 0 and only refreshes the label. If both buttons
				// fire in one frame, the two branches cancel out.
				if (Input.GetButtonDown("Cursor Left"))
				{
					int value = Singleton<GameManager>.Instance.GetIntegerFlag(_currentFlgId);
					if (value > 0)
					{
						Singleton<GameManager>.Instance.SetFlag(_currentFlgId, --value);
					}
					string label = $"{_currentFlgId}({Singleton<GameManager>.Instance.GetIntegerFlag(_currentFlgId)})";
					_currentFlagCursor.transform.Find("Text").GetComponent<Text>().text = label;
				}
			}
		}

		public void Close()
		{
			// Null until some method has gained focus, for example when the menu is closed without
			// the cursor ever landing on a method.
			if (_currentMethod != null)
			{
				_currentMethod.transform.Find("Image").GetComponent<Image>().color = _baseColor;
			}
			base.transform.GetChild(0).gameObject.SetActive(false);
		}

		private void ClearItemList(FollowSelectedNode list)
		{
			// Walks children from last to first and destroys each at once, so childCount and
			// indices shrink immediately. A refill then starts at sibling index 0, which
			// GetChild(0) in the OnDecide handlers and the index arithmetic in RefreshQuestBitList
			// rely on. A deferred Destroy would leave the old rows in place until the end of the
			// frame.
			for (int remaining = list.transform.childCount; remaining > 0; remaining--)
			{
				Object.DestroyImmediate(list.transform.GetChild(remaining - 1).gameObject);
			}
		}

		private void RefreshFlagCountList()
		{
			ClearItemList(_flagCountList);
			// One row per master flag, in list order, labelled with the flag id and its current
			// integer value.
			IReadOnlyList<MmFlag.Param> flags = Singleton<MasterManager>.Instance.Flags.List;
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			foreach (MmFlag.Param flag in flags)
			{
				MenuCursorTarget menuCursorTarget3 = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				string label = $"{flag.FlagId}({Singleton<GameManager>.Instance.GetIntegerFlag(flag.FlagId)})";
				menuCursorTarget3.transform.Find("Text").GetComponent<Text>().text = label;
				menuCursorTarget3.transform.SetParent(_flagCountList.transform);
				// SetParent keeps the world transform by default, which can change local scale
				// under a scaled parent, so the scale is reset after parenting.
				menuCursorTarget3.transform.localScale = Vector3.one;
				if (menuCursorTarget == null)
				{
					menuCursorTarget = menuCursorTarget3;
				}
				// Each row is linked only to the previous row. The first row has no Up and the
				// last no Down, so navigation does not wrap.
				if (menuCursorTarget2 != null)
				{
					menuCursorTarget3.Up = menuCursorTarget2;
					menuCursorTarget2.Down = menuCursorTarget3;
				}
				menuCursorTarget2 = menuCursorTarget3;
				// Focus hands this row and its flag id to Update. Each closure gets its own flag
				// because a foreach variable is fresh on every iteration.
				menuCursorTarget3.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
				{
					OnFocusFlagCount(cursor, flag.FlagId);
				});
				// Defocus clears the row so the arrow keys stop changing the flag once the cursor
				// leaves it.
				menuCursorTarget3.OnDefocus.AddListener(delegate(MenuCursorTarget cursor)
				{
					OnDefocusFlagCount(cursor);
				});
				menuCursorTarget3.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
				{
					OnCancelCommon();
				});
			}
		}

		private void RefreshQuestFlagList()
		{
			ClearItemList(_questFlagList);
			IReadOnlyList<MmQuestGuide.Param> quests = Singleton<MasterManager>.Instance.QuestGuides.List;
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			foreach (MmQuestGuide.Param quest in quests)
			{
				MenuCursorTarget cursorTarget = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				cursorTarget.transform.Find("Text").GetComponent<Text>().text = quest.QuestId;
				cursorTarget.transform.SetParent(_questFlagList.transform);
				cursorTarget.transform.localScale = Vector3.one;
				if (menuCursorTarget == null)
				{
					menuCursorTarget = cursorTarget;
				}
				if (menuCursorTarget2 != null)
				{
					cursorTarget.Up = menuCursorTarget2;
					menuCursorTarget2.Down = cursorTarget;
				}
				menuCursorTarget2 = cursorTarget;
				// Focusing a quest rebuilds and shows its bit panel right away, so the toggles are
				// visible before the quest is decided.
				cursorTarget.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
				{
					OnFocusQuestFlag(cursorTarget, quest.QuestId);
				});
				// Decide enters the bit list at its first row (ACTIVE QUEST). Cancel hides the bit
				// panel before stepping back.
				cursorTarget.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
				{
					OnDecideQuestFlag();
				});
				cursorTarget.OnCancel.AddListener(delegate(MenuCursorTarget cursor)
				{
					OnCancelQuestFlag();
				});
			}
		}

		/// <summary>
		/// Row order is fixed: 0 ACTIVE QUEST, 1 QUEST ORDER (release bit 0), then for each
		/// checkpoint i from 1 a RELEASE row at index 2i and a CLEAR row at 2i+1, and last QUEST
		/// COMPLETE (clear bit 0). With 3 checkpoints that gives rows 0 and 1, rows 2–3 for i=1,
		/// rows 4–5 for i=2, and row 6, so seven rows in all. With 0 or 1 checkpoints there are
		/// three rows.
		/// </summary>
		private void RefreshQuestBitList(string questId)
		{
			ClearItemList(_questBitList);
			IReadOnlyList<ICheckPointMaster> checkPoints = Singleton<MasterManager>.Instance.QuestGuides.Dict[questId].CheckPoints;
			MenuCursorTarget menuCursorTarget = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
			// The label shows the current state, but deciding this row only ever activates the
			// quest.
			string state = (Singleton<GameManager>.Instance.IsActiveQuest(questId) ? "ON" : "OFF");
			menuCursorTarget.transform.Find("Text").GetComponent<Text>().text = "ACTIVE QUEST : " + state;
			menuCursorTarget.transform.SetParent(_questBitList.transform);
			menuCursorTarget.transform.localScale = Vector3.one;
			MenuCursorTarget previous = menuCursorTarget;
			menuCursorTarget.OnDecide.AddListener(delegate
			{
				OnDecideQuestBit_ActiveQuest(questId);
			});
			menuCursorTarget.OnCancel.AddListener(delegate
			{
				OnCancelCommon();
			});
			menuCursorTarget = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
			state = (Singleton<QuestFlagManager>.Instance.GetQuestReleaseFlag(questId, 0) ? "ON" : "OFF");
			menuCursorTarget.transform.Find("Text").GetComponent<Text>().text = "QUEST ORDER : " + state;
			menuCursorTarget.transform.SetParent(_questBitList.transform);
			menuCursorTarget.transform.localScale = Vector3.one;
			menuCursorTarget.Up = previous;
			previous.Down = menuCursorTarget;
			previous = menuCursorTarget;
			menuCursorTarget.OnDecide.AddListener(delegate
			{
				OnDecideQuestBit_ReleaseFlag(questId, 0);
			});
			menuCursorTarget.OnCancel.AddListener(delegate
			{
				OnCancelCommon();
			});
			// Checkpoint 0 has no RELEASE/CLEAR pair; its bits are carried by the QUEST ORDER and
			// QUEST COMPLETE rows.
			for (int i = 1; i < checkPoints.Count; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					menuCursorTarget = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
					menuCursorTarget.transform.SetParent(_questBitList.transform);
					menuCursorTarget.transform.localScale = Vector3.one;
					menuCursorTarget.Up = previous;
					previous.Down = menuCursorTarget;
					previous = menuCursorTarget;
					menuCursorTarget.OnCancel.AddListener(delegate
					{
						OnCancelCommon();
					});
					string label = "";
					if (j == 0)
					{
						state = (Singleton<QuestFlagManager>.Instance.GetQuestReleaseFlag(questId, i) ? "ON" : "OFF");
						label = $"CheckPoint[{i}] RELEASE : {state}";
						menuCursorTarget.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
						{
							// The bit comes from the row's position when it is decided. The
							// RELEASE row at 2i gives (2i+1)/2 = i, so row 4 gives 5/2 = 2.
							OnDecideQuestBit_ReleaseFlag(questId, (cursor.transform.GetSiblingIndex() + 1) / 2);
						});
					}
					else
					{
						state = (Singleton<QuestFlagManager>.Instance.GetQuestClearFlag(questId, i) ? "ON" : "OFF");
						label = $"CheckPoint[{i}] CLEAR : {state}";
						menuCursorTarget.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
						{
							// The CLEAR row at 2i+1 gives (2i+1)/2 = i, so row 5 gives 2. This
							// only holds because ClearItemList emptied the list, so the ACTIVE row
							// is index 0.
							OnDecideQuestBit_ClearFlag(questId, cursor.transform.GetSiblingIndex() / 2);
						});
					}
					menuCursorTarget.transform.Find("Text").GetComponent<Text>().text = label;
				}
			}
			menuCursorTarget = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
			// The final row toggles clear bit 0, the counterpart of QUEST ORDER's release bit 0.
			state = (Singleton<QuestFlagManager>.Instance.GetQuestClearFlag(questId, 0) ? "ON" : "OFF");
			menuCursorTarget.transform.Find("Text").GetComponent<Text>().text = "QUEST COMPLETE : " + state;
			menuCursorTarget.transform.SetParent(_questBitList.transform);
			menuCursorTarget.transform.localScale = Vector3.one;
			menuCursorTarget.Up = previous;
			previous.Down = menuCursorTarget;
			previous = menuCursorTarget;
			menuCursorTarget.OnDecide.AddListener(delegate
			{
				OnDecideQuestBit_ClearFlag(questId, 0);
			});
			menuCursorTarget.OnCancel.AddListener(delegate
			{
				OnCancelCommon();
			});
		}

		private void RefreshFlagPatternList()
		{
			ClearItemList(_flagPatternList);
			IReadOnlyList<string> flagSettingPatterns = Singleton<MasterManager>.Instance.Flags.FlagSettingPatterns;
			MenuCursorTarget menuCursorTarget = null;
			MenuCursorTarget menuCursorTarget2 = null;
			foreach (string pattern in flagSettingPatterns)
			{
				MenuCursorTarget cursorTarget = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
				cursorTarget.transform.Find("Text").GetComponent<Text>().text = pattern;
				cursorTarget.transform.SetParent(_flagPatternList.transform);
				cursorTarget.transform.localScale = Vector3.one;
				if (menuCursorTarget == null)
				{
					menuCursorTarget = cursorTarget;
				}
				if (menuCursorTarget2 != null)
				{
					cursorTarget.Up = menuCursorTarget2;
					menuCursorTarget2.Down = cursorTarget;
				}
				menuCursorTarget2 = cursorTarget;
				// Focus previews the pattern's targets, decide applies them, and cancel hides the
				// preview before stepping back.
				cursorTarget.OnFocus.AddListener(delegate(MenuCursorTarget cursor)
				{
					OnFocusFlagPattern(pattern);
				});
				cursorTarget.OnDecide.AddListener(delegate(MenuCursorTarget cursor)
				{
					OnDecideFlagPattern(pattern);
				});
				cursorTarget.OnCancel.AddListener(delegate
				{
					OnCancelFlagPattern();
				});
			}
		}

		/// <summary>
		/// Rows here are display only: they get no Up/Down links and no handlers.
		/// </summary>
		private void RefreshTargetFlagList(string pattern)
		{
			ClearItemList(_targetFlagList);
			IReadOnlyList<string> targetFlags = Singleton<MasterManager>.Instance.Flags.GetTargetFlags(pattern);
			{
				foreach (string item in targetFlags)
				{
					MenuCursorTarget cursorTarget = Object.Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
					cursorTarget.transform.SetParent(_targetFlagList.transform);
					cursorTarget.transform.localScale = Vector3.one;
					// Quest entries show only the value the pattern would write, not the current
					// quest state.
					if (item.StartsWith("QUEST"))
					{
						if (item.EndsWith("_RELEASE"))
						{
							string patternLabel = $"{item}→{Singleton<MasterManager>.Instance.Flags.GetFlagPatterns(pattern, item)}";
							cursorTarget.transform.Find("Text").GetComponent<Text>().text = patternLabel;
						}
						else if (item.EndsWith("_CLEAR"))
						{
							string patternLabel = $"{item}→{Singleton<MasterManager>.Instance.Flags.GetFlagPatterns(pattern, item)}";
							cursorTarget.transform.Find("Text").GetComponent<Text>().text = patternLabel;
						}
						else
						{
							// Quest entries ending in neither suffix are drawn red.
							// OnDecideFlagPattern has no branch for them, so applying the pattern
							// leaves them unchanged.
							string patternLabel = $"{item}→{Singleton<MasterManager>.Instance.Flags.GetFlagPatterns(pattern, item)}";
							cursorTarget.transform.Find("Text").GetComponent<Text>().text = patternLabel;
							cursorTarget.transform.Find("Text").GetComponent<Text>().color = Color.red;
						}
						continue;
					}
					// Other flags show the current and target values, for example a flag at 2 that
					// the pattern sets to 5 reads id(2)→5.
					string counterLabel = $"{item}({Singleton<GameManager>.Instance.GetIntegerFlag(item)})→{Singleton<MasterManager>.Instance.Flags.GetFlagPatterns(pattern, item)}";
					cursorTarget.transform.Find("Text").GetComponent<Text>().text = counterLabel;
				}
			}
		}

		public void OnCancelCommon()
		{
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		public void OnFocusMethod_FlagCount(MenuCursorTarget cursorTarget)
		{
			OnFocusMethodCommon(cursorTarget, _flagCountPanel, _flagCountList);
		}

		public void OnFocusMethod_QuestFlag(MenuCursorTarget cursorTarget)
		{
			OnFocusMethodCommon(cursorTarget, _questFlagPanel, _questFlagList);
		}

		public void OnFocusMethod_FlagPattern(MenuCursorTarget cursorTarget)
		{
			OnFocusMethodCommon(cursorTarget, _flagPatternPanel, _flagPatternList);
		}

		/// <summary>
		/// Hides the previous method's panel, records this method for Close, and empties the list.
		/// The list is refilled only when the method is decided, so stale rows from an earlier
		/// visit never show.
		/// </summary>
		private void OnFocusMethodCommon(MenuCursorTarget cursorTarget, GameObject targetPanel, FollowSelectedNode targetList)
		{
			if (_currentFlagPanel != null)
			{
				_currentFlagPanel.SetActive(false);
			}
			_currentMethod = cursorTarget;
			_currentFlagPanel = targetPanel;
			ClearItemList(targetList);
			_currentFlagPanel.SetActive(true);
		}

		/// <summary>
		/// Rebuilds, then enters child 0 of the given Transform. An empty master list leaves no row
		/// to enter.
		/// </summary>
		public void OnDecideMethod_FlagCount(Transform list)
		{
			RefreshFlagCountList();
			Singleton<MenuCursor>.Instance.MoveInto(list.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		public void OnDecideMethod_QuestFlag(Transform list)
		{
			RefreshQuestFlagList();
			Singleton<MenuCursor>.Instance.MoveInto(list.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		public void OnDecideMethod_FlagPattern(Transform list)
		{
			RefreshFlagPatternList();
			Singleton<MenuCursor>.Instance.MoveInto(list.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		private void OnFocusFlagCount(MenuCursorTarget cursorTarget, string flagId)
		{
			_currentFlagCursor = cursorTarget;
			_currentFlgId = flagId;
			// Scrolls the list to this row's index so the focused row stays in view.
			_flagCountList.Scroll(cursorTarget.transform.GetSiblingIndex());
		}

		private void OnDefocusFlagCount(MenuCursorTarget cursorTarget)
		{
			_currentFlagCursor = null;
		}

		private void OnFocusQuestFlag(MenuCursorTarget cursorTarget, string questId)
		{
			_questBitPanel.SetActive(true);
			RefreshQuestBitList(questId);
			_questFlagList.Scroll(cursorTarget.transform.GetSiblingIndex());
		}

		private void OnDecideQuestFlag()
		{
			Singleton<MenuCursor>.Instance.MoveInto(_questBitList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}

		private void OnCancelQuestFlag()
		{
			_questBitPanel.SetActive(false);
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		private void OnDecideQuestBit_ActiveQuest(string questId)
		{
			Singleton<GameManager>.Instance.ActivateQuest(questId, active: true);
			Singleton<QuestMarkerManager>.Instance.Refresh();
			// Records the row index and steps the cursor back to the quest list before
			// RefreshQuestBitList destroys the row it sits on. It then re-enters at the same
			// index. The row count depends only on the checkpoints, so the cursor returns to the
			// same row.
			int siblingIndex = Singleton<MenuCursor>.Instance.Current.transform.GetSiblingIndex();
			Singleton<MenuCursor>.Instance.MoveBack();
			RefreshQuestBitList(questId);
			Singleton<MenuCursor>.Instance.MoveInto(_questBitList.transform.GetChild(siblingIndex).GetComponent<MenuCursorTarget>());
		}

		private void OnDecideQuestBit_ReleaseFlag(string questId, int bit)
		{
			// Toggles by reading the bit and writing its inverse; the marker refresh and cursor
			// handling are the same as for the ACTIVE row.
			bool released = !Singleton<QuestFlagManager>.Instance.GetQuestReleaseFlag(questId, bit);
			Singleton<QuestFlagManager>.Instance.SetQuestReleaseFlag(questId, bit, released);
			Singleton<QuestMarkerManager>.Instance.Refresh();
			int siblingIndex = Singleton<MenuCursor>.Instance.Current.transform.GetSiblingIndex();
			Singleton<MenuCursor>.Instance.MoveBack();
			RefreshQuestBitList(questId);
			Singleton<MenuCursor>.Instance.MoveInto(_questBitList.transform.GetChild(siblingIndex).GetComponent<MenuCursorTarget>());
		}

		private void OnDecideQuestBit_ClearFlag(string questId, int bit)
		{
			// Same toggle for the clear bit, followed by the same row-preserving rebuild.
			bool cleared = !Singleton<QuestFlagManager>.Instance.GetQuestClearFlag(questId, bit);
			Singleton<QuestFlagManager>.Instance.SetQuestClearFlag(questId, bit, cleared);
			Singleton<QuestMarkerManager>.Instance.Refresh();
			int siblingIndex = Singleton<MenuCursor>.Instance.Current.transform.GetSiblingIndex();
			Singleton<MenuCursor>.Instance.MoveBack();
			RefreshQuestBitList(questId);
			Singleton<MenuCursor>.Instance.MoveInto(_questBitList.transform.GetChild(siblingIndex).GetComponent<MenuCursorTarget>());
		}

		private void OnFocusFlagPattern(string pattern)
		{
			_targetFlagPanel.SetActive(true);
			RefreshTargetFlagList(pattern);
		}

		private void OnDecideFlagPattern(string pattern)
		{
			{
				foreach (string item in Singleton<MasterManager>.Instance.Flags.GetTargetFlags(pattern))
				{
					if (item.StartsWith("QUEST"))
					{
						if (item.EndsWith("_RELEASE"))
						{
							// The quest id is the flag name minus its suffix and is used only to
							// count checkpoints; SetQuestFlag receives the full suffixed name.
							string questId = item.Substring(0, item.Length - "_RELEASE".Length);
							MmQuestGuide.Param param = Singleton<MasterManager>.Instance.QuestGuides.Find(questId);
							for (int i = 0; i < param.CheckPoints.Count; i++)
							{
								// Bit i of the pattern value sets checkpoint i. For example, value
								// 5 (binary 101) over 3 checkpoints writes true, false, true.
								bool value = (Singleton<MasterManager>.Instance.Flags.GetFlagPatterns(pattern, item) & (1 << i)) > 0;
								Singleton<QuestFlagManager>.Instance.SetQuestFlag(item, i, value);
							}
						}
						else if (item.EndsWith("_CLEAR"))
						{
							string questId2 = item.Substring(0, item.Length - "_CLEAR".Length);
							MmQuestGuide.Param param2 = Singleton<MasterManager>.Instance.QuestGuides.Find(questId2);
							for (int j = 0; j < param2.CheckPoints.Count; j++)
							{
								bool value2 = (Singleton<MasterManager>.Instance.Flags.GetFlagPatterns(pattern, item) & (1 << j)) > 0;
								Singleton<QuestFlagManager>.Instance.SetQuestFlag(item, j, value2);
							}
						}
					}
					else
					{
						// Non-quest flags take the pattern value as their integer value directly.
						Singleton<GameManager>.Instance.SetFlag(item, Singleton<MasterManager>.Instance.Flags.GetFlagPatterns(pattern, item));
					}
				}
			}
			// Quest markers are refreshed once, after every target flag has been written.
			Singleton<QuestMarkerManager>.Instance.Refresh();
			Singleton<MenuCursor>.Instance.Move(Singleton<MenuCursor>.Instance.Current);
		}

		private void OnCancelFlagPattern()
		{
			// Hides the preview panel before returning the cursor to the method column.
			_targetFlagPanel.SetActive(false);
			Singleton<MenuCursor>.Instance.MoveBack();
		}
	}
}
