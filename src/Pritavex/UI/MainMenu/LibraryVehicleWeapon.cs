/*
 * Builds and drives a library screen of vehicle parts with five lists: cannon, machine gun and SE
 * weapons, trait chips, and engines. Each list is a tab in one list group. Initialize reads the
 * master data for each category and turns every entry into a list row, masking unknown items as
 * ？？？. It then registers the sort options, adds the five controllers to the group and opens the
 * cannon tab. Focusing a row fills the shared description panel, and weapon rows also load a 3D
 * model through a coroutine after a half-second delay, with only one such coroutine kept at a
 * time. L and R switch tabs, and cancel hides the panel and pops the cursor history and title
 * entries.
 */
namespace Pritavex.UI.MainMenu
{
    using Pritavex.Core;
    using Pritavex.Master;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 図鑑の武器(クルマ武器)
    /// </summary>
    public class LibraryVehicleWeapon : MonoBehaviour
    {
        /// <summary>
        /// リストコントローラを持っているゲームオブジェクト 大砲
        /// </summary>
        [SerializeField, Header("リストコントローラグループ")]
        private ListControllerGroup _listGroup;

        /// <summary>
        /// Each list controller below is paired with the tab object of the same kind in Initialize,
        /// and that pairing order sets the tab order.
        /// </summary>
        [SerializeField, Header("リストコントローラ-大砲")]
        private ListController _listControllerCannon;

        [SerializeField, Header("リストコントローラ-機銃")]
        private ListController _listControllerMachineGun;

        [SerializeField, Header("リストコントローラ-SE")]
        private ListController _listControllerSe;

        [SerializeField, Header("リストコントローラ-チップ")]
        private ListController _listControllerChip;

        [SerializeField, Header("リストコントローラ-エンジン")]
        private ListController _listControllerEngine;


        /// <summary>
        /// Tab objects are only handed to the list group together with their controllers; this
        /// class does not touch them otherwise.
        /// </summary>
        [SerializeField, Header("タブ-大砲")]
        private GameObject _tabObjectCannon;

        [SerializeField, Header("タブ-機銃")]
        private GameObject _tabObjectMachineGun;

        [SerializeField, Header("タブ-SE")]
        private GameObject _tabObjectSe;

        [SerializeField, Header("タブ-チップ")]
        private GameObject _tabObjectChip;

        [SerializeField, Header("タブ-エンジン")]
        private GameObject _tabObjectEngine;

        [SerializeField, Header("クルマ武器詳細表示")]
        private StatusVehicleDescription _statusVehicleDescription;

        [SerializeField, Header("クルマ武器モデル表示")]
        private MenuRenderVehicleWeapon _menuRender;

        /// <summary>
        /// クルマ武器リスト
        /// </summary>
        private List<ListControllerParameterVehicleWeapon> _listVehicleCannon = new List<ListControllerParameterVehicleWeapon>();
        /// <summary>
        /// Rows for machine guns and SE weapons; like the cannon list, each is rebuilt by
        /// MakeWeaponList and indexed by the matching focus callback.
        /// </summary>
        private List<ListControllerParameterVehicleWeapon> _listVehicleMachineGun = new List<ListControllerParameterVehicleWeapon>();
        private List<ListControllerParameterVehicleWeapon> _listVehicleSe = new List<ListControllerParameterVehicleWeapon>();

        /// <summary>
        /// エンジンパス表示
        /// </summary>
        private List<ListControllerParameterEngine> _listVehicleEngine = new List<ListControllerParameterEngine>();

        /// <summary>
        /// チップのパラメータ表示
        /// </summary>
        private List<ListControllerParameterChip> _listVehicleChip = new List<ListControllerParameterChip>();

        /// <summary>
        /// 前回のカーソルターゲット
        /// </summary>
        private MenuCursorTarget _previousCursorTarget;

        /// <summary>
        /// メニューデータ
        /// </summary>
        private DataMenu _dataMenu;

        /// <summary>
        /// Handle of the running VehicleWeaponUpdate coroutine, kept so a new focus, or a focus on
        /// an engine or chip, can stop it before its delayed update lands.
        /// </summary>
        private Coroutine _updateCoroutine;

        /// <summary>
        /// Menu title and button guide come from the caller; Initialize and UpdateSortName skip
        /// them when they are absent.
        /// </summary>
        private MenuTitle _menuTitle;

