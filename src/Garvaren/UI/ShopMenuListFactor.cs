/*
 * Draws one buy-list row: slot 4 is shown as-is as the price if it parses as an integer, otherwise
 * a dash, and slot 5 turns on the new icon.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
	/// <summary>ショップメニューの購入メニューのアイテムデータ</summary>
	public class ShopMenuListFactor : ShopmenuListFactorBase
	{
		/// <summary> 追加のテキスト </summary>
		public override void SetExtensionText(List<string> textList)
		{
			this._price.SetText(ShopmenuListFactorBase.noPrice, true);
			if (textList.Count >= 5 && !string.IsNullOrEmpty(textList[4]))
			{
				var currentCount = 0;
				if (int.TryParse(textList[4], out currentCount))
				{
					this._price.SetText(textList[4], true);
				}
			}

			this._newIcon.SetActive(false);
			if (textList.Count >= 6 && !string.IsNullOrEmpty(textList[5]) && textList[5] == ShopmenuListFactorBase.shopNewKey)
			{
				this._newIcon.SetActive(true);
			}

			// Unlike the exchange row, the base handling runs after the price and icon are set
			// here.
			base.SetExtensionText(textList);
		}
	}
}
