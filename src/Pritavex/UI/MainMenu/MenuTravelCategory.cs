/*
 * Builds the map menu's fast-travel list from the master travel points whose save flag is
 * non-zero, hands it to a ListController, and handles that controller's decide, cancel and focus
 * callbacks. InitializeTravelList must run first, because it fills _fastTravelListData and the
 * callbacks index into that list by the row position they receive. Focus updates the zone
 * highlight, the point icon and the title. Decide opens a yes/no dialog, and its Yes callback
 * jumps to the scene stored at _travelLastSelectIndex. Cancel returns the map menu to its category
 * step and removes the title segment that initialization added.
 */
using System;
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.Master;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
	public class MenuTravelCategory : MonoBehaviour
	{
		/// <summary>
		/// List row that carries a travel point's ID, its scene (used for the zone highlight, the
		/// title and the jump) and its map point name (the jump target), alongside the base list
		/// parameters.
		/// </summary>
		class ListControllerParamMap : ListControllerParameterBase
		{
			public string pointID;
			public string sceneName;
			public string pointName;
		}

		[SerializeField]
		[Header("マップメニュールート")]
		MapMenu _mapMenu;

		[SerializeField]
		[Header("リスト表示コントローラ")]
		ListController _listController;

		[SerializeField]
		[Header("ゾーン明滅コントローラ")]
		MapZoneController _mapZoneController;

		[SerializeField]
		[Header("ダンジョンマップ")]
		MapDungeonController _mapDungeonController;

		[SerializeField]
		[Header("アイコンジェネレータ")]
		MapPointGenerator _mapPointGenerator;

		//トラベルポイントリスト
		List<ListControllerParamMap> _fastTravelListData = new List<ListControllerParamMap>();

		CommonDialog _commonDialogComponent;

		//前回選択したインデックスを記憶し、表示時にセット
		int _travelLastSelectIndex = 0;

		//決定処理中かどうかを記憶し、ダブって呼ばれないように抑制する
		bool _decideTravel = false;

		//タイトル変更用
		MenuTitle _menuTitle = null;

		//マスターよりマップ名を取得
		private string GetTextMapName(string mapId)
		{
			// FocusTravel passes a travel point's scene name here as the map ID.
			return Singleton<MasterManager>.Instance.Map.Find(mapId).PublicName;
		}
		/// <summary>
		/// Toggles only the list controller's object; this component itself stays active.
		/// </summary>
		public void SetVisible(bool visibleFlag)
		{
			this._listController.gameObject.SetActive(visibleFlag);
		}
		//リスト初期化::
		public void InitializeTravelList(MenuTitle menuTitle = null)
		{
			//タイトル変更管理をセット
			_menuTitle = menuTitle;

			//トラベルカテゴリの生成は、一段上の親カテゴリから生成されているので、
			//セットした際にそのやや上の親カテゴリに対し、直下ノードが生成されたよ、という
			//合図を発行し、その合間に、表示内容で変化する部分の文字を挿入するボタンを生成させる。

			if (_menuTitle)
			{
				// Adds an empty title segment for FocusTravel to overwrite at index 1;
				// CancelTravel removes it again with RemoveLastTitle.
				_menuTitle.Add("");
			}

			//決定処理フラグをリセット
			_decideTravel = false;
			_listController.gameObject.SetActive(true);
			// Cleared so that calling this again rebuilds the list instead of appending duplicate
			// rows.
			this._fastTravelListData.Clear();

			//トラベルポイントリストを取得
			IReadOnlyList<MmTravelPoint.Param> liblist = Singleton<MasterManager>.Instance.TravelPoint.List;

			//セーブデータに記録があるトラベルポイントIDだけリスト化
			List<string> fastTravelList = new List<string>();

			//トラベルポイントリストを、セーブデータに記録されているフラグから、ID化
			foreach (MmTravelPoint.Param data in liblist)
			{
				if (!string.IsNullOrEmpty(data.FlagName))
				{
					// A point is listed only if its flag's integer value is non-zero; a point with
					// an empty FlagName is never listed.
					if (Singleton<GameManager>.Instance.GetIntegerFlag(data.FlagName) != 0)
					{
						fastTravelList.Add(data.Id);
					}
				}
			}

			//IB_T010は先頭に回す処理
			for (int i = 0; i < fastTravelList.Count; i++)
			{
				if (fastTravelList[i] == "IB_T010")
				{
					fastTravelList.Remove("IB_T010");
					fastTravelList.Insert(0,"IB_T010");
					break;
				}
			}

			//ゾーン表示デフォルトセット
			this._mapZoneController.SetDefaultCover();

			//個別情報挿入処理::
			foreach (string pointID in fastTravelList)
			{
				string name = Singleton<MasterManager>.Instance.TravelPoint.Find(pointID).PublicName;

				//各リストごとに相違する情報（名前）に加え、リストコントローラのパラメータに渡すIDとして、
				//LocationMasterの取り扱いを想定しての情報をセットしておく
				ListControllerParamMap param = new ListControllerParamMap();
				param.Initialize(ListController.FactorType.NAME_ONLY, name);
				param.pointID = Singleton<MasterManager>.Instance.TravelPoint.Find(pointID).TravelPointId;
				param.sceneName = Singleton<MasterManager>.Instance.TravelPoint.Find(pointID).SceneName;
				param.pointName = Singleton<MasterManager>.Instance.TravelPoint.Find(pointID).MapPointName;
				param.SetSortValue(Singleton<MasterManager>.Instance.TravelPoint.Find(pointID).SortNum);

				// IBにいるときは各トラベルポイントに入らないように
				if (Singleton<GameManager>.Instance.LastSceneName == "IB")
				{
					param.SetSeal(true);
				}

				this._fastTravelListData.Add(param);
				this._mapZoneController.ClearCover(param.sceneName);
			}

			//セーブデータから取得できなかった場合のダミーデータ挿入::
			if(this._fastTravelListData.Count == 0)
			{
				// Keeps the list from being empty; the placeholder row has an empty scene name and
				// no point ID.
				SetTravelDummyData();
			}

			// The rows are copied into a list of the base type because List<T> cannot be passed as
			// List<ListControllerParameterBase>.
			List<ListControllerParameterBase> copyList = new List<ListControllerParameterBase>();

			foreach (ListControllerParamMap maps in this._fastTravelListData)
			{
				copyList.Add(maps);
			}

			this._listController.SetMode(ListController.Mode.MAIN_MENU);
			// Restores the row that was last decided or cancelled and wires this class's decide,
			// cancel and focus handlers.
			this._listController.Initialize(
				copyList, _travelLastSelectIndex,
				8,
				DecideTravel,
				CancelTravel,
				FocusTravel,
				null,
				null,
				null
			);
			this._listController.SetActive(true);

			// チェックポイント初期化
			_mapPointGenerator.Initialize();
		}

		//マップコールバック
		void TriggerCallBack(int id)
		{
			
		}
		
		/// <summary>
		/// 転送先を決定する際の処理。
		/// </summary>
		public void DecideTravel(int id)
		{
			//既に決定処理中なら処理は着火させない
			if (_decideTravel)
			{
				// Ignores further decisions once Yes has started a jump; the flag is cleared only
				// by InitializeTravelList.
				return;
			}

			// Stored so that DialogYesCallBack and the next InitializeTravelList use this row.
			_travelLastSelectIndex = id;
			string pointID = this._fastTravelListData[id].pointID;

			string name = Singleton<MasterManager>.Instance.TravelPoint.Find(pointID).PublicName;

			// A new dialog is instantiated under this object on every decision.
			this._commonDialogComponent = UiUtils.InstantiateCommonDialog(this.gameObject);
			this._commonDialogComponent.OpenYesNo("",
				"ドッグシステム起動。\n" + "『" + name + "』 \n" + "ファストトラベル実行？",
				DialogYesCallBack, DialogNoCallBack);
		}

		/// <summary>
		/// 戻る際の処理。
		/// </summary>
		public void CancelTravel(int id)
		{
			//リストから戻ってカテゴリ選択状態にする
			_mapMenu.SetStep(MapMenu.MenuMapQuestStep.MAP_OR_QUEST);
			// Remembered so that reopening the list puts the cursor back on this row.
			_travelLastSelectIndex = id;
			_mapMenu.ChangeStep();

			//それまでセットされていた部分の文字を削除
			if (_menuTitle)
			{
				_menuTitle.RemoveLastTitle();
			}
		}

		/// <summary>
		/// フォーカス状態になった際の処理
		/// </summary>
		public void FocusTravel(int id)
		{
			// The placeholder row has an empty scene name, so it takes the fixed fallback title
			// below instead of a map name lookup.
			string sceneName = this._fastTravelListData[id].sceneName;
			_mapZoneController.SetZone(sceneName);

			// チェックポイント表示
			string pointID = this._fastTravelListData[id].pointID;
			_mapPointGenerator.SetTravelPointIconVisible(pointID);

			//ファストトラベル選択時のマップ名表記変更
			if (_menuTitle)
			{
				if (String.IsNullOrEmpty(sceneName))
				{
					_menuTitle.Change("該当なし", 1);
				}
				else
				{
					_menuTitle.Change(GetTextMapName(sceneName), 1);
				}
			}
		}
		//ファストトラベルコールバック
		private void DialogYesCallBack()
		{
			//ハンドラ側の重複処理発生をブロックするため、
			//決定処理中フラグをオンにする
			this._decideTravel = true;

			//トラベルサウンドを鳴らす
			AkSoundEngine.PostEvent("Play_Travel", Singleton<CamController>.Instance.Camera.gameObject);

			// Reads the row saved by DecideTravel, because the dialog callback receives no index
			// of its own.
			Singleton<MapJumpManager>.Instance.Jump(
				this._fastTravelListData[this._travelLastSelectIndex].sceneName,
				this._fastTravelListData[this._travelLastSelectIndex].pointName
			);
		}
		private void DialogNoCallBack()
		{
			// Reactivates the list so that selection can continue after No.
			this._listController.SetActive(true);
		}
		//参照データが挿入できなかった場合に入れるダミーデータ::
		private void SetTravelDummyData()
		{
			ListControllerParamMap param1 = new ListControllerParamMap();
			// Placeholder row shown only when no travel point is unlocked.
			param1.Initialize(ListController.FactorType.NAME_ONLY, "トラベルポイントなし", false, 0, 0, 0, true);

			param1.sceneName = "";
			param1.pointName = "";
			this._fastTravelListData.Add(param1);
		}
	}
}