        private ButtonGuide _buttonGuide;

        /// <summary>
        /// Tab kinds, used as keys for the title messages below.
        /// </summary>
        private enum TabType
        {
            CANNON,
            MACHINE_GUN,
            SE,
            CHIP,
            ENGINE,
        }

        /// <summary>
        /// Field initializers run when the component instance is created, so each message is
        /// resolved once at that point; SetListTitle reads one message per tab.
        /// </summary>
        private Dictionary<TabType, string> _createMessageDictionary = new Dictionary<TabType, string>
        {
            { TabType.CANNON, TextUtils.GetMessage("ui_000_00_0053") },
            { TabType.MACHINE_GUN, TextUtils.GetMessage("ui_000_00_0054") },
            { TabType.SE, TextUtils.GetMessage("ui_000_00_0055") },
            { TabType.ENGINE, TextUtils.GetMessage("ui_000_00_0045") },
            { TabType.CHIP, TextUtils.GetMessage("ui_000_00_0046") },
        };

        /// <summary>
        /// 初期化を行う
        /// </summary>
        public void Initialize(DataMenu dataMenu, MenuCursorTarget currentCursor, MenuTitle menuTitle, ButtonGuide buttonGuide)
        {
            // The cursor then enters this panel and the move is pushed to the cursor history,
            // which CancelMonster pops again.
            _previousCursorTarget = currentCursor;
            _dataMenu = dataMenu;
            _menuTitle = menuTitle;
            _buttonGuide = buttonGuide;
            MenuCursor.Instance.MoveInto(gameObject.GetComponent<MenuCursorTarget>());
            MenuCursor.Instance.MoveHistoryPush();

            // チップ、クルマ武器リストを解説文込で作ってたのを
            // 作る速度速めるために
            // ここで項目の生成をする

            SetListTitle();
            // Titles were set just before, so GetTitle on the cannon controller below returns the
            // cannon tab name; the lists are filled before the group is set up.
            MakeWeaponList(_listControllerCannon, _listVehicleCannon, MmItemVehicleWeapon.VehicleWeaponType.CANNON);
            MakeWeaponList(_listControllerMachineGun, _listVehicleMachineGun, MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN);
            MakeWeaponList(_listControllerSe, _listVehicleSe, MmItemVehicleWeapon.VehicleWeaponType.SE);
            MakeChipList();
            MakeEngineList();

            // Two entries are pushed: the cannon title and its current sort name. UpdateSortName
            // later rewrites the last entry, and CancelMonster removes the last three.
            if (_menuTitle != null)
            {
                _menuTitle.Add(_listControllerCannon.GetTitle());
                _menuTitle.Add(_listControllerCannon.GetNowSortName());
            }

            // The group is reset, then receives the five controllers in the tab order cannon,
            // machine gun, SE, chip, engine. Open(0) shows the first of them, and Left and Right
            // call Back and Next on this group.
            _listGroup.Initialize();
            _listGroup.AddListGroup(_listControllerCannon, _tabObjectCannon);
            _listGroup.AddListGroup(_listControllerMachineGun, _tabObjectMachineGun);
            _listGroup.AddListGroup(_listControllerSe, _tabObjectSe);
            _listGroup.AddListGroup(_listControllerChip, _tabObjectChip);
            _listGroup.AddListGroup(_listControllerEngine, _tabObjectEngine);
            _listGroup.Open(0);
        }

