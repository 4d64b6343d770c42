/*
 * Fills one checklist row for a quest checkpoint. Initialize keeps the quest master and bit, looks
 * up the checkpoint for that bit, and shows its description with a toggle that reflects the
 * quest's clear flag for the same bit.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.UI
{
	/// <summary>
	/// チェックポイント個別コントローラー
	/// </summary>
	public class CheckPointListElement : MonoBehaviour
	{
		protected static readonly string ERROR_TITLE = "<ERROR>";

		int _bit = 0;
		IQuestGuideMaster _mstQuest;
		ICheckPointMaster _mstCheckPoint = null;

#region VAL
		[SerializeField] Toggle _clearedToggle;
		[SerializeField] TextMeshProUGUI _title;
#endregion VAL


#region PUBLIC
		/// <summary>
		/// ビット
		/// </summary>
		public int Bit { get { return _bit; } }

		/// <summary>
		/// クエストガイドマスター
		/// </summary>
		public IQuestGuideMaster MstQuest { get { return _mstQuest; } }

		/// <summary>
		/// チェックポイントマスター
		/// </summary>
		public ICheckPointMaster MstCheckPoint { get { return _mstCheckPoint; } }

		virtual public bool Initialize( IQuestGuideMaster mstQuest, int bit)
		{
			_mstQuest = mstQuest;
			_bit = bit;
			_mstCheckPoint = mstQuest.GetCheckPoint( bit);

			// A missing checkpoint shows the error title with the toggle off and returns false,
			// leaving MstCheckPoint null for callers.
			if( _mstCheckPoint == null)
			{
				_title.text = ERROR_TITLE;
				_clearedToggle.isOn = false;
				return false;
			}

			_title.text = _mstCheckPoint.Description;

			_clearedToggle.isOn = QuestFlagManager.Instance.GetQuestClearFlag( mstQuest.QuestId, bit);

			return true;
		}
#endregion PUBLIC
	}
}
