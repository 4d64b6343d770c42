/*
 * Builds the quest guide menu. Open lists every quest whose bit-0 release flag is set, links their
 * cursor targets into a vertical chain and focuses the first one. Focusing a row calls
 * ShowQuestDetails, which rebuilds the checkpoint list and description. Close closes the header
 * tabs and hides the first child, which Open shows.
 */
using UnityEngine;
using TMPro;
using Pritavex.Core;

namespace Pritavex.UI
{
	public class QuestGuideController : Singleton<QuestGuideController>
	{
		[SerializeField] private Transform _questList;
		[SerializeField] private Transform _checkPointList;
		[SerializeField] private TextMeshProUGUI _description;

		[SerializeField] private GameObject _prefabQuest;
		[SerializeField] private GameObject _prefabCheckPoint;

		[SerializeField] private Transform _header;
		[SerializeField] private MenuTab _defaultTab;

		public void Open()
		{
			// Removes rows left from an earlier Open before the list is rebuilt.
			RemoveListElements<QuestListElement>(_questList);

			MenuCursorTarget first = null;
			MenuCursorTarget previous = null;

			foreach (var id in MasterManager.Instance.Quests.Keys)
			{
				var quest_mst = MasterManager.Instance.Quests[id];

				if (QuestFlagManager.Instance.GetQuestReleaseFlag(quest_mst.QuestId, 0) == true)
				{
					var quest = Instantiate(_prefabQuest).GetComponent<QuestListElement>();
					quest.Initialize(quest_mst);
					quest.gameObject.name = quest_mst.QuestId;

					quest.transform.SetParent(_questList);
					quest.transform.localScale = Vector3.one;

					var cursorTarget = quest.GetComponent<MenuCursorTarget>();
					if (cursorTarget != null)
					{
						if (first == null)
						{
							first = cursorTarget;
						}
						// Up and Down follow the key order of the master data, so the first row
						// has no Up and the last row has no Down.
						if (previous != null)
						{
							previous.Down = quest.GetComponent<MenuCursorTarget>();
						}
						cursorTarget.Up = previous;
						previous = cursorTarget;

						// The quest variable is declared inside the loop body, so each listener
						// shows its own row.
						cursorTarget.OnFocus.AddListener(
							(sendor) =>
							{
								ShowQuestDetails(quest);
							});
					}
				}
			}

			// If no quest is released, the cursor stays where it was.
			if (first != null)
			{
				MenuCursor.Instance.ResetCurrent(first);
			}

			_defaultTab?.Open();

			transform.GetChild(0).gameObject.SetActive(true);
		}

		public void Close()
		{
			foreach (Transform child in _header)
			{
				var tab = child.GetComponent<MenuTab>();
				tab?.Close();
			}

			transform.GetChild(0).gameObject.SetActive(false);
		}

		/// <summary>
		/// リスト要素を全て削除する
		/// </summary>
		/// <typeparam name="T">削除対象の型.</typeparam>
		/// <param name="list">対象のリストのトランスフォーム.</param>
		public void RemoveListElements<T>(Transform list) where T : MonoBehaviour
		{
			// Destroy takes effect at the end of the frame, so the old children remain in the list
			// alongside new ones until then.
			foreach (Transform transform in list)
			{
				var element = transform.GetComponent<T>();
				if (element != null)
				{
					Destroy(element.gameObject);
				}
			}
		}

		/// <summary>
		/// クエスト詳細を表示
		/// </summary>
		/// <param name="quest">対象のクエスト情報.</param>
		public void ShowQuestDetails(QuestListElement quest)
		{
			RemoveListElements<CheckPointListElement>(_checkPointList);

			_description.text = quest.MstQuest.Description;
			// Only released checkpoints other than bit 0 are listed.
			foreach (var cp in quest.MstQuest.CheckPoints)
			{
				if (cp.Bit == 0)
				{
					continue;
				}
				if (QuestFlagManager.Instance.GetQuestReleaseFlag(quest.MstQuest.QuestId, cp.Bit))
				{
					var element = Instantiate(_prefabCheckPoint).GetComponent<CheckPointListElement>();
					element.Initialize(quest.MstQuest, cp.Bit);
					element.gameObject.name = $"{quest.MstQuest.QuestId} [{cp.Bit}]";

					element.transform.SetParent(_checkPointList);
					element.transform.localScale = Vector3.one;
				}
			}
		}
	}
}
