/*
 * Shows one dungeon map panel chosen by a fixed key. SetDungeon maps twelve keys to the first
 * twelve entries of the serialized panel list by index. A known key activates this root, hides
 * every panel and shows the matching one. The table is built before any check, so the list must
 * hold at least twelve entries even when the name is null.
 */
using System.Collections.Generic;
using UnityEngine;

using Pritavex.Core;

namespace Pritavex.UI.MainMenu
{
	// ダンジョンマップを管理するコントローラー
	public class MapDungeonController : MonoBehaviour
	{
		// ダンジョンパネル情報
		[SerializeField, Header("ダンジョンマップ")] 
		private List<GameObject> _dungeonPanel = new List<GameObject>();


		// マップを変更する
		public bool SetDungeon( string name)
		{
			// ---ダンジョンパネルの登録---
			Dictionary<string, GameObject> registerPanel = new Dictionary<string, GameObject>() {
				{ "D01",	_dungeonPanel[0] },
				{ "D02_01",	_dungeonPanel[1] },
				{ "D02_02",	_dungeonPanel[2] },
				{ "D03",	_dungeonPanel[3] },
				{ "D04",	_dungeonPanel[4] },
				{ "LI_01",	_dungeonPanel[5] },
				{ "LI_02",	_dungeonPanel[6] },
				{ "LI_03",	_dungeonPanel[7] },
				{ "OP",		_dungeonPanel[8] },
				{ "UT01",	_dungeonPanel[9] },
				{ "UT02",	_dungeonPanel[10] },
				{ "UT03",	_dungeonPanel[11] },
			};

			// nullのチェック
			if( string.IsNullOrEmpty( name))
				return false;

			// 指定したダンジョンがないか
			if( !registerPanel.ContainsKey( name))
			{
				// An unknown key hides the whole map root, so any panel shown earlier disappears
				// too. A null or empty name returns false earlier and leaves visibility as it was.
				this.gameObject.SetActive( false);
				return false;
			}

			// ルートを有効に
			this.gameObject.SetActive( true);

			// ---表示の切り替え---
			// 最初に全て非アクティブに
			foreach (var item in _dungeonPanel)
			{
				// Every listed panel is cleared first, so exactly one stays visible. Entries past
				// index eleven, which no key reaches, are always hidden here.
				item.SetActive( false);
			}
			// 指定したパネルを表示
			registerPanel[name].SetActive( true);

			return true;
		}
	} 
}
