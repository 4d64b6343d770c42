/*
 * One selectable drink entry: Setup resolves its master record from _itemId, giving BarMenu that
 * record's FlagId and a cursor target.
 */
using System;
using Pritavex.Core;
using TMPro;
using UnityEngine;

namespace Pritavex.UI
{
	public class BarMenuElement : MonoBehaviour
	{
		[SerializeField]
		private string _itemId;

		[SerializeField]
		private MenuCursorTarget _target;

		[SerializeField]
		private int _index;

		[SerializeField]
		private TextMeshProUGUI[] _textMenu;

		private string _flagId;

		public string FlagId
		{
			get
			{
				return _flagId;
			}
		}

		public MenuCursorTarget MenuCursorTarget
		{
			get
			{
				return _target;
			}
		}

		public int Index
		{
			get
			{
				return _index;
			}
		}

		public void Setup(int i)
		{
			_index = i;
			// The flag id and the label both come from the record found by _itemId, and every text
			// field gets the same message.
			_flagId = Singleton<MasterManager>.Instance.Alcohol.Find(_itemId).FlagId;
			TextMeshProUGUI[] textMenu = _textMenu;
			foreach (TextMeshProUGUI textMeshProUGUI in textMenu)
			{
				textMeshProUGUI.text = TextUtils.GetMessage(Singleton<MasterManager>.Instance.Alcohol.Find(_itemId).MsgId);
			}
			// Falls back to a MenuCursorTarget on this object when none was assigned.
			if (_target == null)
			{
				_target = GetComponent<MenuCursorTarget>();
			}
		}
	}
}
