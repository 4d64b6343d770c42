/*
 * Builds a paged, cursor-navigable list of menu items from parameter objects and routes each
 * item's input back to its own parameter. Initialize stores the parameters and page size and picks
 * a page. PageUpdate turns that page into an index range for GenerateList, which destroys the old
 * items, instantiates one prefab per entry, stacks them vertically and links their up/down cursor
 * targets. The owning menu must call ModuleUpdate every frame; it does nothing until a build has
 * finished, or while suspended. Pages turn on left/right input, the mouse wheel, or focus on the
 * dummy targets past the page edges, and all of these wrap around.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dogs.Core;
using System.Linq;
using TMPro;

namespace Garvaren.UI
{
    /// <summary>
    /// UIの要素をリストとして自動生成する制御
    /// </summary>
    public class MenuListModule : MonoBehaviour
    {
        /// <summary>リスト化する要素</summary>
        [SerializeField,Header("リスト化する要素")]
        private GameObject _baseFactorPrefab;

        /// <summary>リストの見た目テーマ</summary>
        [SerializeField,Header("リストの見た目テーマ")]
        private MenuListTheme _theme;

        /// <summary>
        /// Vertical distance between consecutive items in local units. The page-turn icons are
        /// offset by the same amount. SetFactorAjast changes it, but only later builds use the new
        /// value.
        /// </summary>
        [SerializeField,Header("縦方向の間隔")]
        private float _ajastFactorY = 70f;

        /// <summary>
        /// Targets just outside the first and last item. They become the first item's Up and the
        /// last item's Down whenever the list is not shorter than one page. Focusing either of them
        /// turns the page.
        /// </summary>
        [SerializeField,Header("改ページ用ダミーカーソル上端")]
        private MenuCursorTarget _dummyCursorTargetUp;
        [SerializeField,Header("改ページ用ダミーカーソル下端")]
        private MenuCursorTarget _dummyCursorTargetDown;

        /// <summary>
        /// These icons are instantiated only when there are more entries than fit on one page. A
        /// missing prefab only logs an error, and the list is still built.
        /// </summary>
        [SerializeField, Header("リスト前ページアイコンプレハブ")]
        private GameObject _backPageIconPrefab;
        [SerializeField, Header("リスト次ページアイコンプレハブ")]
        private GameObject _nextPageIconPrefab;

        /// <summary>
        /// Optional. When it is unassigned, the page text is still computed but not shown.
        /// </summary>
        [SerializeField, Header("ページカウント表示")]
        private MenuText _pageCountText;
        /// <summary>
        /// Created by GenerateList on the first build made with the cursor enabled, and null until
        /// then.
        /// </summary>
        private MenuCursorBase _menuCursor;

        /// <summary>
        /// リストに登録されたカーソルターゲット一覧
        /// </summary>
        private List<MenuCursorTarget> listCursorTarget = new List<MenuCursorTarget>();

        /// <summary>
        /// リスト化する項目の初期化用情報
        /// </summary>
        private List<MenuListModuleParameterBase> _listFactorParameter = new List<MenuListModuleParameterBase>();

        /// <summary>
        /// 生成されたリスト化する項目一覧
        /// </summary>
        private List<GameObject> _listFactorObject = new List<GameObject>();


        /// <summary>
        /// Cleared at the start of Initialize and set at the end of GenerateList, so ModuleUpdate
        /// ignores input until a page has been fully built.
        /// </summary>
        private bool _initualized = false;
        /// <summary>
        /// Zero-based page number. PageUpdate multiplies it by _onePageCount to get the first index
        /// shown.
        /// </summary>
        private int _nowPageCount = 0;
        /// <summary>
        /// Index of the last focused item within the whole parameter list, not within the page.
        /// FocusCallBack and NextPage write it, and rebuilds use it to restore focus.
        /// </summary>
        private int _nowPageCursor = 0;
        /// <summary>
        /// Items per page. Initialize overwrites this default. The paging and page-count
        /// calculations divide by it, so it must be above zero.
        /// </summary>
        private int _onePageCount = 10;

        /// <summary>
        /// カーソル有効か
        /// </summary>
        private bool _cursorEnable = true;

        /// <summary>
        /// カーソル移動がループするか
        /// </summary>
        private bool _cursorLoop = true;
        /// <summary>
        /// 復帰時にカーソルを再開するか
        /// </summary>
        private bool _cursorResume = true;
        /// <summary>
        /// このモジュールがあるメニューのID。情報の基盤
        /// </summary>
        private MenuManager.MenuID _menuID = MenuManager.MenuID.NONE;
        /// <summary>
        /// ゲームパッド入力の有効無効情報
        /// </summary>
        private bool _lasControlModeGamePad = true;

        /// <summary>
        /// 上下移動処理のコールバック
        /// </summary>
        /// <param name="id"></param>
        public delegate void Callback(int id);

        /// <summary>
        /// 上下移動限界を越えた時に返す情報
        /// </summary>
        private Callback _upLimitCallBack;
        /// <summary>
        /// 上下移動限界を越えた時に返す情報
        /// </summary>
        private Callback _downLimitCallBack;

        /// <summary>
        /// 中断済み？
        /// </summary>
        private bool _suspend = false;

        /// <summary>
        /// メニューIDを外部から取得できるようにする
        /// </summary>
        /// <param name="setID"></param>
        public void SetMenuID(MenuManager.MenuID setID)
        {
            // Only GenerateList reads this, so it must be set before Initialize for the generated
            // cursor targets to receive it.
            _menuID = setID;
        }

        /// <summary>
        /// 初期化処理。データを受け取る
        /// </summary>
        /// <param name="listParameter">リスト対象一覧</param>
        /// <param name="onePageCount">１ページに表示する要素数</param>
        /// <param name="cursorResume">カーソル位置は復帰するか</param>
        public void Initialize(List<MenuListModuleParameterBase> listParameter,int onePageCount = 3, bool cursorResume = true)
        {
            // Cleared so that ModuleUpdate skips frames until the rebuild below finishes. The
            // entries are copied into the module's own list, so later adds or removes on the
            // caller's list are not seen.
            _initualized = false;
            _listFactorParameter.Clear();
            _listFactorParameter.AddRange(listParameter);
            _onePageCount = onePageCount;
            _cursorResume = cursorResume;
            if (!cursorResume)  //カーソルは再開しない設定の時
            {
                _nowPageCount = 0;  //ページカウントもリセット
            }
            else if(listParameter.Count < _nowPageCursor) //リスト数がカーソルのインデックスより下であれば一ページ目にページを移動、先頭にカーソルを移動
            {
                _nowPageCount = 0;
            }
            else if (listParameter.Count % _onePageCount == 0 && listParameter.Count <= _nowPageCursor)
            {
                // Reached when the remembered index equals the new list length on an exact page
                // boundary. For example, with 6 entries and 3 per page, page 2 becomes page 1, the
                // last page that exists.
                _nowPageCount--; //詳細不明

                if(_nowPageCount < 0)
                {
                    _nowPageCount = 0;
                }
            }
            // Rebuilds the chosen page. Resume then clears any leftover suspension so that
            // ModuleUpdate runs again.
            PageUpdate();
            Resume();
        }
        /// <summary>
        /// カーソルの位置を先頭にする要求
        /// </summary>
        public void RequestCursorZeroPosition()
        {
            // Does nothing until the first build has created the cursor.
            if(_menuCursor != null)
            {
                _menuCursor.RequestStickZeroPosition();
            }
        }

        /// <summary>
        /// リストを生成する
        /// </summary>
        /// <param name="generateStartCount">生成開始するインデックス</param>
        /// <param name="generateEndCount">生成終了するインデックス</param>
        /// <param name="cursorEndPosition">末尾にカーソルを配置するか、そうでなければ先頭</param>
        private void GenerateList(int generateStartCount,int generateEndCount,bool cursorEndPosition)
        {
            // Receives the target that gets focus once the page is built. Each item below may
            // claim it.
            MenuCursorTarget forcusMenuCursorTarget = null;

            // Both lists are rebuilt from scratch for every page. Unity's Destroy is deferred, so
            // the old objects remain until the end of the frame.
            listCursorTarget.Clear();

            //生成したオブジェクトを一度全部解放
            foreach(var obj in _listFactorObject)
            {
                Destroy(obj);
            }
            _listFactorObject.Clear();

            // i is a position in the whole parameter list, so each item's ID, name and callbacks
            // come from the full list, not from the page.
            for (int i = generateStartCount; i < generateEndCount;i++)
            {
                var generateObj = Instantiate(_baseFactorPrefab,gameObject.transform); //各リストの生成
                MenuCursorTarget cursorTarget = generateObj.GetComponent<MenuCursorTarget>();
                cursorTarget.SetMenuID(_menuID);
                //決定音再生を指定する
                if(_listFactorParameter[i].GetDecideSeID() != "NONE")
                {
                    // Only entries whose sound ID differs from the literal NONE override the
                    // prefab's decide sound.
                    cursorTarget.SetDecideSoundID(_listFactorParameter[i].GetDecideSeID());
                }

                listCursorTarget.Add(cursorTarget); //カーソルターゲット一覧に追加していく

                if (!cursorEndPosition)
                {
                    if (_cursorResume)  //カーソル再開をするなら
                    {
                        if(forcusMenuCursorTarget == null)
                        {
                            // With resume on, focus goes to the item whose list index matches the
                            // remembered cursor; if no item on this page matches, the page's last
                            // item gets it. For example, with 3 per page and a cursor of 4,
                            // building page 0 (items 0 to 2) focuses item 2.
                            if(_nowPageCursor == i)
                            {
                                forcusMenuCursorTarget = cursorTarget;
                            }
                            else if(i == generateEndCount - 1)  //全対象があり、すでにフォーカス取得済み情報がないのであれば一番下につける
                            {
                                forcusMenuCursorTarget = cursorTarget;
                            }
                        }
                    }
                    else //カーソル再所持をしないのなら
                    {
                        // Without resume, the first item of the page always takes focus.
                        if (forcusMenuCursorTarget == null)
                        {
                            forcusMenuCursorTarget = cursorTarget;
                        }
                    }
                }
                else//最下層に移動
                {
                    // Each item overwrites the choice, so the last item built keeps focus.
                    forcusMenuCursorTarget = cursorTarget;
                }
                var moduleFactor = generateObj.GetComponent<MenuListFactor>();
                // The item is initialised before it receives its ID, name and parameter. The ID is
                // the list index that every callback below uses to look up _listFactorParameter.
                moduleFactor.Initualize();
                moduleFactor.SetID(i);
                moduleFactor.SetName(_listFactorParameter[i].GetName());    //要素の名前を持つ
                moduleFactor.SetExtensionText(_listFactorParameter[i].extensionText);    //拡張テキストを持つ
                moduleFactor.moduleParam = _listFactorParameter[i];
                
                //コールバック
                moduleFactor.SetCallBack(LeftCallBack,
                                         RightCallBack,
                                         UpCallBack,
                                         DownCallBack,
                                         DecideCallBack,
                                         CancelCallBack,
                                         FocusCallBack,
                                         Function1CallBack,
                                         Function2CallBack,
                                         Function3CallBack,
                                         Function4CallBack);
                
                //コマンドリストのアイコン指定
                if (_theme != null)
                {
                    // Every item gets the theme's first icon.
                    moduleFactor.SetIcon(_theme.GetIcon(0));
                }
                //間隔をずらす
                generateObj.transform.localPosition = new Vector3(generateObj.transform.localPosition.x, generateObj.transform.localPosition.y - (i - generateStartCount) * _ajastFactorY, generateObj.transform.localPosition.z);
                //リストが一ページ以上あれば追加？
                if (_listFactorParameter.Count > _onePageCount)
                {
                    // The back icon hangs on the page's first item and the next icon on its last
                    // item. A page with a single item gets only the back icon.
                    if (i == generateStartCount) //一番上であれば
                    {
                        //前ページに行くことができることを表現するプレハブ
                        if(_backPageIconPrefab == null)
                        {
                            Debug.LogError("ListModule:_backPageIconPrefab null.");
                        }
                        else
                        {
                            var backPageIcon = Instantiate(_backPageIconPrefab, generateObj.transform);
                            // The icon is a child of the item, so this position is in the item's
                            // local space: the item's own local values, shifted up by one spacing.
                            backPageIcon.transform.localPosition = new Vector3(generateObj.transform.localPosition.x, generateObj.transform.localPosition.y + _ajastFactorY, generateObj.transform.localPosition.z);
                        }
                    }
                    else if (i == generateEndCount - 1)  //一番下であれば
                    {
                        if (_nextPageIconPrefab == null)
                        {
                            Debug.LogError("ListModule:_nextPageIconPrefab null.");
                        }
                        else
                        {
                            //次ページに行くことができることを表現するプレハブ
                            var nextPageIcon = Instantiate(_nextPageIconPrefab, generateObj.transform);
                            nextPageIcon.transform.localPosition = new Vector3(generateObj.transform.localPosition.x, -_ajastFactorY, generateObj.transform.localPosition.z);
                        }
                    }
                }
                generateObj.name = "Factor:" + _listFactorParameter[i].GetName();
                _listFactorObject.Add(generateObj);
            }

            //カーソルターゲットの上下設定
            if (listCursorTarget.Count == 1)
            {
                // A single item links both directions to the dummy targets, so any up or down move
                // turns the page.
                listCursorTarget[0].Up = _dummyCursorTargetUp;
                listCursorTarget[0].Down = _dummyCursorTargetDown;
            }
            else
            {
                for (int i = 0; i < listCursorTarget.Count; i++)
                {
                    if (i == 0) //先頭なら
                    {
                        // Wrap-around links apply only when the whole list is shorter than one
                        // page. A list exactly one page long uses the dummy targets and pages onto
                        // itself. With loop off, the first item's Up is left unset here.
                        if (_listFactorParameter.Count < _onePageCount) //最後のページに飛んでくるような状態で
                        {
                            listCursorTarget[i].Down = listCursorTarget[i + 1]; //下に移動はそのまま移動可能

                            if (_cursorLoop) //ループするなら
                            {
                                listCursorTarget[i].Up = listCursorTarget[listCursorTarget.Count - 1]; //末尾に移動する
                            }
                        }
                        else
                        {
                            // Focusing the upper dummy calls UpLimit, which shows the previous
                            // page with focus on its last item.
                            listCursorTarget[i].Up = _dummyCursorTargetUp;  //改ページ用のターゲットを登録する
                            listCursorTarget[i].Down = listCursorTarget[i + 1];
                        }
                    }
                    else if (i == listCursorTarget.Count - 1) //末尾なら
                    {
                        if (_listFactorParameter.Count < _onePageCount)
                        {
                            if (_cursorLoop)
                            {
                                listCursorTarget[i].Down = listCursorTarget[0]; //ループ設定なら先頭にもどれるようにする
                            }
                            listCursorTarget[i].Up = listCursorTarget[i - 1];
                        }
                        else
                        {
                            // Focusing the lower dummy calls DonwLimit, which shows the next page
                            // with focus on its first item.
                            listCursorTarget[i].Down = _dummyCursorTargetDown;
                            listCursorTarget[i].Up = listCursorTarget[i - 1];
                        }
                    }
                    else
                    {
                        listCursorTarget[i].Down = listCursorTarget[i + 1];
                        listCursorTarget[i].Up = listCursorTarget[i - 1];
                    }
                }
            }

            // With the cursor disabled, no cursor is created or moved here. ModuleUpdate still
            // updates a cursor that already exists.
            if (_cursorEnable)  //カーソルが有効であれば
            {
                // The cursor component is added once on the first build, and the dummy targets
                // past the page's edges turn the page when the cursor reaches them; later builds
                // only move its focus.
                if(_menuCursor == null)
                {
                    _menuCursor = gameObject.AddComponent<MenuCursorBase>();
                    _menuCursor.Initualize();
                    _dummyCursorTargetUp.OnFocus.AddListener(t => UpLimit());
                    _dummyCursorTargetDown.OnFocus.AddListener(t => DonwLimit());
                    _menuCursor.ForceMove(forcusMenuCursorTarget);
                }
                else
                {
                    _menuCursor.ForceMove(forcusMenuCursorTarget);
                }
                
            }
            // The page label and the ready flag are updated only after the items and their links
            // exist.
            UpdatePageCountText();
            _initualized = true;
        }
        /// <summary>
        /// 生成された一覧から、フォーカスが当たっている項目名を外部から指定できるようにする
        /// </summary>
        /// <param name="name"></param>
        public void UpdateSelectedFactorName(string name)
        {
            // Finds the current page's item whose cursor target is the focused one; _menuCursor
            // must already exist. Only the displayed name changes, and the next page rebuild takes
            // the name from the parameter again.
            foreach(var element in _listFactorObject)
            {
                if (element.GetComponent<MenuCursorTarget>() ==  _menuCursor.Current)
                {
  
                    MenuListFactor factor = element.GetComponent<MenuListFactor>();
                    factor.SetName(name);
                    var moduleFactor = factor.moduleParam;
                    factor.SetName(name);
                }
            }
        }

        //ユーザーの任意タイミングでカーソル有効状態を変更
        public void SetCursorEnable(bool setFlag)
        {
            // Read only when a page is built, so the change takes effect from the next build.
            _cursorEnable = setFlag;
        }
        /// <summary>
        /// ループ有効状態を変更
        /// </summary>
        /// <param name="setFlag"></param>
        public void SetLoop(bool setFlag)
        {
            // Only affects the links made by the next build, and only for lists shorter than one
            // page.
            _cursorLoop = setFlag;
        }

        /// <summary>
        /// 限界位置の時のコールバックを設定。ループ設定より優先度は低い
        /// </summary>
        /// <param name="up"></param>
        /// <param name="down"></param>
        public void SetLimitCallBack(Callback up,Callback down)
        {
            // UpCallBack and DownCallBack call these only at index 0 and at the last index of the
            // whole list. Either one may be null.
            _upLimitCallBack = up;
            _downLimitCallBack = down;
        }

        public void SetFactorAjast(float ajast)
        {
            // Only items created by later builds use the new spacing.
            _ajastFactorY = ajast;
        }

        /// <summary>
        /// ページ内の要素を更新する
        /// </summary>
        /// <param name="cursorEndPosition">初めからカーソルを一番下に位置する</param>
        private void PageUpdate(bool cursorEndPosition = false)
        {
            // For example, page 2 with 3 per page gives indices 6 to 9. With 7 entries that is
            // clamped to 7, so the last page shows only item 6.
            var startCount = _nowPageCount * _onePageCount; //インデックスの計算

            var endCount = startCount + _onePageCount;  //インデックスの計算

            if(endCount > _listFactorParameter.Count)   //リストの表示数より上回る場合は最大数を上回ると意味が無いので修整
            {
                endCount = _listFactorParameter.Count;
            }

            GenerateList(startCount, endCount, cursorEndPosition);  //リストを再構築
        }

        /// <summary>
        /// モジュールの状態更新。呼ばれるのは親
        /// </summary>
        public void ModuleUpdate()
        {
            if (!_initualized)  //初期化完了しているか
            {
                return;
            }
            if (_suspend)   //中断状態なら
            {
                return;
            }

            // Handles a change of input mode once, because the mode is stored again below.
            // Switching away from the gamepad unfocuses every item. Switching to it unfocuses
            // every item, then moves the cursor to the page's first item and focuses it.
            if (GameManager.IsGamePadMode() != _lasControlModeGamePad)
            {
                if (!GameManager.IsGamePadMode())   //ゲームパッドのモードが切り替わった直後なら
                {
                    foreach (var element in _listFactorObject)
                    {
                        var factor = element.GetComponent<MenuListFactor>();
                        factor.ControlChangeDeforcus();
                    }
                }
                else
                {
                    var loopCount = 0;
                    foreach (var element in _listFactorObject)
                    {
                        var factor = element.GetComponent<MenuListFactor>();
                        factor.ControlChangeDeforcus();

                        if (loopCount == 0)  //一番上に乗せる
                        {
                            var cursorTarget = element.GetComponent<MenuCursorTarget>();
                            if (_menuCursor != null)
                            {
                                _menuCursor.ForceMove(cursorTarget);
                            }

                            factor.ControlChangeForcus();
                        }
                        loopCount++;
                    }
                }

            }

            _lasControlModeGamePad = GameManager.IsGamePadMode();

            if (_menuCursor != null)
            {
                // Per-frame cursor processing. It is skipped until a build with the cursor enabled
                // has created the cursor.
                _menuCursor.CursorUpdate();
            }

            // Only wheel steps of exactly +1 (previous page) or -1 (next page) turn the page;
            // other non-zero values are only logged. After a turn, every newly built item is
            // unfocused.
            if(!GameManager.IsGamePadMode() && Input.mouseScrollDelta.y != 0)
            {
                bool changeFocus = false;
                if (Input.mouseScrollDelta.y == 1f)
                {
                    BackPage();
                    changeFocus = true;
                }
                else if (Input.mouseScrollDelta.y == -1f)
                {
                    NextPage();
                    changeFocus = true;
                }
                if (changeFocus)
                {
                    foreach (var element in _listFactorObject)
                    {
                        var factor = element.GetComponent<MenuListFactor>();
                        factor.ControlChangeDeforcus();
                    }
                }
                Debug.LogWarning("マウスホイール：" + Input.mouseScrollDelta.y);
            }
        }

        /// <summary>
        /// 決定コールバック
        /// </summary>
        /// <param name="id"></param>
        private void DecideCallBack(int id = 0)
        {
            // id is the item's index in the whole list, as set by SetID, so the entry's own
            // callback receives it. A null callback does nothing, and the cancel and function
            // handlers follow the same pattern.
            if(_listFactorParameter[id].decideCallback != null)
            {
                _listFactorParameter[id].decideCallback(id);
            }
        }

        /// <summary>
        /// キャンセルコールバック
        /// </summary>
        /// <param name="id"></param>
        private void CancelCallBack(int id = 0)
        {
            if (_listFactorParameter[id].cancelCallback != null)
            {
                _listFactorParameter[id].cancelCallback(id);
            }
        }

        /// <summary>
        /// フォーカスコールバック
        /// </summary>
        /// <param name="id"></param>
        private void FocusCallBack(int id = 0)
        {
            // Stored as a list index so that a later rebuild, for example one made by Initialize,
            // can return focus to this item.
            _nowPageCursor = id;
            if (_listFactorParameter[id].focusCallback != null)
            {
                _listFactorParameter[id].focusCallback(id);
            }

            if (_menuCursor == null)
            {
                return;
            }
            // Each button flag on the cursor is set to whether the focused entry has the matching
            // callback, so the cursor's per-button setting follows this entry.
            if (_listFactorParameter[id].decideCallback == null)    //決定コールバック
            {
                _menuCursor._playSeEnabledButtonDecide = false;
            }
            else
            {
                _menuCursor._playSeEnabledButtonDecide = true;
            }
            if (_listFactorParameter[id].cancelCallback == null)
            {
                _menuCursor._playSeEnabledButtonCancel = false;
            }
            else
            {
                _menuCursor._playSeEnabledButtonCancel = true;
            }
            if (_listFactorParameter[id].function1CallBack == null)
            {
                _menuCursor._playSeEnabledButtonFunction1 = false;
            }
            else
            {
                _menuCursor._playSeEnabledButtonFunction1 = true;
            }
            if (_listFactorParameter[id].function2CallBack == null)
            {
                _menuCursor._playSeEnabledButtonFunction2 = false;
            }
            else
            {
                _menuCursor._playSeEnabledButtonFunction2 = true;
            }
            if (_listFactorParameter[id].function3CallBack == null)
            {
                _menuCursor._playSeEnabledButtonFunction3 = false;
            }
            else
            {
                _menuCursor._playSeEnabledButtonFunction3 = true;
            }
            if (_listFactorParameter[id].function4CallBack == null)
            {
                _menuCursor._playSeEnabledButtonFunction4 = false;
            }
            else
            {
                _menuCursor._playSeEnabledButtonFunction4 = true;
            }
        }
        /// <summary>
        /// 左進行コールバック
        /// </summary>
        /// <param name="id"></param>
        private void LeftCallBack(int id = 0)
        {
            // Left and right turn the page no matter which item sent them.
            BackPage();
        }

        /// <summary>
        /// 右進行コールバック
        /// </summary>
        /// <param name="id"></param>
        private void RightCallBack(int id = 0)
        {
            NextPage();
        }
        private void Function1CallBack(int id = 0)
        {
            if (_listFactorParameter[id].function1CallBack != null)
            {
                _listFactorParameter[id].function1CallBack(id);
            }
        }
        private void Function2CallBack(int id = 0)
        {
            if (_listFactorParameter[id].function2CallBack != null)
            {
                _listFactorParameter[id].function2CallBack(id);
            }
        }
        private void Function3CallBack(int id = 0)
        {
            if (_listFactorParameter[id].function3CallBack != null)
            {
                _listFactorParameter[id].function3CallBack(id);
            }
        }
        private void Function4CallBack(int id = 0)
        {
            Debug.LogWarning("Function4");
            if (_listFactorParameter[id].function4CallBack != null)
            {
                _listFactorParameter[id].function4CallBack(id);
            }
        }

        /// <summary>
        /// 上進行コールバック
        /// </summary>
        /// <param name="id"></param>
        private void UpCallBack(int id = 0)
        {
            //上に行くことが出来ない
            if (id == 0)
            {
                // id is a whole-list index, so this fires only on entry 0, not on the first item
                // of later pages.
                if(_upLimitCallBack != null)
                {
                    _upLimitCallBack(id);
                }
            }
        }

        /// <summary>
        /// 下進行コールバック
        /// </summary>
        /// <param name="id"></param>
        private void DownCallBack(int id = 0)
        {
            //下に行くことが出来ない
            if(_listFactorParameter.Count - 1 == id)
            {
                // Fires only on the final entry of the whole list, for example id 6 when there are
                // 7 entries.
                if (_downLimitCallBack != null)
                {
                    _downLimitCallBack(id);
                }
            }
        }
        /// <summary>
        /// 先頭位置からさらに進めた
        /// </summary>
        public void UpLimit()
        {
            // With cursorEndPosition true, the rebuilt previous page focuses its last item.
            BackPage(true); //ページを進めて末尾にカーソルを配置
        }
        public void DonwLimit()
        {
            // NextPage sets the remembered cursor to the new page's first index, so focus lands on
            // that item.
            NextPage();
        }

        /// <summary>
        /// 項目一覧を一つ前のページに移動する
        /// </summary>
        /// <param name="cursorEndPosition">初めからカーソルを末尾に配置する</param>
        private void BackPage(bool cursorEndPosition = false)
        {
            // Moving back from page 0 wraps to the last page. With 7 entries and 3 per page, 7 % 3
            // is 1, so -1 becomes 7 / 3 = 2. With 6 entries, -1 becomes 6 / 3 - 1 = 1. The
            // remembered cursor is not changed, so focus goes to the matching item or to the
            // page's last item.
            _nowPageCount--;
            if (_listFactorParameter.Count % _onePageCount == 0)    //ページ数とリストの表示要素数範囲が同じなのであれば
            {
                if (_nowPageCount < 0)
                {
                    _nowPageCount = _listFactorParameter.Count / _onePageCount - 1; //先頭にカーソル移動ができたらページ番号は初めからになる
                }
            }
            else if (_nowPageCount < 0)
            {
                _nowPageCount = _listFactorParameter.Count / _onePageCount; //詳細不明
            }
            PageUpdate(cursorEndPosition);
        }
        /// <summary>
        /// 項目一覧を一つ次のページに移動する
        /// </summary>
        /// <param name="cursorEndPosition">初めからカーソルを末尾位置に配置する</param>
        private void NextPage(bool cursorEndPosition = false)
        {
            // Moving past the last page wraps to page 0. With 7 entries and 3 per page, page 3
            // exceeds 7 / 3 = 2 and is reset. With 6 entries, page 2 is not below 6 / 3 = 2, so it
            // is reset as well.
            _nowPageCount++;
            if (_listFactorParameter.Count % _onePageCount == 0)    //モジュールの表示上限のページ数と数が同じであれば
            {
                if (_listFactorParameter.Count / _onePageCount <= _nowPageCount)    //ページ上限を超えていたら
                {
                    _nowPageCount = 0; //ページをさらに進めるとループしているように見せるため、先頭に戻す
                }
            }
            else if(_listFactorParameter.Count / _onePageCount < _nowPageCount)//そうでない場合は、それ未満の場合
            {
                _nowPageCount = 0; //ページをさらに進めるとループしているように見せるため、先頭に戻す
            }
            // For example, moving to page 2 with 3 per page sets the cursor to 6, so the rebuild
            // focuses that page's first item.
            _nowPageCursor = _onePageCount * _nowPageCount;//カーソルは先頭から計算したインデックスを持たせる

            PageUpdate();
        }
        /// <summary>
        /// ページカウント表記を更新する
        /// </summary>
        private void UpdatePageCountText()
        {
            string text = "";
            #region US.RIMOKON SET：ページカウント表記計算式
            // ページ計算
            text = GetPageCountText();
            #endregion US.RIMOKON SET：ページカウント表記計算式
            // Without an assigned label, the computed text is discarded.
            if (_pageCountText != null)
            {
                _pageCountText.text = text;
            }
        }

        /// <summary>
        /// US.RIMOKON SET：ページカウント表記取得
        /// </summary>
        public string GetPageCountText()
        {
            string text = "";
            #region US.RIMOKON SET：ページカウント表記計算式
            // ページ計算
            int displaySelectedPage = (_listFactorParameter.Count + _onePageCount - 1) / _onePageCount;
            // The total page count is entries divided by page size, rounded up: (7 + 3 - 1) / 3 =
            // 3 for 7 entries, which gives "1/3" on the first page. The text is empty when all
            // entries fit on one page.
            int displayNowPage = _nowPageCount + 1;
            text = displayNowPage + "/" + displaySelectedPage;
            #endregion US.RIMOKON SET：ページカウント表記計算式

            #region US.RIMOKON SET：ページカウント表記非表示化
            // 非表示化処理
            if (_listFactorParameter.Count <= _onePageCount)
            {
                // 総要素数がページ内最大表示数以下
                text = "";
            }
            // US.RIMOKON EASY Referrer：30_オプション(MenuManager_Options)
            else if (displayNowPage == 1 && displaySelectedPage == 1)
            {
                // 全ページ数が 1 かつ 現在ページが 1
                text = "";
            }
            #endregion US.RIMOKON SET：ページカウント表記非表示化

            return text;
        }

        /// <summary>
        /// 中断状態にする
        /// </summary>
        /// <param name="enableSelectFactor">フォーカスされている要素は選択可能であるか</param>
        public void Suspend(bool enableSelectFactor = true)
        {
            // Acts only on the change into suspension, so repeated calls do nothing. Each item
            // receives enableSelectFactor and each cursor target is suspended. While suspended,
            // ModuleUpdate returns early and handles neither cursor nor wheel input.
            if (!_suspend)  //中断状態でなければ
            {
                _suspend = true;    //強制的に中断状態にする
                foreach (var element in _listFactorObject)
                {
                    element.GetComponent<MenuListFactor>().Suspend(enableSelectFactor);
                }
                foreach (var cursorTarget in listCursorTarget)
                {
                    cursorTarget.SetSuspend();
                }
            }
        }
        /// <summary>
        /// 稼働状態を再開させる
        /// </summary>
        public void Resume()
        {
            // Undoes Suspend only when the module is suspended. Initialize also calls this after
            // every rebuild.
            if (_suspend)
            {
                _suspend = false;
                foreach (var element in _listFactorObject)
                {
                    element.GetComponent<MenuListFactor>().Resume();
                }
                foreach (var cursorTarget in listCursorTarget)
                {
                    cursorTarget.Resume();
                }
            }
        }
    }
}
