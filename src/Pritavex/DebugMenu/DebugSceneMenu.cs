/*
 * Two-level debug jump menu built from lists already present in the scene: a map-type list whose
 * decide handlers open one of five point panels, and point lists whose items jump to a scene. The
 * public handlers are not called from within this class. OnFocusCommon records the list holding
 * the cursor in _currentList, which Update uses to page left and right by 28 items. Opening a
 * point panel links its existing items Up/Down, shows the panel and moves the cursor into it,
 * while OnCancelCommon hides a panel and moves the cursor back. Deciding a point closes the menu
 * controller and calls MapJumpManager.Jump.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Pritavex.DebugMenu
{
    public class DebugSceneMenu : Pritavex.Core.Singleton<DebugSceneMenu>
    {
        [SerializeField] private GameObject _mapTypePanel;
        [SerializeField] private Pritavex.UI.FollowSelectedNode _mapTypeList;

        [SerializeField] private GameObject _debugPointPanel;
        [SerializeField] private Pritavex.UI.FollowSelectedNode _debugPointList;

        [SerializeField] private GameObject _zonePointPanel;
        [SerializeField] private Pritavex.UI.FollowSelectedNode _zonePointList;

        [SerializeField] private GameObject _utPointPanel;
        [SerializeField] private Pritavex.UI.FollowSelectedNode _utPointList;

        [SerializeField] private GameObject _dungeonPointPanel;
        [SerializeField] private Pritavex.UI.FollowSelectedNode _dungeonPointList;

        [SerializeField] private GameObject _eventPointPanel;
        [SerializeField] private Pritavex.UI.FollowSelectedNode _eventPointList;

        /// <summary>
        /// Set on every focus; paging in Update reads it, so a focus must set it before Left or
        /// Right is pressed.
        /// </summary>
        private Pritavex.UI.FollowSelectedNode _currentList;
        private Pritavex.UI.MenuCursorTarget _currentMapType;
        private Pritavex.UI.MenuCursorTarget _currentMapPoint;
        private bool _isInitialized;
        private Color _defaultColor;


        //外部から呼ばれるもの
        public void Open()
        {
            // Transparent black marks the colour as not yet captured, so the first map-type item's
            // Image colour is read once and reused as the colour every item is reset to.
            if (_defaultColor == new Color(0, 0, 0, 0))
                _defaultColor = _mapTypeList.transform.GetChild(0).Find("Image").GetComponent<Image>().color;

            // Each open starts at the map-type level: only its panel is shown and all five point
            // panels are hidden.
            transform.GetChild(0).gameObject.SetActive(true);
            _mapTypePanel.SetActive(true);
            _debugPointPanel.SetActive(false);
            _zonePointPanel.SetActive(false);
            _utPointPanel.SetActive(false);
            _dungeonPointPanel.SetActive(false);
            _eventPointPanel.SetActive(false);

            ResetColor(_mapTypeList);
            ResetColor(_debugPointList);
            ResetColor(_zonePointList);
            ResetColor(_utPointList);
            ResetColor(_dungeonPointList);
            ResetColor(_eventPointList);

            // The cursor starts on the first map type, which needs the map-type list to have at
            // least one item.
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.ResetCurrent(_mapTypeList.transform.GetChild(0).GetComponent<Pritavex.UI.MenuCursorTarget>());
        }

        //外部から呼ばれるもの
        public void Close()
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        void Update()
        {
            // Update runs every frame, so paging is ignored while the panel is hidden.
            if (!transform.GetChild(0).gameObject.activeSelf)
            {
                return;
            }

            if (Input.GetButtonDown("Cursor Left"))
            {
                // Left jumps back 28 items and clamps to the first: index 30 goes to 2, and index
                // 10 gives -18 and goes to 0.
                int nextIndex = Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.Current.transform.GetSiblingIndex() - 28;
                if (nextIndex > 0)
                {
                    Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.Move(_currentList.transform.GetChild(nextIndex).GetComponent<Pritavex.UI.MenuCursorTarget>());
                }
                else
                {
                    Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.Move(_currentList.transform.GetChild(0).GetComponent<Pritavex.UI.MenuCursorTarget>());
                }
            }

            if (Input.GetButtonDown("Cursor Right"))
            {
                // Right jumps ahead 28 items and clamps to the last: with 40 items (last index
                // 39), index 5 goes to 33, and index 20 gives 48 and goes to 39.
                int nextIndex = Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.Current.transform.GetSiblingIndex() + 28;
                int lastIndex = _currentList.transform.childCount - 1;
                if (nextIndex < lastIndex)
                {
                    Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.Move(_currentList.transform.GetChild(nextIndex).GetComponent<Pritavex.UI.MenuCursorTarget>());
                }
                else
                {
                    Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.Move(_currentList.transform.GetChild(lastIndex).GetComponent<Pritavex.UI.MenuCursorTarget>());
                }
            }
        }

        private void ClearItemList(Pritavex.UI.FollowSelectedNode list)
        {
            for (int build = list.transform.childCount; build > 0; build--)
            {
                DestroyImmediate(list.transform.GetChild(build - 1).gameObject);
            }
        }
        private void ResetColor(Pritavex.UI.FollowSelectedNode list)
        {
            // Enumerating a Transform yields its direct children; each must have an "Image" child.
            foreach (var item in list.transform)
            {
                var l_transform = (Transform)item;
                l_transform.Find("Image").GetComponent<Image>().color = _defaultColor;
            }
        }

        private void RefreshAfterDecide(UnityAction refresh, Pritavex.UI.FollowSelectedNode list)
        {
            int index = Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.Current.transform.GetSiblingIndex();
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.MoveBack();
            refresh();
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.MoveInto(list.transform.GetChild(index).GetComponent<Pritavex.UI.MenuCursorTarget>());
        }

        /// <summary>
        /// Creates no items; it only chains the list's existing children Up/Down in sibling order,
        /// so rerunning it on every decide rebuilds the same links.
        /// </summary>
        private void RefreshMapPointList(Pritavex.UI.FollowSelectedNode list)
        {
            Pritavex.UI.MenuCursorTarget firstItem = null;
            Pritavex.UI.MenuCursorTarget preItem = null;
            foreach (var item in list.transform)
            {
                var newItem = ((Transform)item).GetComponent<Pritavex.UI.MenuCursorTarget>();
                newItem.transform.SetParent(list.transform);
                newItem.transform.localScale = Vector3.one;

                //上下の関係
                if (firstItem == null)
                {
                    firstItem = newItem;
                }

                if (preItem != null)
                {
                    newItem.Up = preItem;
                    preItem.Down = newItem;
                }
                preItem = newItem;
            }
            _isInitialized = true;
        }

        //メニューイベント
        public void OnFocusCommon(Pritavex.UI.MenuCursorTarget cursor)
        {
            // The list is taken from the focused item's parent, so paging follows whichever list
            // currently holds the cursor.
            _currentList = cursor.transform.parent.GetComponent<Pritavex.UI.FollowSelectedNode>();
            _currentList.Scroll(cursor.transform.GetSiblingIndex());
        }

        public void OnCancelCommon(GameObject hidePanel)
        {
            // Hides the given point panel and returns the cursor through MoveBack, pairing with
            // the MoveInto of the map-type decide handlers.
            hidePanel.SetActive(false);
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.MoveBack();
        }

        public void OnDecideMapType_Debug()
        {
            // Links come first so Up/Down work before the cursor enters at the first point; the
            // other four map types follow the same steps with their own panel and list.
            RefreshMapPointList(_debugPointList);
            _debugPointPanel.SetActive(true);
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.MoveInto(_debugPointList.transform.GetChild(0).GetComponent<Pritavex.UI.MenuCursorTarget>());
        }

        public void OnDecideMapType_Zone()
        {
            RefreshMapPointList(_zonePointList);
            _zonePointPanel.SetActive(true);
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.MoveInto(_zonePointList.transform.GetChild(0).GetComponent<Pritavex.UI.MenuCursorTarget>());
        }

        public void OnDecideMapType_Ut()
        {
            RefreshMapPointList(_utPointList);
            _utPointPanel.SetActive(true);
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.MoveInto(_utPointList.transform.GetChild(0).GetComponent<Pritavex.UI.MenuCursorTarget>());
        }

        public void OnDecideMapType_Dungeon()
        {
            RefreshMapPointList(_dungeonPointList);
            _dungeonPointPanel.SetActive(true);
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.MoveInto(_dungeonPointList.transform.GetChild(0).GetComponent<Pritavex.UI.MenuCursorTarget>());
        }

        public void OnDecideMapType_Event()
        {
            RefreshMapPointList(_eventPointList);
            _eventPointPanel.SetActive(true);
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.MoveInto(_eventPointList.transform.GetChild(0).GetComponent<Pritavex.UI.MenuCursorTarget>());
        }

        public void OnDecideMapPoint(Transform mapPoint)
        {
            string filterName = "";
            var text = mapPoint.Find("Text").GetComponent<Text>();
            // The filter name is the label text before the first '#', e.g. "Town#2" gives "Town";
            // text without '#' is used whole.
            if (text.text.Contains("#"))
            {
                filterName = text.text.Substring(0, text.text.IndexOf("#"));
            }
            else
            {
                filterName = text.text;
            }

            // The menu closes before the jump, and the jump target is the point's GameObject name,
            // not its label.
            Pritavex.Core.Singleton<Pritavex.UI.MenuController>.Instance.Close();
            Pritavex.Core.Singleton<Pritavex.Core.MapJumpManager>.Instance.Jump(mapPoint.gameObject.name, filterName, null, false);
        }
    }
}
