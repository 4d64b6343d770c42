/*
 * Builds map icons from the travel point master data and controls which of them are visible.
 * Initialize destroys the old icons and clones the prefab for each master entry whose ID has a
 * hard-coded map coordinate. It records that ID at the same index in a parallel list and ends by
 * showing only the first master entry's point. The two show methods hide every travel icon and
 * then reveal those whose recorded ID matches, either directly or through the quest-to-point
 * table. Only the travel lists are filled here.
 */
using System.Collections.Generic;
using UnityEngine;

using Pritavex.Core;

namespace Pritavex.UI.MainMenu
{
	// マップのアイコンを生成・管理するスクリプト
	public class MapPointGenerator : MonoBehaviour
	{
		// --- アイコンのグループ ---
		public enum GroupType
		{
			ALWAYS,	// 常時表示系
			TRAVEL,	// 過去に訪れたときに表示する（トラベルポイント解放したとき）
			QUEST,	// クエストを受けたときに表示するタイプ
		}

		/// <summary>
		/// Template cloned for each placed icon. Clones are parented under this object, so the
		/// coordinates in the table are local to it.
		/// </summary>
		[SerializeField, Header("生成元アイコン")]
		private GameObject _sourceIconPrefab;

		// アイコン情報
		private List<GameObject> _iconAlways = new List<GameObject>();
		/// <summary>
		/// _iconTravel and _iconTravelID are parallel lists: index i of the ID list names the icon
		/// at index i. They are added to and cleared together so those indexes stay aligned.
		/// </summary>
		private List<GameObject> _iconTravel = new List<GameObject>();
		private List<string> _iconTravelID = new List<string>();
		private List<GameObject> _iconQuest = new List<GameObject>();
		private List<string> _iconQuestID = new List<string>();

		// 各ポイント座標の辞書型 前は Z00_T000 という形式だったけど、新しく変更されたのでここでもそれを適用しました
		private Dictionary<string, Vector2> travelPointPositionDictonary = new Dictionary<string, Vector2>()
		{
			// Zone01
			{ "IB_T010",		new Vector2(704,-362 )},	// 紅玉の都

			{ "Z01_T010",		new Vector2(701,-422 )},	// Stigma Stowne
			{ "Z01_T020",		new Vector2(690,-362 )},	// Ifna Prairie
			{ "Z01_T030",		new Vector2(683,-217 )},	// Canyon Cliffs
			{ "Z01_T040",		new Vector2(828,-317 )},	// Boiling Sulfur Well
			{ "Z01_T050",		new Vector2(829,-273 )},	// Fallen Home
			{ "Z01_T060",		new Vector2(739,-117 )},	// Mount Falea

			// Zone02
			{ "Z02_T010",		new Vector2(768,43 )},	// Bergen Hague
			{ "Z02_T020",		new Vector2(741,109 )},	// Veilrift Trail
			{ "Z02_T030",		new Vector2(765,134 )},	// Underground Ruins
			// Zone03
			{ "Z03_T010",		new Vector2(803,294 )},	// Ferodine Clocktower
			{ "Z03_T020",		new Vector2(671,394 )},	// Transport Center
			// Zone04
			{ "Z04_T010",		new Vector2(606,107 )},	// Serieyute's Path
			{ "Z04_T020",		new Vector2(548,-13 )},	// Perea Ruins
			{ "Z04_T030",		new Vector2(400,-13 )},	// Shiarna Ruins
			{ "Z04_T040",		new Vector2(342,95 )},	// Necrose Shrine
			{ "Z04_T050",		new Vector2(242, 197)},	// Vivorhin's Pass
			{ "Z04_T060",		new Vector2(208,31 )},	// Aluna Well
			// Zone05
			{ "Z05_T010",		new Vector2(187,-90 )},	// Reeka
			{ "Z05_T020",		new Vector2(129,-203 )},	// Esort
			// Zone06
			{ "Z06_T010",		new Vector2(301,-243 )},	// Entrance Facility
			{ "Z06_T020",		new Vector2(404,-259 )},	// Surface Facility
			{ "Z06_T030",		new Vector2(458,-322 )},	// Underground Facility
			
			// ダンジョンポイント
			{ "UT01_T010",		new Vector2(701,376 )},	// アマレッティオの工房
			{ "UT01_T020",		new Vector2(659,174 )},	// ダンジョン:地下城砦
			{ "UT02_T010",		new Vector2(643,111 )},	// ミッドビショップの館
			{ "UT03_T010",		new Vector2(201,6 )},	// 龍王の遺跡
			{ "UT03_T020",		new Vector2(227,-75 )},	// 瘴気龍の遺跡
			{ "UT03_T030",		new Vector2(263,-289 )},	// ダンジョン:慈愛の女神の遺跡

			{ "D01_T010",		new Vector2(845,-283 )},	// ビヒリアハーベスト
			{ "D02_T010",		new Vector2(720,113 )},	// ベルゲンヘイグ訓練場
			{ "D03_T010",		new Vector2(657,261 )},	// フェロディーネ・クロックタワー
			{ "D04_T010",		new Vector2(231,210 )},	// ヴィヴォルヒンの峠

			{ "LI_T010",		new Vector2(573,347 )},	// ルシアゴーレム演習所

			// 20240828 宝箱追加
			{ "Z02_T040",		new Vector2(742,-12 )},	// ペレア遺跡側
			{ "Z03_T030",		new Vector2(737,201 )},	// フェロディーネ
			{ "Z03_T040",		new Vector2(637,268 )},	// フェロディーネ

			{ "Z01_T070",		new Vector2(771,-242 )},	// 献死下現の塔

			{ "Z07_T010",		new Vector2(515,-332 )},	// 林間館
		};



