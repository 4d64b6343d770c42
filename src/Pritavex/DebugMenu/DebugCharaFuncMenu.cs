/*
 * A debug menu for acting on existing human entities. The left list shows each entity's id, level,
 * experience and HP, and focusing a row records that entity as the current character. The
 * function-list handlers then add experience, add gold, fully restore HP and skill counts, or move
 * the current character into a vehicle picked from a second list. That vehicle list is rebuilt
 * whenever the ride entry gains focus. The handlers read _currentPcEntity and _currentPcSibling,
 * which are set only when a row is focused, so Open and a row focus must come first. Rows are
 * instantiated from one prefab and linked Up/Down in creation order.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Map;
using Pritavex.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Pritavex.Character.CharacterBrainBase;

namespace Pritavex.DebugMenu
{
    /// <summary>
    /// ƒLƒƒƒ‰‚Ì‹@”\ƒƒjƒ…[
    /// </summary>
    public class DebugCharaFuncMenu : Singleton<DebugCharaFuncMenu>
    {
        #region SerializeField

        /// <summary>
        /// Container of human entity rows. Its first child is also read for the base colour and as
        /// the starting cursor target.
        /// </summary>
        [SerializeField]
        private FollowSelectedNode _pcEntityList = default;
        /// <summary>
        /// Function entries. Child 0 is the target every entity row moves into.
        /// </summary>
        [SerializeField]
        private FollowSelectedNode _pcFunctionList = default;
        [SerializeField]
        private FollowSelectedNode _vehicleEntityList = default;

        /// <summary>
        /// Panel shown while the ride entry has focus and hidden on defocus and on Open.
        /// </summary>
        [SerializeField]
        private GameObject _vehicleEntityListPanel = default;
        [SerializeField]
        private MenuCursorTarget _prefabItem = default;

        #endregion SerializeField

        #region Private member field

        /// <summary>
        /// Current character and its row index, both set in OnFocusPcEntity and read by the
        /// function handlers.
        /// </summary>
        private HumanEntity _currentPcEntity;
        private int _currentPcSibling;
        private Color _baseColor;

        #endregion Private member field

        #region Serialized method

        /// <summary>
        /// ƒƒjƒ…[‚ğŠJ‚­B
        /// </summary>
        public void Open()
        {
            // _baseColor starts as the default all-zero Color, so the first Open captures the row
            // Image colour from child 0. This happens before the list is rebuilt, so a row must
            // already exist under _pcEntityList at that point.
            if(_baseColor == new Color(0,0,0,0))
            {
                _baseColor = _pcEntityList.transform.GetChild(0).Find("Image").GetComponent<Image>().color;
            }

            transform.GetChild(0).gameObject.SetActive(true);

            _vehicleEntityListPanel.gameObject.SetActive(false);

            RefreshPcEntityList();

            // Starts on the first entity row, which requires at least one human entity because it
            // reads child 0.
            MenuCursor.Instance.ResetCurrent(_pcEntityList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
        }

        /// <summary>
        /// ƒƒjƒ…[‚ğ•Â‚¶‚éB
        /// </summary>
        public void Close()
        {
            // Once a colour has been captured, resets the Image of whatever target the cursor is
            // on back to that base colour.
            if (_baseColor != new Color(0, 0, 0, 0))
            {
                MenuCursor.Instance.Current.transform.Find("Image").GetComponent<Image>().color = _baseColor;
            }
            transform.GetChild(0).gameObject.SetActive(false);
        }

        /// <summary>
        /// w’èƒŠƒXƒg‚Ì‚·‚×‚Ä‚ÌƒAƒCƒeƒ€‚ğíœ‚·‚éB
        /// </summary>
        private void ClearItemList(FollowSelectedNode list)
        {
            // Walks the children from last to first, so each DestroyImmediate removes the highest
            // index and the remaining indexes stay valid. For example, with 3 children it destroys
            // index 2, then 1, then 0.
            for (int i = list.transform.childCount; i > 0; i--)
            {
                DestroyImmediate(list.transform.GetChild(i - 1).gameObject);
            }
        }

        private void RefreshPcEntityList()
        {
            //ƒŠƒXƒgƒNƒŠƒA
            ClearItemList(_pcEntityList);

            //ƒŠƒXƒgì¬
            HumanEntity[] entities = GameManager.Instance.GetAllHumanEntities(false);
            MenuCursorTarget up = null;
            MenuCursorTarget current = null;
            foreach (HumanEntity entity in entities)
            {
                MenuCursorTarget node = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

                node.transform.Find("Text").GetComponent<Text>().text = GetText_NameLvExpHp(entity);
                
                node.transform.SetParent(_pcEntityList.transform);

                node.transform.localScale = Vector3.one;

                if (up == null)
                {
                    up = node;
                }

                // Each row after the first is linked to the row before it. For rows A, B and C
                // this sets B.Up=A, A.Down=B, C.Up=B and B.Down=C. The first row's Up and the last
                // row's Down stay unset here.
                if (current != null)
                {
                    node.Up = current;
                    current.Down = node;
                }

                //‘O
                current = node;

                // The lambda captures this iteration's entity, so focusing a row records that
                // row's entity as the current character.
                node.OnFocus.AddListener((MenuCursorTarget cursor) =>
                {
                    OnFocusPcEntity(cursor, entity);
                });

                // Moving into any entity row lands on the first function entry, so all rows share
                // one function target.
                node.Into = _pcFunctionList.transform.GetChild(0).GetComponent<MenuCursorTarget>();
            }
        }

        private void RefreshVehicleEntityList()
        {
            //ƒŠƒXƒgƒNƒŠƒA
            ClearItemList(_vehicleEntityList);

            //ƒŠƒXƒgì¬
            VehicleEntity[] entities = GameManager.Instance.GetAllVehicleEntities(false);
            MenuCursorTarget up = null;
            MenuCursorTarget current = null;
            foreach (VehicleEntity entity in entities)
            {
                MenuCursorTarget node = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

                // Vehicle rows show only the EntityId.
                node.transform.Find("Text").GetComponent<Text>().text = entity.EntityId;

                node.transform.SetParent(_vehicleEntityList.transform);

                node.transform.localScale = Vector3.one;

                if (up == null)
                {
                    up = node;
                }

                if (current != null)
                {
                    node.Up = current;
                    current.Down = node;
                }

                //‘O
                current = node;

                // Vehicle rows wire focus, decide and cancel. Deciding a row puts the current
                // character into the vehicle captured for that row.
                node.OnFocus.AddListener((MenuCursorTarget cursor) =>
                {
                    OnFocusVehicleEntity();
                });
                node.OnDecide.AddListener((MenuCursorTarget cursor) =>
                {
                    OnDecideVehicleEntity(entity);
                });
                node.OnCancel.AddListener((MenuCursorTarget cursor) =>
                {
                    OnCancelVehicleEntity();
                });
            }
        }

        /// <summary>
        /// Example: an entity with level 3, 120 exp and 40 of 50 HP yields "&lt;id&gt; Lv3 Exp120
        /// HP40/50".
        /// </summary>
        private string GetText_NameLvExpHp(HumanEntity entity)
        {
            return $"{entity.EntityId} Lv{entity.Level} Exp{entity.Exp} HP{entity.Hp}/{entity.HpMax}";
        }

        private void OnFocusPcEntity(MenuCursorTarget cursor, HumanEntity entity)
        {
            // Scroll is given the focused row's sibling index, and that index is also stored so
            // OnCancelFunction and the exp and recover handlers can find the same row again.
            _pcEntityList.Scroll(cursor.transform.GetSiblingIndex());
            _currentPcSibling = cursor.transform.GetSiblingIndex();
            _currentPcEntity = entity;
        }

        public void OnCancelFunction()
        {
            // Returns the cursor to the row that was last focused, using the stored sibling index.
            MenuCursor.Instance.ResetCurrent(_pcEntityList.transform.GetChild(_currentPcSibling).GetComponent<MenuCursorTarget>());
        }

        public void OnDecideExp(int exp)
        {
            // The row text is rebuilt after AddExp so it shows the entity's new values.
            _currentPcEntity.AddExp(exp);
            _pcEntityList.transform.GetChild(_currentPcSibling).Find("Text").GetComponent<Text>()
                .text = GetText_NameLvExpHp(_currentPcEntity);
        }

        public void OnDecideMoney(int money)
        {
            GameManager.Instance.AddGold(money);
        }

        public void OnDecideRecover()
        {
            // Full recovery sets HP to HpMax and resets every learned skill's remaining count. A
            // null skill list skips only the reset.
            _currentPcEntity.Hp = _currentPcEntity.HpMax;
            IReadOnlyList<SkillEntity> skills = _currentPcEntity.GetAllLearnedSkills();
            if (skills != null)
            {
                foreach (SkillEntity entity in skills)
                {
                    entity.ResetRemainningCount();
                }
            }
            _pcEntityList.transform.GetChild(_currentPcSibling).Find("Text").GetComponent<Text>()
                .text = GetText_NameLvExpHp(_currentPcEntity);
        }

        public void OnFocusRideVehicle()
        {
            // The list is rebuilt on each focus so it reflects the vehicles that exist now.
            RefreshVehicleEntityList();
            _vehicleEntityListPanel.gameObject.SetActive(true);
        }

        public void OnDefocusRideVehicle()
        {
            _vehicleEntityListPanel.gameObject.SetActive(false);
        }

        public void OnDecideRideVehicle()
        {
            // Moves the cursor into the first vehicle row, which needs at least one vehicle in the
            // list built on focus.
            MenuCursor.Instance.MoveInto(_vehicleEntityList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
        }

        public void OnFocusVehicleEntity()
        {
            _vehicleEntityList.gameObject.SetActive(true);
        }

        public void OnDecideVehicleEntity(VehicleEntity vehicleEntity)
        {
            // The player transform supplies the position and rotation that are recorded on the
            // vehicle below.
            CharacterBrainBase brain = GameManager.Instance.GetPlayerTransform(false).GetComponent<CharacterBrainBase>();
            // A character who is already riding leaves that vehicle first and then boards the
            // chosen one by id.
            if(_currentPcEntity.IsRiding)
            {
                _currentPcEntity.OutVehicle();
            }
            _currentPcEntity.IntoVehicle(vehicleEntity.EntityId);
            // These writes follow IntoVehicle. They take the last vehicle's scene name from the
            // character and its position and Euler-angle rotation from the player transform.
            _currentPcEntity.GetLastVehicle().LastSceneName = _currentPcEntity.LastSceneName;
            _currentPcEntity.GetLastVehicle().LastPosition = brain.transform.position;
            _currentPcEntity.GetLastVehicle().LastRotation = brain.transform.rotation.eulerAngles;
            // RelocateSceneBehaviors runs only after all of the vehicle fields have been set.
            FieldController.Instance.RelocateSceneBehaviors();
        }

        public void OnCancelVehicleEntity()
        {
            // Cancelling a vehicle row steps the cursor back out through MoveBack.
            MenuCursor.Instance.MoveBack();
        }
        #endregion Serialized method
    }
}
