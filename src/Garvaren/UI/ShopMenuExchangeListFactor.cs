/*
 * Draws one exchange-list row from the positional extensionText slots filled by ShopMenuExchange:
 * the token cost in the price field, a new icon, and an exchanged icon with its own text colours.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
	/// <summary>ショップメニューの購入メニューのアイテムデータ</summary>
	public class ShopMenuExchangeListFactor : ShopmenuListFactorBase
	{
		/// <summary>交換済みアイコン</summary>
		[SerializeField]
		[Header("交換済みアイコン")]
		private GameObject _exchangedIcon;

		/// <summary>アイテム名（選択時）</summary>
		[SerializeField]
		[Header("アイテム名（選択時）")]
		private MenuText _selectedText;

		/// <summary>交換済み文字色（通常）</summary>
		[SerializeField]
		[Header("交換済み文字色（通常時）")]
		private Color _exchangedColorNormal;

		/// <summary>交換済み文字色（選択時）</summary>
		[SerializeField]
		[Header("交換済み文字色（選択時）")]
		private Color _exchangedColorSelected;

		/// <summary>交換済みキー</summary>
		public const string ecxhandedKey = "exchanged";

		/// <summary> 追加のテキスト </summary>
		public override void SetExtensionText(List<string> textList)
		{
			// The base handling runs first, so the fields set below win over anything it sets.
			base.SetExtensionText(textList);

			// The dash is the default. It is replaced only when slot 4 parses as an integer, which
			// is then formatted through GetStackItemListName with an empty name.
			this._price.SetText(ShopmenuListFactorBase.noPrice, true);
			if (textList.Count >= 5 && !string.IsNullOrEmpty(textList[4]))
			{
				var currentCount = 0;
				if (int.TryParse(textList[4], out currentCount))
				{
					this._price.SetText(UiUtils.GetStackItemListName(string.Empty, currentCount), true);
				}
			}

			this._newIcon.SetActive(false);
			if (textList.Count >= 6 && !string.IsNullOrEmpty(textList[5]) && textList[5] == ShopmenuListFactorBase.shopNewKey)
			{
				this._newIcon.SetActive(true);
			}

			// The icon is turned off on each call. The exchanged icon and colours are applied only
			// when slot 6 equals ecxhandedKey.
			this._exchangedIcon.SetActive(false);
			if (textList.Count >= 7 && !string.IsNullOrEmpty(textList[6]) && textList[6] == ShopMenuExchangeListFactor.ecxhandedKey)
			{
				this._exchangedIcon.SetActive(true);
				this._normalText.color = _exchangedColorNormal;
				this._selectedText.color = _exchangedColorSelected;
			}
		}

	}
}