		// クエスト依頼場所
		private Dictionary<string, string> QuestPointDictonary = new Dictionary<string, string>()
		{
			// ゾーン01：都市アレクレスト
			{ "M_QM_MAIN_0010_0030",	"IB_T010" },
			{ "M_QM_MAIN_0010_0040",	"IB_T010" },
			
			// ゾーン01以外
			{ "M_QM_MAIN_0030_0020",	"UT02_T010" },
			{ "M_QM_MAIN_0030_0040",	"LI_T010" },
			{ "M_QM_MAIN_0030_0050",	"LI_T010" },

			{ "M_QM_MAIN_0043_0020",	"UT03_T010" },
			{ "M_QM_MAIN_0035_0010",	"UT01_T010" },
			{ "M_QM_MAIN_0035_0020",	"UT01_T010" },
			{ "M_QM_MAIN_0035_0030",	"UT01_T010" },

			{ "M_QM_MAIN_0040_0010",	"D04_T010" },
			{ "M_QM_MAIN_0040_0020",	"UT03_T010" },

			{ "M_QM_MAIN_0045_0020",	"UT03_T010" },

			// ゾーン01：都市アレクレスト
			{ "M_QM_SUB_0020_010",		"IB_T010" },	// ゾーン02へ向かう途中(Z01_T040マップ)
			{ "M_QM_SUB_0020_020",		"IB_T010" },	// ゾーン02へ向かう途中(Z01_T010マップ)
			{ "M_QM_MAIN_0030_0060",	"IB_T010" },

			// ゾーン01以外
			{ "M_QM_MAIN_0020_0040",	"LI_T010" },
			{ "M_QM_MAIN_0020_0050",	"LI_T010" },

			{ "M_QM_SUB_0010_020",		"IB_T010" },	// ブルーデッサン(攻撃イベント終了後)
			{ "M_QM_SUB_0030_020",		"IB_T010" },	// 目覚めぬジュゴン(攻撃イベント終了後)

			{ "M_QM_SUB_0050_010",		"LI_T010" },
			{ "M_QM_SUB_0050_020",		"LI_T010" },

			{ "M_QM_MAIN_0025_0010",	"LI_T010" },	// フェロディーネ
			{ "M_QM_MAIN_0025_0020",	"LI_T010" },	// フェロディーネ
		};

		// Start is called before the first frame update
		void Start()
		{
			
		}

		// アイコンのグループ毎の表示を切り替える
		public void ChangeGroupVisible( GroupType type, bool visibleFlag)
		{
			// Sets the active state of every icon in the chosen group. A group with no icons
			// changes nothing.
			switch( type)
			{
				case GroupType.ALWAYS:
					foreach (var item in _iconAlways)
					{
						item.SetActive( visibleFlag);
					}
				break;
				case GroupType.TRAVEL:
					foreach (var item in _iconTravel)
					{
						item.SetActive( visibleFlag);
					}
				break;
				case GroupType.QUEST:
					foreach (var item in _iconQuest)
					{
						item.SetActive( visibleFlag);
					}
				break;
			}
		}

