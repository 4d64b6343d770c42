/*
 * Switches between several ListController lists like tabs, keeping one visible at a time.
 * Initialize clears the registered lists and resets the index, and AddListGroup then registers
 * lists in order, each with an optional tab object. Open and StandBy set the current index and
 * refresh the display, but only Open activates the list for input. Next and Back move the index,
 * either wrapping around or stopping at the ends. When Initialize is given a cancel callback,
 * looping is turned off and stepping back before the first list calls that callback instead of
 * refreshing. ChangeVisible is the shared refresh: it shows the group objects, shows only the
 * current list and swaps the tab visibility.
 */
using UnityEngine;
using System.Collections.Generic;
using Pritavex.Core;

namespace Pritavex.UI
{
	public class ListControllerGroup : MonoBehaviour
	{
		//リスト毎に通知が必要なオブジェクトを保存しておく
		[SerializeField][Header("グループとともに表示非表示を行うGameObject")] private GameObject[] _groupGameObjectArray;

		//指定された通知先がGroup情報
		private List<ListController> _listControllerGroup = new List<ListController>();
		/// <summary>
		/// Tabs pair with lists by position in the order they were added, so tab i goes with list
		/// i. A list added with a null tab adds no tab entry.
		/// </summary>
		private List<GameObject> _listTabObject = new List<GameObject>();

		//現在のIndex
		private int _currentIndex = 0;
		/// <summary>
		/// Looping is on by default. Initialize turns it off only when it is given a cancel
		/// callback.
		/// </summary>
		private bool _loopFlag = true;

		public delegate void Callback();
		/// <summary>
		/// Set only by Initialize. Back calls it when it steps before the first list while looping
		/// is off.
		/// </summary>
		Callback _cancelCallBack = null;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="callBack"></param>
		public void Initialize(Callback callBack = null)
		{

			//登録情報のクリア
			_listControllerGroup.Clear();
			_listTabObject.Clear();

			// If callBack is null, the earlier loop setting and cancel callback are kept.
			_currentIndex = 0;

			//指定がなければ何もしない
			if (callBack != null)
			{
				//キャンセルのコールバックを保存
				_cancelCallBack = callBack;

				//ループはしない
				SetLoop(false);
			}
		}

		/// <summary>
		/// リストグループへの追加
		/// ※リストコントローラーには入力コールバックを設定しておく事
		/// </summary>
		/// <param name="listController"></param>
		public void AddListGroup(ListController listController, GameObject tabObject = null)
		{
			// The position in this list is the index that Open, StandBy, Next and Back work with.
			_listControllerGroup.Add(listController);
			if (tabObject != null)
			{
				_listTabObject.Add(tabObject);
			}
		}
		/// <summary>
		/// 指定されたインデックスから開始（入力通知を行う状態）
		/// </summary>
		/// <param name="forceIndex"></param>
		public void Open(int forceIndex = 0)
		{
			// forceIndex is not checked here. If it is at or past the list count, ChangeVisible
			// logs a warning and changes nothing.
			_currentIndex = forceIndex;
			ChangeVisible(true);
		}
		/// <summary>
		/// 待機状態（入力通知は行わない）
		/// </summary>
		/// <param name="forceIndex"></param>
		public void StandBy(int forceIndex = 0)
		{
			_currentIndex = forceIndex;
			// Passing false shows the chosen list but skips the list's own SetActive call, so the
			// list does not start taking input.
			ChangeVisible(false);
		}

		public void SetLoop(bool setFlag)
		{
			_loopFlag = setFlag;
		}

		/// <summary>
		/// リストインスタンスの取得
		/// </summary>
		/// <returns></returns>
		public ListController GetCurrentListController()
		{
			// Throws if no list is registered, because the index is then out of range.
			return _listControllerGroup[_currentIndex];
		}

		/// <summary>
		/// リストインスタンスのタイトル取得
		/// </summary>
		/// <returns></returns>
		public string GetCurrentListTitle()
		{
			return _listControllerGroup[_currentIndex].GetTitle();
		}

		/// <summary>
		/// 現在のインデックスを取得する
		/// </summary>
		/// <returns></returns>
		public int GetCurrentIndex()
		{
			return _currentIndex;
		}

