/*
 * A single quest row in the guide list. Initialize sets the title and toggles from the quest's
 * bit-0 flags, OnExec flips the quest's active state unless the quest is cleared, and Update
 * copies the active state into the toggle every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.UI
{
	public class QuestListElement : MonoBehaviour
	{
		protected static readonly string ERROR_TITLE = "<ERROR>";

		[SerializeField] private TextMeshProUGUI _title;
		[SerializeField] private Toggle _activeToggle;
		[SerializeField] private Toggle _clearedToggle;

		private IQuestGuideMaster _mstQuest;
		public IQuestGuideMaster MstQuest { get { return _mstQuest; } }

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="mstQuest">対象のクエスト情報.</param>
		public virtual void Initialize(IQuestGuideMaster mstQuest)
		{
			// The error title is shown before throwing, so a row that fails to initialize is
			// visible on screen.
			if (mstQuest == null)
			{
				_title.text = ERROR_TITLE;
				throw new System.ArgumentException("<ERROR> param 'mstQuest' must not null.");
			}

			_mstQuest = mstQuest;
			_title.text = MstQuest.QuestName;
			// A cleared quest's active toggle cannot be used.
			_activeToggle.interactable = !IsCleared();
			_clearedToggle.isOn = IsCleared();
		}

		/// <summary>
		/// 受注しているか
		/// </summary>
		/// <returns>受注している場合はtrue.</returns>
		public bool IsOrdered()
		{
			return QuestFlagManager.Instance.GetQuestReleaseFlag(MstQuest.QuestId, 0);
		}

		/// <summary>
		/// クリアしているか
		/// </summary>
		/// <returns>クリアしている場合はtrue.</returns>
		public bool IsCleared()
		{
			return QuestFlagManager.Instance.GetQuestClearFlag(MstQuest.QuestId, 0);
		}

		/// <summary>
		/// 実行(トグル切り替え)
		/// </summary>
		public void OnExec()
		{
			if (IsCleared() == false)
			{
				if (GameManager.Instance.IsActiveQuest(_mstQuest.QuestId))
				{
					GameManager.Instance.ActivateQuest(_mstQuest.QuestId, false);
				}
				else
				{
					GameManager.Instance.ActivateQuest(_mstQuest.QuestId, true);
				}
			}
		}

		// クエスト状態監視用
		protected virtual void Update()
		{
			_activeToggle.isOn = GameManager.Instance.IsActiveQuest(_mstQuest.QuestId);
		}
	}
}