		// 全アイコン削除
		private void DestroyAllIcon()
		{
			// 削除
			foreach (var item in _iconAlways)
			{
				// GameObject.Destroy is deferred to the end of the frame, and the lists still hold
				// these references until Initialize clears them.
				GameObject.Destroy( item);
			}
			foreach (var item in _iconTravel)
			{
				GameObject.Destroy( item);
			}
			foreach (var item in _iconQuest)
			{
				GameObject.Destroy( item);
			}
		}

		// アイコン資源の生成
		public void Initialize()
		{
			// Old icons are removed first so repeated calls don't stack duplicates under this
			// object.
			DestroyAllIcon();

			// --- アイコンの登録 ---
			// アイコンリストのクリア
			_iconAlways.Clear();
			_iconTravel.Clear();
			// Each ID list is cleared together with its icon list, which keeps the parallel
			// indexes in step.
			_iconTravelID.Clear();
			_iconQuest.Clear();
			_iconQuestID.Clear();
			// 各トラベルポイントのデータを取る
			var travelMaster = MasterManager.Instance.TravelPoint.List;
			// 各トラベルポイントIDからアイコン生成してリストに登録
			for (int iconID = 0; iconID < travelMaster.Count; iconID++)
			{
				// Master entries without a coordinate get no icon, so icon indexes can lag behind
				// master indexes. For example, if entry 1 has no position, entry 2 becomes icon 1.
				if( travelPointPositionDictonary.ContainsKey(travelMaster[iconID].TravelPointId))
				{
					GameObject iconInst = GameObject.Instantiate( _sourceIconPrefab, this.gameObject.transform);
					// The clone is created hidden; SetTravelPointIconVisible decides afterwards
					// which icon shows.
					iconInst.SetActive( false);
					Vector2 mapPosition = travelPointPositionDictonary[travelMaster[iconID].TravelPointId];
					// The 2D table coordinate is placed in the parent's local space with z set to
					// zero.
					iconInst.transform.localPosition = new Vector3( mapPosition.x, mapPosition.y, 0.0f);
					// The name uses the master index, not the icon list index, so the numbers can
					// skip values.
					iconInst.name = "MAP_ICON_" + iconID;
					_iconTravel.Add( iconInst);
					_iconTravelID.Add( travelMaster[iconID].TravelPointId);
				}
			}
			// 最初のトラベルポイントのアイコンのみ表示する
			SetTravelPointIconVisible( travelMaster[0].TravelPointId);
		}

		/// <summary> 指定したトラベルポイントIDのアイコンのみを表示する </summary>
		/// <param name="pointID">トラベルポイントID</param>
		public void SetTravelPointIconVisible( string pointID)
		{
			// Every travel icon is hidden first, so an ID that has no icon leaves the map with
			// none shown.
			foreach (var item in _iconTravel)
			{
				item.SetActive( false);
			}

			// The loop scans every entry instead of stopping at the first match, so icons from
			// duplicate master IDs all show.
			for (int i = 0; i < _iconTravelID.Count; i++)
			{
				if( _iconTravelID[i] == pointID)
				{
					_iconTravel[i].SetActive( true);
				}
			}
		}

		/// <summary> 指定したクエストポイントIDのアイコンのみを表示する </summary>
		/// <param name="checkPointID">クエストID</param>
		public void SetQuestPointIconVisible( string checkPointID)
		{
			// 全非表示
			foreach (var item in _iconTravel)
			{
				// All travel icons are hidden before the lookup, so an unlisted quest ID still
				// leaves the map empty.
				item.SetActive( false);
			}

			// 指定したクエストポイントから目的のポイントを割り出す
			if( !QuestPointDictonary.ContainsKey( checkPointID))
				return;
			// Several quests can share one point. For example, M_QM_MAIN_0010_0030 and
			// M_QM_MAIN_0010_0040 both resolve to IB_T010 and light the same icon.
			string pointID = QuestPointDictonary[checkPointID];

			// 目的のマップアイコンを表示する
			for (int i = 0; i < _iconTravelID.Count; i++)
			{
				if( _iconTravelID[i] == pointID)
				{
					_iconTravel[i].SetActive( true);
				}
			}
		}
	} 
}
