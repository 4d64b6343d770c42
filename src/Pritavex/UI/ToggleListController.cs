/*
 * Builds a vertical list of ToggleFactor entries by cloning a hidden source prefab once per
 * parameter. It chains the entries' MenuCursorTarget Up and Down links and routes each entry's
 * input through private handlers to the decide, cancel and focus callbacks given to Initialize.
 * _lastPosition records the entry last decided, cancelled or focused, and SetActive uses it to
 * park or restore the menu cursor. Initialize must run before SetActive, which indexes the built
 * list.
 */
using System;
using System.Collections.Generic;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.UI {
  /// <summary>
  /// Describes one list entry: type selects the sprite pair and name becomes the label.
  /// </summary>
  public class ToggleListControllerParameterBase {
    public ToggleFactor.IconType type;
    public string name;
  }

  public class ToggleListController : MonoBehaviour {

    // 複製用のプレハブ
    [Header("複製元オブジェクト")]
    [SerializeField] private GameObject _sourcePrefab;

    // ソース画像
    [Header("アイコンスプライトOFF")]
    [SerializeField] private Sprite[] _iconSpriteDefocusArray;

    [Header("アイコンスプライトON")]
    [SerializeField] private Sprite[] _iconSpriteFocusArray;

    // ToggleFactorのリスト
    private List<GameObject> _listFactorObject = new List<GameObject>();

    // コールバック
    private CancelCallback _cancelCallback;
    private DecideCallback _decideCallback;
    private FocusCallback _focusCallback;

    // 最後のポジション
    private int _lastPosition;

    // 最後のフォーカス
    private int _lastFocus;

    void Update()
    {
    }
    /// <summary>
    /// リストを初期化
    /// </summary>
    /// <param name="_listData">リストデータ</param>
    /// <param name="callBack">リスト決定コールバック</param>
    /// <param name="cancelCallback">リストキャンセルコールバック</param>
    /// <param name="focusCallback">フォーカスコールバック</param>
    public void Initialize(List<ToggleListControllerParameterBase> _listData, DecideCallback callBack, CancelCallback cancelCallback, FocusCallback focusCallback = null) {
      // Destroys the entries from a previous Initialize so a repeated call rebuilds the list
      // instead of appending to it. Destroy takes effect at frame end, but the list is cleared
      // immediately.
      foreach (GameObject obj in _listFactorObject) {
        Destroy(obj);
      }
      _listFactorObject.Clear();
      _lastPosition = 0;
      _lastFocus = 0;

      _cancelCallback = cancelCallback;
      _decideCallback = callBack;

      _focusCallback = focusCallback;

      // プレハブを非表示にしておく
      _sourcePrefab.SetActive(false);

      // ID
      int count = 0;
      // サイズ分生成する
      foreach (var data in _listData) {
        // Clones share the prefab's parent, so they appear as its siblings in that layout, while
        // the prefab itself stays inactive.
        var instance = Instantiate(_sourcePrefab, _sourcePrefab.transform.parent);
        instance.SetActive(true);

        var factor = instance.GetComponent<ToggleFactor>();

        // The IconType value indexes both sprite arrays, so each array needs an element for every
        // type used. For example, TANK needs at least four elements.
        int index = (int) data.type;

        // count is the entry's position in the list, so the ID a callback receives equals the
        // entry's index in _listFactorObject.
        factor.Initialize(count, data.type, data.name, _iconSpriteDefocusArray[index], _iconSpriteFocusArray[index]);

        factor.SetCallBack(new ToggleFactor.CallbackID(Left), new ToggleFactor.CallbackID(Right), new ToggleFactor.CallbackID(Decide), new ToggleFactor.CallbackID(Cancel), new ToggleFactor.CallbackID(Focus));
        _listFactorObject.Add(instance);

        count++;
      }

      // Links each entry to the next: entry i gets Down set to i+1, and i+1 gets Up set to i. Here
      // the first entry gets no Up and the last gets no Down.
      for(int i = 0;i < _listFactorObject.Count;++i){
        var cursorTarget = _listFactorObject[i].GetComponent<MenuCursorTarget>();
        if( i+1 < _listFactorObject.Count ){
          cursorTarget.Down = _listFactorObject[i+1].GetComponent<MenuCursorTarget>();
          _listFactorObject[i+1].GetComponent<MenuCursorTarget>().Up = cursorTarget;
        }
      }
    }


    public void Reset() {
      _lastPosition = 0;
      _lastFocus = 0;
    }

    /// <summary>
    /// アクティブ状態を設定する
    /// </summary>
    /// <param name="activeFlag"></param>
    public void SetActive( bool activeFlag) {

      // Deactivating drops the cursor but forces the highlight on for the entry at _lastPosition,
      // so that choice stays visible. Activating clears every forced highlight and returns the
      // cursor to that entry.
      if (!activeFlag) {
        MenuCursor.Instance.ResetCurrent(null);
        _listFactorObject[_lastPosition].GetComponent<ToggleFactor>().ForceSelect(true);
      } else {
        foreach (GameObject obj in _listFactorObject) {
          obj.GetComponent<ToggleFactor>().ForceSelect(false);
        }
        MenuCursor.Instance.ResetCurrent(_listFactorObject[_lastPosition].GetComponent<MenuCursorTarget>());
      }
    }

    /// <summary>
    /// 決定
    /// </summary>
    private void Decide(int id) {

      if (_decideCallback != null) {
        _lastPosition = id;
        _decideCallback(id);
      }
    }


    /// <summary>
    /// キャンセル
    /// </summary>
    private void Cancel(int id) {
      if (_cancelCallback != null) {

        _lastPosition = id;

        _cancelCallback(id);
      }
    }

    /// <summary>
    /// フォーカス
    /// </summary>
    private void Focus(int id)
    {
      // Repeats of the current focus are ignored. Since Initialize sets _lastFocus to 0, a first
      // focus on entry 0 does not reach the callback, while focus on entry 2 sets _lastFocus to 2
      // and calls it.
      if (_lastFocus == id) return;
      _lastFocus = id;

      if (_focusCallback != null) {
        // _lastPosition follows focus only when a focus callback was supplied.
        _lastPosition = id;
        _focusCallback(id);
      }
    }

    /// <summary>
    /// 左
    /// </summary>
    private void Left(int id) { }

    /// <summary>
    /// 右
    /// </summary>
    private void Right(int id) {
      // Right input acts as decide for the entry.
      Decide(id);
    }


    public delegate void CancelCallback(int id);
    public delegate void DecideCallback(int id);
    public delegate void FocusCallback(int id);
  }

}