        /// <summary>
        /// クルマ武器のリストを作る
        /// </summary>
        /// <param name="listControllerWeapon"></param>
        /// <param name="listWeapon"></param>
        /// <param name="type"></param>
        private void MakeWeaponList(ListController listControllerWeapon, List<ListControllerParameterVehicleWeapon> listWeapon, MmItemVehicleWeapon.VehicleWeaponType type)
        {
            // タブ表示
            listControllerWeapon.gameObject.SetActive(true);

            // マスターデータを取得
            var masterWeapon = MasterManager.Instance.ItemVehicleWeapons;
            // The full weapon master list is walked on each of the three calls, and each call
            // keeps only the rows of its own type.
            var paramWeaponList = masterWeapon.List;

            // Clearing first keeps rows from doubling if Initialize runs again on the same
            // component.
            listWeapon.Clear();
            foreach (var param in paramWeaponList)
            {
                // 指定のタイプのみ
                if (param.Type != type)
                {
                    continue;
                }

                // Unknown items still get a row, but their name is masked and openFlag is set
                // false below, so focusing them shows an empty description and no model.
                var name = param.PublicName;
                if (!GameManager.Instance.IsKnownItem(param.ItemId))
                {
                    name = "？？？";
                }

                var itemParameter = new ListControllerParameterVehicleWeapon();
                itemParameter.Initialize(ListController.FactorType.NAME_ONLY, name);
                itemParameter.SetSeal(true);
                // Only the first text slot carries the sort name; it backs the syllabary sorts
                // TEXT_A and TEXT_A_REVERSE.
                itemParameter.SetSortText(param.SortName, string.Empty, string.Empty, string.Empty, string.Empty);
                // The five sort values fill VALUE_A to VALUE_E and must line up with the sort
                // labels registered further down. For cannon and SE they are attack, defence,
                // magazine, weight and range. For machine guns, magazine is dropped and accuracy
                // is added at the end. Weight is scaled by 100 before the integer cast, so a
                // weight of 1.257 sorts as 125 and keeps two decimal places.
                switch (type)
                {
                    case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                        itemParameter.SetSortValue(param.Attack, param.Defence, UiUtils.GetSortParamMagazine(param), (int)(param.Weight * 100), (int)param.RangeDistance);
                        break;
                    case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                        itemParameter.SetSortValue(param.Attack, param.Defence, (int)(param.Weight * 100), (int)param.RangeDistance, param.Accuracy);
                        break;
                    case MmItemVehicleWeapon.VehicleWeaponType.SE:
                        itemParameter.SetSortValue(param.Attack, param.Defence, UiUtils.GetSortParamMagazine(param), (int)(param.Weight * 100), (int)param.RangeDistance);
                        break;
                }
                // The flag decides later whether the description and the model are shown for this
                // row.
                if (!GameManager.Instance.IsKnownItem(param.ItemId))
                {
                    itemParameter.openFlag = false;
                }
                else
                {
                    itemParameter.openFlag = true;
                }
                // Each row keeps its master entry so the focus callbacks can get the item id.
                itemParameter.masterData = param;
                
                // Rows for omitted items are built but dropped here, so they never reach the list
                // or the index used by the focus callbacks.
                if (!UiUtils.IsOmitItem(param.ItemId))
                {
                    listWeapon.Add(itemParameter);
                }
            }

            // With no rows left, a single placeholder row carrying only a label is added, so the
            // list is never empty.
            if (listWeapon.Count == 0)
            {
                var itemParameter = new ListControllerParameterVehicleWeapon();
                itemParameter.Initialize(ListController.FactorType.NAME_ONLY, "このタイプがマスターデータにいない");
                itemParameter.SetSeal(true);
                listWeapon.Add(itemParameter);
            }

            // ソートを変更できるように
            listControllerWeapon.ClearSortType();
            // The sort menu is rebuilt from scratch. Every weapon type gets default, syllabary up
            // and down, then attack and defence up and down.
            listControllerWeapon.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
            listControllerWeapon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            listControllerWeapon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            listControllerWeapon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
            listControllerWeapon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
            listControllerWeapon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
            listControllerWeapon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            // The last three value pairs differ by type to match the sort values set above:
            // VALUE_C is magazine for cannon and SE, but weight for machine guns.
            switch (type)
            {
                case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                case MmItemVehicleWeapon.VehicleWeaponType.SE:
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.ASCENDING));
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
                    break;
                case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
                    listControllerWeapon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
                    break;
            }

            // The controller takes base-typed rows, so the typed list is copied into a new list.
            // Both hold the same row objects in the same order, which the focus callbacks rely on
            // when they index the typed list with id.
            var listData = new List<ListControllerParameterBase>();
            listData.AddRange(listWeapon);
            listControllerWeapon.SetMode(ListController.Mode.MAIN_MENU); // PCと報酬一覧でモードが違うので強制的にメインメニューに

