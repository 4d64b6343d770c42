/*
 * Runs the garage item-creation menu. It lists the weapon and engine recipes the player can build
 * in four tabbed lists, checks gold, materials and scrap for the chosen recipe, asks for
 * confirmation, creates the item and shows a result panel. Control moves through CustomStep via
 * ChangeStep: Init enters SELECT_RECIPE, a list decision moves to OPEN_DIALOG, the dialog's yes
 * moves to CREATE_ITEM, and the dialog's no or the result panel's callback return to
 * SELECT_RECIPE, which rebuilds every list. The chosen recipe and its CreateType are shared
 * through _targetRecipeParam and _createType, which the Decide handlers set before changing step.
 * Focus handlers refresh the preview and materials panels and remember the recipe for the material
 * popup, which can swap this menu for a monster list and back.
 */
using Pritavex.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Master;
using Pritavex.Item;


namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Instances come from Open, which instantiates the WeaponCreate prefab; that prefab's
    /// serialized fields supply the list controllers, panels, animators and popups used below.
    /// </summary>
    public class ItemCreateMenu : MenuBase
    {
        //カスタムステップ
        public enum CustomStep
        {
            SELECT_RECIPE,
            OPEN_DIALOG,
            CREATE_ITEM,
            /// <summary>
            /// ChangeStep accepts RESULT but runs no handler for it; only _customStep is updated.
            /// </summary>
            RESULT
        }

        /// <summary>
        /// Stored on each list entry and copied into _createType on decision. CreateItem and
        /// GetDialogMessage branch on it, and NONE, the starting value, matches neither branch.
        /// </summary>
        enum CreateType
        {
            WEAPON,   //兵器
            ENGINE,   //エンジン
            NONE
        }

        /// <summary>
        /// Produced by CheckMaterialInInventory. A non-empty list turns a list entry red, and at
        /// decision time it replaces the yes/no dialog with a caution dialog.
        /// </summary>
        enum WarningType
        {
            MONEY,  //お金不足
            IRON_SCRAP,  //金属くず不足
            HIGHTECH_SCRAP,  //ハイテクくず不足
            MATERIAL,   //素材不足
        }

        /// <summary>
        /// Keys into _createMessageDictionary. Its values are message keys that are resolved
        /// through TextUtils.GetMessage at the moment of use.
        /// </summary>
        enum MessageType
        {
            WEAPON_EMPTY,  //所持兵器がなし
            WEAPON_MAX,   //装備枠がMAX
            ENGINE_EMPTY,  //所持エンジンがなし
            MATERIAL_EMPTY,   //素材なし
            MONEY_EMPTY,   //お金なし
            IRON_SCRAP_EMPTY,    //金属くずなし
            HIGHTECH_SCRAP_EMPTY,     //ハイテクくずなし
            WEAPON_CREATE,   //兵器作りますか
        }

        /// <summary>
        /// Keys into _buttonGuideDictionary, which supplies the labels SetButtonGuide places in
        /// guide slots.
        /// </summary>
        public enum ButtonGuideMessage
        {
            DECISION,  //決定
            RETURN,   //戻る
            SORT,   //ソート
            DESCRIPTION, //説明
        }

        //ボタンガイド表示タイプ
        public enum ButtonGuideType
        {
            CANCEL_ONLY,    //戻るのみ
            CANCEL_DECISION,    //戻る・決定
            CUSTOM,     //パーツ構成
            UPGRADE,    //改造
            CREATE,     //製造
            NONE       //なし
        }

        /// <summary>
        /// Holds message keys rather than resolved text, unlike the two dictionaries further down.
        /// Each lookup is resolved through TextUtils.GetMessage when a placeholder entry or a
        /// dialog is built.
        /// </summary>
        private Dictionary<MessageType, string> _createMessageDictionary = new Dictionary<MessageType, string>
        {
            { MessageType.WEAPON_EMPTY, "ui_230_30_0000" },    //所持兵器がなし
            { MessageType.ENGINE_EMPTY, "ui_230_30_0001" },    //所持エンジンがなし
            { MessageType.WEAPON_MAX, "ui_230_30_0002" },    //装備枠がMAX
            { MessageType.MATERIAL_EMPTY, "ui_230_30_0003" },    //素材なし
            { MessageType.MONEY_EMPTY, "ui_230_30_0004" },    //お金なし
            { MessageType.IRON_SCRAP_EMPTY, "ui_230_30_0005" },    //金属くずなし
            { MessageType.HIGHTECH_SCRAP_EMPTY, "ui_230_30_0006" },    //ハイテクくずなし
            { MessageType.WEAPON_CREATE, "ui_230_30_0007" }    //兵器作りますか
        };

        /// <summary>
        /// Open sets this to the most recently created menu, and OnDestroy clears it; a second Open
        /// replaces the reference.
        /// </summary>
        private static ItemCreateMenu _instance = null;

        /// <summary>
        /// There is one controller per tab. MakeWeaponList fills the first three and MakeEngineList
        /// fills the fourth, and SelectWeapon registers them in _listGroup in this order with the
        /// matching tab objects.
        /// </summary>
        [SerializeField][Header("リストコントローラ：大砲")] ListController _listControllerCannon;
        [SerializeField][Header("リストコントローラ：機銃")] ListController _listControllerMachineGun;
        [SerializeField][Header("リストコントローラ：SE")] ListController _listControllerSe;
        [SerializeField][Header("リストコントローラ：エンジン")] ListController _listControllerEngine;
        [SerializeField][Header("リストグループ")] ListControllerGroup _listGroup;

        [SerializeField][Header("タブ：大砲")] GameObject _tabObjectCannon;
        [SerializeField][Header("タブ：機銃")] GameObject _tabObjectMachineGun;
        [SerializeField][Header("タブ：SE")] GameObject _tabObjectSE;
        [SerializeField][Header("タブ：Engine")] GameObject _tabObjectEngine;
        [SerializeField][Header("お金所持表示")] GarageMoneyPlate _moneyPlate;
        [SerializeField][Header("兵器の詳細表示")] StatusVehicleDescription _statusVehicleDescription;
        [SerializeField][Header("素材ウィンドウ")] MaterialsPanel _materialsPanel;
        /// <summary>
        /// The result window. CreateItem fills it with the created entity and then starts its
        /// WeaponResultPanel component, whose callback leads back to recipe selection.
        /// </summary>
        [SerializeField][Header("リザルトウィンドウ")] StatusVehicleDescription _statusResultDescription;
        [SerializeField][Header("リザルト武器星アニメーター")] Animator _animaterWeapon;
        [SerializeField][Header("リザルトエンジンアニメーター")] Animator _animaterEngine;
        /// <summary>
        /// OpenMonsterList instantiates this under the menu's parent, and CancelMonsterList
        /// destroys the instance again.
        /// </summary>
        [SerializeField][Header("素材を持っているモンスターリストのプレハブ")] GameObject _materialEnemyListObject;
        /// <summary>
        /// OpenMaterialMenu opens this popup through its PopUpMaterials component, passing the
        /// focused recipe's two material ids.
        /// </summary>
        [SerializeField][Header("素材選択ポップアップ")] GameObject _popUpSelectMaterial;

        /// <summary>
        /// Backing lists for the four controllers. The Decide and Focus handlers index these lists
        /// with the id the controller reports, and each list is cleared and refilled in the same
        /// method that initialises its controller.
        /// </summary>
        private List<ListControllerParameterItemCreate> _listItemCreateCannon = new List<ListControllerParameterItemCreate>();
        private List<ListControllerParameterItemCreate> _listItemCreateMachineGun = new List<ListControllerParameterItemCreate>();
        private List<ListControllerParameterItemCreate> _listItemCreateSE = new List<ListControllerParameterItemCreate>();
        private List<ListControllerParameterItemCreate> _listItemCreateEngine = new List<ListControllerParameterItemCreate>();

        /// <summary>
        /// ChangeStep writes this after the step's handler has run, so inside a handler it still
        /// holds the previous step.
        /// </summary>
        private CustomStep _customStep;
        private CreateType _createType = CreateType.NONE;
        /// <summary>
        /// The recipe chosen by a Decide handler, read by OpenWeaponCreateDialog, GetDialogMessage
        /// and CreateItem. SelectWeapon resets it to null on every return to recipe selection.
        /// </summary>
        MmWeaponRecipe.Param _targetRecipeParam;
        /// <summary>
        /// Each Focus handler overwrites this with the focused entry's recipe. It is null while a
        /// sealed placeholder entry is focused, and in that case OpenMaterialMenu does nothing.
        /// </summary>
        MmWeaponRecipe.Param _materialRecipeParam;  //次のリストを見る為
        /// <summary>
        /// Replaced each time OpenWeaponCreateDialog instantiates a new dialog.
        /// </summary>
        private CommonDialog _commonDialogComponent;
        /// <summary>
        /// The group index captured when a recipe is decided. SelectWeapon reopens it, so the
        /// player lands on the same tab after the dialog or result. It starts at 0.
        /// </summary>
        private int _lastSelect;

        /// <summary>
        /// GetMessage runs once, when the component instance is constructed, and SetButtonGuide
        /// reuses the resolved text afterwards.
        /// </summary>
        Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>
        {
            { ButtonGuideMessage.DECISION, TextUtils.GetMessage("ui_000_00_0086") },  //決定
            { ButtonGuideMessage.RETURN, TextUtils.GetMessage("ui_000_00_0087") },   //戻る
            { ButtonGuideMessage.SORT, TextUtils.GetMessage("ui_000_00_0085") },  //ソート
            { ButtonGuideMessage.DESCRIPTION, TextUtils.GetMessage("ui_230_00_0000") }  //説明
        };

        /// <summary>
        /// SetButtonGuide writes slots 0 to 5 of this guide, and the Focus handlers overwrite the
        /// text of slot 1.
        /// </summary>
        [SerializeField] ButtonGuide _buttonGuide = default;
        /// <summary>
        /// Starts at NONE. SetButtonGuide compares against it to skip updates to the type that is
        /// already shown.
        /// </summary>
        private ButtonGuideType _currentButtonGuideType = ButtonGuideType.NONE;


        /// <summary>
        /// Init gives the title three segments. Segment 0 is the top title, segment 1 holds the
        /// current list title (LeftList and RightList change it), and segment 2 holds the sort name
        /// (the Focus handlers change it).
        /// </summary>
        [SerializeField] MenuTitle _menuTitle = default;
        enum MenuTitleType
        {
            TOP,
            CANNON,
            MACHINE_GUN,
            SE,
            ENGINE
        }

        /// <summary>
        /// Resolved once at construction. The four list entries use the same keys that SetListTitle
        /// gives the controllers.
        /// </summary>
        Dictionary<MenuTitleType, string> _menuTitleDictionary = new Dictionary<MenuTitleType, string>
        {
            { MenuTitleType.TOP, TextUtils.GetMessage("ui_230_00_0003") },  //アイテム作成
            { MenuTitleType.CANNON, TextUtils.GetMessage("ui_000_00_0053") },  //大砲
            { MenuTitleType.MACHINE_GUN, TextUtils.GetMessage("ui_000_00_0054") },  //機銃
            { MenuTitleType.SE, TextUtils.GetMessage("ui_000_00_0055") },  //スキルエンジン
            { MenuTitleType.ENGINE, TextUtils.GetMessage("ui_000_00_0045") }  //エンジン
        };

        /// <summary>
        /// Holds the monster list instance that OpenMonsterList creates while this menu is hidden;
        /// CancelMonsterList destroys it.
        /// </summary>
        private GameObject _monsterSelect;


        /// <summary>
        /// Locks user input while the prefab is instantiated under root, made fully transparent and
        /// wired up, then unlocks it. The callback is stored in the inherited _onHideComplete, and
        /// Init runs only after _menuRoot and the callback are assigned.
        /// </summary>
        public static ItemCreateMenu Open(Transform root, UnityAction callback) {
            Singleton<MenuCursor>.Instance.LockUserInput();

            _instance = Instantiate(Resources.Load<GameObject>("Prefabs/Garage/WeaponCreate"), root).GetComponent<ItemCreateMenu>();
            _instance._canvasGroup.alpha = 0.0f;
            _instance._menuRoot = root;
            _instance._onHideComplete = callback;
            _instance.Init();

            Singleton<MenuCursor>.Instance.UnlockUserInput();
            return _instance;
        }

        /// <summary>
        /// ボタンガイドの変更
        /// </summary>
        public void SetButtonGuide(ButtonGuideType type)
        {
            //現状と同じなら更新は行わない
            if (_currentButtonGuideType == type)
            {
                return;
            }
            _currentButtonGuideType = type;

            // Each case writes all six slots, so no label from the previous type survives. CREATE
            // puts the sort label in slot 1, which the Focus handlers later overwrite with the
            // controller's current sort name.
            switch (type)
            {
                case ButtonGuideType.CANCEL_ONLY:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
                    _buttonGuide.InitializeElement(1, false, "", "");
                    _buttonGuide.InitializeElement(2, false, "", "");
                    _buttonGuide.InitializeElement(3, false, "", "");
                    _buttonGuide.InitializeElement(4, false, "", "");
                    _buttonGuide.InitializeElement(5, false, "", "");
                    break;
                case ButtonGuideType.CANCEL_DECISION:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A);
                    _buttonGuide.InitializeElement(2, false, "", "");
                    _buttonGuide.InitializeElement(3, false, "", "");
                    _buttonGuide.InitializeElement(4, false, "", "");
                    _buttonGuide.InitializeElement(5, false, "", "");
                    break;
                case ButtonGuideType.CREATE:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.DESCRIPTION], UiUtils.IconType.TYPE_Y);
                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X);
                    _buttonGuide.InitializeElement(2, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
                    _buttonGuide.InitializeElement(3, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A);
                    _buttonGuide.InitializeElement(4, false, "", "");
                    _buttonGuide.InitializeElement(5, false, "", "");
                    break;
                // CUSTOM and UPGRADE still record the new type above but leave every slot as it
                // was.
                case ButtonGuideType.CUSTOM:
                case ButtonGuideType.UPGRADE:
                    break;
                case ButtonGuideType.NONE:
                    _buttonGuide.InitializeElement(0, false, "", "");
                    _buttonGuide.InitializeElement(1, false, "", "");
                    _buttonGuide.InitializeElement(2, false, "", "");
                    _buttonGuide.InitializeElement(3, false, "", "");
                    _buttonGuide.InitializeElement(4, false, "", "");
                    _buttonGuide.InitializeElement(5, false, "", "");
                    break;
            }

        }

        /// <summary>
        /// Uses the same text keys as the CANNON, MACHINE_GUN, SE and ENGINE entries of
        /// _menuTitleDictionary, and runs on every return to SELECT_RECIPE.
        /// </summary>
        private void SetListTitle()
        {
            _listControllerCannon.SetTitle(TextUtils.GetMessage("ui_000_00_0053"));
            _listControllerMachineGun.SetTitle(TextUtils.GetMessage("ui_000_00_0054"));
            _listControllerSe.SetTitle(TextUtils.GetMessage("ui_000_00_0055"));
            _listControllerEngine.SetTitle(TextUtils.GetMessage("ui_000_00_0045"));
        }

        /// <summary>
        /// Resetting _currentButtonGuideType to NONE first ensures the same-type check in
        /// SetButtonGuide cannot skip the CREATE guide. The cursor history pushed here is popped by
        /// the Cancel handlers before the menu hides.
        /// </summary>
        private void Init()
        {
            _currentButtonGuideType = ButtonGuideType.NONE;
            SetButtonGuide(ButtonGuideType.CREATE);

            _menuTitle.Clear();
            _menuTitle.Add(_menuTitleDictionary[MenuTitleType.TOP]);
            _menuTitle.Add(_menuTitleDictionary[MenuTitleType.CANNON]);
            // An empty third segment that the Focus handlers fill with the current sort name.
            _menuTitle.Add("");


            MenuIn();
            //カーソルを合わせる
            Singleton<MenuCursor>.Instance.MoveInto(_listControllerCannon.gameObject.GetComponent<MenuCursorTarget>());
            //カーソル移動の履歴を登録
            Singleton<MenuCursor>.Instance.MoveHistoryPush();

            ChangeStep(CustomStep.SELECT_RECIPE);
        }

        public override void MenuStart()
        {
            // Turns on automatic button sounds on the shared MenuCursor.
            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
        }

        public override void MenuEnd()
        {

        }

        protected override void OnDestroy()
        {
            // Clears the static reference when this object is destroyed, so it does not point at a
            // destroyed menu.
            if (_instance) _instance = null;
        }

        public void OnCancel_Common()
        {
            // Starts the inherited HideMenu coroutine. Every list Cancel handler pops the cursor
            // history first and then calls this.
            StartCoroutine(HideMenu());
        }

        public void OnCancel_MoveBack()
        {
            Singleton<MenuCursor>.Instance.MoveBack();
        }


        /// <summary>
        /// Runs the handler for the new step before recording it. For example, yes in the dialog
        /// leads to CREATE_ITEM and CreateItem; the result panel's callback then calls
        /// ChangeStep(SELECT_RECIPE), which rebuilds all lists.
        /// </summary>
        private void ChangeStep(CustomStep step)
        {
            switch (step)
            {
                case CustomStep.SELECT_RECIPE:
                    SelectWeapon();
                    break;
                case CustomStep.OPEN_DIALOG:
                    OpenWeaponCreateDialog();
                    break;
                case CustomStep.CREATE_ITEM:
                    CreateItem();
                    break;
                case CustomStep.RESULT:
                    break;
            }

            _customStep = step;
        }

        /// <summary>
        /// Rebuilds all four lists from the current inventory each time. Entry colours and the
        /// money plate therefore reflect gold and materials spent by the last creation.
        /// </summary>
        private void SelectWeapon()
        {
            // Drops the previous target so no stale recipe survives a return from the dialog or
            // the result.
            _targetRecipeParam = null;

            SetListTitle();

            MakeWeaponList(_listControllerCannon,_listItemCreateCannon, MmItemVehicleWeapon.VehicleWeaponType.CANNON);
            MakeWeaponList(_listControllerMachineGun, _listItemCreateMachineGun, MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN);
            MakeWeaponList(_listControllerSe, _listItemCreateSE, MmItemVehicleWeapon.VehicleWeaponType.SE);
            MakeEngineList();

            //グループの設定
            _listGroup.Initialize();
            // Registration order fixes which controller and tab object each group index refers to.
            // Open(_lastSelect) then returns the player to the tab they decided from.
            _listGroup.AddListGroup(_listControllerCannon, _tabObjectCannon);
            _listGroup.AddListGroup(_listControllerMachineGun, _tabObjectMachineGun);
            _listGroup.AddListGroup(_listControllerSe, _tabObjectSE);
            _listGroup.AddListGroup(_listControllerEngine, _tabObjectEngine);
            _listGroup.Open(_lastSelect);



            // Refreshed on every entry to SELECT_RECIPE, including the return after CreateItem.
            _moneyPlate.Initialize();
        }


        private void OpenWeaponCreateDialog()
        {
            // Re-checks the target recipe at decision time instead of relying on the list colour.
            // For example, gold 300 against a cost of 500 yields [MONEY], so the caution path
            // shows the money message.
            List<WarningType> listWarning = CheckMaterialInInventory(_targetRecipeParam);
            if (listWarning.Count == 0)
            {
                string message = GetDialogMessage();
                _commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(this.gameObject);
                // Yes routes to CREATE_ITEM and no routes back to SELECT_RECIPE.
                _commonDialogComponent.OpenYesNo("", message, DialogYesCallBack, DialogNoCallBack);
            }
            else
            {
                string message = GetDialogWarningMessage(listWarning);
                _commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(this.gameObject);
                // The caution dialog receives DialogNoCallBack only, so a blocked creation can
                // only return to recipe selection.
                _commonDialogComponent.OpenCaution("", message, DialogNoCallBack);
            }
        }

        private void DialogYesCallBack()
        {
            ChangeStep(CustomStep.CREATE_ITEM);
        }

        private void DialogNoCallBack()
        {
            // Returning to SELECT_RECIPE rebuilds every list and clears _targetRecipeParam.
            ChangeStep(CustomStep.SELECT_RECIPE);
        }



        /// <summary>
        /// Executes the recipe through WeaponRecipe.CreateExecute and casts the result to the
        /// entity type that matches _createType; the explicit cast throws InvalidCastException if
        /// another type is returned. Only weapon creations pass through CheckFlagWeapon. With
        /// _createType NONE, neither branch runs, and the result panel starts with rarity 0 and
        /// engineFlag false.
        /// </summary>
        private void CreateItem()
        {
            string id = _targetRecipeParam.WeaponId;
            bool engineFlag = false;
            int rarity = 0;

            if (_createType == CreateType.WEAPON)
            {
                engineFlag = false;
                var weaponEntity = (ItemVehicleWeaponEntity)WeaponRecipe.CreateExecute(_targetRecipeParam.RecipeId);

                _statusResultDescription.SetUpWeapon(weaponEntity);
                rarity = weaponEntity.Rarity;


                //0814 スキルフラグのチェック
                CheckFlagWeapon(weaponEntity);
            }
            else if (_createType == CreateType.ENGINE)
            {
                engineFlag = true;

                var engineEntity = (ItemVehicleEngineEntity)WeaponRecipe.CreateExecute(_targetRecipeParam.RecipeId);
                _statusResultDescription.SetUpEngine(engineEntity);
                rarity = engineEntity.Rarity;
            }

            // Posts the manufacture sound event through the Wwise sound engine on the main
            // camera's GameObject.
            AkSoundEngine.PostEvent("Play_Manufacture_VW", Singleton<CamController>.Instance.Camera.gameObject);

            int money = _targetRecipeParam.Money;

            // The anonymous delegate wraps ResultCallBack, so the result panel's callback leads
            // back to SELECT_RECIPE together with the rarity and engine flag it was given.
            _statusResultDescription.gameObject.GetComponent<WeaponResultPanel>().Initialize(delegate { ResultCallBack(); }, rarity, engineFlag);
        }

        private void ResultCallBack()
        {
            ChangeStep(CustomStep.SELECT_RECIPE);
        }


        //作成兵器のリスト作成
        private void MakeWeaponList(ListController listController, List<ListControllerParameterItemCreate> listWeaponParam,MmItemVehicleWeapon.VehicleWeaponType weaponType)
        {
            // Activates the controller's object before filling it. Clearing listWeaponParam keeps
            // repeated SelectWeapon calls from appending duplicate entries.
            listController.gameObject.SetActive(true);

            listWeaponParam.Clear();

            //製造可能なレシピリストを作る
            var listRecipe = WeaponRecipe.GetCreateableListByWeapon(false);

            // Each weapon type's call walks the whole createable recipe list and keeps only
            // recipes whose product weapon has that type. The three weapon tabs therefore share
            // one source list, filtered three ways.
            foreach (var recipeParam in listRecipe)
            {
                if(Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(recipeParam.WeaponId).Type == weaponType)
                {
                    //ベース兵器のリストは取り出さない
                    var dict = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict;
                    // Recipes whose MaterialA is itself a weapon id are skipped, so only recipes
                    // built from non-weapon materials appear. For example, a recipe whose
                    // MaterialA equals a cannon's id is dropped.
                    var materialA = recipeParam.MaterialA;
                    //素材AがベースIDの兵器と一致するか
                    if (dict.ContainsKey(materialA))
                    {
                        //素材が一致するのであれば、飛ばして次のリストを参照する
                        continue;
                    }
                    else
                    {
                        //素材が一致しないのであれば、リストに格納する
                        var name = dict[recipeParam.WeaponId].PublicName;
                        // The entry carries its recipe and CreateType.WEAPON, so the Decide
                        // handlers can copy both without a second lookup.
                        var listItemCreate = new ListControllerParameterItemCreate();
                        listItemCreate.Initialize(ListController.FactorType.NAME_ONLY, name, false, -1, -1, 0, false, false);
                        listItemCreate.recipeParam = recipeParam;
                        listItemCreate.createType = CreateType.WEAPON;

                        //素材を所持していなかったら赤色にする
                        if (CheckMaterialInInventory(recipeParam).Count > 0)
                        {
                            // Red marks recipes that CheckMaterialInInventory would currently
                            // block. Deciding one still reaches OpenWeaponCreateDialog, which
                            // shows a caution instead of the yes/no dialog.
                            listItemCreate.SetTextColor(UiUtils.ColorType.RED);
                        }

                        //ソート変数用
                        int attack, defence, capacityOrRange, weight, shootRange;
                        // SetSortValue fills five slots in the order of the VALUE_A to VALUE_E
                        // sort types registered below for the same weapon type. Weight is
                        // multiplied by 100 and truncated to int, so 1.234 becomes 123; range is
                        // truncated, so 12.9 becomes 12.
                        var param = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(recipeParam.WeaponId);
                        listItemCreate.SetSortText(param.SortName, "", "", "", "");
                        switch (param.Type)
                        {
                            case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                                attack = param.Attack;
                                defence = param.Defence;
                                capacityOrRange = UiUtils.GetSortParamMagazine(param);
                                weight = (int)(param.Weight * 100);
                                shootRange = (int)param.RangeDistance;
                                listItemCreate.SetSortValue(attack, defence, capacityOrRange, weight, shootRange);
                                break;
                            // Machine guns have no magazine value. Weight, range and accuracy move
                            // into the third, fourth and fifth slots, matching the WEIGHT, RANGE
                            // and ACCURACY sort types registered for this type.
                            case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                                attack = param.Attack;
                                defence = param.Defence;
                                weight = (int)(param.Weight * 100);
                                shootRange = (int)param.RangeDistance;
                                int accuracy = param.Accuracy;
                                listItemCreate.SetSortValue(attack, defence, weight, shootRange, accuracy);
                                break;
                            case MmItemVehicleWeapon.VehicleWeaponType.SE:
                                attack = param.Attack;
                                defence = param.Defence;
                                capacityOrRange = UiUtils.GetSortParamMagazine(param);
                                weight = (int)(param.Weight * 100);
                                shootRange = (int)param.RangeDistance;
                                listItemCreate.SetSortValue(attack, defence, capacityOrRange, weight, shootRange);
                                break;
                        }

                        listWeaponParam.Add(listItemCreate);

                    }



                }
                else
                {
                    continue;
                }
            }

            //ゼロで表示がバグるから、ダミーを作って封をしよう
            if (listWeaponParam.Count == 0)
            {
                // The placeholder shows the weapon-empty message, is sealed, and keeps a null
                // recipeParam. The Decide handler returns early on it, the Focus handler hides
                // both panels, and OpenMaterialMenu ignores it.
                var name = TextUtils.GetMessage(_createMessageDictionary[MessageType.WEAPON_EMPTY]);
                var parameter = new ListControllerParameterItemCreate();
                parameter.Initialize(ListController.FactorType.NAME_ONLY, name, false, -1, -1, 0, false, false);
                parameter.SetSeal(true);
                listWeaponParam.Add(parameter);
            }

            // Copies the entry references into a list of the base type that the controller takes.
            // The entries themselves are shared with listWeaponParam.
            var listBase = new List<ListControllerParameterBase>();
            listBase.AddRange(listWeaponParam);
            listController.SetMode(ListController.Mode.MAIN_MENU, false);

            //特定のソートタイプの追加
            if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.CANNON)
            {
                // Each rebuild clears and re-registers the sort types. The labels for VALUE_A to
                // VALUE_E name the five values set above: attack, defense, magazine, weight and
                // range for cannons.
                listController.ClearSortType();
                listController.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
                listController.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
                // Every list, weapon or engine, gets OpenMaterialMenu as its fourth callback, so
                // the material popup is reachable from any tab.
                listController.Initialize(listBase, 0, 8, DecideCannon, CancelCannon, FocusCannon, OpenMaterialMenu);
            }
            else if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN)
            {
                // For machine guns, VALUE_C to VALUE_E are weight, range and accuracy, matching
                // the slot order used in SetSortValue.
                listController.ClearSortType();
                listController.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
                listController.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
                listController.Initialize(listBase, 0, 8, DecideMachineGun, CancelMachineGun, FocusMachineGun, OpenMaterialMenu);
            }
            else if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.SE)
            {
                // SE lists use the same five sort values as cannons, including magazine.
                listController.ClearSortType();
                listController.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
                listController.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
                listController.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
                listController.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
                listController.Initialize(listBase, 0, 8, DecideSE, CancelSE, FocusSE, OpenMaterialMenu);

            }

            // LeftList and RightList are attached to every list, so the tab group can be stepped
            // from whichever list has focus.
            listController.SetExtensionCallBack(LeftList, RightList);

            listController.SetActive(true);
        }

        /// <summary>
        /// 大砲のリストを決定したとき
        /// </summary>
        /// <param name="id"></param>
        private void DecideCannon(int id)
        {
            // A null recipeParam marks the sealed placeholder, so deciding it does nothing.
            // Otherwise the tab index, recipe and type are stored before OPEN_DIALOG, and
            // SelectWeapon can reopen this tab afterwards.
            if (_listItemCreateCannon[id].recipeParam == null)
            {
                return;
            }
            _lastSelect = _listGroup.GetCurrentIndex();
            _targetRecipeParam = _listItemCreateCannon[id].recipeParam;
            _createType = _listItemCreateCannon[id].createType;
            ChangeStep(CustomStep.OPEN_DIALOG);
        }

        private void CancelCannon(int id)
        {
            // Pops the cursor history pushed in Init before hiding. The other three list Cancel
            // handlers follow the same order.
            Singleton<MenuCursor>.Instance.MoveHistoryPop();
            OnCancel_Common();
        }

        private void FocusCannon(int id)
        {
            // Both panels and _materialRecipeParam follow the focused entry. The controller's
            // current sort names then go into title segment 2 and guide slot 1, the SORT slot of
            // the CREATE guide. A placeholder passes null and hides both panels.
            UpdateDetailPanel(_listItemCreateCannon[id].recipeParam);
            UpdateMaterialsPanel(_listItemCreateCannon[id].recipeParam);
            _materialRecipeParam = _listItemCreateCannon[id].recipeParam;
            _menuTitle.Change(_listControllerCannon.GetNowSortName(0), 2);
            _buttonGuide.SetTextGuide(1, _listControllerCannon.GetNowSortName(1));
        }


        private void DecideMachineGun(int id)
        {
            // The same sequence as DecideCannon, applied to the machine-gun list.
            if (_listItemCreateMachineGun[id].recipeParam == null)
            {
                return;
            }
            _lastSelect = _listGroup.GetCurrentIndex();
            _targetRecipeParam = _listItemCreateMachineGun[id].recipeParam;
            _createType = _listItemCreateMachineGun[id].createType;
            ChangeStep(CustomStep.OPEN_DIALOG);
        }

        private void CancelMachineGun(int id)
        {
            Singleton<MenuCursor>.Instance.MoveHistoryPop();
            OnCancel_Common();
        }

        private void FocusMachineGun(int id)
        {
            UpdateDetailPanel(_listItemCreateMachineGun[id].recipeParam);
            UpdateMaterialsPanel(_listItemCreateMachineGun[id].recipeParam);
            _materialRecipeParam = _listItemCreateMachineGun[id].recipeParam;
            _menuTitle.Change(_listControllerMachineGun.GetNowSortName(0), 2);
            _buttonGuide.SetTextGuide(1, _listControllerMachineGun.GetNowSortName(1));
        }


        private void DecideSE(int id)
        {
            // The same sequence as DecideCannon, applied to the SE list.
            if (_listItemCreateSE[id].recipeParam == null)
            {
                return;
            }
            _lastSelect = _listGroup.GetCurrentIndex();
            _targetRecipeParam = _listItemCreateSE[id].recipeParam;
            _createType = _listItemCreateSE[id].createType;
            ChangeStep(CustomStep.OPEN_DIALOG);
        }

        private void CancelSE(int id)
        {
            Singleton<MenuCursor>.Instance.MoveHistoryPop();
            OnCancel_Common();
        }


        private void FocusSE(int id)
        {
            UpdateDetailPanel(_listItemCreateSE[id].recipeParam);
            UpdateMaterialsPanel(_listItemCreateSE[id].recipeParam);
            _materialRecipeParam = _listItemCreateSE[id].recipeParam;
            _menuTitle.Change(_listControllerSe.GetNowSortName(0), 2);
            _buttonGuide.SetTextGuide(1, _listControllerSe.GetNowSortName(1));
        }

        //エンジン
        private void MakeEngineList()
        {
            // Mirrors MakeWeaponList for engines, but uses the engine recipe list and its own
            // filter.
            _listControllerEngine.gameObject.SetActive(true);

            _listItemCreateEngine.Clear();

            var listRecipe = WeaponRecipe.GetCreateableListByEngine(false);
            // A recipe is kept only when its product id is an engine and its MaterialA is found in
            // ItemHumanOthers; every other recipe is skipped.
            foreach (var recipeParam in listRecipe)
            {
                //エンジンか
                if (Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(recipeParam.WeaponId) && Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.ContainsKey(recipeParam.MaterialA))
                {
                    var name = Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(recipeParam.WeaponId).PublicName;
                    var listItemCreate = new ListControllerParameterItemCreate();
                    listItemCreate.Initialize(ListController.FactorType.NAME_ONLY, name, false, -1, -1, 0, false, false);
                    listItemCreate.recipeParam = recipeParam;
                    listItemCreate.createType = CreateType.ENGINE;

                    //素材を所持していなかったら赤色にする
                    if (CheckMaterialInInventory(recipeParam).Count > 0)
                    {
                        listItemCreate.SetTextColor(UiUtils.ColorType.RED);
                    }

                    var param = Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(recipeParam.WeaponId);

                    int capacity, defence, weight;
                    // Capacity and weight are multiplied by 100 and truncated, so LoadCapability
                    // 2.5 gives 250. The last two slots are -1 because only three engine sort
                    // values are registered below.
                    capacity = (int)(param.LoadCapability * 100);
                    defence = param.Defence;
                    weight = (int)(param.Weight * 100);
                    listItemCreate.SetSortValue(capacity, defence, weight, -1, -1);
                    listItemCreate.SetSortText(param.SortName, "", "", "", "");


                    _listItemCreateEngine.Add(listItemCreate);
                }
            }

            //ゼロで表示がバグるから、ダミーを作って封をしよう
            if (_listItemCreateEngine.Count == 0)
            {
                // The same sealed, recipe-less placeholder as the weapon lists, shown with the
                // engine-empty message.
                var name = TextUtils.GetMessage(_createMessageDictionary[MessageType.ENGINE_EMPTY]);
                var parameter = new ListControllerParameterItemCreate();
                parameter.Initialize(ListController.FactorType.NAME_ONLY, name, false, -1, -1, 0, false, false);
                parameter.SetSeal(true);
                _listItemCreateEngine.Add(parameter);
            }

            var listBase = new List<ListControllerParameterBase>();
            listBase.AddRange(_listItemCreateEngine);

            //特定のソートタイプの追加
            _listControllerEngine.ClearSortType();
            // Registers the engine sort types. VALUE_A to VALUE_C are capacity, defense and
            // weight, in the order SetSortValue used above.
            _listControllerEngine.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
            _listControllerEngine.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.ASCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));

            _listControllerEngine.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerEngine.Initialize(listBase, 0, 8, DecideEngine, CancelEngine, FocusEngine, OpenMaterialMenu);

            _listControllerEngine.SetExtensionCallBack(LeftList, RightList);

            _listControllerEngine.SetActive(true);
        }

        /// <summary>
        /// The same sequence as DecideCannon over the engine list. Real entries carry ENGINE as
        /// their createType.
        /// </summary>
        private void DecideEngine(int id)
        {
            if (_listItemCreateEngine[id].recipeParam == null)
            {
                return;
            }
            _lastSelect = _listGroup.GetCurrentIndex();
            _targetRecipeParam = _listItemCreateEngine[id].recipeParam;
            _createType = _listItemCreateEngine[id].createType;
            ChangeStep(CustomStep.OPEN_DIALOG);
        }

        private void CancelEngine(int id)
        {
           Singleton<MenuCursor>.Instance.MoveHistoryPop();
            OnCancel_Common();
        }

        /// <summary>
        /// Passes engineFlag true, so both panels build engine entities from the recipe's WeaponId
        /// instead of weapon entities.
        /// </summary>
        private void FocusEngine(int id)
        {

            UpdateDetailPanel(_listItemCreateEngine[id].recipeParam, true);
            UpdateMaterialsPanel(_listItemCreateEngine[id].recipeParam, true);
            _materialRecipeParam = _listItemCreateEngine[id].recipeParam;
            _menuTitle.Change(_listControllerEngine.GetNowSortName(0), 2);
            _buttonGuide.SetTextGuide(1, _listControllerEngine.GetNowSortName(1));
        }

        /// <summary>
        /// リストグループを戻す
        /// </summary>
        private void LeftList()
        {
            // Title segment 1 follows the group that is now open.
            _listGroup.Back();
            AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
            _menuTitle.Change(_listGroup.GetCurrentListTitle(), 1);
        }

        /// <summary>
        /// リストグループを進める
        /// </summary>
        private void RightList()
        {
            // The forward counterpart of LeftList, with the same cursor sound and the same title
            // update.
            _listGroup.Next();
            AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
            _menuTitle.Change(_listGroup.GetCurrentListTitle(), 1);
        }

        /// <summary>
        /// Ignores the id and uses _materialRecipeParam, the recipe last focused in any list. Both
        /// of its material ids go to the popup, and choosing up or down opens the monster list for
        /// the chosen item id.
        /// </summary>
        private void OpenMaterialMenu(int id)
        {
            if(_materialRecipeParam == null)
            {
                return;
            }

            _popUpSelectMaterial.GetComponent<PopUpMaterials>().Open(_materialRecipeParam.MaterialA, _materialRecipeParam.MaterialB, MaterialMenuCallBackUp, MaterialMenuCallBackDown, MaterialMenuCallBackCancel);
        }

        private void MaterialMenuCallBackUp(string itemID)
        {
            OpenMonsterList(itemID);
        }

        private void MaterialMenuCallBackDown(string itemID)
        {
            OpenMonsterList(itemID);
        }

        private void MaterialMenuCallBackCancel(string itemID)
        {
            // Cancelling the popup reopens the current group so the list regains focus.
            _listGroup.Open(_listGroup.GetCurrentIndex());
        }


        //素材を持っているモンスターリストを開く
        private void OpenMonsterList(string itemID)
        {
            // Hides this whole menu and instantiates the monster list under the same parent, reset
            // to local position zero. The LibraryMonster component is taken from the child path
            // LeftPanel/Library_Monster, and Transform.Find returns null when that path is absent.
            base.gameObject.SetActive(false);
            _monsterSelect = Instantiate(_materialEnemyListObject, base.gameObject.transform.parent);

            // モンスターリストを開く
            var _libraryMonster = _monsterSelect.transform.Find("LeftPanel/Library_Monster").gameObject.GetComponent<LibraryMonster>();
            var listTransform = _monsterSelect.GetComponent<RectTransform>();
            //調整
            listTransform.localPosition = new Vector3(0, 0, 0);

            // The drop-item target is set before Initialize. The list also receives the cursor's
            // current target along with its decide and cancel callbacks.
            _libraryMonster.SetDropItemTarget(itemID);

            _libraryMonster.Initialize(null, Singleton<MenuCursor>.Instance.Current, DecideMonsterList, CancelMonsterList);

        }


        //モンスターを決定したとき
        private void DecideMonsterList(string id)
        {

        }
        //素材の表示を抜ける
        private void CancelMonsterList(string id)
        {
            // Reverses OpenMonsterList: it destroys the instance if one exists, shows this menu
            // again and reopens the current group.
            if (_monsterSelect != null)
            {
                Destroy(_monsterSelect);
            }
            base.gameObject.SetActive(true);
            _listGroup.Open(_listGroup.GetCurrentIndex());
        }



        /// <summary>
        /// Builds a fresh entity from the recipe's WeaponId for preview only; it is not stored. A
        /// null recipe, which comes from a sealed placeholder, hides every description.
        /// </summary>
        private void UpdateDetailPanel(MmWeaponRecipe.Param recipe, bool engineFlag = false)
        {
            if(recipe == null)
            {
                _statusVehicleDescription.HideAll();
                return;
            }

            var weaponId = recipe.WeaponId;
            if (engineFlag == false)
            {
                ItemVehicleWeaponEntity entity = ItemVehicleWeaponEntity.Create(weaponId);
                //詳細を隠す
                _statusVehicleDescription.SetUpWeapon(entity, true);
            }
            else
            {
                var entity = ItemVehicleEngineEntity.Create(weaponId);
                _statusVehicleDescription.SetUpEngine(entity, true);
            }
        }

        /// <summary>
        /// Shows the materials panel with an entity built from the recipe's product and the recipe
        /// itself. A null recipe hides the panel.
        /// </summary>
        private void UpdateMaterialsPanel(MmWeaponRecipe.Param recipe, bool engineFlag = false)
        {
            if (recipe == null)
            {
                _materialsPanel.SetVisible(false);
                return;
            }

            var weaponId = recipe.WeaponId;

            _materialsPanel.SetVisible(true);


            if (engineFlag == false)
            {
                ItemVehicleWeaponEntity entity = ItemVehicleWeaponEntity.Create(weaponId);
                _materialsPanel.Initialize(entity, recipe, -1);
            }
            else
            {
                ItemVehicleEngineEntity entity = ItemVehicleEngineEntity.Create(weaponId);
                _materialsPanel.Initialize(entity, recipe, -1);
            }
        }

        /// <summary>
        /// Counts inventory entries that can serve as materials: a weapon or engine counts only
        /// when GetOwner() returns null, and any other entity always counts. For example, an owned
        /// weapon, an unowned weapon and one other item give 2. The item id of each counted weapon
        /// or engine is logged as a warning.
        /// </summary>
        private int GetNoneOwnerMaterialCount(IReadOnlyList<ItemEntityBase> listMaterialEntity)
        {
            int count = 0;
            foreach (var element in listMaterialEntity)
            {
                // The as operator yields null on a type mismatch, so exactly one branch runs for
                // each element.
                var weapon = element as ItemVehicleWeaponEntity;
                var engine = element as ItemVehicleEngineEntity;

                if (weapon != null)
                {
                    if (weapon.GetOwner() == null)
                    {
                        Debug.LogWarning(" >>" + weapon.MasterData.ItemId);
                        count++;
                    }
                }
                else if (engine != null)
                {
                    if (engine.GetOwner() == null)
                    {
                        Debug.LogWarning(" >>" + engine.MasterData.ItemId);
                        count++;
                    }
                }
                else
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Collects one warning per shortfall. Comparisons are strict, so holding exactly the
        /// required amount passes; for example, gold 500 against Money 500 adds nothing. MATERIAL
        /// is added separately for A and B, so it can appear twice, while callers only test Count
        /// and Contains.
        /// </summary>
        private List<WarningType> CheckMaterialInInventory(MmWeaponRecipe.Param recipeParam)
        {
            List<WarningType> listWarning = new List<WarningType>();

            //お金足りてるか?
            if (Singleton<GameManager>.Instance.Gold < recipeParam.Money)
            {
                listWarning.Add(WarningType.MONEY);
            }

            //素材AもBも足りていればいい


            var inventoryItemA = Singleton<GameManager>.Instance.GetInventoryItems(recipeParam.MaterialA);
            // Materials A and B are counted through GetNoneOwnerMaterialCount, so weapons or
            // engines that have an owner don't satisfy the recipe.
            int numA = GetNoneOwnerMaterialCount(inventoryItemA);

            var inventoryItemB = Singleton<GameManager>.Instance.GetInventoryItems(recipeParam.MaterialB);
            int numB = GetNoneOwnerMaterialCount(inventoryItemB);

            if (numA < recipeParam.NumA)
            {
                listWarning.Add(WarningType.MATERIAL);
            }

            if (numB < recipeParam.NumB)
            {
                listWarning.Add(WarningType.MATERIAL);
            }

            //金属くず足りてるか?
            if (Singleton<GameManager>.Instance.GetAllIronScrapWeight() < recipeParam.IronScrap)
            {
                listWarning.Add(WarningType.IRON_SCRAP);
            }

            //ハイテクくず足りてるか?
            if (Singleton<GameManager>.Instance.GetAllHighTechScrapWeight() < recipeParam.HighTechScrap)
            {
                listWarning.Add(WarningType.HIGHTECH_SCRAP);
            }

            return listWarning;
        }

        /// <summary>
        /// Prefixes the product's public name, looked up in the weapon or engine master according
        /// to _createType, to the confirmation text. With NONE, the name stays empty.
        /// </summary>
        private string GetDialogMessage()
        {
            string weaponName = "";
            string createMessage = "";
            if (_createType == CreateType.WEAPON)
            {
                weaponName = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(_targetRecipeParam.WeaponId).PublicName;
            }
            else if (_createType == CreateType.ENGINE)
            {
                weaponName = Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(_targetRecipeParam.WeaponId).PublicName;
            }
            createMessage = TextUtils.GetMessage(_createMessageDictionary[MessageType.WEAPON_CREATE]);
            return weaponName + createMessage;
        }

        /// <summary>
        /// Shows only one warning, chosen by a fixed priority of MATERIAL, HIGHTECH_SCRAP,
        /// IRON_SCRAP, MONEY, whatever the list order. For example, [MONEY, IRON_SCRAP] gives the
        /// iron-scrap message. An empty list returns an empty string, but OpenWeaponCreateDialog
        /// only calls this when warnings exist.
        /// </summary>
        private string GetDialogWarningMessage(List<WarningType> listWarning)
        {
            string warningMessage = "";

            if (listWarning.Contains(WarningType.MATERIAL))
            {
                warningMessage = TextUtils.GetMessage(_createMessageDictionary[MessageType.MATERIAL_EMPTY]);
            }
            else if (listWarning.Contains(WarningType.HIGHTECH_SCRAP))
            {
                warningMessage = TextUtils.GetMessage(_createMessageDictionary[MessageType.HIGHTECH_SCRAP_EMPTY]);
            }
            else if (listWarning.Contains(WarningType.IRON_SCRAP))
            {
                warningMessage = TextUtils.GetMessage(_createMessageDictionary[MessageType.IRON_SCRAP_EMPTY]);
            }
            else if (listWarning.Contains(WarningType.MONEY))
            {
                warningMessage = TextUtils.GetMessage(_createMessageDictionary[MessageType.MONEY_EMPTY]);
            }

            return warningMessage;
        }

        /// <summary>
        /// Fills a controller with eight placeholder entries labelled with their index 0 to 7,
        /// wired to DecideList, CancelList and FocusList instead of the recipe handlers.
        /// </summary>
        private void MakeDummyList(ListController listController)
        {
            listController.gameObject.SetActive(true);

            List<ListControllerParameterBase> listDatas = new List<ListControllerParameterBase>();
            for (int i = 0; i < 8; i++)
            {
                ListControllerParameterItem listItemSample = new ListControllerParameterItem();
                listItemSample.Initialize(ListController.FactorType.NAME_ONLY, "リスト要素:" + i, false, -1, -1);
                listDatas.Add(listItemSample);
            }

            listController.SetMode(ListController.Mode.MAIN_MENU, false);
            listController.Initialize(listDatas, 0, 8, DecideList, CancelList, FocusList);

            listController.SetActive(true);

        }




        private void DecideList(int id)
        {
            OpenWeaponCreateDialog();
        }

        private void CancelList(int id)
        {
            Singleton<MenuCursor>.Instance.MoveHistoryPop();
            OnCancel_Common();
        }

        private void FocusList(int id)
        {

        }

        /// <summary>
        /// 0814 スキルフラグのチェック
        /// </summary>
        /// <param name="entity"></param>
        private void CheckFlagWeapon(ItemVehicleWeaponEntity entity)
        {
            //アタックアトリビュート
            AttackAttribute type = entity.MasterData.AttackAttribute;
            //　兵器タイプ
            MmItemVehicleWeapon.VehicleWeaponType weaponType = entity.MasterData.Type;
            //　カスタムタイプ
            MmItemVehicleWeapon.VehicleWeaponCustomType customType = entity.MasterData.CustomType;

            //物理
            if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.CANNON
                        && customType == MmItemVehicleWeapon.VehicleWeaponCustomType.NORMAL_CANNON)
            {
                // Each check pairs one weapon type with one custom type or attack attribute, so at
                // most one flag is set per created weapon. The matching flag is set on every such
                // creation.
                Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_CREATE_NORMAL_CANNON_FIRST_TIME");
            }
            if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.CANNON
                        && customType == MmItemVehicleWeapon.VehicleWeaponCustomType.LONG_CANNON)
            {
                Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_CREATE_LONG_CANNON_FIRST_TIME");
            }
            if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.CANNON
                        && customType == MmItemVehicleWeapon.VehicleWeaponCustomType.SPARK_CANNON)
            {
                Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_CREATE_SPARK_CANNON_FIRST_TIME");
            }
            if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN
                        && customType == MmItemVehicleWeapon.VehicleWeaponCustomType.RAPID_FIRE_MACHINE_GUN)
            {
                Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_CREATE_RAPID_FIRE_MACHINE_GUN_FIRST_TIME");
            }
            if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN
                        && customType == MmItemVehicleWeapon.VehicleWeaponCustomType.ALL_ATTACK_MACHINE_GUN)
            {
                Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_CREATE_ALL_ATTACK_MACHINE_GUN_FIRST_TIME");
            }
            
            //属性
            if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.SE
                        && type == AttackAttribute.FIRE)
            {
                // SE weapons are keyed by AttackAttribute instead of custom type, and only FIRE,
                // COLD, BEAM and SONIC set a flag.
                Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_CREATE_FIRE_SE_FIRST_TIME");
            }
            if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.SE
                        && type == AttackAttribute.COLD)
            {
                Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_CREATE_COLD_SE_FIRST_TIME");
            }
            if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.SE
                        && type == AttackAttribute.BEAM)
            {
                Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_CREATE_BEAM_SE_FIRST_TIME");
            }
            if (weaponType == MmItemVehicleWeapon.VehicleWeaponType.SE
                        && type == AttackAttribute.SONIC)
            {
                Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_CREATE_SONIC_SE_FIRST_TIME");
            }
        }



        /// <summary>
        /// リストの要素として扱うクラス
        /// </summary>
        class ListControllerParameterItemCreate : ListControllerParameterBase
        {
            /// <summary>
            /// Sealed placeholders leave recipeParam null, which the Decide, Focus and material
            /// handlers treat as nothing to act on. createType is copied into _createType when a
            /// recipe is decided.
            /// </summary>
            public MmWeaponRecipe.Param recipeParam;
            public CreateType createType;

        }
    }
}
