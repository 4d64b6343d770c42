/*
 * Builds the wanted-monster list for a main menu page and shows details for the focused row.
 * Initialize stores the owning menu and fills the list from wanted master data, reading each row's
 * reveal state from a game integer flag. Unless focusFlag is set, it also clears the detail panel,
 * moves the cursor into the list and activates it. Focusing a row restarts a coroutine that shows
 * the panel disabled, waits half a second, then enables it. Cancelling hides the panel, pops the
 * cursor history and hands control back to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
	public class WantedInfomation : MonoBehaviour
	{
		/// <summary>
		/// Row type that carries the reveal state and enemy master record, so focus callbacks can
		/// look up details by list index.
		/// </summary>
		private class ListControllerParameterMonster : ListControllerParameterBase
		{
			public bool openFlag;

			/// <summary>
			/// Set only when the wanted flag is at least 2; it always implies openFlag.
			/// </summary>
			public bool destroyedFlag;

			public MmEnemy.Param masterData;
		}

		[SerializeField]
		[Header("詳細パネル")]
		private LibraryWantedInfo _libraryWantedInfo;

		[SerializeField]
		[Header("リストコントローラ")]
		private ListController _listControllerWanted;

		private DataMenu _dataMenu;

		/// <summary>
		/// Holds the rows in the same order as those given to the list controller, so callback ids
		/// index it directly.
		/// </summary>
		private List<ListControllerParameterMonster> _listMonster = new List<ListControllerParameterMonster>();

		/// <summary>
		/// Kept so that a new focus stops the previous update before starting another, leaving one
		/// coroutine writing the panel.
		/// </summary>
		private Coroutine _updateCoroutine;

		public void Initialize(DataMenu dataMenu, MenuCursorTarget currentCursor, bool focusFlag)
		{
			_dataMenu = dataMenu;
			MakeMonsterList(_listControllerWanted, _listMonster);
			if (!focusFlag)
			{
				_libraryWantedInfo.SetEmpty();
				_libraryWantedInfo.gameObject.SetActive(true);
				Singleton<MenuCursor>.Instance.MoveInto(_listControllerWanted.GetComponent<MenuCursorTarget>());
				// The pushed history entry is popped again in CancelMonster.
				Singleton<MenuCursor>.Instance.MoveHistoryPush();
				_listControllerWanted.SetActive(true);
			}
		}

		private void MakeMonsterList(ListController listControllerMonster, List<ListControllerParameterMonster> listMonster)
		{
			listControllerMonster.gameObject.SetActive(true);
			IReadOnlyList<MmWanted.Param> wanteds = Singleton<MasterManager>.Instance.Wanteds.List;
			listMonster.Clear();
			foreach (MmWanted.Param item in wanteds)
			{
				bool listed = false;
				// Skips omitted monsters and ids missing from the enemy master, so Find below has
				// an entry to return.
				listed = !UiUtils.IsOmitMonster(item.EnemyId) && Singleton<MasterManager>.Instance.Enemies.Dict.ContainsKey(item.EnemyId);
				if (listed)
				{
					ListControllerParameterMonster listControllerParameterMonster = new ListControllerParameterMonster();
					MmEnemy.Param param = Singleton<MasterManager>.Instance.Enemies.Find(item.EnemyId);
					string enemyName = param.Name;
					MmWanted.Param param2 = Singleton<MasterManager>.Instance.Wanteds.Dict[item.EnemyId];
					// For example, a flag value of 3 gives an opened, destroyed row; 1 gives an
					// opened row only; 0 hides the name as "？？？".
					if (Singleton<GameManager>.Instance.GetIntegerFlag(param2.FlagName) >= 2)
					{
						listControllerParameterMonster.openFlag = true;
						listControllerParameterMonster.destroyedFlag = true;
					}
					else if (Singleton<GameManager>.Instance.GetIntegerFlag(param2.FlagName) > 0)
					{
						listControllerParameterMonster.openFlag = true;
						listControllerParameterMonster.destroyedFlag = false;
					}
					else
					{
						enemyName = "？？？";
						listControllerParameterMonster.openFlag = false;
						listControllerParameterMonster.destroyedFlag = false;
					}
					listControllerParameterMonster.Initialize(ListController.FactorType.NAME_ONLY, enemyName, false);
					listControllerParameterMonster.SetSeal(true);
					listControllerParameterMonster.masterData = param;
					listControllerParameterMonster.SetSortValue(param.HpMax, param.Attack, param.Defend, param.Agility, param.Exp);
					listMonster.Add(listControllerParameterMonster);
				}
			}
			if (listMonster.Count == 0)
			{
				// Placeholder row shown when no wanted entry qualifies; its masterData is left
				// unset.
				ListControllerParameterMonster listControllerParameterMonster2 = new ListControllerParameterMonster();
				listControllerParameterMonster2.Initialize(ListController.FactorType.NAME_ONLY, "このタイプがマスターデータにいない", false);
				listMonster.Add(listControllerParameterMonster2);
			}
			EnemyEntity entity = null;
			// Resets the detail panel with no entity before any row is focused.
			_libraryWantedInfo.SetUpParameter(entity, isNew: false, enable: true);
			List<ListControllerParameterBase> rows = new List<ListControllerParameterBase>();
			rows.AddRange(listMonster);
			listControllerMonster.SetMode(ListController.Mode.MAIN_MENU, false);
			// The list starts at index 0; callback ids index _listMonster, which holds the same
			// items in the same order as rows.
			listControllerMonster.Initialize(rows, 0, 8, DecideMonster, CancelMonster, FocusMonster);
			listControllerMonster.SetExtensionCallBack(Left, Right);
		}

		private void DecideMonster(int id)
		{
		}

		private void CancelMonster(int id)
		{
			// Hides the panel and restores the cursor before notifying the menu that the list was
			// cancelled.
			_libraryWantedInfo.gameObject.SetActive(value: false);
			Singleton<MenuCursor>.Instance.MoveHistoryPop();
			Singleton<MenuCursor>.Instance.MoveBack();
			_dataMenu.OnCancelListItem_WantedInfo();
		}

		private void FocusMonster(int id)
		{
			if (_libraryWantedInfo != null)
			{
				// The id is the row index, read against _listMonster.
				UpdateMonsterDetail(_listMonster[id].masterData.EnemyId, _listMonster[id].openFlag, _listMonster[id].destroyedFlag);
			}
		}

		private void UpdateMonsterDetail(string enemyID, bool openFlag, bool destroyFlag)
		{
			if (!(_libraryWantedInfo == null))
			{
				// The entity key is the enemy id prefixed with "monster:".
				EnemyEntity entity = EnemyEntity.Create("monster:" + enemyID, enemyID);
				if (_updateCoroutine != null)
				{
					StopCoroutine(_updateCoroutine);
				}
				_libraryWantedInfo.gameObject.SetActive(value: true);
				_updateCoroutine = StartCoroutine(MonsterParamUpdate(entity, openFlag, destroyFlag));
			}
		}

		private IEnumerator MonsterParamUpdate(EnemyEntity entity, bool openFlag, bool destroyFlag)
		{
			// Unopened rows pass a null entity in both phases, so the panel never shows their
			// data.
			if (!openFlag)
			{
				EnemyEntity entity2 = null;
				_libraryWantedInfo.SetUpParameter(entity2, isNew: false, enable: true);
			}
			else
			{
				_libraryWantedInfo.SetUpParameter(entity, isNew: false, enable: false);
			}
			float paramUpdateWaitTime = 0f;
			// Counts unscaled time, so the half-second wait still ends when Time.timeScale is
			// zero.
			while (paramUpdateWaitTime < 0.5f)
			{
				paramUpdateWaitTime += Time.unscaledDeltaTime;
				yield return null;
			}
			if (!openFlag)
			{
				EnemyEntity entity3 = null;
				_libraryWantedInfo.SetUpParameter(entity3, isNew: false, enable: true);
			}
			else
			{
				// destroyFlag is passed as isNew, so destroyed entries are flagged new in the
				// final panel state.
				_libraryWantedInfo.SetUpParameter(entity, destroyFlag, enable: true);
			}
			yield return null;
		}

		private void Left()
		{
		}

		private void Right()
		{
		}

		private void OnEnable()
		{
		}

		private void OnDisable()
		{
		}
	}
}
