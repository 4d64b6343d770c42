/*
 * Builds a debug menu out of nested scrolling lists. A serialized tree of lists names a
 * parameterless method for each row. Those methods either change game state at once (flags, gold,
 * HP, buffs, language, resolution, volume, scene changes, Steam DLC installs) or open a further
 * list of master-data rows whose decide callbacks apply the choice. Each opened list is a clone of
 * a prefab, shifted 400 units right per depth level, and the previous list is suspended and pushed
 * onto a stack with its list id. Cancel pops both stacks to resume the parent. Submenu callbacks
 * receive only a row index, so they rebuild the same filtered list in the same order to map that
 * index back to a master entry.
 */
using Dogs.Character;
using Dogs.Core;
using Dogs.DLC;
using Dogs.Item;
using Dogs.Map;
using Dogs.Master;
using Garvaren.Core;
using Garvaren.Library;
using Garvaren.Master;
using Garvaren.ScriptEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Garvaren.UI
{
    // デバック用メニュー
    public class DebugMenuRoot : MenuSequenceBase
    {
        /// <summary>
        /// One row of a tree list. name is the label shown, and method is the name of a method on
        /// this component that DecideCallBack runs when the row is chosen. An empty method makes
        /// the row do nothing.
        /// </summary>
        [Serializable]
        public class DebugMenuListFactor
        {
            /// <summary>
            /// Becomes the current list id when this row's method opens a submenu through
            /// DebugTreeNext or TreeNext. It has no effect for rows whose method opens no list.
            /// </summary>
            public int nextListIndex;
            public string name = "";
            /// <summary>
            /// Invoke finds the method by name at run time and can call only methods with no
            /// parameters. Renaming such a method, or giving it a parameter, breaks the row without
            /// any compile error.
            /// </summary>
            public string method = "";
        }

        /// <summary>
        /// One list of the tree, found by listIndex in GetListData; MenuStart shows list 0 first.
        /// </summary>
        [Serializable]
        public class DebugMenuTreeData
        {
            public int listIndex;
            /// <summary>
            /// Rows in display order; the row index reported by the list module indexes this list
            /// in DecideCallBack.
            /// </summary>
            public List<DebugMenuListFactor> listFactor = new List<DebugMenuListFactor>();
        }

        /// <summary>
        /// Item type filter shared between the method that builds an item list and the decide
        /// callback that maps the chosen row back to a master entry. The Get and Drop type methods
        /// write it before building, and UseWeapon reads whatever was written last.
        /// </summary>
        ItemType _lastSelectItemType;
        /// <summary>
        /// Filled by PlayEventScript and kept as a field so PlayScript can map a row index to the
        /// same script name.
        /// </summary>
        List<string> _listEventScript = new List<string>();
        /// <summary>
        /// Inventory entry picked in ChoiceItemDecideCallback, to which AddModDecideCallback later
        /// adds a mod.
        /// </summary>
        ItemEntity _choiceItemEntity;

        [SerializeField, Header("リストモジュール")]
        private MenuListModule _menuListModule = null;

        /// <summary>
        /// Every list is cloned from this prefab, including the root list.
        /// </summary>
        [SerializeField, Header("リストモジュールの複製元")]
        private GameObject _baseListModule = null;

        /// <summary>
        /// Parent of each cloned list; InstantiateListModule offsets each clone's local x by depth.
        /// </summary>
        [SerializeField, Header("リストモジュールの生成位置")]
        private Transform _baseTransform = null;

        /// <summary>
        /// Tree set up in the Inspector; entries are matched by their listIndex, not by their
        /// position in this list.
        /// </summary>
        [SerializeField, Header("ツリーパラメータ")]
        private List<DebugMenuTreeData> _debugMenuTreeData = new List<DebugMenuTreeData>();

        /// <summary>
        /// List that currently receives input; MenuUpdate calls ModuleUpdate on it every frame.
        /// </summary>
        private MenuListModule _activeListModule;
        /// <summary>
        /// Suspended parent lists, innermost last. It stays in step with _backupListIndex: each
        /// DebugTreeNext followed by InstantiateListModule pushes one entry onto each, and TreeBack
        /// pops one from each.
        /// </summary>
        private List<MenuListModule> _backupActiveListModule = new List<MenuListModule>();
        private List<int> _backupListIndex = new List<int>();
        /// <summary>
        /// List id whose rows DecideCallBack resolves; it only matters for lists built by MakeList.
        /// </summary>
        private int _nowListID;
        /// <summary>
        /// Nesting level, with the root at 0; it sets the horizontal offset of each new list.
        /// </summary>
        private int _nowDepth;
        /// <summary>
        /// nextListIndex of the row last chosen in DecideCallBack; DebugTreeNext turns it into the
        /// current list id.
        /// </summary>
        private int _selectedID;
        /// <summary>
        /// Set while a script started by PlayScript runs and cleared in its completion callback, so
        /// other choices are ignored meanwhile.
        /// </summary>
        private bool _playingEvent = false;

        #region ダンジョンテスト機能

        private void DungeonExport()
        {
            DungeonManager.ExportRamdomSeed();
        }

        private void DungeonFix()
        {
            DungeonManager.LoadRamdomSeed();
        }

        /// <summary>
        /// Moves the floor through DungeonManager, then DebugDungeonLoadCoroutine rebuilds the
        /// floor and reloads the dungeon scene.
        /// </summary>
        private void DungeonNextFloor()
        {
            DungeonManager.GotoNextFloor(true);
            StartCoroutine(DebugDungeonLoadCoroutine());
        }

        private void DungeonBackFloor()
        {
            DungeonManager.BackToPreviousFloor(true);
            StartCoroutine(DebugDungeonLoadCoroutine());
        }

        /// <summary>
        /// Suspends the active list while the number dialog, with bounds 0 and 99, is open;
        /// JumpFloorCallBack resumes it.
        /// </summary>
        private void JumpFloor()
        {
            _activeListModule.Suspend(true);
            MenuManager.Instance.DialogOpenValue("行きたい階を設定してください", JumpFloorCallBack, 0, 99, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        /// <summary>
        /// Jumps to the chosen floor, starts the reload, and resumes the list suspended by
        /// JumpFloor.
        /// </summary>
        private void JumpFloorCallBack(int floorCount)
        {
            DungeonManager.JumpToFloor(floorCount);
            StartCoroutine(DebugDungeonLoadCoroutine());
            _activeListModule.Resume();
        }

        /// <summary>
        /// The dungeon scene is loaded only after the InitializeFloor coroutine has finished.
        /// </summary>
        private IEnumerator DebugDungeonLoadCoroutine()
        {
            yield return DungeonManager.InitializeFloor();
            SceneManager.LoadScene("dungeon");
            yield return null;
        }

        /// <summary>
        /// Shows the current random seeds as text rows. The rows have no decide callback, so
        /// choosing one does nothing and cancel goes back. With no seeds, no submenu opens.
        /// </summary>
        private void DungeonSeedInformation()
        {
            List<int> listSeed = DungeonManager.GetRandomSeed();
            if (listSeed.Count == 0) return;
            List<string> listName = new List<string>();
            foreach (var listData in listSeed) listName.Add(listData.ToString());
            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            for (int i = 0; i < listName.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(listName[i]);
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }
            // DebugTreeNext must run before InstantiateListModule. It raises _nowDepth, which sets
            // the new list's x offset, and it pushes the parent list id that TreeBack restores.
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        #endregion ダンジョンテスト機能

        #region クエストデバック機能

        /// <summary>
        /// Sets each quest flag SF_&lt;QuestId&gt; that is 0 to 1; flags that are already nonzero
        /// keep their value.
        /// </summary>
        private void OpenAllQuest()
        {
            foreach (var quest in MasterManager.MmQuests.List)
            {
                var questFlag = FlagManager.GetIntegerFlag("SF_" + quest.QuestId);
                if (questFlag == 0)
                {
                    FlagManager.SetFlag("SF_" + quest.QuestId, 1);
                }
            }
        }

        /// <summary>
        /// Resets each nonzero quest flag to 0.
        /// </summary>
        private void CloseAllQuest()
        {
            foreach (var quest in MasterManager.MmQuests.List)
            {
                var questFlag = FlagManager.GetIntegerFlag("SF_" + quest.QuestId);
                if (questFlag != 0)
                {
                    FlagManager.SetFlag("SF_" + quest.QuestId, 0);
                }
            }
        }

        /// <summary>
        /// Sets each quest flag to 3, whatever its current value.
        /// </summary>
        private void ClearAllQuest()
        {
            foreach (var quest in MasterManager.MmQuests.List)
            {
                var questFlag = FlagManager.GetIntegerFlag("SF_" + quest.QuestId);
                if (questFlag != 3)
                {
                    FlagManager.SetFlag("SF_" + quest.QuestId, 3);
                }
            }
        }

        #endregion クエストデバック機能

        #region アイテム生成機能

        /// <summary>
        /// アイテム習得
        /// </summary>
        private void ItemGet()
        {
            // Lists the names of items whose type matches _lastSelectItemType, in master order;
            // ItemGetCallBack maps the row back.
            var items = MasterManager.Items.List;
            if (items.Count == 0) return;
            List<string> listName = new List<string>();
            foreach (var itemData in items)
            {
                if (itemData.ItemType != _lastSelectItemType) continue;
                listName.Add(itemData.PublicName);
            }
            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            for (int i = 0; i < listName.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(listName[i]);
                parameter.decideCallback = ItemGetCallBack;
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        /// <summary>
        /// アイテム習得
        /// </summary>
        private void ItemGetCallBack(int id)
        {
            // The id indexes the items filtered by _lastSelectItemType, as shown in ItemGet, and
            // the entity is sent to the inventory.
            ItemGetNewCallBack(id);
        }

        /// <summary>
        /// Builds the item list for the type the caller set. With dropFlag false, deciding a row
        /// sends the item to the inventory; with true, it drops the item at player 0's position.
        /// Function3 drops in both cases, and Function2 has no action.
        /// </summary>
        private void ItemGetNewInventory(bool dropFlag = false)
        {
            var items = MasterManager.Items.List;
            // An empty item master returns without opening a list. A type with no items still
            // opens an empty list, which cancel leaves as usual.
            if (items.Count == 0) return;
            List<string> listName = new List<string>();

            foreach (var itemData in items)
            {
                if (itemData.ItemType != _lastSelectItemType) continue;
                listName.Add(itemData.PublicName);
            }
            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            for (int i = 0; i < listName.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(listName[i]);

                if (!dropFlag)
                {
                    parameter.decideCallback = ItemGetNewCallBack;
                }
                else
                {
                    parameter.decideCallback = ItemDropCallBack;
                }
                parameter.cancelCallback = CancelCallBack;
                parameter.function2CallBack = null;
                parameter.function3CallBack = ItemDropCallBack;
                listParameter.Add(parameter);
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        /// <summary>
        /// アイテム習得
        /// </summary>
        private void ItemGetNewCallBack(int id)
        {
            // Rebuilds the same type filter that ItemGetNewInventory used, in master order, so the
            // row index selects the same item. Example: master [weapon A, protector B, weapon C]
            // with WEAPON gives rows A=0 and C=1, so id 1 picks C.
            var itemData = MasterManager.Items.List;
            // アイテム種別でフィルタ
            List<MmItem.Param> sameParam = new List<MmItem.Param>();
            foreach (var item in itemData)
            {
                if (item.ItemType != _lastSelectItemType) continue;
                sameParam.Add(item);
            }

            // Creates a new entity from the master id. Disposable and OTHER types then go through
            // SendToInventoryAutoDivide, and all other types through SendToInventory.
            var item2 = new ItemEntity(sameParam[id].Id);
            //インベントリテスト
            if (item2.ItemType == ItemType.DISPOSABLE || item2.ItemType == ItemType.OTHER)
            {
                Singleton<InventoryManager>.Instance.SendToInventoryAutoDivide(item2);
            }
            else
            {
                Singleton<InventoryManager>.Instance.SendToInventory(item2);
            }
        }

        /// <summary>
        /// アイテムドロップ
        /// </summary>
        private void ItemDropCallBack(int id)
        {
            // Nothing is dropped when player 0 has no GameObject. Otherwise the row index is
            // mapped through the same type filter, and the item is generated at that player's
            // position.
            var chara = GameManager.GetPlayerGameObject(0);
            if (chara != null)
            {
                var itemData = MasterManager.Items.List;
                // アイテム種別でフィルタ
                List<MmItem.Param> sameParam = new List<MmItem.Param>();
                foreach (var item in itemData)
                {
                    if (item.ItemType != _lastSelectItemType) continue;
                    sameParam.Add(item);
                }
                var item2 = new ItemEntity(sameParam[id].Id);
                var charaPos = chara.transform.position;
                DungeonManager.ItemGenerate(charaPos, item2);
            }
        }

        /// <summary>
        /// The id indexes the unfiltered item master.
        /// </summary>
        private void ItemGetCallBackStack(int id)
        {
            var item = new ItemEntity(MasterManager.Items.List[id].Id);
            //スタックインベントリテスト
            Singleton<InventoryManager>.Instance.SendToStackInventory(item);
        }

        /// <summary>
        /// Indexes the unfiltered item master, then queries the stack inventory for that id and
        /// asks for the inventory item count.
        /// </summary>
        private void ItemUseCallBackStack(int id)
        {
            var item = MasterManager.Items.List[id];
            Singleton<InventoryManager>.Instance.GetStackInventoryItem(item.Id);

            Singleton<InventoryManager>.Instance.GetInventoryItemCount();
        }

        #endregion アイテム生成機能

        #region サウンドデバック機能

        /// <summary>
        /// Lists every voice key that does not contain "#F". VoicePlay fetches the key list again
        /// and applies the same filter, so the row index matches only while the key list keeps its
        /// order.
        /// </summary>
        private void VoicePlayTest()
        {
            List<string> listVoice = new List<string>();
            var listVoiceKey = Singleton<SoundManager>.Instance.GetVoiceKeyList();
            // システム系は除外
            foreach (var key in listVoiceKey)
            {
                if (key.Contains("#F")) continue;
                listVoice.Add(key);
            }
            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            for (int i = 0; i < listVoice.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(listVoice[i]);
                parameter.decideCallback = VoicePlay;
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        /// <summary>
        /// ボイス
        /// </summary>
        private void VoicePlay(int id)
        {
            List<string> listVoice = new List<string>();
            var listVoiceKey = Singleton<SoundManager>.Instance.GetVoiceKeyList();
            // システム系は除外
            foreach (var key in listVoiceKey)
            {
                if (key.Contains("#F")) continue;
                listVoice.Add(key);
            }

            Singleton<SoundManager>.Instance.PlayVoice(listVoice[id]);
        }

        #endregion サウンドデバック機能

        #region サプライヤーデバッグ機能

        /// <summary>
        /// Opens the item supplier list only when player 0 exists; otherwise no submenu opens.
        /// </summary>
        private void SupplierTest()
        {
            var chara = GameManager.GetPlayerGameObject(0);
            if (chara != null)
            {
                var listTreBox = MasterManager.ItemSuppliers.List;
                List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
                foreach (var item in listTreBox)
                {
                    MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                    parameter.SetName(item.ItemSupplierId);
                    parameter.decideCallback = SupplierTestDicide;
                    parameter.cancelCallback = CancelCallBack;
                    parameter.function2CallBack = null;
                    parameter.function3CallBack = null;
                    listParameter.Add(parameter);
                }
                DebugTreeNext();
                InstantiateListModule(listParameter);
            }
        }

        private void SupplierTestDicide(int id)
        {
            var chara = GameManager.GetPlayerGameObject(0);
            var listTreBox = MasterManager.ItemSuppliers.List;
            if (chara != null)
            {
                // Looks the supplier up by unfiltered row index and generates its items at player
                // 0's position; without a player nothing is generated.
                DungeonManager.ItemGenerateFromItemSupplier(listTreBox[id].ItemSupplierId, chara.transform.position);
            }
        }

        #endregion サプライヤーデバッグ機能

        /// <summary>
        /// 装備アイテム習得：武器
        /// </summary>
        private void ItemGetWeapon()
        {
            // Each ItemGet and ItemDrop type method sets the filter first, because
            // ItemGetNewInventory and its callbacks all read _lastSelectItemType.
            _lastSelectItemType = ItemType.WEAPON;
            ItemGetNewInventory();
        }

        /// <summary>
        /// 装備アイテム習得：プロテクター
        /// </summary>
        private void ItemGetProtector()
        {
            _lastSelectItemType = ItemType.PROTECTOR;
            ItemGetNewInventory();
        }

        /// <summary>
        /// 装備アイテム習得：首輪
        /// </summary>
        private void ItemGetCollar()
        {
            _lastSelectItemType = ItemType.COLLAR;
            ItemGetNewInventory();
        }

        /// <summary>
        /// 装備アイテム習得：アクセサリ
        /// </summary>
        private void ItemGetAccessory()
        {
            _lastSelectItemType = ItemType.ACCESSORY;
            ItemGetNewInventory();
        }

        /// <summary>
        /// 装備アイテム習得：消費
        /// </summary>
        private void ItemGetUsable()
        {
            _lastSelectItemType = ItemType.DISPOSABLE;
            ItemGetNewInventory();
        }

        /// <summary>
        /// 装備アイテム習得：サブ
        /// </summary>
        private void ItemGetOther()
        {
            _lastSelectItemType = ItemType.OTHER;
            ItemGetNewInventory();
        }

        /// <summary>
        /// アイテムを敵の近くに：武器
        /// </summary>
        private void ItemDropWeapon()
        {
            // Sets the filter the same way as the Get methods, but dropFlag true makes deciding a
            // row drop the item at player 0's position instead.
            _lastSelectItemType = ItemType.WEAPON;
            ItemGetNewInventory(true);
        }

        /// <summary>
        /// アイテムを敵の近くに：Protector
        /// </summary>
        private void ItemDropProtector()
        {
            _lastSelectItemType = ItemType.PROTECTOR;
            ItemGetNewInventory(true);
        }

        /// <summary>
        /// アイテムを敵の近くに：コーラー
        /// </summary>
        private void ItemDropCollar()
        {
            _lastSelectItemType = ItemType.COLLAR;
            ItemGetNewInventory(true);
        }

        /// <summary>
        /// アイテムを敵の近くに：装飾
        /// </summary>
        private void ItemDropAccessory()
        {
            _lastSelectItemType = ItemType.ACCESSORY;
            ItemGetNewInventory(true);
        }

        /// <summary>
        /// アイテムを敵の近くに：使用
        /// </summary>
        private void ItemDropUsable()
        {
            _lastSelectItemType = ItemType.DISPOSABLE;
            ItemGetNewInventory(true);
        }

        /// <summary>
        /// アイテムを敵の近くに：イベント
        /// </summary>
        private void ItemDropEvent()
        {
            _lastSelectItemType = ItemType.EVENT;
            ItemGetNewInventory(true);
        }

        /// <summary>
        /// アイテムを敵の近くに：お金
        /// </summary>
        private void ItemDropMoney()
        {
            _lastSelectItemType = ItemType.MONEY;
            ItemGetNewInventory(true);
        }

        /// <summary>
        /// アイテムを敵の近くに：その他
        /// </summary>
        private void ItemDropOther()
        {
            _lastSelectItemType = ItemType.OTHER;
            ItemGetNewInventory(true);
        }

        /// <summary>
        /// 武器変更
        /// </summary>
        private void MakeWeaponList()
        {
            // ゲームが未初期化なら処理しない
            if (!GameManager.IsReady()) return;

            // Lists every inventory item, of any type. With an empty inventory, a single row
            // without a decide action is shown.
            var weaponList = Singleton<InventoryManager>.Instance.GetInventoryItems();

            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();

            if (weaponList.Count <= 0)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName("何もない");
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }
            else
            {
                for (int i = 0; i < weaponList.Count; i++)
                {
                    MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                    parameter.SetName(weaponList[i].PublicName);
                    parameter.cancelCallback = CancelCallBack;
                    parameter.decideCallback = ChoiceItemDecideCallback;
                    listParameter.Add(parameter);
                }
            }

            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        // サブメニュー
        private void ChoiceItemDecideCallback(int id)
        {
            // Fetches the inventory again and takes the entry at the row index, so the inventory
            // must not change between building the list and deciding.
            var weaponList = Singleton<InventoryManager>.Instance.GetInventoryItems();
            _choiceItemEntity = weaponList[id];

            // 装備変更テスト
            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();

            foreach (var list in MasterManager.MmMod.List)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(list.ModNamae);
                parameter.cancelCallback = CancelCallBack;
                parameter.decideCallback = AddModDecideCallback;
                listParameter.Add(parameter);
            }
            // This submenu is opened from a row callback, so _selectedID still holds the value
            // from the last tree decide and is pushed again as the list id. Depth and both stacks
            // still grow by one, which keeps TreeBack balanced.
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        //Mod装備テスト
        private void AddModDecideCallback(int id)
        {
            // Builds a new mod from the unfiltered mod master row and adds it to the inventory
            // entry picked earlier.
            ModEntity modEntity = new ModEntity(MasterManager.MmMod.List[id].Id);
            _choiceItemEntity.AddModEntity(modEntity);
        }

        private void AddExp()
        {
            // Suspends the active list while the value dialog is open; AddExpCallBack resumes it.
            _activeListModule.Suspend(true);
            MenuManager.Instance.DialogOpenValue("数値の100倍経験値がもらえます", AddExpCallBack, 1, 9999999, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        private void AddExpCallBack(int addPoint)
        {
            if (!GameManager.IsReady()) return;

            var charaData = GameManager.GetActivePc();
            if (charaData != null)
            {
                // Multiplies the dialog value by 100. The largest bound, 9999999, gives 999999900
                // experience, which still fits in an int.
                charaData.AddExp(addPoint * 100);
            }
            _activeListModule.Resume();
        }

        private void AddGold()
        {
            _activeListModule.Suspend(true);
            MenuManager.Instance.DialogOpenValue("数値の1000倍GOLDがもらえます", AddGoldCallBack, 0, 99, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        private void AddGoldCallBack(int addPoint)
        {
            if (!GameManager.IsReady()) return;
            // The value, from 0 to 99, is multiplied by 1000, so one call adds at most 99000 gold.
            GameManager.AddGold((addPoint * 1000));
            _activeListModule.Resume();
        }

        private void AddGoldMax()
        {
            _activeListModule.Suspend(true);
            if (!GameManager.IsReady()) return;
            GameManager.AddGold((999999999));
            _activeListModule.Resume();
        }

        private void GetCharacter()
        {
            // ゲームが未初期化なら処理しない
            if (!GameManager.IsReady()) return;

            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            // Lists every character in master order; GetCharacterCallback indexes the same list.
            foreach (var list in MasterManager.Characters.List)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(list.PublicName);
                parameter.cancelCallback = CancelCallBack;
                parameter.decideCallback = GetCharacterCallback;
                listParameter.Add(parameter);
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        private void GetCharacterCallback(int id)
        {
            var charaTemp = MasterManager.Characters.List[id];
            // 所持犬でないなら
            if (!GameManager.IsAddedDogCharacter(charaTemp.PcId))
            {
                // Characters already owned are skipped, so choosing the same row twice adds the
                // character once.
                GameManager.AddDogCharacter(charaTemp.PcId);
            }
            Debug.Log("キャラクターを追加しました：" + charaTemp.PublicName);
        }

        // 全犬を手に入れる
        private void GetAllCharacter()
        {
            foreach (var list in MasterManager.Characters.List)
            {
                // 所持犬でないなら
                if (!GameManager.IsAddedDogCharacter(list.PcId))
                {
                    GameManager.AddDogCharacter(list.PcId);
                }
            }

            Debug.Log("全てのキャラクターを追加しました。");
        }

        private void SetHpOne()
        {
            // Logs the SF_QUEST_900_TEST flag value, then sets the active PC's HP to 1 if there is
            // an active PC.
            Debug.Log("フラグテスト：" + FlagManager.GetIntegerFlag("SF_QUEST_900_TEST"));

            var data = GameManager.GetActivePc();
            if (data != null)
            {
                data.Hp = 1;
            }
        }

        private void SetHpMax()
        {
            var data = GameManager.GetActivePc();
            if (data != null)
            {
                data.Hp = data.GetMaxHp();
            }
        }

        private void SetBadConditionBurning()
        {
            var data = GameManager.GetActivePc();
            if (data != null)
            {
                // Each bad-condition method adds one buff id to the active PC with both flags
                // false, and does nothing when there is no active PC.
                data.AddBuff("BF_DOT_FIRE_LV1", false, false);
            }
        }

        private void SetBadConditionFreeze()
        {
            var data = GameManager.GetActivePc();
            if (data != null)
            {
                data.AddBuff("BF_FREEZE_LV1", false, false);
            }
        }

        private void SetBadConditionPoison()
        {
            var data = GameManager.GetActivePc();
            if (data != null)
            {
                data.AddBuff("BF_DOT_POISON_LV1", false, false);
            }
        }

        private void SetBadConditionSlow()
        {
            var data = GameManager.GetActivePc();
            if (data != null)
            {
                data.AddBuff("BF_SLOW_LV1", false, false);
            }
        }

        private void ChangeDebugCamera()
        {
            // Toggles the debug camera and closes the debug menu in either case. Turning it on
            // plays an SE and sets the system time scale to 0; turning it off sets the time scale
            // back to 1.
            if (Singleton<DebugCameraManager>.Instance.IsDebugCameraControl())
            {
                Singleton<DebugCameraManager>.Instance.SetDebugCameraControl(false);
                MenuManager.Instance.CloseDebugMenu();
                // タイム解除(debugCamera+debugからの解除時は常に解除)
                TimeManager.SystemTime.TimeScale = 1.0f;
            }
            else
            {
                Singleton<SoundManager>.Instance.PlaySe("NEW_GAME_START", SoundManager.SeType.COMMON);
                Singleton<DebugCameraManager>.Instance.SetDebugCameraControl(true);
                MenuManager.Instance.CloseDebugMenu();
                // タイム解除(debugCamera適用時は常に一時停止)
                TimeManager.SystemTime.TimeScale = 0.0f;
            }
        }

        private void SetInvincible()
        {
            // Nothing happens when player 0 or its DogBrain is missing.
            var playerObject = GameManager.GetPlayerGameObject(0);
            var player = playerObject != null ? playerObject.GetComponent<DogBrain>() : null;

            if (player != null)
            {
                if (!player.IsInvincible())
                {
                    player.SetInvincible(true);
                }
                else
                {
                    player.SetInvincible(false);
                }
            }
        }

        private void ChangeHUDVisible()
        {
            MenuManager.Instance.ChangeHUDVisible();
        }

        private void ChangeLoggerVisible()
        {
            MenuManager.Instance.ChangeLoggerVisible();
        }

        // レンダーテストボタン
        private void CreateRenderTexture()
        {
            // Asks MenuManager for a 512 by 512 render texture under this object's transform.
            MenuManager.Instance.CreateRenderTexture(gameObject.transform, 512, 512);
        }

        private void DestroyRenderTexture()
        {
        }

        private void TutorialOpen()
        {
            // チュートリアルリストを表示
            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            // Rows show tutorial ids in master order; TutorialCallBack opens the tutorial menu as
            // an overlay with the id at the same index.
            foreach (var list in MasterManager.Tutorials.List)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(list.Id);
                parameter.cancelCallback = CancelCallBack;
                parameter.decideCallback = TutorialCallBack;
                listParameter.Add(parameter);
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        private void TutorialCallBack(int id)
        {
            var data = MasterManager.Tutorials.List;
            MenuManager.Instance.MenuOpen(MenuManager.MenuID.TUTORIAL, MenuManager.MenuOpenType.OVERRAY, data[id].Id);
        }

        private void EnemySeLoadTest()
        {
        }

        private void EnemySePlayTest()
        {
        }

        private void EnemySeUnLoadTest()
        {
            //解放テスト
            Singleton<SoundManager>.Instance.EnemySoundResourceUnLoad();
        }

        private void MessageTest()
        {
            var data = MasterManager.MessageTexts.List;
            if (data.Count == 0) return;
            List<string> listName = new List<string>();
            foreach (var list in data)
            {
                listName.Add(list.MsgId);
            }
            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            for (int i = 0; i < listName.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(listName[i]);
                parameter.decideCallback = MessageCallBack;
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        /// <summary>
        /// 会話メッセージ
        /// </summary>
        /// <param name="id"></param>
        private void MessageCallBack(int id)
        {
            var data = MasterManager.MessageTexts.List;
            // Sets the message window priority to 400 before opening the window with the chosen
            // message id.
            Singleton<MenuManager>.Instance.SetMenuPriority(MenuManager.MenuID.MESSAGE_WINDOWS, 400);
            Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.MESSAGE_WINDOWS, MenuManager.MenuOpenType.OVERRAY, data[id].MsgId);
        }

        #region リザルトデバック機能

        /// <summary>
        /// 大砲キル数加算
        /// </summary>
        private void AddCannonKill()
        {
            DungeonManager.AddCannonKill();
        }

        /// <summary>
        /// 機関銃キル数加算
        /// </summary>
        private void AddMachineGunKill()
        {
            DungeonManager.AddMachineGunKill();
        }

        /// <summary>
        /// ランダムキル数加算
        /// </summary>
        private void AddSeKill()
        {
            DungeonManager.AddSeKill();
        }

        /// <summary>
        ///宝箱加算
        /// </summary>
        private void AddTreasureBoxOpen()
        {
            DungeonManager.AddTreasureBoxOpen();
        }

        /// <summary>
        ///街の被ダメ加算
        /// </summary>
        private void AddTotalDamage()
        {
            // Unlike JumpFloor and AddExp, this dialog leaves the active list running. The value,
            // from 1 to 9999999, goes to AddTotalDamage unchanged.
            MenuManager.Instance.DialogOpenValue("累計被ダメージを加算", CallBackAddTotalDamage, 1, 9999999, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        /// <summary>
        /// （街の）累計被ダメージ加算を実行
        /// </summary>
        private void CallBackAddTotalDamage(int addPoint)
        {
            DungeonManager.AddTotalDamage(addPoint);
        }

        /// <summary>
        /// 最大被ダメージ更新
        /// </summary>
        private void UpdateMaxDamage()
        {
            MenuManager.Instance.DialogOpenValue("与ダメージを最大を更新", CallBackUpdateMaxDamage, 1, 9999999, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        /// <summary>
        /// 最大被ダメージ更新
        /// </summary>
        private void CallBackUpdateMaxDamage(int addPoint)
        {
            DungeonManager.UpdateMaxDamage(addPoint);
        }

        /// <summary>
        /// 回避加算
        /// </summary>
        private void AddFloorDodge()
        {
            DungeonManager.AddFloorDodge();
        }

        #endregion リザルトデバック機能

        #region 手配撃破機能

        /// <summary>
        /// 手配書
        /// </summary>
        private void KillWanted()
        {
            // Rows show enemy names from the unfiltered enemy master. ChoiceEnemyQuestLog passes
            // the EnemyId at the same index to KillWanted. An empty master opens no list.
            var data = MasterManager.Enemies.List;
            if (data.Count == 0) return;
            List<string> listName = new List<string>();

            foreach (var list in data)
            {
                listName.Add(list.Name);
            }
            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            for (int i = 0; i < listName.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(listName[i]);
                parameter.decideCallback = ChoiceEnemyQuestLog;
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        private void ChoiceEnemyQuestLog(int id)
        {
            DungeonManager.KillWanted(MasterManager.Enemies.List[id].EnemyId);
        }

        #endregion 手配撃破機能

        #region クエスト進行用デバック機能

        private void SetMultiPlayer()
        {
            Debug.Log("複数プレイヤーを有効にしました。");
            GameManager.SetMultiPlayer();
        }

        /// <summary>
        /// 武器デバッグ
        /// </summary>
        private void UseWeapon()
        {
            // Nothing here sets the type filter. The list shows items of whatever type the last
            // Get or Drop method chose, or of the enum's default value if none has run.
            var itemData = MasterManager.Items.List;
            if (itemData.Count == 0) return;
            List<string> listName = new List<string>();

            // アイテム種別でフィルタ
            foreach (var list in itemData)
            {
                if (list.ItemType != _lastSelectItemType) continue;
                listName.Add(list.PublicName);
            }

            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            for (int i = 0; i < listName.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(listName[i]);
                parameter.decideCallback = ChoiceItemQuestLog;
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        private void ChoiceItemQuestLog(int id)
        {
            // アイテム種別でフィルタ
            List<MmItem.Param> sameParam = new List<MmItem.Param>();
            foreach (var item in MasterManager.Items.List)
            {
                if (item.ItemType != _lastSelectItemType) continue;
                sameParam.Add(item);
            }
            // Rebuilds the same filter as UseWeapon so that the row index picks the matching item
            // id.
            string itemId = sameParam[id].ItemId;
            DungeonManager.UseWeapon(itemId);
            Debug.LogWarning(">>>" + itemId);
        }

        #endregion クエスト進行用デバック機能

        private void ChangeJPN()
        {
            Dogs.Core.SystemConfig.SetLanguage(Language.JPN);
            Debug.LogWarning("日本語に変更しました。");
            Singleton<SoundManager>.Instance.PlaySe("CURSOR_DECIDE", SoundManager.SeType.COMMON);
        }

        private void ChangeENG()
        {
            Dogs.Core.SystemConfig.SetLanguage(Language.ENG);
            Debug.LogWarning("英語に変更しました。");
        }

        private void ChangeKOR()
        {
            Dogs.Core.SystemConfig.SetLanguage(Language.KOR);
            Debug.LogWarning("韓国語に変更しました。");
        }

        private void ChangeCHN()
        {
            Dogs.Core.SystemConfig.SetLanguage(Language.CHN);
            Debug.LogWarning("中国語-繁体字に変更しました。");
        }

        private void ChangeCHN_S()
        {
            Dogs.Core.SystemConfig.SetLanguage(Language.CHN_S);
            Debug.LogWarning("中国語-簡体字に変更しました。");
        }

        private void MiniMapDisp()
        {
            DungeonManager.StartMiniMapRenderNavMesh();
        }

        private void DamagePop()
        {
            // Passes the chosen count, from 1 to 20, to DamagePopUpTest.
            MenuManager.Instance.DialogOpenValue("指定時間（分）、ダメージポップを生成", CallBackeDamagePop, 1, 20, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        private void CallBackeDamagePop(int count)
        {
            MenuManager.Instance.DamagePopUpTest(count);
        }

        private void ResolutionChangeA()
        {
            MenuManager.Instance.ChangeResolution(MenuManager.ResolutionType.FULLSCREEN_1280x720);
        }

        private void ResolutionChangeB()
        {
            MenuManager.Instance.ChangeResolution(MenuManager.ResolutionType.FULLSCREEN_1600x900);
        }

        private void ResolutionChangeC()
        {
            MenuManager.Instance.ChangeResolution(MenuManager.ResolutionType.FULLSCREEN_1920x1080);
        }

        private void ResolutionChangeAW()
        {
            MenuManager.Instance.ChangeResolution(MenuManager.ResolutionType.WINDOW_1280x720);
        }

        private void ResolutionChangeBW()
        {
            MenuManager.Instance.ChangeResolution(MenuManager.ResolutionType.WINDOW_1600x900);
        }

        private void ResolutionChangeCW()
        {
            MenuManager.Instance.ChangeResolution(MenuManager.ResolutionType.WINDOW_1920x1080);
        }

        private void BgmVolumeSet()
        {
            MenuManager.Instance.DialogOpenValue("BGMボリュームセット", BgmVolumeCallBack, 0, 100, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        private void BgmVolumeCallBack(int value)
        {
            // Maps 0 to 100 onto 0 to 1; for example, 75 becomes 0.75.
            Singleton<SoundManager>.Instance.SetBgmVolume(value / 100f);
        }

        private void SeVolumeSet()
        {
            MenuManager.Instance.DialogOpenValue("SEボリュームセット", SeVolumeCallBack, 0, 100, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        private void SeVolumeCallBack(int value)
        {
            // Uses the same 0 to 100 scaling as the BGM volume.
            Singleton<SoundManager>.Instance.SetSeVolume(value / 100f);
        }

        private void CrossFadeTest()
        {
        }

        private void PlayBgm()
        {
            // The dialog's upper bound is one less than the number of BGM types, so each accepted
            // value matches one member in PlayBgmCallBack.
            int size = Enum.GetValues(typeof(SoundManager.InGameBgmType)).Length;
            MenuManager.Instance.DialogOpenValue("再生したいBGMを指定", PlayBgmCallBack, 0, size - 1, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        private void PlayBgmCallBack(int id)
        {
            int index = 0;

            // Walks the members in the order Enum.GetValues returns them and cross-fades to the
            // id-th one; for id 2 that is the third member. An id past the last member plays
            // nothing.
            foreach (SoundManager.InGameBgmType elem in Enum.GetValues(typeof(SoundManager.InGameBgmType)))
            {
                if (index == id)
                {
                    Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(elem);
                    return;
                }
                index++;
            }
        }

        // キャンプで解放物を全開放
        private void CampCommandAllOpen()
        {
            // Works only in the camp scene. It sets the six flags to 1, then ReloadCampMenu closes
            // the debug menu and calls GotoTown.
            if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.CAMP)
            {
                FlagManager.SetFlag("SF_CAMP_OPEN_DOGHOUSE", 1);
                FlagManager.SetFlag("SF_CAMP_OPEN_STORAGE", 1);
                FlagManager.SetFlag("SF_CAMP_OPEN_SHOP", 1);
                FlagManager.SetFlag("SF_CAMP_OPEN_CUSTOMIZE_SHOP", 1);
                FlagManager.SetFlag("SF_EXTEND_FLAG_005", 1);
                FlagManager.SetFlag("SF_EXTEND_FLAG_006", 1);

                ReloadCampMenu();
            }
        }

        // ショップ商品を全開放
        private void ShopLineUpAllOpen()
        {
            // Uses the same camp-scene check and reload as CampCommandAllOpen, this time for the
            // seven lineup level flags.
            if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.CAMP)
            {
                FlagManager.SetFlag("SF_SHOP_LINEUP_LV1", 1);
                FlagManager.SetFlag("SF_SHOP_LINEUP_LV2", 1);
                FlagManager.SetFlag("SF_SHOP_LINEUP_LV3", 1);
                FlagManager.SetFlag("SF_SHOP_LINEUP_LV4", 1);
                FlagManager.SetFlag("SF_SHOP_LINEUP_LV5", 1);
                FlagManager.SetFlag("SF_SHOP_LINEUP_LV6", 1);
                FlagManager.SetFlag("SF_SHOP_LINEUP_LV7", 1);

                ReloadCampMenu();
            }
        }

        private void ReloadCampMenu()
        {
            // Closes the debug menu before the scene change starts.
            Singleton<MenuManager>.Instance.CloseDebugMenu();
            Singleton<MenuManager>.Instance.GotoTown();
        }

        private void LoadTitle()
        {
            Singleton<MenuManager>.Instance.CloseDebugMenu();
            Singleton<MenuManager>.Instance.GotoTitle();
        }

        private void GotoResult()
        {
            Singleton<MenuManager>.Instance.CloseDebugMenu();
            Singleton<MenuManager>.Instance.GotoResult();
        }

        private void ItemLotTest()
        {
            Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.ITEM_LOT, MenuManager.MenuOpenType.OVERRAY);
        }

        private void GenerateTreasureBox()
        {
            // The prefab is loaded asynchronously, and a failed load is ignored. The player is
            // looked up only when the callback runs, and a missing player 0 is also ignored.
            AssetUtils.LoadAsset<GameObject>("TreasureBoxA", (UnityAction<GameObject>)(prefab =>
            {
                if (prefab == null) return;
                var player = GameManager.GetPlayerGameObject(0);
                if (player == null) return;
                var go = UnityEngine.Object.Instantiate(prefab);

                go.transform.position = player.transform.position;
            }));
        }

        private void SwapDecideButton()
        {
            GameManager.SetControllerButtonSwap(false);
        }

        private void PlayEventScript()
        {
            // Clearing first means reopening the list rebuilds the names from the masters instead
            // of appending them again.
            _listEventScript.Clear();
            // クエストを探索して有効からイベントファイルを取得
            foreach (var master in MasterManager.MmQuests.List)
            {
                if (!string.IsNullOrEmpty(master.OpenReturnScript))
                {
                    _listEventScript.Add(master.OpenReturnScript);
                }
            }
            // クエストを探索して有効からダンジョンのイベントファイルを取得
            foreach (var master in MasterManager.MmQuests.List)
            {
                // Floor scripts are added once per quest, so a dungeon used by several quests has
                // its floor scripts listed once for each of those quests. Each quest's DungeonId
                // must be a key of the dungeon dictionary.
                string key = master.DungeonId;
                var param = MasterManager.Dungeons.Dict[key];
                for (int floorIndex = 0; floorIndex < param.FloorsData.Length; floorIndex++)
                {
                    if (!string.IsNullOrEmpty(param.FloorsData[floorIndex].MapInScript))
                    {
                        _listEventScript.Add(param.FloorsData[floorIndex].MapInScript);
                    }
                }
            }

            // リストモジュールを生成
            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            for (int i = 0; i <_listEventScript.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(_listEventScript[i]);
                parameter.decideCallback = PlayScript;
                parameter.cancelCallback = CancelCallBack;
                parameter.function2CallBack = null;
                parameter.function3CallBack = null;
                listParameter.Add(parameter);
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        private void PlayScript(int id)
        {
            if (_playingEvent) return;

            // Reads the name from _listEventScript as filled by PlayEventScript, so the row index
            // matches the list currently shown.
            string script = _listEventScript[id];
            _playingEvent = true;

            Debug.LogWarning("イベントファイルを再生:" + script);
            // The completion callback ignores the return code and only clears the busy flag.
            EventScriptEngine.Call(script, (returnCode) =>
            {
                _playingEvent = false;
            });
        }

        private void ResetFlags()
        {
            // Sets every flag listed in the flag master to 0.
            foreach (var flag in MasterManagerBase.Flags.List)
            {
                FlagManager.SetFlag(flag.Id, 0);
            }
        }

        private void MakeDogViewDeco()
        {
            // ゲームが未初期化なら処理しない
            if (!GameManager.IsReady()) return;

            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            // Names rows with Enum.GetName for the values 0 up to count minus 1. This assumes the
            // members use consecutive values starting at 0, and DecoGetCallBack converts back the
            // same way.
            int lengthEnum = Enum.GetNames(typeof(MenuManager.DogViewDecoration)).Length;

            for (int i = 0; i < lengthEnum; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                string itemName = Enum.GetName(typeof(MenuManager.DogViewDecoration), i);
                parameter.SetName(itemName);
                parameter.decideCallback = DecoGetCallBack;
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }

            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        /// <summary>
        /// 愛犬デコ入手
        /// </summary>
        private void DecoGetCallBack(int id)
        {
            // Converts the row index to the member name, and Enum.Parse turns that name back into
            // the enum value. Both decoration setters are then called with true.
            string itemName = Enum.GetName(typeof(MenuManager.DogViewDecoration), id);
            MenuManager.DogViewDecoration targetEnum = (MenuManager.DogViewDecoration)Enum.Parse(typeof(MenuManager.DogViewDecoration), itemName);
            Singleton<MenuManager>.Instance.SetDogViewDecorationNew(targetEnum, true);
            Singleton<MenuManager>.Instance.SetDogViewDecoration(targetEnum, true);
        }

        private void MakePS4Trophy()
        {
            // ゲームが未初期化なら処理しない
            if (!GameManager.IsReady()) return;

            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            // Rows show trophy ids; TrophyGetCallBack unlocks the id at the same index.
            foreach (var list in MasterManager.Trophies.List)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(list.Id);
                parameter.decideCallback = TrophyGetCallBack;
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        /// <summary>
        /// トロフィー入手
        /// </summary>
        private void TrophyGetCallBack(int id)
        {
            string trophurId = MasterManager.Trophies.List[id].Id;
            Debug.LogWarning("トロフィー付与:" + trophurId);
            Dogs.Core.GameManager.UnlockTrophy(trophurId);
        }

        private void MakeDLCList()
        {
            // ゲームが未初期化なら処理しない
            if (!GameManager.IsReady()) return;

            var dlcList = MasterManager.FlagSteamAppID.List;

            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();

            // Covers three cases. With DLC disabled, one inert row is shown, and an empty app id
            // list gives another inert row. Otherwise each entry whose SteamAppId parses as uint
            // gets one row per flag other than NONE, labelled flag[app id] followed by ON or OFF
            // from DLCManager.IsFlagEnable.
            if (!DLCManager.IsEnabled())
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName("DLC無効");
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }
            else if (dlcList.Count <= 0)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName("データがありません");
                parameter.cancelCallback = CancelCallBack;
                listParameter.Add(parameter);
            }
            else
            {
                foreach (var list in dlcList)
                {
                    // Logs every entry, including entries whose app id does not parse and so add
                    // no rows.
                    Debug.Log("DLCテスト+" + list.SteamAppId);
                    uint nowID;
                    if (uint.TryParse(list.SteamAppId, out nowID))
                    {
                        // フラグリストを参照し、該当するDLCからステータスを連結
                        foreach (var DLCstrings in list.FlagsId)
                        {
                            if (DLCstrings != "NONE")
                            {
                                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                                string nowStat = "OFF";
                                if (DLCManager.IsFlagEnable(DLCstrings)) { nowStat = "ON"; }
                                parameter.SetName(DLCstrings + "[" + list.SteamAppId + "] " + nowStat);
                                parameter.decideCallback = DLCFlagCallback;
                                parameter.cancelCallback = CancelCallBack;
                                listParameter.Add(parameter);
                            }
                        }
                    }
                }
            }
            DebugTreeNext();
            InstantiateListModule(listParameter);
        }

        /// <summary>
        /// Walks the entries exactly as MakeDLCList builds rows, to find the app id behind a row.
        /// Example: entry A with flags X, NONE, Y, entry B with an unparsable id, and entry C with
        /// flag Z give rows X=0, Y=1, Z=2, so row 2 yields C's id. A row past the end returns false
        /// with 0. Any change to the row rules in MakeDLCList must be mirrored here.
        /// </summary>
        private bool TryGetDLCRowAppId(int row, out uint appId)
        {
            int index = 0;
            foreach (var list in MasterManager.FlagSteamAppID.List)
            {
                uint parsedID;
                if (!uint.TryParse(list.SteamAppId, out parsedID)) continue;
                foreach (var DLCstrings in list.FlagsId)
                {
                    if (DLCstrings == "NONE") continue;
                    if (index == row)
                    {
                        appId = parsedID;
                        return true;
                    }
                    index++;
                }
            }
            appId = 0;
            return false;
        }

        private void DLCFlagCallback(int id)
        {
            uint nowID;
            // The id is the row index. Rows are generated per flag and per parsable app id, so the
            // app id is found by walking the entries in the same way as MakeDLCList.
            if (TryGetDLCRowAppId(id, out nowID))
            {
                var temp = new Steamworks.AppId_t(nowID);
                // Uses Steamworks to toggle whether the app id behind the row is installed.
                if (Steamworks.SteamApps.BIsDlcInstalled(temp))
                {
                    Steamworks.SteamApps.UninstallDLC(temp);
                }
                else
                {
                    Steamworks.SteamApps.InstallDLC(temp);
                }
                // TreeBack removes this list and MakeDLCList builds it again. _selectedID still
                // holds the value from when the list was first opened, so the new list gets the
                // same list id and depth, with refreshed ON and OFF labels.
                TreeBack(); // リストのリロード
                MakeDLCList();
            }
        }

        /// <summary>
        /// Destroys the active list and every suspended parent, then closes the menu, using the
        /// same teardown as the close button in MenuUpdate.
        /// </summary>
        public void DebugMenuForceClose()
        {
            Destroy(_activeListModule.gameObject);
            foreach (var removeList in _backupActiveListModule)
            {
                Destroy(removeList.gameObject);
            }
            _backupActiveListModule.Clear();
            MenuClose();
        }

        /// <summary>
        /// Searches the tree linearly. With duplicate listIndex values the last match wins, and
        /// null is returned when nothing matches.
        /// </summary>
        private DebugMenuTreeData GetListData(int listID)
        {
            DebugMenuTreeData listData = null;
            foreach (var debugData in _debugMenuTreeData)
            {
                if (debugData.listIndex == listID)
                {
                    listData = debugData;
                }
            }
            return listData;
        }

        /// <summary>
        /// メニューリスト初期化
        /// </summary>
        private void MakeList()
        {
            List<string> listName = new List<string>();
            // _nowListID must name an existing tree entry here, because the lookup result is used
            // directly.
            foreach (var factor in GetListData(_nowListID).listFactor)
            {
                listName.Add(factor.name);
            }
            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            for (int i = 0; i < listName.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                parameter.SetName(listName[i]);
                parameter.decideCallback = DecideCallBack;
                parameter.cancelCallback = CancelCallBack;
                // Root-level rows send decide and cancel to the tree handlers; focus and the
                // function buttons go to OtherCallBack, which has no effect.
                parameter.focusCallback = OtherCallBack;
                parameter.function1CallBack = OtherCallBack;
                parameter.function2CallBack = OtherCallBack;
                parameter.function3CallBack = OtherCallBack;
                listParameter.Add(parameter);
            }
            InstantiateListModule(listParameter);
        }

        private void InstantiateListModule(List<MenuListModuleParameterBase> listParameter)
        {
            var listModule = Instantiate(_baseListModule, _baseTransform).GetComponent<MenuListModule>();
            // Shifts the clone right by 400 units per depth level from the prefab's local
            // position; at depth 2 the list sits 800 units right of the root list.
            listModule.gameObject.transform.localPosition = new Vector3(listModule.gameObject.transform.localPosition.x + (400 * _nowDepth), listModule.gameObject.transform.localPosition.y, listModule.gameObject.transform.localPosition.z);
            listModule.Initialize(listParameter, 20, true);

            // The root list has no predecessor, so nothing is pushed for it; each later list
            // suspends the one before it and stacks it.
            if (_activeListModule != null)
            {
                _activeListModule.Suspend(true);
                _backupActiveListModule.Add(_activeListModule);
            }
            _activeListModule = listModule;
        }

        public override void MenuInitualize()
        {
            // Lifecycle steps with no work of their own pass straight on to the next step of the
            // MenuManager sequence.
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
        }

        public override void MenuStart()
        {
            // Each start goes back to list 0 at depth 0 before building the root list.
            _nowListID = 0;
            _nowDepth = 0;
            MakeList();

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            _activeListModule.ModuleUpdate();

            // Releasing the DebugMenu or Function1 button destroys the active list and all stacked
            // parents, then closes the menu.
            if (Input.GetButtonUp("DebugMenu") || Input.GetButtonUp("Function1"))
            {
                if (_activeListModule.gameObject != null)
                {
                    Destroy(_activeListModule.gameObject);
                    foreach (var removeList in _backupActiveListModule)
                    {
                        Destroy(removeList.gameObject);
                    }
                    _backupActiveListModule.Clear();
                    MenuClose();
                }
            }
        }

        public override void MenuEnd()
        {
            // Unlike the other steps, the end step advances through DelaySequenceNext with 0.02
            // rather than at once.
            StartCoroutine(DelaySequenceNext(0.02f));
        }

        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// The cancel of every list comes here. At the root there is no stacked parent, so TreeBack
        /// does nothing and the menu stays open.
        /// </summary>
        private void CancelCallBack(int id)
        {
            TreeBack();
        }

        private void DecideCallBack(int id)
        {
            // モジュール破棄・生成

            var deta = GetListData(_nowListID);
            if (deta != null)
            {
                // An empty method name makes the row inert. Otherwise the row's nextListIndex is
                // stored before the named method runs, so any submenu that method opens through
                // DebugTreeNext takes it as its list id.
                string method = deta.listFactor[id].method;
                if (method != "")
                {
                    _selectedID = deta.listFactor[id].nextListIndex;
                    this.Invoke(method, 0);
                }
            }
        }

        /// <summary>
        /// Pushes the parent list id and moves to _selectedID. This only updates indices; the
        /// caller then builds the list with InstantiateListModule, which pushes the parent module.
        /// </summary>
        private void DebugTreeNext()
        {
            _nowDepth += 1;
            _backupListIndex.Add(_nowListID);
            _nowListID = _selectedID;
        }

        /// <summary>
        /// Opens the tree list named by the chosen row's nextListIndex as a submenu. No method in
        /// this class calls it directly, so a tree entry reaches it by name.
        /// </summary>
        private void TreeNext()
        {
            // モジュール破棄・生成
            DebugTreeNext();
            MakeList();
        }

        private void TreeBack()
        {
            // Pops the active list and its list id together and resumes the parent. With empty
            // backups, as at the root, nothing happens.
            if (_backupActiveListModule.Count > 0)
            {
                _nowDepth -= 1;
                Destroy(_activeListModule.gameObject);
                // バックアップからリロード
                _activeListModule = _backupActiveListModule[_backupActiveListModule.Count - 1];
                _nowListID = _backupListIndex[_backupListIndex.Count - 1];
                _backupActiveListModule.RemoveAt(_backupActiveListModule.Count - 1);
                _backupListIndex.RemoveAt(_backupListIndex.Count - 1);
                _activeListModule.Resume();
            }
        }

        private void TreeEnd()
        {
        }

        private void test()
        {
        }

        private void DialogCallBackYES()
        {
        }

        private void DialogCallBackNO()
        {
        }

        private void OtherCallBack(int id)
        {
        }

        private void CloseCallBack(int id)
        {
            //キャンセル信号でクローズ
            MenuClose();
        }
    }
}
