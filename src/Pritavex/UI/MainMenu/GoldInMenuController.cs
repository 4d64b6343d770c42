/*
 * Shows the GameManager's gold in a TextMeshPro text, refreshing on enable and whenever UpdateGold
 * is called, if a GameManager exists.
 */
using Pritavex.Core;
using TMPro;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
	public class GoldInMenuController : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _goldText;

		private void OnEnable()
		{
			UpdateGold();
		}

		public void UpdateGold()
		{
			if ((bool)Singleton<GameManager>.Instance)
			{
				_goldText.text = Singleton<GameManager>.Instance.Gold.ToString();
			}
		}
	}
}