		/// <summary>
		/// グループを次へ送る
		/// </summary>
		public void Next()
		{
			if (_listControllerGroup.Count == 0)
			{
				return;
			}

			//次へ送る
			_currentIndex++;
			// Example: with 3 lists at index 2, the index becomes 3. It wraps to 0 when looping,
			// otherwise it stays at 2.
			if (_listControllerGroup.Count == _currentIndex)
			{
				if (_loopFlag)
				{
					//最大に行ったら最初へ戻す
					_currentIndex = 0;
				}
				else
				{
					//行きどまり
					_currentIndex = _listControllerGroup.Count - 1;
				}
			}
			ChangeVisible(true);
		}

		/// <summary>
		///  グループを前へ戻す
		/// </summary>
		public void Back()
		{
			if (_listControllerGroup.Count == 0)
			{
				return;
			}

			bool reFlag = true;

			//前へ戻す
			_currentIndex--;
			// Example: at index 0 the index becomes -1. It goes to Count-1 when looping, otherwise
			// it is clamped to 0.
			if (_currentIndex < 0)
			{
				if (_loopFlag)
				{
					//最初より前に行ったら最後へ送る
					_currentIndex = _listControllerGroup.Count - 1;
				}
				else
				{
					if(_cancelCallBack!=null)
					{
						// Clearing reFlag skips the refresh, so the cancel callback alone decides
						// what happens next. The index is still reset to 0 afterwards.
						reFlag = false;
						_cancelCallBack();
					}

					//行きどまり
					_currentIndex = 0;
				}
			}

			//更新する場合がある
			if (reFlag)
			{
				ChangeVisible(true);
			}
		}

		/// <summary>
		/// 状態変更
		/// </summary>
		/// <param name="listActiveFlag"></param>
		private void ChangeVisible(bool listActiveFlag)
		{
			if (_listControllerGroup.Count == 0)
			{
				return;
			}

			//指定数は超えない
			if (_listControllerGroup.Count <= _currentIndex)
			{
				Debug.LogWarning("ListControllerGroup CurrentIndex is Over");
				return;
			}

			//グループとともに表示するオブジェクトを表示する
			for (int i = 0; i < _groupGameObjectArray.Length; i++)
			{
				if (_groupGameObjectArray[i] != null)
				{
					//リストグループ表示
					_groupGameObjectArray[i].SetActive(true);
				}
			}

			for (int i = 0; i < _listControllerGroup.Count; i++)
			{
				if (i == _currentIndex)
				{
					//リストグループ表示
					_listControllerGroup[i].gameObject.SetActive(true);
					if (listActiveFlag)
					{
						//リストグループアクティブ
						_listControllerGroup[i].GetComponent<ListController>().SetActive(true);
					}
					// For the current list, every child under the tab's parent is hidden first, so
					// only this tab stays shown among them.
					if(_listTabObject.Count > i)
					{
						//アクティブ以外は非表示
						foreach (Transform childObject in _listTabObject[i].transform.parent.gameObject.transform)
						{
							childObject.gameObject.SetActive(false);
						}

						//アクティブタブ表示
						_listTabObject[i].SetActive(true);
					}
				}
				else
				{
					//非表示
					_listControllerGroup[i].gameObject.SetActive(false);

					// For the other lists, every child under the tab's parent is shown, and then
					// only this list's tab is hidden.
					if (_listTabObject.Count > i)
					{
						//アクティブ以外は表示
						foreach (Transform childObject in _listTabObject[i].transform.parent.gameObject.transform)
						{
							childObject.gameObject.SetActive(true);
						}

						//非アクティブタブ非表示
						_listTabObject[i].SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// ビジビリティの強制設定
		/// </summary>
		/// <param name="setFlag"></param>
		public void SetVisible(bool setFlag)
		{
			// Ignores _currentIndex, so SetVisible(true) shows every list at once, not just the
			// current one. Tab siblings are always shown whatever the flag is.
			for (int i = 0; i < _groupGameObjectArray.Length; i++)
			{
				if (_groupGameObjectArray[i] != null)
				{
					//リストグループ表示切替
					_groupGameObjectArray[i].SetActive(setFlag);
				}
			}

			for (int i = 0; i < _listControllerGroup.Count; i++)
			{
				//リストグループ表示切替
				_listControllerGroup[i].gameObject.SetActive(setFlag);

				if(_listTabObject.Count > i)
				{
					//アクティブ以外は表示
					foreach (Transform childObject in _listTabObject[i].transform.parent.gameObject.transform)
					{
						childObject.gameObject.SetActive(true);
					}
					//アクティブタブ表示切替
					_listTabObject[i].SetActive(setFlag);
				}
			}
		}
	}

}
