/*
 * Holds selection data. SelectionElement exposes an index and a text label set in the inspector,
 * plus a settable Activate flag. SelectionInfo carries one chosen action with its actor, data and
 * targets.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Pritavex.Battle;

namespace Pritavex.UI
{
	public class SelectionElement : MonoBehaviour
	{
		public bool Activate { get; set; }
		[SerializeField] private int _selectionIndex;
		/// <summary>
		/// Set only in the inspector; read-only from code.
		/// </summary>
		public int SelectionIndex { get { return _selectionIndex; } }

		[SerializeField] private TextMeshProUGUI _text;

		public TextMeshProUGUI GetText()
		{
			return _text;
		}
	}

	public class SelectionInfo
	{
		/// <summary>選択行動の実行キャラクタ</summary>
		public ReferenceHelper actionCharacter;
		/// <summary>選択行動の種類</summary>
		public ActionType actionType;
		/// <summary>選択行動で使用するデータ</summary>
		public object data1;
		/// <summary>選択行動で使用するデータ</summary>
		public object data2;
		/// <summary>選択行動で対象となった相手</summary>
		public ReferenceHelper selectTarget;
		/// <summary>操作モデル(true:ユーザー/false:エネミー)</summary>
		public bool changeBoarding;
		/// <summary>選択行動で決まった確定相手</summary>
		public List<ReferenceHelper> decidedTargets = new List<ReferenceHelper>();
	}
}