            // Each weapon type gets its own focus callback so the id is looked up in the matching
            // typed list; decide and cancel are shared by all five lists.
            if (type == MmItemVehicleWeapon.VehicleWeaponType.CANNON)
            {
                listControllerWeapon.Initialize(listData, 0, 8, Decide, CancelMonster, FocusCannon);
            }
            else if (type == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN)
            {
                listControllerWeapon.Initialize(listData, 0, 8, Decide, CancelMonster, FocusMachineGun);
            }
            else if (type == MmItemVehicleWeapon.VehicleWeaponType.SE)
            {
                listControllerWeapon.Initialize(listData, 0, 8, Decide, CancelMonster, FocusSe);
            }

            // 拡張機能追加
            listControllerWeapon.SetExtensionCallBack(Left, Right);
        }

        /// <summary>
        /// Runs when a cannon row gets focus. The id indexes _listVehicleCannon, that row's item id
        /// and open flag drive the model and the description, and the sort label in the title is
        /// refreshed.
        /// </summary>
        private void FocusCannon(int id)
        {
            var itemID = _listVehicleCannon[id].masterData.ItemId;
            UpdateWeaponModel(itemID, _listVehicleCannon[id].openFlag);
            UpdateSortName();
        }

        /// <summary>
        /// Same as FocusCannon, for the machine gun list.
        /// </summary>
        private void FocusMachineGun(int id)
        {
            var itemID = _listVehicleMachineGun[id].masterData.ItemId;
            UpdateWeaponModel(itemID, _listVehicleMachineGun[id].openFlag);
            UpdateSortName();
        }

        /// <summary>
        /// Same as FocusCannon, for the SE list.
        /// </summary>
        private void FocusSe(int id)
        {
            var itemID = _listVehicleSe[id].masterData.ItemId;
            UpdateWeaponModel(itemID, _listVehicleSe[id].openFlag);
            UpdateSortName();
        }

        /// <summary>
        /// Shows the description panel and render at once, builds an entity for the item, and
        /// restarts the delayed update. Because the old coroutine is stopped first, quick cursor
        /// movement loads only the last focused weapon.
        /// </summary>
        private void UpdateWeaponModel(string itemID, bool openFlag)
        {
            _statusVehicleDescription.gameObject.SetActive(true);
            _menuRender.gameObject.SetActive(true);

            // The entity is built even for unknown items; VehicleWeaponUpdate decides whether it
            // is shown.
            var entity = Pritavex.Item.ItemVehicleWeaponEntity.Create(itemID, 0, 0);

            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
            }
            _updateCoroutine = StartCoroutine(VehicleWeaponUpdate(entity, openFlag));
        }

        /// <summary>
        /// Open flag of the weapon being shown. VehicleWeaponUpdate sets it before LoadModel, and
        /// AjastWeaponModelPosition reads it to hide or show the loaded model.
        /// </summary>
        private bool _vehicleWeaponOpenFlag = false;

        /// <summary>
        /// Hides the current model and waits half a second. It then loads the new model and fills
        /// the description, or clears the description and hides the render for an unknown item.
        /// </summary>
        private IEnumerator VehicleWeaponUpdate(Pritavex.Item.ItemVehicleWeaponEntity entity, bool openFlag)
        {
            // データ更新時間が短いため、間があかないので時間をつくる
            float paramUpdateWaitTime = 0;

            // The previous model is hidden right away so it does not stay on screen during the
            // wait.
            GameObject obj = _menuRender.GetModel();
            if (obj != null)
            {
                obj.SetActive(false);
            }
            // Unscaled time is used, so the wait also ends while the time scale is zero; at 60
            // frames per second the loop yields about 30 times.
            while (paramUpdateWaitTime < 0.5f)
            {
                paramUpdateWaitTime += Time.unscaledDeltaTime;
                yield return null;
            }

            // Set before LoadModel so that the position callback sees the flag for this item and
            // not for the previous one.
            _vehicleWeaponOpenFlag = openFlag;

            // モデルの読み込み.
            if (_menuRender.gameObject.activeSelf)
            {
                // LoadModel runs only while the render object is still active. CancelMonster
                // deactivates it, so a cancel during the wait skips the load.
                // AjastWeaponModelPosition is passed as the callback that places the model.
                _menuRender.LoadModel(entity, Pritavex.Core.Const.UI_RENDER3D_POS_STATUS_VEHICLE, AjastWeaponModelPosition);
            }

            // Unknown items give SetUpWeapon a null entity with false and hide the render object;
            // known items pass the entity with true and show it.
            if (!openFlag)
            {
                Pritavex.Item.ItemEntityBase item = null;
                _statusVehicleDescription.SetUpWeapon(item, false);
                _menuRender.gameObject.SetActive(false);
            }
            else
            {
                _statusVehicleDescription.SetUpWeapon(entity, true);
                _menuRender.gameObject.SetActive(true);
            }
            yield return null;
        }

        /// <summary>
        /// Places, rotates and scales the loaded model with fixed values per weapon type. It then
        /// shows the model only if the current weapon is open. Types other than the three weapon
        /// kinds keep their transform.
        /// </summary>
        private void AjastWeaponModelPosition(string id, MmItemVehicleWeapon.VehicleWeaponType type)
        {
            float singleCannonScale = 2.0f;
            float smallMachineGunScale = 3.4f;
            float heavyanddbmbScale = 1.7f;
            if (type == MmItemVehicleWeapon.VehicleWeaponType.CANNON)
            {
                _menuRender.GetModel().transform.localPosition = new Vector3(-2.15f, 3.89f, 0);
                _menuRender.GetModel().transform.localRotation = Quaternion.Euler(0, 3.26f, 0);
                _menuRender.GetModel().transform.localScale = new Vector3(singleCannonScale, singleCannonScale, singleCannonScale);
            }
            else if (type == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN)
            {
                _menuRender.GetModel().transform.localPosition = new Vector3(-0.33f, 2.47f, 0);
                _menuRender.GetModel().transform.localRotation = Quaternion.Euler(0, 0, 0);
                _menuRender.GetModel().transform.localScale = new Vector3(smallMachineGunScale, smallMachineGunScale, smallMachineGunScale);
            }
            else if (type == MmItemVehicleWeapon.VehicleWeaponType.SE)
            {
                _menuRender.GetModel().transform.localPosition = new Vector3(-1, 1.1f, 0);
                _menuRender.GetModel().transform.localRotation = Quaternion.Euler(0, 0, 0);
                _menuRender.GetModel().transform.localScale = new Vector3(heavyanddbmbScale, heavyanddbmbScale, heavyanddbmbScale);
            }

            //モデルを隠すフラグチェックする
            if (_vehicleWeaponOpenFlag)
            {
                _menuRender.GetModel().SetActive(true);
            }
            else
            {
                _menuRender.GetModel().SetActive(false);
            }
        }

        /// <summary>
		/// エンジンのパラメータを作る
		/// </summary>
		private void MakeEngineList()
        {
            // タブ表示
            _listControllerEngine.gameObject.SetActive(true);

            // マスターデータを取得
            var masterEngine = MasterManager.Instance.ItemVehicleEngines;
            // The engine master list is read whole; unlike the weapons, there is no type filter.
            var paramChipList = masterEngine.List;

            // Cleared first, as in MakeWeaponList, so a second build does not duplicate rows.
            _listVehicleEngine.Clear();
            foreach (var param in paramChipList)
            {
                var name = param.PublicName;
                if (!GameManager.Instance.IsKnownItem(param.ItemId))
                {
                    name = "？？？";
                }

                var itemParameter = new ListControllerParameterEngine();
                itemParameter.Initialize(ListController.FactorType.NAME_ONLY, name);
                itemParameter.SetSeal(true);
                // Load capability and weight are scaled by 100 before the integer cast, so 0.75
                // becomes 75. The last two slots get -1 because only VALUE_A to VALUE_C are
                // registered as engine sorts.
                itemParameter.SetSortValue((int)(param.LoadCapability * 100), param.Defence, (int)(param.Weight * 100), -1, -1);
                itemParameter.SetSortText(param.SortName, string.Empty, string.Empty, string.Empty, string.Empty);
                if (!GameManager.Instance.IsKnownItem(param.ItemId))
                {
                    itemParameter.openFlag = false;
                }
                else
                {
                    itemParameter.openFlag = true;
                }
                itemParameter.masterData = param;
                
                // Omitted engines are dropped, as omitted weapons are.
                if (!UiUtils.IsOmitItem(param.ItemId))
                {
                    _listVehicleEngine.Add(itemParameter);
                }
            }

            // Placeholder row when no engine remains, as in MakeWeaponList.
            if (_listVehicleEngine.Count == 0)
            {
                var itemParameter = new ListControllerParameterEngine();
                itemParameter.Initialize(ListController.FactorType.NAME_ONLY, "このタイプがマスターデータにいない");
                itemParameter.SetSeal(true);
                _listVehicleEngine.Add(itemParameter);
            }

            // ソートを変更できるように
            _listControllerEngine.ClearSortType();
            // Engine sorts are default, syllabary, then capacity, defence and weight, matching the
            // three sort values set on each row.
            _listControllerEngine.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
            _listControllerEngine.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.ASCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));

            var listData = new List<ListControllerParameterBase>();
            listData.AddRange(_listVehicleEngine);

            _listControllerEngine.SetMode(ListController.Mode.MAIN_MENU); // PCと報酬一覧でモードが違うので強制的にメインメニューに
            // Engines use FocusEngine, which fills the description without a 3D model.
            _listControllerEngine.Initialize(listData, 0, 8, Decide, CancelMonster, FocusEngine);

            // 拡張機能追加
            _listControllerEngine.SetExtensionCallBack(Left, Right);
        }

        /// <summary>
        /// Engines show no model, so the render is hidden. Any pending weapon update is stopped, so
        /// its delayed step cannot later overwrite the engine description or show the render again.
        /// The description is then filled directly, with null for unknown engines.
        /// </summary>
        private void FocusEngine(int id)
        {
            _menuRender.gameObject.SetActive(false);

            var entity = Pritavex.Item.ItemVehicleEngineEntity.Create(_listVehicleEngine[id].masterData.ItemId, 0, 0);
            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
            }
            if (!_listVehicleEngine[id].openFlag)
            {
                Pritavex.Item.ItemEntityBase item = null;
                _statusVehicleDescription.SetUpEngine(item, false);
            }
            else
            {
                _statusVehicleDescription.SetUpEngine(entity, true);
            }

            UpdateSortName();
        }

        /// <summary>
        /// チップのパラメータを作る
        /// </summary>
        private void MakeChipList()
        {
            // タブ表示
            _listControllerChip.gameObject.SetActive(true);

            // マスターデータを取得
            var masterChip = MasterManager.Instance.ItemVehicleTraitChips;
            // Every chip in the master list becomes a row, masked when the chip is unknown.
            var paramChipList = masterChip.List;

            _listVehicleChip.Clear();
            foreach (var param in paramChipList)
            {
                var name = param.PublicName;
                if (!GameManager.Instance.IsKnownItem(param.ItemId))
                {
                    name = "？？？";
                }

                var itemParameter = new ListControllerParameterChip();
                itemParameter.Initialize(ListController.FactorType.NAME_ONLY, name);
                itemParameter.SetSeal(true);
                itemParameter.masterData = param;
                if (!GameManager.Instance.IsKnownItem(param.ItemId))
                {
                    itemParameter.openFlag = false;
                }
                else
                {
                    itemParameter.openFlag = true;
                }
                // Only the sort name is set, so chips can be sorted only in default or syllabary
                // order.
                itemParameter.SetSortText(param.SortName, string.Empty, string.Empty, string.Empty, string.Empty);
                _listVehicleChip.Add(itemParameter);
            }

            if (_listVehicleChip.Count == 0)
            {
                var itemParameter = new ListControllerParameterChip();
                itemParameter.Initialize(ListController.FactorType.NAME_ONLY, "このタイプがマスターデータにいない");
                itemParameter.SetSeal(true);
                _listVehicleChip.Add(itemParameter);
            }

            // ソートを変更できるように
            _listControllerChip.ClearSortType();
            // Chips register just the default and syllabary sorts, as their rows carry no sort
            // values.
            _listControllerChip.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
            _listControllerChip.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            _listControllerChip.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            
            var listData = new List<ListControllerParameterBase>();
            listData.AddRange(_listVehicleChip);

            _listControllerChip.SetMode(ListController.Mode.MAIN_MENU); // PCと報酬一覧でモードが違うので強制的にメインメニューに
            _listControllerChip.Initialize(listData, 0, 8, Decide, CancelMonster, FocusChip);

            // 拡張機能追加
            _listControllerChip.SetExtensionCallBack(Left, Right);
        }

        /// <summary>
        /// Same flow as FocusEngine, for chips: no model, the pending weapon update is stopped, and
        /// SetUpChip gets null when the chip is unknown.
        /// </summary>
        private void FocusChip(int id)
        {
            _menuRender.gameObject.SetActive(false);

            var entity = Pritavex.Item.ItemVehicleTraitChipEntity.Create(_listVehicleChip[id].masterData.ItemId);
            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
            }
            if (!_listVehicleChip[id].openFlag)
            {
                Pritavex.Item.ItemEntityBase item = null;
                _statusVehicleDescription.SetUpChip(item);
            }
            else
            {
                _statusVehicleDescription.SetUpChip(entity);
            }

            UpdateSortName();
        }

        /// <summary>
        /// 決定ボタン
        /// </summary>
        private void Decide(int id)
        {
        }

        /// <summary>
        /// きゃんせるボタン
        /// </summary>
        private void CancelMonster(int id)
        {
            // Closes the screen. It hides the model and description, pops the cursor history
            // pushed in Initialize, and hands control back to the menu data. It then removes three
            // title entries, two of which Initialize pushed.
            _menuRender.gameObject.SetActive(false);
            _statusVehicleDescription.HideAll();
            MenuCursor.Instance.MoveHistoryPop();
            _dataMenu.OnCancelListItem_LibrarySubTab();
            _menuTitle.RemoveLastTitle();
            _menuTitle.RemoveLastTitle();
            _menuTitle.RemoveLastTitle();
        }

        /// <summary>
        /// フォーカスしたとき
        /// </summary>
        private void Focus(int id)
        {
            _menuRender.gameObject.SetActive(false);
        }

        /// <summary>
        /// Lボタンを押した時
        /// </summary>
        private void Left()
        {
            // L steps the list group back one tab and plays the cursor sound through Wwise at the
            // camera. It then writes the new tab title into title slot 2.
            _listGroup.Back();
            AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
            _menuTitle.Change(_listGroup.GetCurrentListTitle(), 2);
        }

        /// <summary>
        /// Rボタンを押した時
        /// </summary>
        private void Right()
        {
            // Same as Left, but moves the group forward.
            _listGroup.Next();
            AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
            _menuTitle.Change(_listGroup.GetCurrentListTitle(), 2);
        }

        /// <summary>
        /// リストのタイトル表示
        /// </summary>
        private void SetListTitle()
        {
            // Each controller gets the message for its tab; this has to run before Initialize
            // reads the cannon title.
            _listControllerCannon.SetTitle(_createMessageDictionary[TabType.CANNON]);
            _listControllerMachineGun.SetTitle(_createMessageDictionary[TabType.MACHINE_GUN]);
            _listControllerSe.SetTitle(_createMessageDictionary[TabType.SE]);
            _listControllerEngine.SetTitle(_createMessageDictionary[TabType.ENGINE]);
            _listControllerChip.SetTitle(_createMessageDictionary[TabType.CHIP]);
        }

        /// <summary>
        /// Writes the current controller's sort name into the last title slot and into the first
        /// button guide text, skipping whichever of the two is missing.
        /// </summary>
        private void UpdateSortName()
        {
            if (_menuTitle)
            {
                _menuTitle.Change(_listGroup.GetCurrentListController().GetNowSortName(), _menuTitle.GetCount() - 1);
            }
            if (_buttonGuide)
            {
                _buttonGuide.SetTextGuide(0, _listGroup.GetCurrentListController().GetNowSortName(1));
            }
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
            // Clears the 3D render whenever the panel is disabled.
            _menuRender.ClearRender3D();
        }

        /// <summary>
        /// Row types for the three kinds of list. openFlag false means the item is unknown and its
        /// details stay hidden. masterData links the row back to its master entry and is not set on
        /// placeholder rows.
        /// </summary>
        private class ListControllerParameterVehicleWeapon : ListControllerParameterBase
        {
            public bool openFlag = false;
            public MmItemVehicleWeapon.Param masterData;
        }

        private class ListControllerParameterChip : ListControllerParameterBase
        {
            public bool openFlag = false;
            public MmItemVehicleTraitChip.Param masterData;
        }

        private class ListControllerParameterEngine : ListControllerParameterBase
        {
            public bool openFlag = false;
            public MmItemVehicleEngine.Param masterData;
        }
    }
}
