/*
 * Builds a three-level debug system menu at runtime. Choosing a header entry fills the sub list
 * with copies of one prefab, some of those fill the inner sub list, and those fill the setting
 * list; each list is emptied before it is rebuilt. Entries are chained through Up and Down links,
 * handed to the MenuCursor singleton with MoveInto, and given OnDecide and OnCancel listeners,
 * with cancel stepping the cursor back through MoveBack. The shared fields _first, _last and
 * _cursorTargetList hold the chain being built, so they are reset, by OnDecideType or by the
 * builder itself, before each run of CreateNewSystemMenuList calls. Save and load entries come
 * from SaveManager headers in slots 0–3 (auto) and 4–9 (user), sorted by their time strings, and
 * each decided entry's sibling index picks the value or slot passed to GameManager or SaveManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.UI;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Pritavex.DebugMenu
{
	/// <summary>
	/// The header list's children are not created here; Open and OnDecideType depend on their
	/// order, while every lower-level entry is a copy of _prefabSystemMenu.
	/// </summary>
	public class DebugSystemMenu : Singleton<DebugSystemMenu>
	{
		//メニューリスト
		[SerializeField] FollowSelectedNode _systemMenuList;    //大項目
		/// <summary>
		/// The three lower lists are emptied and refilled at runtime, and ClearSystemMenuList
		/// destroys every child they have, so they should hold nothing but generated entries.
		/// </summary>
		[SerializeField] FollowSelectedNode _subSystemMenuList; //中項目
		[SerializeField] FollowSelectedNode _inSubSystemMenuList; //中項目の中　なめてんのかお前は
		[SerializeField] FollowSelectedNode _settingMenuList;   //設定
		
		//メニューカーソル
		[SerializeField] MenuCursorTarget _systemMenuFlagTarget;    //デバッグメニューを開いた際の初期位置
		[SerializeField] MenuCursorTarget _returnToGameMenuCursorTarget;    //ゲームに戻る
		[SerializeField] MenuCursorTarget _saveGameMenuCursorTarget;    //ゲームをセーブ
		[SerializeField] MenuCursorTarget _loadGameMenuCursorTarget;    //ゲームをロード
		[SerializeField] MenuCursorTarget _tutorialsMenuMenuCursorTarget;   //チュートリアル
		[SerializeField] MenuCursorTarget _optionMenuCursorTarget;  //オプション
		[SerializeField] MenuCursorTarget _quitGameMenuCursorTarget;    //ゲームを終了
		/// <summary>
		/// Template for every generated entry: the builders look up a child named "Text" carrying a
		/// Text component and expect a MenuCursorTarget on the root.
		/// </summary>
		[SerializeField] MenuCursorTarget _prefabSystemMenu;    // 汎用的

		private bool _systemMenuFlag;   //大項目の選択するフラグ
		/// <summary>
		/// Holds the entry just created; every builder overwrites it, so it means nothing between
		/// calls.
		/// </summary>
		MenuCursorTarget _cursorTarget;	//ポインター
		/// <summary>
		/// Set on each header focus and read by Close to reset that header's Image tint.
		/// </summary>
		MenuCursorTarget _currentSystemMenuType;    //現在フォーカスしているメニューヘッダータイプ
		/// <summary>
		/// Stays at the default all-zero Color until the first Open, and Open and Close use that
		/// value to tell whether the base tint has been captured yet.
		/// </summary>
		Color _baseColor;   //元々の色データ

		/// <summary>
		/// Entries made by CreateNewSystemMenuList in creation order; after a reset, position in
		/// this list equals the entry's sibling index in its parent, which the index argument and
		/// the Refresh methods depend on.
		/// </summary>
		List<MenuCursorTarget> _cursorTargetList;   //メニューリスト
        string _subName;	//小項目用文字列
		string _inSubname; //中項目の中の名前
        string _settingName;	//設定文字列
		/// <summary>
		/// Chain ends used by CreateNewSystemMenuList; if _last were left over from an earlier
		/// list, the first new entry would be linked Up to an entry of that other list.
		/// </summary>
		MenuCursorTarget _first;	//一番上に配置された物
		MenuCursorTarget _last;		//一番下に配置された物

		//---------------------------------------------------
		//ここから↓セーブデータ用
		//---------------------------------------------------
		List<SaveManager.SaveDataHeader> _autoSaveDataHeader;   //オートセーブ用
		/// <summary>
		/// Key is a header's m_strtime, value the slot number 0–3; the comparer sorts keys in
		/// descending order and never reports two keys equal.
		/// </summary>
		SortedList<string, int> _sortedAutoSavelist;
		List<SaveManager.SaveDataHeader> _saveDataHeader;   //セーブ用
		/// <summary>
		/// Same layout as the auto list, but the values are the slot numbers 4–9 themselves, not
		/// offsets from 4.
		/// </summary>
		SortedList<string, int> _sortedSavelist;

        /// <summary>
        /// Filled by SortSaveData: index_null ends as the offset from slot 4 of the lowest empty
        /// user slot, or 0 when no user slot is empty.
        /// </summary>
        private uint search_null;
         private uint index_null;

        /// <summary>
        /// Captures the first header's Image color the first time only, shows the menu root (child
        /// 0), and resets the cursor onto the first header entry.
        /// </summary>
        public void Open()
		{
			if(_baseColor == new Color(0,0,0,0))
			{
				_baseColor = _systemMenuList.transform.GetChild(0).Find("Image").GetComponent<Image>().color;
			}
			transform.GetChild(0).gameObject.SetActive(true);
			Singleton<MenuCursor>.Instance.ResetCurrent(_systemMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}
		/// <summary>
		/// Puts the captured color back on the cursor's current entry and on the last focused
		/// header, then hides the root; the check skips the recolor when Open has never run or no
		/// header has been focused.
		/// </summary>
		public void Close()
		{
			if (_baseColor != new Color(0, 0, 0, 0) && _currentSystemMenuType != null)
			{
                //前のやつ
				Singleton<MenuCursor>.Instance.Current.transform.Find("Image").GetComponent<Image>().color = _baseColor;
                //今のやつ
				_currentSystemMenuType.transform.Find("Image").GetComponent<Image>().color = _baseColor;
				
			}
			transform.GetChild(0).gameObject.SetActive(false);
		}

		//--------大項目--------
		public void OnFocusSystemMenuType(MenuCursorTarget cursor)
		{
			ClearSystemMenuList(_subSystemMenuList);
			ClearSystemMenuList(_inSubSystemMenuList);
			ClearSystemMenuList(_settingMenuList);
			_currentSystemMenuType = cursor;
		}
		//決定
		public void OnDecideType(Transform cursor)
		{
			ClearSystemMenuList(_subSystemMenuList);
            // Reset before any builder runs so the save, load and option lists start a new Up/Down
            // chain and their first entry is at index 0 of _cursorTargetList.
            _first = null;
            _last = null;
            _cursorTargetList = new List<MenuCursorTarget>();

		    if (cursor.GetSiblingIndex() == 0)
			{
				OnDecideContinue();
			}
			if (cursor.GetSiblingIndex() == 1)
			{
                //Save
				RefreshSubSystemMenuList_SaveGame();
			}
			if (cursor.GetSiblingIndex() == 2)
			{
                //Load
				RefreshSubSystemMenuList_LoadGame();
			}
			if (cursor.GetSiblingIndex() == 3)
			{
                //Tutorials
				RefreshSubSystemMenuList_Tutorials();
			}
			if (cursor.GetSiblingIndex() == 4)
			{
                //Option
				RefreshSubSystemMenuList_Option();
			}
			if (cursor.GetSiblingIndex() == 5)
			{
                //Language
				RefreshSubSystemMenuList_Language();
			}
			if (cursor.GetSiblingIndex() == 6)
			{
                //Quit
				RefreshSubSystemMenuList_QuitGame();
			}
		}

		//--------小項目--------
		//"大項目"で「ゲームに戻る」を選択した後の挙動。
		public void OnDecideContinue()
		{

		}

		//ファイルの並び順(更新)変更
		public int CompareTo(string x, string y)
        {
		  if (x == y) x += " ";
		  return y.CompareTo(x);
        }

		//オートセーブの並び替え
        private void SortAutoSaveData()
		{
			  _autoSaveDataHeader = new List<SaveManager.SaveDataHeader>();
              _sortedAutoSavelist = new SortedList<string, int>(Comparer<string>.Create((x,y) => CompareTo(x, y)));
               for (int i = 0; i < 4; i++)
               {
			  	if( SaveManager.GetSaveDataHeader(i) == null)
			   	{
				_autoSaveDataHeader.Add(null);
			   	}
			   	else
			   	{
				_autoSaveDataHeader.Add(SaveManager.GetSaveDataHeader(i));	
			   	}

			   	if (_autoSaveDataHeader[i] != null)
			   	{
				// The sorted list's count is therefore the number of filled auto slots, 0 to 4;
				// e.g. slots 0 and 2 filled give two entries with values 0 and 2.
				_sortedAutoSavelist.Add(_autoSaveDataHeader.ElementAt(i).m_strtime , i);
			   	}
               }
		}
		
		//ユーザーセーブの並び替え
		private void SortSaveData()
		{
			  // Same scan for user slots 4–9: _saveDataHeader[i - 4] is slot i, and the sorted
			  // list stores the slot number itself.
			  _saveDataHeader = new List<SaveManager.SaveDataHeader>();
              _sortedSavelist = new SortedList<string, int>(Comparer<string>.Create((x,y) => CompareTo(x, y)));
              search_null = 6;
              index_null = 0;
               for (int i = 4; i < 10; i++)
            {
			  	if( SaveManager.GetSaveDataHeader(i) == null)
			   	{
				_saveDataHeader.Add(null);
			   	}
			   	else
			   	{
				_saveDataHeader.Add(SaveManager.GetSaveDataHeader(i));	
			   	}

			   	if (_saveDataHeader[i - 4] != null)
			   	{
				_sortedSavelist.Add(_saveDataHeader.ElementAt(i - 4).m_strtime , i);
			   	}
            }

               // Walks slots 9 down to 4 while search_null steps 5 down to 0, i.e. i - 4; each
               // empty slot overwrites index_null, so the lowest empty slot wins. Example: slots 5
               // and 8 empty set it to 4, then to 1.
               for (int i = 9; i >= 4 ; i--)
               {
				search_null -= 1;
					if (SaveManager.GetSaveDataHeader(i) == null)
					{
						index_null = search_null;
					}
               }
		}

		//--------特化させた小項目格好いい--------
		//セーブするときのデータ書いてく
		private void RefreshSubSystemMenuList_SaveGame()
		{
			//セーブデータ並び替える
             SortSaveData();

			// With fewer than six filled user slots, entry 0 is "Create New Save" and sorted entry
			// i sits at sibling i + 1; with all six filled there is no create entry and sibling i
			// is sorted entry i.
			if (_sortedSavelist.Count < 6)
			{
			    _subName = "Create New Save";  
			    CreateNewSystemMenuList(_subSystemMenuList, 0, _subName);
					for (int i = 0; i < _sortedSavelist.Count; i++)
				{
			    // The label shows slot - 4 + 1, so slot 4 reads "Save 1" and slot 9 "Save 6",
			    // followed by the time string.
			    _subName = "Save " +  ((_sortedSavelist.Values.ElementAt(i) - 4) + 1) + " " + _sortedSavelist.Keys.ElementAt(i);
				CreateNewSystemMenuList(_subSystemMenuList, i + 1, _subName);
				}
			}
			else if(_sortedSavelist.Count >= 6)
			{
					for (int i = 0; i < _sortedSavelist.Count; i++)
				{
                _subName = "Save " +  ((_sortedSavelist.Values.ElementAt(i) - 4) + 1) + " " + _sortedSavelist.Keys.ElementAt(i);
				CreateNewSystemMenuList(_subSystemMenuList, i, _subName);
				}
			}

            //カーソルをここから動かす
            Singleton<MenuCursor>.Instance.MoveInto(_subSystemMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());

			//ロード時触らせない
            if(SaveManager.IsCurrentSaveLoad() == false)
            {
				//0から順に登録してゆく
			if (_sortedSavelist.Count < 6)
			{
			// Decide handlers are attached only when SaveManager.IsCurrentSaveLoad() returns
			// false; otherwise the entries are shown but deciding them does nothing in this class.
			// Cancel still works, since CreateNewSystemMenuList added it.
			_cursorTargetList[0].OnDecide.AddListener((cursor) => CreateNewSave());
                for (int i = 0; i < _sortedSavelist.Count; i++)
                {
                    _cursorTargetList[i + 1].OnDecide.AddListener((cursor) => OnDecideSaveType(cursor.transform));
                }
            }
			else if (_sortedSavelist.Count >= 6)
			{
                for (int i = 0; i < _sortedSavelist.Count; i++)
                {
                    _cursorTargetList[i].OnDecide.AddListener((cursor) => OnDecideSaveType(cursor.transform));
                }
			}
            }
		}
		
		//新規セーブ時用
		private void CreateNewSave()
		{
			// Saves into slot 4 + index_null, the lowest empty user slot found by the latest
			// SortSaveData; the create entry exists only when at least one user slot is empty,
			// e.g. slot 5 empty gives slot 4 + 1.
			StartCoroutine(GameManager.Instance.ManualSave(4 + (int)index_null, "DEBUG"));
			// The list is cleared and the cursor moved back as soon as the save coroutine has been
			// started, without waiting for it to finish.
			ClearSystemMenuList(_subSystemMenuList);
			OnCancelSystemMenu();
		}
		
		//セーブしたときの挙動ができまし
		public void OnDecideSaveType(Transform cursor)
		{
			// Maps the decided sibling back to its slot with the builder's layout: with a create
			// entry at 0, sibling i is sorted entry i - 1 (sibling 0 never reaches here, it
			// carries CreateNewSave); without one, sibling i is entry i. Example: four saves,
			// sibling 2 saves into sorted entry 1's slot.
			if (_sortedSavelist.Count < 6)
			{
				for(int i = 0; i <= _sortedSavelist.Count; i++)
			{
					if (cursor.GetSiblingIndex() == i)
						{
							StartCoroutine(GameManager.Instance.ManualSave(_sortedSavelist.ElementAt(i - 1).Value, "DEBUG"));
						}
			}
		    }
			else if (_sortedSavelist.Count >= 6)
			{
				for (int i = 0; i < _sortedSavelist.Count; i++)
			      {
				     if (cursor.GetSiblingIndex() == i)
					  {
						  StartCoroutine(GameManager.Instance.ManualSave(_sortedSavelist.ElementAt(i).Value, "DEBUG"));
					  }
                } 
			}
			ClearSystemMenuList(_subSystemMenuList);
			OnCancelSystemMenu();
		}


		//ロードの時のヤツ書いてく　決定決定
		private void RefreshSubSystemMenuList_LoadGame()
		{
			//セーブデータ並び替える
			SortAutoSaveData();
             SortSaveData();



			// With no auto and no user saves, a single "No Save Data" entry is made and the method
			// returns before MoveInto and before any decide handler, so the cursor stays on the
			// header.
			if (_sortedAutoSavelist.Count <= 0 && _sortedSavelist.Count <= 0)
			{
			    _subName = "No Save Data";  
			    CreateNewSystemMenuList(_subSystemMenuList, 0, _subName);
			    return;
			}

			//display auto Save
            for (int i = 0; i < _sortedAutoSavelist.Count; i++)
			{
            // Auto saves come first, labelled slot + 1 (1–4); user saves follow from sibling
            // autoCount on, labelled slot - 4 + 1. Example: 2 auto and 3 user saves fill siblings
            // 0–1 and 2–4.
            _subName = "Auto Save " + (_sortedAutoSavelist.Values.ElementAt(i) + 1) + " " + _sortedAutoSavelist.Keys.ElementAt(i);
			CreateNewSystemMenuList(_subSystemMenuList, i, _subName);
			}

			//display Save
			for (int i = _sortedAutoSavelist.Count; i < _sortedAutoSavelist.Count + _sortedSavelist.Count; i++)
			{
            _subName = "Save " + ((_sortedSavelist.Values.ElementAt(i - _sortedAutoSavelist.Count) - 4) + 1) + " " + _sortedSavelist.Keys.ElementAt(i - _sortedAutoSavelist.Count);
			CreateNewSystemMenuList(_subSystemMenuList, i, _subName);
			}

            //カーソルをここから動かす
            Singleton<MenuCursor>.Instance.MoveInto(_subSystemMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());

			// Same IsCurrentSaveLoad guard as saving: entries get load handlers only when it
			// returns false.
			if (SaveManager.IsCurrentSaveLoad() == false)
			{
				//オートセーブ登録
				for (int i = 0; i < _sortedAutoSavelist.Count; i++)
			{
				//0から順に登録してゆく
                _cursorTargetList[i].OnDecide.AddListener((cursor) => OnDecideLoadType(cursor.transform));
				}
				
				//セーブ登録
				for (int i = _sortedAutoSavelist.Count; i < _sortedAutoSavelist.Count + _sortedSavelist.Count; i++)
			{
				//0から順に登録してゆく
                _cursorTargetList[i].OnDecide.AddListener((cursor) => OnDecideLoadType(cursor.transform));
			}
			}
		}

		//書いてますね
		public void OnDecideLoadType(Transform cursor)
		{
			//auto
				for (int i = 0; i < _sortedAutoSavelist.Count; i++)
			      {
				     // Uses the sorted lists from the last RefreshSubSystemMenuList_LoadGame
				     // without rebuilding them; a sibling below the auto count loads that auto
				     // entry's slot.
				     if (cursor.GetSiblingIndex() == i)
					  {
						  SaveManager.Load(_sortedAutoSavelist.ElementAt(i).Value);
					  }
                } 

			//load
						for (int i = _sortedAutoSavelist.Count; i < _sortedAutoSavelist.Count + _sortedSavelist.Count; i++)
			      {
				     // The remaining siblings subtract the auto count to index the user list.
				     // Example: 2 auto saves, sibling 3 loads user sorted entry 1.
				     if (cursor.GetSiblingIndex() == i)
					  {
						  SaveManager.Load(_sortedSavelist.ElementAt(i - _sortedAutoSavelist.Count).Value);
					  }
                } 
			ClearSystemMenuList(_subSystemMenuList);
			OnCancelSystemMenu();
		}

		//Tutorials
		private void RefreshSubSystemMenuList_Tutorials()
		{
			// Builds eight entries labelled "Battle In 00" to "Battle In 07" with local chain
			// ends, leaving _first, _last and _cursorTargetList untouched. Decide calls
			// OnDecideTutorials, whose body is empty, and cancel only moves the cursor back,
			// without clearing the list.
			ClearSystemMenuList(_subSystemMenuList);

			MenuCursorTarget first = null;
			MenuCursorTarget last = null;
			for (int i = 0; i < 8; i++)
			{
				_cursorTarget = Instantiate(_prefabSystemMenu).GetComponent<MenuCursorTarget>();
				_cursorTarget.transform.SetParent(_subSystemMenuList.transform);
				_cursorTarget.transform.Find("Text").GetComponent<Text>().text = "Battle In 0" + i;
				_cursorTarget.transform.localScale = Vector3.one;
				if (last != null)
				{
					_cursorTarget.Up = last;
					last.Down = _cursorTarget;
				}
				if (first == null)
				{
					first = _cursorTarget;
				}
				last = _cursorTarget;

				_cursorTarget.OnDecide.AddListener((cursor) => OnDecideTutorials());
				_cursorTarget.OnCancel.AddListener((cursor) => OnCancelSystemMenu());
			}
			Singleton<MenuCursor>.Instance.MoveInto(_subSystemMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
		}
		
		//決定した時の
		public void OnDecideTutorials()
		{
		}

		//Options
		private void RefreshSubSystemMenuList_Option()
		{
			// Four category entries built through CreateNewSystemMenuList, relying on the chain
			// state OnDecideType reset; deciding one fills the inner sub list with that category.
			for (int i = 0; i < 4; i++)
			{
			if (i == 0)
			{
				_subName = "Gameplay";
			}
			else if (i == 1)
			{
			    _subName = "Display";
			}
            else if (i == 2)
			{
			    _subName = "Audio";
			}
            else if (i == 3)
			{
			    _subName = "Control";  
			}
			CreateNewSystemMenuList(_subSystemMenuList, i, _subName);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_subSystemMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            // Indexing by position works because _cursorTargetList was emptied just before these
            // four were added.
            _cursorTargetList[0].OnDecide.AddListener((cursor) => RefreshInSubSystemMenuList_Gameplay());
            _cursorTargetList[1].OnDecide.AddListener((cursor) => RefreshInSubSystemMenuList_Display());
            _cursorTargetList[2].OnDecide.AddListener((cursor) => RefreshInSubSystemMenuList_Audio());
            _cursorTargetList[3].OnDecide.AddListener((cursor) => RefreshInSubSystemMenuList_Control());
		}

		//Gameplay
		private void RefreshInSubSystemMenuList_Gameplay()
		{
		    // Resets the chain so the inner entries are not linked Up to the last option entry and
		    // so _cursorTargetList[0..2] are the three new entries.
		    _first = null;
            _last = null;
			ClearSystemMenuList(_inSubSystemMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();

			for (int i = 0; i < 3; i++)
			{
			if (i == 0)
			{
				_inSubname = "Message Speed";
			}
			else if (i == 1)
			{
			    _inSubname = "難易度";
			}
            else if (i == 2)
			{
			    _inSubname = "Survival Mode";
			}
			CreateNewSystemMenuList(_inSubSystemMenuList, i, _inSubname);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_inSubSystemMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            _cursorTargetList[0].OnDecide.AddListener((cursor) => RefreshSettingMenu_MessageSpeed());
            _cursorTargetList[1].OnDecide.AddListener((cursor) => RefreshSettingMenu_Difficulty());
            _cursorTargetList[2].OnDecide.AddListener((cursor) => RefreshSettingMenu_SurvivalMode());
		}

		/// <summary>
		/// Five entries labelled 1–5, using the same reset-then-build pattern as the other setting
		/// builders.
		/// </summary>
		private void RefreshSettingMenu_MessageSpeed()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_settingMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();
            for (int i = 0; i < 5; i++)
			{
			if (i == 0)
			{
				_settingName = "1";
			}
			else if (i == 1)
			{
			    _settingName = "2";
			}
            else if (i == 2)
			{
			    _settingName = "3";  
			}
			else if (i == 3)
			{
			    _settingName = "4";  
			}
			else if (i == 4)
			{
			    _settingName = "5";  
			}
			CreateNewSystemMenuList(_settingMenuList, i, _settingName);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_settingMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            foreach (MenuCursorTarget cursorTarget in _cursorTargetList)
            {
                cursorTarget.OnDecide.AddListener((cursor) => OnDecideMessageSpeed(cursor.transform));
            }
		}

		//メッセージ速度決定時の処理
		void  OnDecideMessageSpeed(Transform cursor)
		{
			// The sibling index 0–4 is passed as is, so the entry labelled "3" sets speed 2. This
			// handler neither clears the list nor moves the cursor back.
			int speed = cursor.GetSiblingIndex();
			GameManager.Instance.ConfigMessageSpeed(speed);
		}

		//設定
		private void RefreshSettingMenu_Difficulty()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_settingMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();
            for (int i = 0; i < 5; i++)
			{
			if (i == 0)
			{
				_settingName = "Normal";
			}
			else if (i == 1)
			{
			    _settingName = "Hard";
			}
            else if (i == 2)
			{
			    _settingName = "Hell";  
			}
			else if (i == 3)
			{
			    _settingName = "Heaven";  
			}
			else if (i == 4)
			{
			    _settingName = "Ragnarok";  
			}
			CreateNewSystemMenuList(_settingMenuList, i, _settingName);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_settingMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            foreach (MenuCursorTarget cursorTarget in _cursorTargetList)
            {
                cursorTarget.OnDecide.AddListener((cursor) => OnDecideDifficulty(cursor.transform));
            }
		}

		//難易度決めました
		void  OnDecideDifficulty(Transform cursor)
		{
			// Sibling order 0–4 maps to NORMAL, HARD, HELL, HEAVEN and RAGNAROK, the same order as
			// the labels; any other index changes nothing but the list is still closed.
			if (cursor.GetSiblingIndex() == 0)
			{
			GameManager.Instance.ConfigDifficulty(GameManager.SaveData.Difficulty.NORMAL);
			}
			else if (cursor.GetSiblingIndex() == 1)
			{
			GameManager.Instance.ConfigDifficulty(GameManager.SaveData.Difficulty.HARD);
			}
			else if (cursor.GetSiblingIndex() == 2)
			{
			GameManager.Instance.ConfigDifficulty(GameManager.SaveData.Difficulty.HELL);
			}
			else if (cursor.GetSiblingIndex() == 3)
			{
			GameManager.Instance.ConfigDifficulty(GameManager.SaveData.Difficulty.HEAVEN);
			}
			else if (cursor.GetSiblingIndex() == 4)
			{
			GameManager.Instance.ConfigDifficulty(GameManager.SaveData.Difficulty.RAGNAROK);
			}
			ClearSystemMenuList(_settingMenuList);
			OnCancelSystemMenu();
		}

		/// <summary>
		/// Two entries, Off then On, wired to OnDecideSurvivalMode.
		/// </summary>
		private void RefreshSettingMenu_SurvivalMode()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_settingMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();
            for (int i = 0; i < 2; i++)
			{
			if (i == 0)
			{
				_settingName = "Off";
			}
			else if (i == 1)
			{
			    _settingName = "On";
			}
			CreateNewSystemMenuList(_settingMenuList, i, _settingName);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_settingMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            foreach (MenuCursorTarget cursorTarget in _cursorTargetList)
            {
                cursorTarget.OnDecide.AddListener((cursor) => OnDecideSurvivalMode(cursor.transform));
            }
		}

		void  OnDecideSurvivalMode(Transform cursor)
		{
			// Sibling 0 (Off) passes false, sibling 1 (On) passes true.
			if (cursor.GetSiblingIndex() == 0)
			{
			GameManager.Instance.ConfigSurvivalMode(false);
			}
			else if (cursor.GetSiblingIndex() == 1)
			{
			GameManager.Instance.ConfigSurvivalMode(true);
			}
			ClearSystemMenuList(_settingMenuList);
			OnCancelSystemMenu();
		}

		//Display
		private void RefreshInSubSystemMenuList_Display()
		{
		    // Four entries, rebuilt from a fresh chain like Gameplay, each opening its own setting
		    // list.
		    _first = null;
            _last = null;
			ClearSystemMenuList(_inSubSystemMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();

			for (int i = 0; i < 4; i++)
			{
			if (i == 0)
			{
				_inSubname = "カメラ操作のY軸反転";
			}
			else if (i == 1)
			{
			    _inSubname = "カメラ操作のX軸反転";
			}
            else if (i == 2)
			{
			    _inSubname = "解像度";  
			}
            else if (i == 3)
			{
			    _inSubname = "明るさ";  
			}
			CreateNewSystemMenuList(_inSubSystemMenuList, i, _inSubname);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_inSubSystemMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            _cursorTargetList[0].OnDecide.AddListener((cursor) => RefreshSettingMenu_CameraControlYAxis());
            _cursorTargetList[1].OnDecide.AddListener((cursor) => RefreshSettingMenu_CameraControlXAxis());
            _cursorTargetList[2].OnDecide.AddListener((cursor) => RefreshSettingMenu_Resolution());
            _cursorTargetList[3].OnDecide.AddListener((cursor) => RefreshSettingMenu_Brightness());
		}

		//設定
		private void RefreshSettingMenu_CameraControlYAxis()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_settingMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();
            for (int i = 0; i < 2; i++)
			{
			if (i == 0)
			{
				_settingName = "あり";
			}
			else if (i == 1)
			{
			    _settingName = "なし";
			}
			CreateNewSystemMenuList(_settingMenuList, i, _settingName);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_settingMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            foreach (MenuCursorTarget cursorTarget in _cursorTargetList)
            {
                cursorTarget.OnDecide.AddListener((cursor) => OnDecideReverseCameraYAxisFlag(cursor.transform));
            }
		}

		void  OnDecideReverseCameraYAxisFlag(Transform cursor)
		{
			// Sibling 0, labelled あり, passes true; sibling 1, labelled なし, passes false.
			if (cursor.GetSiblingIndex() == 0)
			{
			GameManager.Instance.ConfigReverseCameraYAxisFlag(true);
			}
			else if (cursor.GetSiblingIndex() == 1)
			{
			GameManager.Instance.ConfigReverseCameraYAxisFlag(false);
			}
			ClearSystemMenuList(_settingMenuList);
			OnCancelSystemMenu();
		}


		//設定
		private void RefreshSettingMenu_CameraControlXAxis()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_settingMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();
            for (int i = 0; i < 2; i++)
			{
			if (i == 0)
			{
				_settingName = "あり";
			}
			else if (i == 1)
			{
			    _settingName = "なし";
			}
			CreateNewSystemMenuList(_settingMenuList, i, _settingName);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_settingMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            foreach (MenuCursorTarget cursorTarget in _cursorTargetList)
            {
                cursorTarget.OnDecide.AddListener((cursor) => OnDecideReverseCameraXAxisFlag(cursor.transform));
            }
		}

		//方向転換された時の処理
		void  OnDecideReverseCameraXAxisFlag(Transform cursor)
		{
			// Same mapping as the Y axis handler: sibling 0 passes true, sibling 1 false.
			if (cursor.GetSiblingIndex() == 0)
			{
			GameManager.Instance.ConfigReverseCameraXAxisFlag(true);
			}
			else if (cursor.GetSiblingIndex() == 1)
			{
			GameManager.Instance.ConfigReverseCameraXAxisFlag(false);
			}
			ClearSystemMenuList(_settingMenuList);
			OnCancelSystemMenu();
		}

		//設定
		private void RefreshSettingMenu_Resolution()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_settingMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();
            for (int i = 0; i < 5; i++)
			{
			if (i == 0)
			{
				_settingName = "Very Low";
			}
			else if (i == 1)
			{
			    _settingName = "Low";
			}
            else if (i == 2)
			{
			    _settingName = "Normal";
			}
			else if (i == 3)
			{
			    _settingName = "High";
			}
            else if (i == 4)
			{
			    _settingName = "Ultra";
			}
			CreateNewSystemMenuList(_settingMenuList, i, _settingName);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_settingMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            foreach (MenuCursorTarget cursorTarget in _cursorTargetList)
            {
                cursorTarget.OnDecide.AddListener((cursor) => OnDecideResolution(cursor.transform));
            }
		}

		void  OnDecideResolution(Transform cursor)
		{
			// Sibling order matches the labels Very Low to Ultra and the Resolution values
			// VERY_LOW to ULTRA.
			if (cursor.GetSiblingIndex() == 0)
			{
			GameManager.Instance.ConfigResolution(GameManager.SystemSaveData.Resolution.VERY_LOW);
			}
			else if (cursor.GetSiblingIndex() == 1)
			{
			GameManager.Instance.ConfigResolution(GameManager.SystemSaveData.Resolution.LOW);
			}
			else if (cursor.GetSiblingIndex() == 2)
			{
			GameManager.Instance.ConfigResolution(GameManager.SystemSaveData.Resolution.NORMAL);
			}
			else if (cursor.GetSiblingIndex() == 3)
			{
			GameManager.Instance.ConfigResolution(GameManager.SystemSaveData.Resolution.HIGH);
			}
			else if (cursor.GetSiblingIndex() == 4)
			{
			GameManager.Instance.ConfigResolution(GameManager.SystemSaveData.Resolution.ULTRA);
			}
			ClearSystemMenuList(_settingMenuList);
			OnCancelSystemMenu();
		}

		//設定
		private void RefreshSettingMenu_Brightness()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_settingMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();
            for (int i = 0; i < 5; i++)
			{
			if (i == 0)
			{
				_settingName = "-2";
			}
			else if (i == 1)
			{
			    _settingName = "-1";
			}
            else if (i == 2)
			{
			    _settingName = "0";  
			}
			else if (i == 3)
			{
			    _settingName = "1";  
			}
			else if (i == 4)
			{
			    _settingName = "2";  
			}
			CreateNewSystemMenuList(_settingMenuList, i, _settingName);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_settingMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            foreach (MenuCursorTarget cursorTarget in _cursorTargetList)
            {
                cursorTarget.OnDecide.AddListener((cursor) => OnDecideBrightness(cursor.transform));
            }
		}

		//明るさ調整された時の処理　明るくしていくんだよ！
		void  OnDecideBrightness(Transform cursor)
		{
			// The value passed is sibling index minus 2: sibling 0 gives -2 and sibling 4 gives 2,
			// matching the labels.
			if (cursor.GetSiblingIndex() == 0)
			{
			GameManager.Instance.ConfigBrightness(-2);
			}
			else if (cursor.GetSiblingIndex() == 1)
			{
			GameManager.Instance.ConfigBrightness(-1);
			}
			else if (cursor.GetSiblingIndex() == 2)
			{
			GameManager.Instance.ConfigBrightness(0);
			}
			else if (cursor.GetSiblingIndex() == 3)
			{
			GameManager.Instance.ConfigBrightness(1);
			}
			else if (cursor.GetSiblingIndex() == 4)
			{
			GameManager.Instance.ConfigBrightness(2);
			}
			ClearSystemMenuList(_settingMenuList);
			OnCancelSystemMenu();
		}

		//Audio
		private void RefreshInSubSystemMenuList_Audio()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_inSubSystemMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();

			for (int i = 0; i < 3; i++)
			{
			if (i == 0)
			{
				_inSubname = "BGM";
			}
			else if (i == 1)
			{
			    _inSubname = "SE";
			}
            else if (i == 2)
			{
			    _inSubname = "VOICE";
			}
			CreateNewSystemMenuList(_inSubSystemMenuList, i, _inSubname);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_inSubSystemMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            _cursorTargetList[0].OnDecide.AddListener((cursor) => RefreshSettingMenu_BGM());
            _cursorTargetList[1].OnDecide.AddListener((cursor) => RefreshSettingMenu_SE());
            _cursorTargetList[2].OnDecide.AddListener((cursor) => RefreshSettingMenu_Voice());
		}

		/// <summary>
		/// The labels are built in _inSubname rather than _settingName, but they still go into the
		/// setting list like the other setting builders.
		/// </summary>
		private void RefreshSettingMenu_BGM()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_settingMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();
			for (int i = 0; i < 5; i++)
			{
			if (i == 0)
			{
				_inSubname = "0 (0 %)";
			}
			else if (i == 1)
			{
			    _inSubname = "1 (25 %)";
			}
            else if (i == 2)
			{
			    _inSubname = "2 (50 %)";  
			}
			else if (i == 3)
			{
			    _inSubname = "3 (75 %)";  
			}
			else if (i == 4)
			{
			    _inSubname = "4 (100 %)";  
			}
			CreateNewSystemMenuList(_settingMenuList, i, _inSubname);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_settingMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            foreach (MenuCursorTarget cursorTarget in _cursorTargetList)
            {
                cursorTarget.OnDecide.AddListener((cursor) => OnDecideBgmVolumeType(cursor.transform));
            }
		}

		//設定
		public void OnDecideBgmVolumeType(Transform cursor)
		{
			// Each sibling step adds 25, so sibling 3 passes 75.0f; the value is a percentage from
			// 0 to 100 matching the label's figure.
			if (cursor.GetSiblingIndex() == 0)
			{
			GameManager.Instance.ConfigBgmVolume(0.0f);
			}
			else if (cursor.GetSiblingIndex() == 1)
			{
			GameManager.Instance.ConfigBgmVolume(25.0f);
			}
			else if (cursor.GetSiblingIndex() == 2)
			{
			GameManager.Instance.ConfigBgmVolume(50.0f);
			}
			else if (cursor.GetSiblingIndex() == 3)
			{
			GameManager.Instance.ConfigBgmVolume(75.0f);
			}
			else if (cursor.GetSiblingIndex() == 4)
			{
			GameManager.Instance.ConfigBgmVolume(100.0f);
			}
			ClearSystemMenuList(_settingMenuList);
			OnCancelSystemMenu();
		}



        /// <summary>
        /// Same five volume steps as the BGM list, wired to OnDecideSeVolumeType.
        /// </summary>
        private void RefreshSettingMenu_SE()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_settingMenuList);
             _cursorTargetList = new List<MenuCursorTarget>();
			for (int i = 0; i < 5; i++)
			{
			if (i == 0)
			{
				_inSubname = "0 (0 %)";
			}
			else if (i == 1)
			{
			    _inSubname = "1 (25 %)";
			}
            else if (i == 2)
			{
			    _inSubname = "2 (50 %)";  
			}
			else if (i == 3)
			{
			    _inSubname = "3 (75 %)";  
			}
			else if (i == 4)
			{
			    _inSubname = "4 (100 %)";  
			}
			CreateNewSystemMenuList(_settingMenuList, i, _inSubname);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_settingMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            foreach (MenuCursorTarget cursorTarget in _cursorTargetList)
            {
                cursorTarget.OnDecide.AddListener((cursor) => OnDecideSeVolumeType(cursor.transform));
            }
		}

		//設定
		public void OnDecideSeVolumeType(Transform cursor)
		{
			// Sibling i passes i × 25, e.g. sibling 2 passes 50.0f.
			if (cursor.GetSiblingIndex() == 0)
			{
			GameManager.Instance.ConfigSeVolume(0.0f);
			}
			else if (cursor.GetSiblingIndex() == 1)
			{
			GameManager.Instance.ConfigSeVolume(25.0f);
			}
			else if (cursor.GetSiblingIndex() == 2)
			{
			GameManager.Instance.ConfigSeVolume(50.0f);
			}
			else if (cursor.GetSiblingIndex() == 3)
			{
			GameManager.Instance.ConfigSeVolume(75.0f);
			}
			else if (cursor.GetSiblingIndex() == 4)
			{
			GameManager.Instance.ConfigSeVolume(100.0f);
			}
			ClearSystemMenuList(_settingMenuList);
			OnCancelSystemMenu();
		}

		/// <summary>
		/// Same five volume steps as the BGM list, wired to OnDecideVoiceVolumeType.
		/// </summary>
		private void RefreshSettingMenu_Voice()
		{
		    _first = null;
            _last = null;
			ClearSystemMenuList(_settingMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();
			for (int i = 0; i < 5; i++)
			{
			if (i == 0)
			{
				_inSubname = "0 (0 %)";
			}
			else if (i == 1)
			{
			    _inSubname = "1 (25 %)";
			}
            else if (i == 2)
			{
			    _inSubname = "2 (50 %)";  
			}
			else if (i == 3)
			{
			    _inSubname = "3 (75 %)";  
			}
			else if (i == 4)
			{
			    _inSubname = "4 (100 %)";  
			}
			CreateNewSystemMenuList(_settingMenuList, i, _inSubname);
			}

			//カーソル？
			Singleton<MenuCursor>.Instance.MoveInto(_settingMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
            foreach (MenuCursorTarget cursorTarget in _cursorTargetList)
            {
                cursorTarget.OnDecide.AddListener((cursor) => OnDecideVoiceVolumeType(cursor.transform));
            }
		}

		//設定
		public void OnDecideVoiceVolumeType(Transform cursor)
		{
			// Sibling i passes i × 25, e.g. sibling 4 passes 100.0f.
			if (cursor.GetSiblingIndex() == 0)
			{
			GameManager.Instance.ConfigVoiceVolume(0.0f);
			}
			else if (cursor.GetSiblingIndex() == 1)
			{
			GameManager.Instance.ConfigVoiceVolume(25.0f);
			}
			else if (cursor.GetSiblingIndex() == 2)
			{
			GameManager.Instance.ConfigVoiceVolume(50.0f);
			}
			else if (cursor.GetSiblingIndex() == 3)
			{
			GameManager.Instance.ConfigVoiceVolume(75.0f);
			}
			else if (cursor.GetSiblingIndex() == 4)
			{
			GameManager.Instance.ConfigVoiceVolume(100.0f);
			}
			ClearSystemMenuList(_settingMenuList);
			OnCancelSystemMenu();
		}

		//Control
		private void RefreshInSubSystemMenuList_Control()
		{
		    // Makes a single entry with no decide handler and no MoveInto call, so the cursor
		    // stays where it was.
		    _first = null;
            _last = null;
			ClearSystemMenuList(_inSubSystemMenuList);
            _cursorTargetList = new List<MenuCursorTarget>();

		    _inSubname = "（STEAM）操作ボタン表示";
			CreateNewSystemMenuList(_inSubSystemMenuList, 0, _inSubname);
		}

		//Language
		private void RefreshSubSystemMenuList_Language()
		{
			// Two entries chained with local ends; their texts and decide handlers are set after
			// MoveInto through the local list, entry 0 Japanese and entry 1 English. Deciding a
			// language does not close the list.
			ClearSystemMenuList(_subSystemMenuList);

			MenuCursorTarget first = null;
			MenuCursorTarget last = null;
			List<MenuCursorTarget> languageMenuList = new List<MenuCursorTarget>();

			for (int i = 0; i < 2; i++)
			{
				_cursorTarget = Instantiate(_prefabSystemMenu).GetComponent<MenuCursorTarget>();
				_cursorTarget.transform.SetParent(_subSystemMenuList.transform);
				_cursorTarget.transform.localScale = Vector3.one;
				if (last != null)
				{
					_cursorTarget.Up = last;
					last.Down = _cursorTarget;
				}
				if (first == null)
				{
					first = _cursorTarget;
				}
				last = _cursorTarget;


				_cursorTarget.OnCancel.AddListener((cursor) => OnCancelSystemMenu());
				languageMenuList.Add(_cursorTarget);
			}
			Singleton<MenuCursor>.Instance.MoveInto(_subSystemMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());

			languageMenuList[0].transform.Find("Text").GetComponent<Text>().text = "Japanese";
			languageMenuList[1].transform.Find("Text").GetComponent<Text>().text = "English";

			languageMenuList[0].OnDecide.AddListener((cursor) => OnDecideJapanese());
			languageMenuList[1].OnDecide.AddListener((cursor) => OnDecideEnglish());
		}
		
		public void OnDecideJapanese()
		{
			GameManager.Instance.ConfigLanguage(Master.Language.JPN);
		}

		public void OnDecideEnglish()
		{
			GameManager.Instance.ConfigLanguage(Master.Language.ENG);
		}

		//退出
		private void RefreshSubSystemMenuList_QuitGame()
		{
			// Entry 0 quits and entry 1 acts as cancel by moving the cursor back; these entries do
			// not clear the list on cancel.
			ClearSystemMenuList(_subSystemMenuList);

			MenuCursorTarget first = null;
			MenuCursorTarget last = null;
			List<MenuCursorTarget> quitMenuList = new List<MenuCursorTarget>();
			for (int i = 0; i < 2; i++)
			{
				_cursorTarget = Instantiate(_prefabSystemMenu).GetComponent<MenuCursorTarget>();
				_cursorTarget.transform.SetParent(_subSystemMenuList.transform);
				_cursorTarget.transform.localScale = Vector3.one;
				if (last != null)
				{
					_cursorTarget.Up = last;
					last.Down = _cursorTarget;
				}
				if (first == null)
				{
					first = _cursorTarget;
				}
				last = _cursorTarget;


				_cursorTarget.OnCancel.AddListener((cursor) => OnCancelSystemMenu());
				quitMenuList.Add(_cursorTarget);
			}
			Singleton<MenuCursor>.Instance.MoveInto(_subSystemMenuList.transform.GetChild(0).GetComponent<MenuCursorTarget>());

			quitMenuList[0].transform.Find("Text").GetComponent<Text>().text = "Quit";
			quitMenuList[1].transform.Find("Text").GetComponent<Text>().text = "No";

			quitMenuList[0].OnDecide.AddListener((cursor) => OnDecideQuitGame());
			quitMenuList[1].OnDecide.AddListener((cursor) => OnCancelSystemMenu());

			
		}
		
		public void OnDecideQuitGame()
		{
			// Application.Quit has no effect when running inside the Unity editor.
			Application.Quit();
		}
		
		
		//小項目だから気をつけてね
		void OnCancelSystemMenu()
		{
			// Every back-out path ends here; only the cursor moves, so a caller that wants its
			// list gone clears it first.
			Singleton<MenuCursor>.Instance.MoveBack();
		}


		//特化された項目突っ込んでるだけ
		void CreateNewSystemMenuList(FollowSelectedNode menuList, int index, string menuName)
		{
			// Appends one entry to menuList and to the shared chain: it is linked below _last,
			// becomes _first when the chain is empty, and is added to _cursorTargetList.
			_cursorTarget = Instantiate(_prefabSystemMenu).GetComponent<MenuCursorTarget>();
			_cursorTarget.transform.SetParent(menuList.transform);
			// SetParent keeps the world transform by default, which can alter the local scale
			// under a scaled canvas, so the scale is reset to one.
			_cursorTarget.transform.localScale = Vector3.one;
			if (_last != null)
			{
				_cursorTarget.Up = _last;
				_last.Down = _cursorTarget;
			}
			if (_first == null)
			{
				_first = _cursorTarget;
			}
			_last = _cursorTarget;

			// Cancel listeners run in the order added: move the cursor back, then destroy every
			// entry of this entry's own list, which the lambda captures.
			_cursorTarget.OnCancel.AddListener((cursor) => OnCancelSystemMenu());
			_cursorTarget.OnCancel.AddListener((cursor) => ClearSystemMenuList(menuList));
			_cursorTargetList.Add(_cursorTarget);

			// index must be the position just appended, i.e. _cursorTargetList.Count - 1; callers
			// pass 0, 1, 2 and so on after a reset. A larger index throws, and a smaller one
			// relabels an earlier entry.
			_cursorTargetList[index].transform.Find("Text").GetComponent<Text>().text = menuName;
		}

		void ClearSystemMenuList(FollowSelectedNode list)
		{
			// Destroys children from last to first so each GetChild(i - 1) still points at a live
			// child as the count drops.
			for (int i = list.transform.childCount; i > 0; i--)
			{
				// DestroyImmediate removes the child at once, unlike Destroy, which waits until
				// the end of the frame; the builders call GetChild(0) on the same list right after
				// and need it to be a new entry.
				DestroyImmediate(list.transform.GetChild(i - 1).gameObject);
			}
		}
	}
}
