/*
 * Builds a debug panel that lists human entities in one column and inventory protector items in
 * six slot columns, and lets the user equip or unequip them. Open shows the panel and rebuilds
 * every column from GameManager data as rows cloned from one prefab, linked into a cursor grid.
 * Focusing a character row stores that row and recolours each slot column to mark what is
 * equipped. Deciding on a protector row changes the stored character's gear and recolours the
 * affected column. Each row's label text is an entity id, and that text is the only link from a
 * row back to its entity.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.Character;
using Pritavex.UI;

namespace Pritavex.DebugMenu
{
    /// <summary>
    /// Each slot column holds a "NONE" row at sibling index 0, followed by one row per item, so
    /// item k sits at index k + 1.
    /// </summary>
    public class DebugHumanProtectorMenu : Singleton<DebugHumanProtectorMenu>
    {
        [SerializeField] private FollowSelectedNode _charaList;
        [SerializeField] private FollowSelectedNode _protectorHeadList;
        [SerializeField] private FollowSelectedNode _protectorBodyList;
        [SerializeField] private FollowSelectedNode _protectorArmList;
        [SerializeField] private FollowSelectedNode _protectorFootList;
        /// <summary>
        /// The two accessory columns show the same item list; the handlers tell them apart by the
        /// GameObject name "Acce1List".
        /// </summary>
        [SerializeField] private FollowSelectedNode _protectorAcce1List;
        [SerializeField] private FollowSelectedNode _protectorAcce2List;
        [SerializeField] private MenuCursorTarget _prefabItem;

        /// <summary>
        /// The column refreshed most recently; the next refreshed column links its rows leftward to
        /// this one by sibling index.
        /// </summary>
        private FollowSelectedNode _leftMenu;
        /// <summary>
        /// Holds the focused character's row rather than the entity; handlers read its label to
        /// look the entity up again.
        /// </summary>
        private MenuCursorTarget _currentPcEntity;

        public void Open()
        {
            transform.GetChild(0).gameObject.SetActive(true);

            RefreshPcEntityList();

            // Items are bucketed by master-data type in one pass so each column is rebuilt only
            // once.
            var headList = new List<ItemHumanProtectorEntity>();
            var bodyList = new List<ItemHumanProtectorEntity>();
            var armList = new List<ItemHumanProtectorEntity>();
            var footList = new List<ItemHumanProtectorEntity>();
            var acceList = new List<ItemHumanProtectorEntity>();
            foreach (ItemHumanProtectorEntity entity in GameManager.Instance.GetInventoryItems<ItemHumanProtectorEntity>())
            {
                switch (entity.MasterData.Type)
                {
                case MmItemHumanProtector.ProtectorType.HEAD:
                    headList.Add(entity);
                    break;
                case MmItemHumanProtector.ProtectorType.BODY:
                    bodyList.Add(entity);
                    break;
                case MmItemHumanProtector.ProtectorType.ARM:
                    armList.Add(entity);
                    break;
                case MmItemHumanProtector.ProtectorType.FOOT:
                    footList.Add(entity);
                    break;
                case MmItemHumanProtector.ProtectorType.ACCE:
                    acceList.Add(entity);
                    break;
                default:
                    Debug.LogError("Invalid protector type.");
                    break;
                }
            }
            RefreshProtectorList(_protectorHeadList, headList);
            RefreshProtectorList(_protectorBodyList, bodyList);
            RefreshProtectorList(_protectorArmList, armList);
            RefreshProtectorList(_protectorFootList, footList);
            // Accessory items go into both accessory columns, so one item can be picked for either
            // slot.
            RefreshProtectorList(_protectorAcce1List, acceList);
            RefreshProtectorList(_protectorAcce2List, acceList);

            // The cursor starts on the first character row, so this needs at least one human
            // entity to have been listed.
            MenuCursor.Instance.ResetCurrent(_charaList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
        }

        public void Close()
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        private void ClearItemList(FollowSelectedNode list)
        {
            // Children are removed from the last index down, and destroyed immediately, so
            // childCount drops at once and rows added afterwards start again at sibling index 0,
            // which the grid links and scrolling rely on.
            for (var i = list.transform.childCount; 0 < i; --i)
            {
                DestroyImmediate(list.transform.GetChild(i - 1).gameObject);
            }
        }

        private void RefreshPcEntityList()
        {
            ClearItemList(_charaList);

            // Each human entity becomes one row labelled with its EntityId, chained Up/Down in
            // list order.
            var pcs = GameManager.Instance.GetAllHumanEntities(false);
            MenuCursorTarget firstCursor = null;
            MenuCursorTarget prevCursor = null;
            foreach (var pcEntity in pcs)
            {
                var cursor = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
                cursor.transform.Find("Text").GetComponent<Text>().text = pcEntity.EntityId;
                // SetParent keeps world scale by default, so the local scale is reset to one
                // afterwards to stop the parent's scale from resizing the row.
                cursor.transform.SetParent(_charaList.transform);
                cursor.transform.localScale = Vector3.one;
                if (firstCursor == null)
                {
                    firstCursor = cursor;
                }
                if (prevCursor != null)
                {
                    cursor.Up = prevCursor;
                    prevCursor.Down = cursor;
                }
                prevCursor = cursor;

                // Each listener captures its own pcEntity, so focusing a row refreshes the slot
                // marks for the character shown on that row.
                cursor.OnFocus.AddListener(cursor2 =>{ OnFocusPcEntity(cursor2, pcEntity); });
                cursor.OnDecide.AddListener(cursor2 =>
                    {
                        // Deciding on a character moves the cursor into the head column's first
                        // row, which is its "NONE" row.
                        MenuCursor.Instance.MoveInto(_protectorHeadList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
                    });
            }
        }

        private void RefreshProtectorList(FollowSelectedNode list, List<ItemHumanProtectorEntity> data)
        {
            ClearItemList(list);

            MenuCursorTarget firstCursor = null;
            MenuCursorTarget prevCursor = null;

            // NONE
            var nullCursor = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
            nullCursor.transform.Find("Text").GetComponent<Text>().text = "NONE";
            nullCursor.transform.SetParent(list.transform);
            nullCursor.transform.localScale = Vector3.one;
            // The "NONE" row seeds prevCursor, so the first item row gets it as its Up neighbour.
            prevCursor = nullCursor;
            // Rows are linked sideways only where the previous column has a row at the same index.
            // For example, with three head rows (indices 0–2) and two body rows, body rows 0 and 1
            // link Left to head rows 0 and 1, and head row 2 gets no Right link.
            if (_leftMenu != null && nullCursor.transform.GetSiblingIndex() < _leftMenu.transform.childCount)
            {
                nullCursor.Left = _leftMenu.transform.GetChild(nullCursor.transform.GetSiblingIndex()).GetComponent<MenuCursorTarget>();
                nullCursor.Left.Right = nullCursor;
            }
            nullCursor.OnFocus.AddListener(cursor2 =>{ OnFocusProtector(list, cursor2); });
            // The NONE row takes the slot type from the column it belongs to, so it also works
            // when the category has no items.
            var noneType = list == _protectorHeadList ? MmItemHumanProtector.ProtectorType.HEAD
                : list == _protectorBodyList ? MmItemHumanProtector.ProtectorType.BODY
                : list == _protectorArmList ? MmItemHumanProtector.ProtectorType.ARM
                : list == _protectorFootList ? MmItemHumanProtector.ProtectorType.FOOT
                : MmItemHumanProtector.ProtectorType.ACCE;
            // noneType is worked out once per column before the lambda, so the unequip handler
            // knows its slot even when data is empty.
            nullCursor.OnDecide.AddListener(cursor2 =>{ OnDecideUnEquip(list, noneType); });
            nullCursor.OnCancel.AddListener(cursor2 => { MenuCursor.Instance.MoveBack(); });

            foreach (var item in data)
            {
                var cursor = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
                cursor.transform.Find("Text").GetComponent<Text>().text = item.EntityId;
                cursor.transform.SetParent(list.transform);
                cursor.transform.localScale = Vector3.one;
                if (firstCursor == null)
                {
                    firstCursor = cursor;
                }
                if (prevCursor != null)
                {
                    cursor.Up = prevCursor;
                    prevCursor.Down = cursor;
                }
                prevCursor = cursor;
                if (_leftMenu != null && cursor.transform.GetSiblingIndex() < _leftMenu.transform.childCount)
                {
                    cursor.Left = _leftMenu.transform.GetChild(cursor.transform.GetSiblingIndex()).GetComponent<MenuCursorTarget>();
                    cursor.Left.Right = cursor;
                }

                cursor.OnFocus.AddListener(cursor2 =>{ OnFocusProtector(list, cursor2); });
                // The equip handler is picked from the item's own type. Accessory items are routed
                // by which accessory column they were added to.
                switch (item.MasterData.Type)
                {
                case MmItemHumanProtector.ProtectorType.HEAD:
                    cursor.OnDecide.AddListener(cursor2 =>{ OnDecideHead(item); });
                    break;
                case MmItemHumanProtector.ProtectorType.BODY:
                    cursor.OnDecide.AddListener(cursor2 =>{ OnDecideBody(item); });
                    break;
                case MmItemHumanProtector.ProtectorType.ARM:
                    cursor.OnDecide.AddListener(cursor2 =>{ OnDecideArm(item); });
                    break;
                case MmItemHumanProtector.ProtectorType.FOOT:
                    cursor.OnDecide.AddListener(cursor2 =>{ OnDecideFoot(item); });
                    break;
                case MmItemHumanProtector.ProtectorType.ACCE:
                    if (list.gameObject.name == "Acce1List")
                    {
                        cursor.OnDecide.AddListener(cursor2 =>{ OnDecideAcce1(item); });
                    }
                    else
                    {
                        cursor.OnDecide.AddListener(cursor2 =>{ OnDecideAcce2(item); });
                    }
                    break;
                default:
                    Debug.LogError("Invalid protector type.");
                    break;
                }
                // Cancel on any protector row, including "NONE", returns the cursor to where it
                // was before MoveInto.
                cursor.OnCancel.AddListener(cursor2 => { MenuCursor.Instance.MoveBack(); });
            }

            // This is set after all rows are built, so the column refreshed next (Open refreshes
            // head, body, arm, foot, acce1, acce2 in that order) links to this one.
            _leftMenu = list;
        }

        private void OnFocusPcEntity(MenuCursorTarget cursor, HumanEntity pcEntity)
        {
            // Keeps the focused character row in view, then marks every slot with what this
            // character is wearing.
            _charaList.Scroll(cursor.transform.GetSiblingIndex());

            _currentPcEntity = cursor;
            RefreshEquipProtector(_protectorHeadList, HumanEntity.ProtectorType.HEAD);
            RefreshEquipProtector(_protectorBodyList, HumanEntity.ProtectorType.BODY);
            RefreshEquipProtector(_protectorArmList, HumanEntity.ProtectorType.ARM);
            // The foot column maps to the entity's LEG slot, as it does in the unequip and foot
            // equip handlers.
            RefreshEquipProtector(_protectorFootList, HumanEntity.ProtectorType.LEG);
            RefreshEquipProtector(_protectorAcce1List, HumanEntity.ProtectorType.ACCESSORY_1);
            RefreshEquipProtector(_protectorAcce2List, HumanEntity.ProtectorType.ACCESSORY_2);
        }

        private void OnFocusProtector(FollowSelectedNode list, MenuCursorTarget cursor)
        {
            list.Scroll(cursor.transform.GetSiblingIndex());
        }

        private void OnDecideUnEquip(FollowSelectedNode list, MmItemHumanProtector.ProtectorType type)
        {
            // The character is found again by the label of the last focused character row, so a
            // character row must have had focus before any decide handler runs.
            var pcEntity = GameManager.Instance.GetHumanEntity(_currentPcEntity.transform.Find("Text").GetComponent<Text>().text, true);
            // HEAD is only the starting value; the default branch logs an error and leaves it in
            // place.
            HumanEntity.ProtectorType carType = HumanEntity.ProtectorType.HEAD;
            switch (type)
            {
            case MmItemHumanProtector.ProtectorType.HEAD:
                carType = HumanEntity.ProtectorType.HEAD;
                break;
            case MmItemHumanProtector.ProtectorType.BODY:
                carType = HumanEntity.ProtectorType.BODY;
                break;
            case MmItemHumanProtector.ProtectorType.ARM:
                carType = HumanEntity.ProtectorType.ARM;
                break;
            case MmItemHumanProtector.ProtectorType.FOOT:
                carType = HumanEntity.ProtectorType.LEG;
                break;
            case MmItemHumanProtector.ProtectorType.ACCE:
                // An accessory "NONE" row clears slot 1 only in the column named "Acce1List"; any
                // other accessory column clears slot 2.
                if (list.gameObject.name == "Acce1List")
                {
                    carType = HumanEntity.ProtectorType.ACCESSORY_1;
                }
                else
                {
                    carType = HumanEntity.ProtectorType.ACCESSORY_2;
                }
                break;
            default:
                Debug.LogError("Invalid protector type.");
                break;
            }

            pcEntity.UnEquipProtector(carType);
            // Only the column that was changed is recoloured, so "NONE" turns red there.
            RefreshEquipProtector(list, carType);
        }

        private void OnDecideHead(ItemHumanProtectorEntity protectorEntity)
        {
            // Equip goes by item EntityId, and then the head column's marks are redrawn to move
            // the red highlight onto the chosen row.
            var pcEntity = GameManager.Instance.GetHumanEntity(_currentPcEntity.transform.Find("Text").GetComponent<Text>().text, true);
            pcEntity.EquipProtector(HumanEntity.ProtectorType.HEAD, protectorEntity.EntityId);
            RefreshEquipProtector(_protectorHeadList, HumanEntity.ProtectorType.HEAD);

            // Head and body changes also refresh the dog visual; the other slot handlers do not
            // call it.
            RefreshDogVisual(pcEntity);
        }

        private void OnDecideBody(ItemHumanProtectorEntity protectorEntity)
        {
            var pcEntity = GameManager.Instance.GetHumanEntity(_currentPcEntity.transform.Find("Text").GetComponent<Text>().text, true);
            pcEntity.EquipProtector(HumanEntity.ProtectorType.BODY, protectorEntity.EntityId);
            RefreshEquipProtector(_protectorBodyList, HumanEntity.ProtectorType.BODY);

            RefreshDogVisual(pcEntity);
        }
        private void RefreshDogVisual(HumanEntity entity)
        {
            // Only a character whose JobId is "DOG" triggers a refresh, and it is applied to the
            // object found for party member 3, whatever character was changed.
            if (entity.JobId == "DOG")
            {
                var leader = GameManager.Instance.GetPartyMenber(3);
                if(leader != null)
                    (GameManager.Instance.FindHumanGameObject(leader) as DogBrain).GetComponent<DogBehavior>().RefreshEquipmentsAsync();
            }
        }

        private void OnDecideArm(ItemHumanProtectorEntity protectorEntity)
        {
            var pcEntity = GameManager.Instance.GetHumanEntity(_currentPcEntity.transform.Find("Text").GetComponent<Text>().text, true);
            pcEntity.EquipProtector(HumanEntity.ProtectorType.ARM, protectorEntity.EntityId);
            RefreshEquipProtector(_protectorArmList, HumanEntity.ProtectorType.ARM);
        }

        private void OnDecideFoot(ItemHumanProtectorEntity protectorEntity)
        {
            var pcEntity = GameManager.Instance.GetHumanEntity(_currentPcEntity.transform.Find("Text").GetComponent<Text>().text, true);
            pcEntity.EquipProtector(HumanEntity.ProtectorType.LEG, protectorEntity.EntityId);
            RefreshEquipProtector(_protectorFootList, HumanEntity.ProtectorType.LEG);
        }

        private void OnDecideAcce1(ItemHumanProtectorEntity protectorEntity)
        {
            var pcEntity = GameManager.Instance.GetHumanEntity(_currentPcEntity.transform.Find("Text").GetComponent<Text>().text, true);
            pcEntity.EquipProtector(HumanEntity.ProtectorType.ACCESSORY_1, protectorEntity.EntityId);
            RefreshEquipProtector(_protectorAcce1List, HumanEntity.ProtectorType.ACCESSORY_1);
        }

        private void OnDecideAcce2(ItemHumanProtectorEntity protectorEntity)
        {
            var pcEntity = GameManager.Instance.GetHumanEntity(_currentPcEntity.transform.Find("Text").GetComponent<Text>().text, true);
            pcEntity.EquipProtector(HumanEntity.ProtectorType.ACCESSORY_2, protectorEntity.EntityId);
            RefreshEquipProtector(_protectorAcce2List, HumanEntity.ProtectorType.ACCESSORY_2);
        }

        /// <summary>
        /// Rows are matched to the equipped protector by label text. For example, if the slot holds
        /// id "P01", the row labelled "P01" turns red and all others white; if the slot is empty,
        /// the "NONE" row turns red.
        /// </summary>
        private void RefreshEquipProtector(FollowSelectedNode list, HumanEntity.ProtectorType type)
        {
            foreach (Transform child in list.transform)
            {
                // The character is looked up again for each row, so the marks follow the current
                // state of _currentPcEntity.
                var pcEntity = GameManager.Instance.GetHumanEntity(_currentPcEntity.transform.Find("Text").GetComponent<Text>().text, true);
                var itemText = child.Find("Text").GetComponent<Text>();
                
                // The null-conditional yields null for an empty slot, and no row label is null, so
                // the first test fails then and only the "NONE" test can match.
                if (itemText.text == pcEntity.GetProtector(type)?.EntityId || ( itemText.text == "NONE" && pcEntity.GetProtector(type) == null))
                {
                    itemText.color = Color.red;
                }
                else
                {
                    itemText.color = Color.white;
                }
            }
        }        
    }
}
