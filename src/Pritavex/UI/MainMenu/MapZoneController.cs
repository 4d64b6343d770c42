/*
 * Drives the zone map's highlight panels and the covers over unexplored zones. SetQuestZone turns
 * a quest ID into a zone key through a fixed table and passes it to SetZone. It sends NONE when
 * the quest is not listed. SetZone then shows only that zone's highlight panel. Covers are handled
 * separately: SetDefaultCover shows them all and ClearCover hides one at a time.
 */
using System.Collections.Generic;
using UnityEngine;

using Pritavex.Core;

namespace Pritavex.UI.MainMenu
{
	// ゾーンマップを管理するコントローラー
	public class MapZoneController : MonoBehaviour
	{
		// ゾーン/ダンジョンの明滅パネル
		[SerializeField, Header("ゾーン明滅パネル")]
		private List<GameObject> _zonePanel = new List<GameObject>(); 
		// 目隠しの画像
		[SerializeField, Header("未踏破ゾーン目隠し")]
		private List<GameObject> _zoneCover = new List<GameObject>(); 

		// Start is called before the first frame update
		void Start()
		{
			
		}

		// 全ゾーンの情報を目隠しにする
		public void SetDefaultCover()
		{
			// 全ゾーンの目隠しを表示
			foreach (var item in _zoneCover)
			{
				// Shows every cover, which undoes earlier ClearCover calls; reveal zones only
				// after this has run.
				item.SetActive( true);
			}
		}

		// クエスト受注により、対象のゾーンを表示する
		// ゾーンマップ画面は「今いるマップ」以外に、
		// 別マップかつ、未訪問の場合は「明滅枠がついていない」
		// クエストクリア状態でも遺跡マップの都市Zoneなど、明滅枠がつかないゾーンがある。
		public void SetQuestZone( string name)
		{
			// ---クエストゾーンの登録---
			Dictionary<string, string> registerPanel = new Dictionary<string, string>() {
				{ "M_QM_MAIN_0010_0020", "Z01" },
				{ "M_QM_MAIN_0020_0010", "Z01" },

				{ "M_QM_MAIN_0020_0020", "Z02" },
				{ "M_QM_MAIN_0030_0030", "Z04" },

				{ "M_QM_MAIN_0020_0030", "Z03" },
				{ "M_QM_MAIN_0035_0020", "Z03" },

				{ "M_QM_MAIN_0043_0010", "Z05" },
				{ "M_QM_MAIN_0045_0010", "Z05" },
				{ "M_QM_MAIN_0050_0010", "Z05" },
				{ "M_QM_MAIN_0050_0020", "Z05" },
				{ "M_QM_MAIN_0050_0030", "Z05" },

				{ "M_QM_SUB_0005_010", "Z01" },
				{ "M_QM_SUB_0005_020", "Z01" },
				{ "M_QM_SUB_0005_030", "Z01" },

				{ "M_QM_SUB_0010_010", "Z01" },
				
				{ "M_QM_SUB_0030_010", "Z02" },

				{ "M_QM_SUB_0040_010", "Z03" },
				{ "M_QM_SUB_0040_020", "Z03" },
			};

			// マップ名が不正、あるいはクエストを受けていないだろうマップなら
			// 全ゾーンオフにする
			if( string.IsNullOrEmpty( name))
			{
				// NONE is not a zone key, so SetZone ends up hiding every highlight panel.
				SetZone( "NONE");
				return ;
			}
			if( !registerPanel.ContainsKey( name))
			{
				SetZone( "NONE");
				return;
			}

			// For example, M_QM_MAIN_0030_0030 maps to Z04, which SetZone resolves to
			// _zonePanel[3].
			SetZone( registerPanel[name]);
		}

		// クエストを受けてどのゾーンに移動しても表示されるようにする。
		// 全体マップ特有の処理かもしれない
		// クエスト進行状況変更イベントを聞いて使用する
		public void SetZone( string name)
		{
			// The lookup is built before the null check, so _zonePanel needs at least seven
			// entries on every call.
			Dictionary<string, GameObject> registerPanel = new Dictionary<string, GameObject>() {
				{ "Z01",			_zonePanel[0] },
				{ "Z02",			_zonePanel[1] },
				{ "Z03",			_zonePanel[2] },
				{ "Z04",			_zonePanel[3] },
				{ "Z05",			_zonePanel[4] },
				{ "Z06",			_zonePanel[5] },
				{ "Z07",			_zonePanel[6] },
			};

			// 入力内容(null)を防ぐ
			if( string.IsNullOrEmpty( name))
				return ;

			// 全非表示用の指定
			if( name == "NONE")
			{
				// クエストを受注したゾーンを非表示
				foreach (var item in _zonePanel)
				{
					// NONE then falls into the unknown-key branch below, which hides the panels
					// again and returns without touching the root.
					item.SetActive( false);
				}
			}

			// 指定したダンジョンがないか
			if( !registerPanel.ContainsKey( name))
			{
				// クエストを受注したゾーンを非表示
				foreach (var item in _zonePanel)
				{
					// An unknown key hides the highlight panels but leaves this object's own
					// active state unchanged.
					item.SetActive( false);
				}

				return;
			}

			// ルートを有効に
			this.gameObject.SetActive( true);

			// ---表示の切り替え---
			// 最初に全て非アクティブに
			foreach (var item in _zonePanel)
			{
				item.SetActive( false);
			}
			// 指定したパネルを表示
			registerPanel[name].SetActive( true);
		}

		// 指定ゾーンの目隠し画像を非表示にする
		public void ClearCover( string name)
		{
			// Uses the same Z01 to Z07 order as SetZone, indexing _zoneCover. Empty or unknown
			// names are ignored.
			Dictionary<string, GameObject> registerPanel = new Dictionary<string, GameObject>() {
				{ "Z01",			_zoneCover[0] },
				{ "Z02",			_zoneCover[1] },
				{ "Z03",			_zoneCover[2] },
				{ "Z04",			_zoneCover[3] },
				{ "Z05",			_zoneCover[4] },
				{ "Z06",			_zoneCover[5] },
				{ "Z07",			_zoneCover[6] },
			};

			// 入力内容(null)を防ぐ
			if( string.IsNullOrEmpty( name))
				return ;

			// 指定したダンジョンがないか
			if( !registerPanel.ContainsKey( name))
			{
				return;
			}

			// 指定したパネルを非表示
			registerPanel[name].SetActive( false);
		}

		// 指定ゾーンの目隠し画像を非表示/表示にする
		public void SetCover( string name, bool setFlag)
		{

		}
	} 
}
