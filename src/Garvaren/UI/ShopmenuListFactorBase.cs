/*
 * Base for shop list rows. It holds the price text and the new icon, plus two shared keys:
 * shopNewKey marks a new row in extension slot 5, and noPrice is the dash shown when no number is
 * given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
	public class ShopmenuListFactorBase : ItemMenuListFactor
	{
		/// <summary>価格</summary>
		[SerializeField]
		[Header("価格")]
		protected MenuText _price;
		
		/// <summary>Newアイコン</summary>
		[SerializeField]
		[Header("Newアイコン")]
		protected GameObject _newIcon;

		/// <summary>新規キー</summary>
		public static readonly string shopNewKey = "new";
		/// <summary>無価格キー</summary>
		protected const string noPrice = "-";
	}
}
