/*
 * A debug menu lists every human entity in one column and the inventory's human weapons in two
 * more, one for slot 0 and one for slot 1, and equips or unequips a weapon in that slot for an
 * entity. Open shows the first child panel, rebuilds all three lists from the game manager, and
 * puts the menu cursor on the first entity row. Each row comes from one prefab and is linked
 * Up/Down to its neighbours, and each slot 1 row is also linked Left/Right to the slot 0 row at
 * the same sibling index. Focusing an entity row records it and colours that entity's equipped
 * weapons red. Deciding a weapon row then equips that weapon on the recorded entity.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pritavex.DebugMenu
{
    public class DebugHumanWeaponMenu : Singleton<DebugHumanWeaponMenu>
    {
        [SerializeField]
        FollowSelectedNode _charaList;
        [SerializeField]
        FollowSelectedNode _weapon1List;
        [SerializeField]
        FollowSelectedNode _weapon2List;
        [SerializeField]
        MenuCursorTarget _prefabItem;

        /// <summary>
        /// The entity row focused most recently. OnDecideWeapon reads its label to find the entity,
        /// so a weapon decision applies to whichever entity row was focused last.
        /// </summary>
        MenuCursorTarget _currentPcEntity;

        public void Open()
        {
            transform.GetChild(0).gameObject.SetActive(true);
            RefreshPcEntityList();
            // Slot 0 has to be built before slot 1, because slot 1 rows look up their Left partner
            // among _weapon1List's children.
            RefreshWeaponList(_weapon1List, 0);
            RefreshWeaponList(_weapon2List, 1);

            MenuCursor.Instance.ResetCurrent(_charaList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
        }

        public void Close()
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        void ClearItemList(FollowSelectedNode list)
        {
            // Children are walked from the last index down. DestroyImmediate removes them at once
            // rather than at the end of the frame, so GetChild(0) after a rebuild returns a new
            // row.
            for (int i = list.transform.childCount; i > 0; i--)
            {
                DestroyImmediate(list.transform.GetChild(i - 1).gameObject);
            }

        }

        void RefreshPcEntityList()
        {
            ClearItemList(_charaList);
            var entities = GameManager.Instance.GetAllHumanEntities();
            MenuCursorTarget beforeCursor = null;
            MenuCursorTarget head = null;
            foreach (var pcEntity in entities)
            {
                var newItem = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
                // The label holds the EntityId, and OnDecideWeapon later uses it as the lookup
                // key.
                newItem.transform.Find("Text").GetComponent<Text>().text = pcEntity.EntityId;
                newItem.transform.SetParent(_charaList.transform);
                newItem.transform.localScale = Vector3.one;
                if (head == null) head = newItem;
                // With entities A, B and C this sets A.Down=B, B.Up=A, B.Down=C and C.Up=B, and
                // leaves A.Up and C.Down unset.
                if (beforeCursor != null)
                {
                    newItem.Up = beforeCursor;
                    beforeCursor.Down = newItem;
                }
                beforeCursor = newItem;
                newItem.OnFocus.AddListener((cursor)=>
                {
                    OnFocusPcEntity(cursor, pcEntity);
                });
                newItem.OnDecide.AddListener((cursor)=>
                {
                    // Deciding on an entity moves the cursor into slot 0's first row, which is its
                    // NONE row.
                    MenuCursor.Instance.MoveInto(_weapon1List.transform.GetChild(0).GetComponent<MenuCursorTarget>());
                });
            }
        }

        void RefreshWeaponList(FollowSelectedNode list, int index)
        {
            ClearItemList(list);

            MenuCursorTarget head = null;
            MenuCursorTarget beforeCursor = null;

            // The NONE row is always sibling 0. Deciding it passes null, which unequips the slot.
            var nullItem = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
            nullItem.transform.Find("Text").GetComponent<Text>().text = "NONE";
            nullItem.transform.SetParent(list.transform);
            nullItem.transform.localScale = Vector3.one;
            // Seeding beforeCursor with NONE links the first inventory item Up to the NONE row.
            beforeCursor = nullItem;
            if(index == 1)
            {
                nullItem.Left = _weapon1List.transform.GetChild(nullItem.transform.GetSiblingIndex())
                    .GetComponent<MenuCursorTarget>();
                // The Right back-link makes the pair reachable from both columns.
                nullItem.Left.Right = nullItem;
            }
            
            nullItem.OnFocus.AddListener((cursor)=>
            {
                OnFocusWeapon(list, cursor);
            });
            nullItem.OnDecide.AddListener((cursor)=>
            {
                OnDecideWeapon(index, null);
            });
            nullItem.OnCancel.AddListener((cursor)=>
            {
                MenuCursor.Instance.MoveBack();
            });

            // Both columns run the same inventory query, so row k in slot 1 shows the same item as
            // row k in slot 0, and the Left/Right pairing relies on that.
            var items = GameManager.Instance.GetInventoryItems<ItemHumanWeaponEntity>();
            foreach (ItemHumanWeaponEntity item in items)
            {
                var newItem = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();
                newItem.transform.Find("Text").GetComponent<Text>().text = item.EntityId;
                newItem.transform.SetParent(list.transform);
                newItem.transform.localScale = Vector3.one;
                if (head == null) head = newItem;
                if (beforeCursor != null)
                {
                    newItem.Up = beforeCursor;
                    beforeCursor.Down = newItem;
                }
                if (index == 1)
                {
                    // For example, the second inventory item is sibling 2, because NONE is 0, so
                    // it pairs with _weapon1List child 2.
                    newItem.Left = _weapon1List.transform.GetChild(newItem.transform.GetSiblingIndex()).GetComponent<MenuCursorTarget>();
                    newItem.Left.Right = newItem;
                }

                beforeCursor = newItem;
                newItem.OnFocus.AddListener((cursor)=>
                {
                    OnFocusWeapon(list, cursor);
                });
                newItem.OnDecide.AddListener((cursor)=>
                {
                    OnDecideWeapon(index, item);
                });
                newItem.OnCancel.AddListener((cursor) =>
                {
                    MenuCursor.Instance.MoveBack();
                });
            }
        }

        void OnFocusPcEntity(MenuCursorTarget cursor, HumanEntity pcEntity)
        {
            _charaList.Scroll(cursor.transform.GetSiblingIndex());
            _currentPcEntity = cursor;

            RefreshEquipWeapon(pcEntity);
        }

        void OnFocusWeapon(FollowSelectedNode list, MenuCursorTarget cursor)
        {
            list.Scroll(cursor.transform.GetSiblingIndex());
        }

        void OnDecideWeapon(int index, ItemHumanWeaponEntity weaponEntity)
        {
            var entity = GameManager.Instance.GetHumanEntity(_currentPcEntity.transform.Find("Text").GetComponent<Text>().text);
            // The item's EntityId is what gets equipped. A null weaponEntity comes only from the
            // NONE row.
            if (weaponEntity != null) entity.EquipWeapon(index, weaponEntity?.EntityId);
            else entity.UnEquipWeapon(index);
            // The colours are refreshed at once, so the change shows without moving focus.
            RefreshEquipWeapon(entity);

            // For an entity whose JobId is "DOG", party member 3 is fetched. If it exists, its
            // game object is cast to DogBrain and its DogBehavior refreshes its equipment.
            if(entity.JobId == "DOG")
            {
                var syujin = GameManager.Instance.GetPartyMenber(3);
                if(syujin != null)
                {
                    (GameManager.Instance.FindHumanGameObject(syujin) as DogBrain).GetComponent<DogBehavior>().RefreshEquipmentsAsync();
                }
            }
        }

        /// <summary>
        /// A row is coloured red when its label equals the EntityId of the weapon in that slot, or
        /// when it is NONE and the slot is empty. Every other row is set to white.
        /// </summary>
        void RefreshEquipWeapon(HumanEntity entity)
        {
            foreach (Transform item in _weapon1List.transform)
            {
                var text = item.Find("Text").GetComponent<Text>();
                // && binds tighter than ||, so the NONE test only counts when the slot is empty.
                // If slot 0 holds "W1", the "W1" row turns red and NONE turns white.
                if (text.text == entity.GetWeapon(0)?.EntityId || text.text == "NONE" && entity.GetWeapon(0) == null)
                    text.color = Color.red;
                else text.color = Color.white;
            }
            foreach (Transform item in _weapon2List.transform)
            {
                var text = item.Find("Text").GetComponent<Text>();
                if (text.text == entity.GetWeapon(1)?.EntityId || text.text == "NONE" && entity.GetWeapon(1) == null)
                    text.color = Color.red;
                else text.color = Color.white;
            }
        }
    }
}
