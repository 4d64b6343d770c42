/*
 * Builds a main-menu library screen that lists human gear from master data in four tabbed lists:
 * weapons, protectors other than accessories, accessories, and dog-only weapons and protectors.
 * Each row carries an open flag and its master record. Initialize must run first. It stores the
 * menu, title and button guide it is given, loads the human model into the 3D render, builds all
 * four lists, registers them with the list group and opens tab 0. After that the list controllers
 * drive the screen through callbacks: focus fills the description panel, swaps or hides the model
 * and refreshes the guide and sort name, deciding a weapon attaches it to the model and plays its
 * motion, Left and Right switch tabs, and cancel tears the screen down. Items the game manager
 * does not report as known appear as "？？？" with openFlag false.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Unity component for the library's human-equipment page; all of its state is set up by
    /// Initialize rather than by Unity lifecycle methods.
    /// </summary>
    public class LibraryHumanWeapon : MonoBehaviour
    {
        /// <summary>
        /// Holds the four list controllers with their tab objects in registration order; Left,
        /// Right and UpdateSortName read the current controller from it.
        /// </summary>
        [SerializeField]
        [Header("リストコントローラグループ")]
        ListControllerGroup _listGroup;

        [SerializeField]
        [Header("リストコントローラ")]
        ListController _listController = null;
        [SerializeField]
        [Header("リストコントローラ-武器")]
        ListController _listControllerWeapon = null;
        [SerializeField]
        [Header("リストコントローラ-防具")]
        ListController _listControllerProtector = null;
        [SerializeField]
        [Header("リストコントローラ-アクセサリ")]
        ListController _listControllerAccessory = null;
        [SerializeField]
        [Header("リストコントローラ-犬")]
        ListController _listControllerDog = null;
        [SerializeField]
        [Header("タブ-武器")]
        GameObject _tabObjectWeapon = null;
        [SerializeField]
        [Header("タブ-防具")]
        GameObject _tabObjectProtector = null;
        [SerializeField]
        [Header("タブ-アクセサリ")]
        GameObject _tabObjectAccessory = null;
        [SerializeField]
        [Header("タブ-犬")]
        GameObject _tabObjectDog = null;
        /// <summary>
        /// Detail panel that every focus callback refills through SetUpWeapon or SetUpProtector;
        /// CancelMonster hides it with HideAll.
        /// </summary>
        [SerializeField]
        [Header("人間武器詳細")]
        StatusHumanDescription _statusHumanDescription = null;
        /// <summary>
        /// 3D render of the human or dog model; every callback here checks GetModel for null before
        /// touching the model, since the load completes through a callback.
        /// </summary>
        [SerializeField]
        [Header("人間モデル表示")]
        MenuRenderHuman _menuRendeHuman = null;

        /// <summary>
        /// Rows backing each controller. The callbacks index these lists with the id they receive,
        /// so each list must keep the same order as the list handed to its controller's Initialize.
        /// </summary>
        private List<ListControllerParameterWeapon> _listWeapon = new List<ListControllerParameterWeapon>();
        private List<ListControllerParameterProtector> _listProtector = new List<ListControllerParameterProtector>();
        private List<ListControllerParameterProtector> _listAccessory = new List<ListControllerParameterProtector>();
        private List<ListControllerParameterDog> _listDog = new List<ListControllerParameterDog>();

        private MenuCursorTarget _previousCursorTarget = null;
        /// <summary>
        /// Owning menu, told through OnCancelListItem_LibrarySubTab when the player backs out of
        /// this page.
        /// </summary>
        private DataMenu _dataMenu = null;

        /// <summary>
        /// Button-guide captions looked up once through TextUtils when the component instance is
        /// constructed, since this is a field initializer; SetButtonGuide reads them by key.
        /// </summary>
        private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
        {
            { ButtonGuideMessage.DECISION, TextUtils.GetMessage("ui_000_00_0086") },
            { ButtonGuideMessage.RETURN, TextUtils.GetMessage("ui_000_00_0087") },
            { ButtonGuideMessage.SORT, TextUtils.GetMessage("ui_000_00_0085") },
            { ButtonGuideMessage.ACTION, TextUtils.GetMessage("ui_140_30_0030") },
        };

        [SerializeField]
        private ButtonGuide _buttonGuide = null;

        private enum ButtonGuideMessage
        {
            DECISION,
            RETURN,
            SORT,
            ACTION,
        }

        /// <summary>
        /// Last layout applied to the button guide, so SetButtonGuide rewrites the six slots only
        /// when the layout actually changes. Initialize resets it to NONE so the first focus always
        /// rewrites the guide.
        /// </summary>
        private ButtonGuideType _currentButtonGuideType;
        private enum ButtonGuideType
        {
            ACTION,
            NOT_ACTION,
            NONE
        }

        /// <summary>
        /// Writes slots 0 to 5 of the shared button guide. ACTION shows sort (X), return (B) and
        /// action (A) in slots 0 to 2. NOT_ACTION shows only sort and return. NONE disables all six
        /// slots. For example, moving focus from a weapon to a protector switches ACTION to
        /// NOT_ACTION and clears slot 2, while moving between two weapons leaves the guide
        /// untouched.
        /// </summary>
        private void SetButtonGuide(ButtonGuideType type)
        {
            if (_currentButtonGuideType != type)
            {
                _currentButtonGuideType = type;

                switch (type)
                {
                    case ButtonGuideType.ACTION:
                        _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X, false, false);
                        _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(2, true, _buttonGuideDictionary[ButtonGuideMessage.ACTION], UiUtils.IconType.TYPE_A, false, false);
                        // Unused slots are disabled with empty text, so captions left over from a
                        // previous layout do not stay visible.
                        _buttonGuide.InitializeElement(3, false, "", "", false);
                        _buttonGuide.InitializeElement(4, false, "", "", false);
                        _buttonGuide.InitializeElement(5, false, "", "", false);
                        break;

                    case ButtonGuideType.NOT_ACTION:
                        _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X, false, false);
                        _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(2, false, "", "", false);
                        _buttonGuide.InitializeElement(3, false, "", "", false);
                        _buttonGuide.InitializeElement(4, false, "", "", false);
                        _buttonGuide.InitializeElement(5, false, "", "", false);
                        break;

                    case ButtonGuideType.NONE:
                        _buttonGuide.InitializeElement(0, false, "", "", false);
                        _buttonGuide.InitializeElement(1, false, "", "", false);
                        _buttonGuide.InitializeElement(2, false, "", "", false);
                        _buttonGuide.InitializeElement(3, false, "", "", false);
                        _buttonGuide.InitializeElement(4, false, "", "", false);
                        _buttonGuide.InitializeElement(5, false, "", "", false);
                        break;
                }
            }
        }

        private enum TabType
        {
            BIO,
            MACHINE,
            CYBER,
            SONS,
            WANTED
        }

        [SerializeField]
        private MenuTitle _menuTitle = null;

        /// <summary>
        /// Tab titles per list, applied to the controllers by SetListTitle before Initialize reads
        /// the weapon title back.
        /// </summary>
        private Dictionary<MessageType, string> _createMessageDictionary = new Dictionary<MessageType, string>()
        {
            { MessageType.WEAPON, TextUtils.GetMessage("ui_000_00_0202") },
            { MessageType.PROTECTOR, TextUtils.GetMessage("ui_000_00_0203") },
            { MessageType.ACCESSORY, TextUtils.GetMessage("ui_000_00_0206") },
            { MessageType.DOG, TextUtils.GetMessage("ui_000_00_0207") },
        };
        private enum MessageType
        {
            WEAPON,
            PROTECTOR,
            ACCESSORY,
            DOG
        }

        /// <summary>
        /// Weapon prefab instance currently attached to the model by DecideWeapon; destroyed at the
        /// start of the next DecideWeapon call.
        /// </summary>
        private GameObject _waponObject;

        /// <summary>
        /// Fx listener component added to the model's animator object by DecideWeapon; destroyed
        /// before a new one is added so listeners do not pile up.
        /// </summary>
        private HumanFxController _fxListener;

        /// <summary>
        /// Name of the model last requested from the render. FocusWeapon and FocusDog compare
        /// against it so a model is reloaded only on a switch. For example, focusing a known dog
        /// item after a weapon loads "DC000_00" once, and focusing further dog items does not
        /// reload it.
        /// </summary>
        private string _loadModelName = "";

        /// <summary>
        /// Weapon row: openFlag is true when the game manager knows the item. masterData stays null
        /// on the placeholder row added to an empty list.
        /// </summary>
        private class ListControllerParameterWeapon : ListControllerParameterBase
        {
            public bool openFlag;
            public MmItemHumanWeapon.Param masterData;
        }

        private class ListControllerParameterProtector : ListControllerParameterBase
        {
            public bool openFlag;
            public MmItemHumanProtector.Param masterData;
        }

        /// <summary>
        /// Dog row holding either a weapon or a protector master record, never both. FocusDog
        /// branches on which one is set, and the placeholder row has neither.
        /// </summary>
        private class ListControllerParameterDog : ListControllerParameterBase
        {
            public bool openFlag;
            public MmItemHumanWeapon.Param masterDataWeapon;
            public MmItemHumanProtector.Param masterDataProtector;
        }
        /// <summary>
        /// Entry point for the page; every callback below depends on the references stored here.
        /// The light ShowRequest and cursor history push are undone by HideRequest and
        /// MoveHistoryPop in CancelMonster.
        /// </summary>
        public void Initialize(DataMenu dataMenu, MenuCursorTarget currentCursor, MenuTitle menuTitle, ButtonGuide buttonGuide)
        {
            Singleton<LightControllerForUI3DModels>.Instance.ShowRequest();

            _previousCursorTarget = currentCursor;
            _dataMenu = dataMenu;
            _menuTitle = menuTitle;
            _buttonGuide = buttonGuide;
            _currentButtonGuideType = ButtonGuideType.NONE;

            // Moves the cursor onto this object's own MenuCursorTarget, then records history so
            // CancelMonster can pop back to where the cursor was.
            Singleton<MenuCursor>.Instance.MoveInto(gameObject.GetComponent<MenuCursorTarget>());
            Singleton<MenuCursor>.Instance.MoveHistoryPush();

            _statusHumanDescription.gameObject.SetActive(true);
            _menuRendeHuman.gameObject.SetActive(true);

            _loadModelName = "PC000_00";
            // Loading runs through a callback; ModelLoadCallBack applies the display scale once
            // the model exists.
            _menuRendeHuman.LoadModel(_loadModelName, Const.UI_RENDER3D_POS_STATUS_VEHICLE, ModelLoadCallBack);


            SetListTitle();
            MakeWeaponList();
            MakeProtectorList();
            MakeAccessoryList();
            MakeDogList();

            // Pushes two title entries: the weapon list title, then its sort name. UpdateSortName
            // later rewrites the last entry. Left and Right rewrite index 2, which lines up with
            // the list title only when the title held two entries before this call.
            _menuTitle.Add(_listControllerWeapon.GetTitle());
            _menuTitle.Add(_listControllerWeapon.GetNowSortName());
            // The order of AddListGroup calls fixes tab order for Back and Next: weapon,
            // protector, accessory, dog. Open(0) starts on weapons.
            _listGroup.Initialize(null);
            _listGroup.AddListGroup(_listControllerWeapon, _tabObjectWeapon);
            _listGroup.AddListGroup(_listControllerProtector, _tabObjectProtector);
            _listGroup.AddListGroup(_listControllerAccessory, _tabObjectAccessory);
            _listGroup.AddListGroup(_listControllerDog, _tabObjectDog);
            _listGroup.Open(0);
        }

        /// <summary>
        /// Shared by the human and dog loads, so either model is shown at a uniform scale of 3.2.
        /// </summary>
        private void ModelLoadCallBack()
        {
            _menuRendeHuman.GetModel().transform.localScale = new Vector3(3.2f, 3.2f, 3.2f);
        }

        /// <summary>
        /// True when the id is one of the listed ids or contains "_DEBUG" anywhere. For example,
        /// "SWORD_DEBUG_A" is rejected by the substring test even though it is not in the list. It
        /// is applied to the weapon list and to both loops of the dog list. The lookup list is
        /// rebuilt on each call.
        /// </summary>
        private bool IsSystemDummy(string itemID)
        {
            bool res = false;
            List<string> indexItemID = new List<string>();
            indexItemID.Clear();
            indexItemID.Add("HUMAN_WEAPON_SUDE");
            indexItemID.Add("HAND_OF_REVENGE");
            indexItemID.Add("HAND_OF_REVENGE_FIRE");
            indexItemID.Add("HAND_OF_REVENGE_ICE");
            indexItemID.Add("HAND_OF_REVENGE_THUNDER");
            indexItemID.Add("HAND_OF_REVENGE_SONIC");
            indexItemID.Add("HAND_OF_REVENGE_LASER");
            indexItemID.Add("HUMAN_WEAPON_PUNCH");
            indexItemID.Add("HUMAN_WEAPON_KICK");
            indexItemID.Add("BANNED_SYRINGE");
            if (indexItemID.IndexOf(itemID) != -1)
            {
                res = true;
            }
            if (itemID.IndexOf("_DEBUG") != -1)
            {
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Filters the weapon master list, skipping system dummies, omitted items and dog-only
        /// weapons. Unknown items are renamed "？？？", sealed and marked closed. Each row gets four
        /// numeric sort keys, and a sealed placeholder row is added if nothing survives the
        /// filters.
        /// </summary>
        private void MakeWeaponList()
        {
            _listControllerWeapon.gameObject.SetActive(true);
            _listWeapon.Clear();
            foreach (MmItemHumanWeapon.Param one in Singleton<MasterManager>.Instance.ItemHumanWeapons.List)
            {
                if (IsSystemDummy(one.ItemId) == true)
                {
                    continue;
                }
                if (UiUtils.IsOmitItem(one.ItemId) == true)
                {
                    continue;
                }
                if (one.ForDogsOnly == true)
                {
                    continue;
                }
                string publicName = one.PublicName;

                ListControllerParameterWeapon work = new ListControllerParameterWeapon();

                if (Singleton<GameManager>.Instance.IsKnownItem(one.ItemId) == false)
                {
                    publicName = "？？？";
                }

                // The name is fixed before Initialize because the row's display text is taken from
                // it here.
                work.Initialize(ListController.FactorType.NAME_ONLY, publicName, false, -1, -1, 0);
                if (Singleton<GameManager>.Instance.IsKnownItem(one.ItemId) == false)
                {
                    work.openFlag = false;
                    work.SetSeal(true);
                }
                else
                {
                    work.openFlag = true;
                }
                work.masterData = one;

                // Sort keys in order A to D: attack, range, accuracy and critical rate. They match
                // the VALUE_A to VALUE_D sort types registered below.
                work.SetSortValue(one.Attack, (int)one.RangeDistance, one.Accuracy, one.CriticalRate);
                work.SetSortText(one.SortName, "", "", "", "");

                _listWeapon.Add(work);
            }
            if (_listWeapon.Count == 0)
            {
                // Placeholder so the controller never receives an empty list. Its masterData stays
                // null and openFlag stays false.
                ListControllerParameterWeapon work = new ListControllerParameterWeapon();

                work.Initialize(ListController.FactorType.NAME_ONLY, "このタイプがマスターデータにいない", false, -1, -1, 0);
                work.SetSeal(true);

                _listWeapon.Add(work);
            }

            // Copied into a base-typed list because List<T> is invariant, so a
            // List<ListControllerParameterWeapon> cannot be passed where
            // List<ListControllerParameterBase> is expected.
            List<ListControllerParameterBase> list = new List<ListControllerParameterBase>();
            list.AddRange(_listWeapon);
            _listControllerWeapon.SetMode(ListController.Mode.MAIN_MENU, false);
            // Registers DecideWeapon, CancelMonster and FocusWeapon as this list's callbacks; the
            // extension callbacks Left and Right handle tab switching.
            _listControllerWeapon.Initialize(list, 0, 8, DecideWeapon, CancelMonster, FocusWeapon);
            _listControllerWeapon.SetExtensionCallBack(Left, Right);

            // Clearing first keeps the sort types from duplicating if the list is built again. The
            // eleven types pair default order, ascending and descending name order, and ascending
            // and descending order for each of the four value keys.
            _listControllerWeapon.ClearSortType();
            _listControllerWeapon.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
            _listControllerWeapon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.ASCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.DESCENDING));
        }

        /// <summary>
        /// Detaches the previous weapon and fx listener before any check, so deciding a locked row
        /// still leaves the model bare. For each direct child of the model that has an Animator, it
        /// switches the animator to unscaled time, adds an fx listener, and asynchronously loads
        /// the weapon asset. The weapon is then parented to its locator and its motion is
        /// triggered.
        /// </summary>
        private void DecideWeapon(int id)
        {
            // Reads the item id before the open check, so the row must carry master data.
            string itemID = _listWeapon[id].masterData.ItemId;

            if (_waponObject != null)
            {
                Destroy(_waponObject);
            }
            if (_fxListener != null)
            {
                Destroy(_fxListener);
            }

            if (_listWeapon[id].openFlag == false)
            {
                return;
            }

            GameObject modelObject = _menuRendeHuman.GetModel();
            if (modelObject == null)
            {
                return;
            }

            HumanBrain brain = modelObject.GetComponent<HumanBrain>();

            foreach (Transform child in modelObject.transform)
            {
                if (child.gameObject.GetComponent<Animator>() != null)
                {
                    Animator animator = child.gameObject.GetComponent<Animator>();
                    // UnscaledTime lets the animation play regardless of Time.timeScale.
                    animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                    _fxListener = FxListenerBase<HumanFxController, HumanBrain>.AddComponent(animator.gameObject, brain);

                    ItemHumanWeaponEntity entity = ItemHumanWeaponEntity.Create(itemID);
                    if (entity != null)
                    {
                        // Runs once the asset is ready. It captures the animator and entity from
                        // this iteration, so the motion plays on the animator the weapon was
                        // loaded for.
                        AssetUtils.LoadAsset(entity.MasterData.AssetName, delegate (GameObject prefab)
                        {
                            Transform locator = LocatorFinder.Find(modelObject, entity.MasterData.LocatorName, false);
                            GameObject item = Instantiate(prefab, locator);
                            // Local position, rotation and scale are reset so the weapon sits
                            // exactly on the locator, whatever the prefab's own transform.
                            item.transform.localPosition = Vector3.zero;
                            item.transform.localRotation = Quaternion.identity;
                            item.transform.localScale = Vector3.one;
                            item.gameObject.name = entity.ItemId;
                            _waponObject = item;
                            item.GetComponent<HumanWeaponBehavior>().SetWeaponEntity(entity);
                            // Applied recursively so every child mesh of the weapon shares the
                            // layer, not only its root.
                            SetLayerName(item, "UI 3D");

                            MmHumanAnimation.Param param = Singleton<MasterManager>.Instance.HumanAnimations.Find(entity.MasterData.MotionId);
                            // The motion record is looked up by the weapon's MotionId; its
                            // MotionCode goes into "ActType" before "ActTrigger" fires, so the
                            // transition sees the new code.
                            animator.SetInteger("ActType", param.MotionCode);
                            animator.SetTrigger("ActTrigger");
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Sets the layer depth-first on the object and every descendant.
        /// </summary>
        private void SetLayerName(GameObject obj, string layerName)
        {
            obj.layer = LayerMask.NameToLayer(layerName);
            foreach (Transform child in obj.transform)
            {
                SetLayerName(child.gameObject, layerName);
            }
        }

        /// <summary>
        /// Reloads the human model only for a known weapon when another model is current, for
        /// example after browsing the dog tab. The model is visible only for known items. The panel
        /// gets a null entity for unknown items, and known weapons are shown with a rotation of (0,
        /// 100, 0). Weapons are the only rows with the action guide.
        /// </summary>
        private void FocusWeapon(int id)
        {
            if (_listWeapon[id].openFlag && (_loadModelName != "PC000_00"))
            {
                _loadModelName = "PC000_00";
                _menuRendeHuman.LoadModel(_loadModelName, Const.UI_RENDER3D_POS_STATUS_VEHICLE, ModelLoadCallBack);
            }
            GameObject work = _menuRendeHuman.GetModel();
            if (work != null)
            {
                if (_listWeapon[id].openFlag)
                {
                    work.SetActive(true);
                }
                else
                {
                    work.SetActive(false);
                }
            }

            string itemID = _listWeapon[id].masterData.ItemId;

            // Unknown items pass a null entity so the panel shows nothing about an item the player
            // has not learned.
            if (_listWeapon[id].openFlag == false)
            {
                ItemEntityBase item = null;
                _statusHumanDescription.gameObject.SetActive(true);
                _statusHumanDescription.SetUpWeapon(item, null);
            }
            else
            {
                ItemHumanWeaponEntity item = ItemHumanWeaponEntity.Create(itemID);
                _statusHumanDescription.gameObject.SetActive(true);
                _statusHumanDescription.SetUpWeapon(item, null, new Vector3(0, 100.0f, 0));
            }

            SetButtonGuide(ButtonGuideType.ACTION);

            // Refreshes the title and guide sort text after every focus change, so they reflect
            // the controller now in focus.
            UpdateSortName();
        }

        /// <summary>
        /// Builds the protector tab from the protector master list, excluding ACCE types, which go
        /// to the accessory tab, and dog-only items. Sort keys A to D are defence, accuracy growth,
        /// dodge rate and critical growth, matching the DEFENSE, ACCURACY, DODGE and CRITICAL sort
        /// types.
        /// </summary>
        private void MakeProtectorList()
        {
            _listControllerProtector.gameObject.SetActive(true);
            _listProtector.Clear();
            foreach (MmItemHumanProtector.Param one in Singleton<MasterManager>.Instance.ItemHumanProtectors.List)
            {
                if (UiUtils.IsOmitItem(one.ItemId) == true)
                {
                    continue;
                }
                if (one.Type == MmItemHumanProtector.ProtectorType.ACCE)
                {
                    continue;
                }
                if (one.ForDogsOnly == true)
                {
                    continue;
                }
                string publicName = one.PublicName;

                if (Singleton<GameManager>.Instance.IsKnownItem(one.ItemId) == false)
                {
                    publicName = "？？？";
                }

                ListControllerParameterProtector work = new ListControllerParameterProtector();
                work.Initialize(ListController.FactorType.NAME_ONLY, publicName, false, -1, -1, 0);
                work.SetSeal(true);
                work.SetSortValue(one.Defence, one.AccuracyGrowth, one.DodgeRate, one.CriticalRateGrowth);
                work.SetSortText(one.SortName, "", "", "", "");
                if (Singleton<GameManager>.Instance.IsKnownItem(one.ItemId) == false)
                {
                    work.openFlag = false;
                }
                else
                {
                    work.openFlag = true;
                }
                work.masterData = one;
                work.SetSortText(one.SortName, "", "", "", "");

                _listProtector.Add(work);
            }
            if (_listProtector.Count == 0)
            {
                ListControllerParameterProtector work = new ListControllerParameterProtector();

                work.Initialize(ListController.FactorType.NAME_ONLY, "このタイプがマスターデータにいない", false, -1, -1, 0);
                work.SetSeal(true);

                _listProtector.Add(work);
            }

            _listControllerProtector.ClearSortType();
            _listControllerProtector.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
            _listControllerProtector.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.ASCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.DESCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.ASCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.DESCENDING));

            List<ListControllerParameterBase> list = new List<ListControllerParameterBase>();
            list.AddRange(_listProtector);
            _listControllerProtector.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerProtector.Initialize(list, 0, 8, DecideMonster, CancelMonster, FocusProtector);
            _listControllerProtector.SetExtensionCallBack(Left, Right);
        }

        /// <summary>
        /// Protectors have no model display, so the model is hidden. The panel gets the protector
        /// entity for known items and null for unknown ones, and the guide drops the action slot.
        /// </summary>
        private void FocusProtector(int id)
        {
            GameObject work = _menuRendeHuman.GetModel();
            if (work != null)
            {
                work.SetActive(false);
            }

            string itemID = _listProtector[id].masterData.ItemId;
            if (_listProtector[id].openFlag == false)
            {
                ItemEntityBase item = null;
                _statusHumanDescription.gameObject.SetActive(true);
                _statusHumanDescription.SetUpProtector(item, null);
            }
            else
            {
                ItemHumanProtectorEntity item = ItemHumanProtectorEntity.Create(itemID);
                _statusHumanDescription.gameObject.SetActive(true);
                _statusHumanDescription.SetUpProtector(item, null);
            }

            SetButtonGuide(ButtonGuideType.NOT_ACTION);

            UpdateSortName();
        }

        /// <summary>
        /// Reads the same protector master list as MakeProtectorList, but keeps only ACCE types, so
        /// each non-dog, non-omitted protector lands in exactly one of the two tabs.
        /// </summary>
        private void MakeAccessoryList()
        {
            _listControllerAccessory.gameObject.SetActive(true);
            _listAccessory.Clear();
            foreach (MmItemHumanProtector.Param one in Singleton<MasterManager>.Instance.ItemHumanProtectors.List)
            {
                if (UiUtils.IsOmitItem(one.ItemId) == true)
                {
                    continue;
                }
                if (one.Type != MmItemHumanProtector.ProtectorType.ACCE)
                {
                    continue;
                }

                if (one.ForDogsOnly == true)
                {
                    continue;
                }
                string publicName = one.PublicName;
                if (Singleton<GameManager>.Instance.IsKnownItem(one.ItemId) == false)
                {
                    publicName = "？？？";
                }

                ListControllerParameterProtector work = new ListControllerParameterProtector();
                work.Initialize(ListController.FactorType.NAME_ONLY, publicName, false, -1, -1, 0);
                work.SetSeal(true);
                work.SetSortValue(one.Defence, one.AccuracyGrowth, one.DodgeRate, one.CriticalRateGrowth);
                work.SetSortText(one.SortName, "", "", "", "");
                if (Singleton<GameManager>.Instance.IsKnownItem(one.ItemId) == false)
                {
                    work.openFlag = false;
                }
                else
                {
                    work.openFlag = true;
                }
                work.masterData = one;
                work.SetSortText(one.SortName, "", "", "", "");

                _listAccessory.Add(work);
            }
            if (_listAccessory.Count == 0)
            {
                ListControllerParameterProtector work = new ListControllerParameterProtector();

                work.Initialize(ListController.FactorType.NAME_ONLY, "このタイプがマスターデータにいない", false, -1, -1, 0);
                work.SetSeal(true);

                _listAccessory.Add(work);
            }

            _listControllerAccessory.ClearSortType();
            _listControllerAccessory.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
            _listControllerAccessory.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            _listControllerAccessory.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerAccessory.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
            _listControllerAccessory.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            _listControllerAccessory.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
            _listControllerAccessory.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
            _listControllerAccessory.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.ASCENDING));
            _listControllerAccessory.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.DESCENDING));
            _listControllerAccessory.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.ASCENDING));
            _listControllerAccessory.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.DESCENDING));

            List<ListControllerParameterBase> list = new List<ListControllerParameterBase>();
            list.AddRange(_listAccessory);
            _listControllerAccessory.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerAccessory.Initialize(list, 0, 8, DecideMonster, CancelMonster, FocusAccessory);
            _listControllerAccessory.SetExtensionCallBack(Left, Right);
        }

        /// <summary>
        /// Same flow as FocusProtector, reading from the accessory rows.
        /// </summary>
        private void FocusAccessory(int id)
        {
            GameObject work = _menuRendeHuman.GetModel();
            if (work != null)
            {
                work.SetActive(false);
            }

            string itemID = _listAccessory[id].masterData.ItemId;
            if (_listAccessory[id].openFlag == false)
            {
                ItemEntityBase item = null;
                _statusHumanDescription.gameObject.SetActive(true);
                _statusHumanDescription.SetUpProtector(item, null);
            }
            else
            {
                ItemHumanProtectorEntity item = ItemHumanProtectorEntity.Create(itemID);
                _statusHumanDescription.gameObject.SetActive(true);
                _statusHumanDescription.SetUpProtector(item, null);
            }

            SetButtonGuide(ButtonGuideType.NOT_ACTION);

            UpdateSortName();
        }

        /// <summary>
        /// Gathers dog-only items from two master lists, weapons first and then protectors, so
        /// default order shows every dog weapon before any dog protector. Rows get no numeric sort
        /// keys, and only the name-based sort types are registered.
        /// </summary>
        private void MakeDogList()
        {
            _listControllerDog.gameObject.SetActive(true);
            _listDog.Clear();
            foreach (MmItemHumanWeapon.Param one in Singleton<MasterManager>.Instance.ItemHumanWeapons.List)
            {
                if (IsSystemDummy(one.ItemId) == true)
                {
                    continue;
                }
                if (UiUtils.IsOmitItem(one.ItemId) == true)
                {
                    continue;
                }
                if (one.ForDogsOnly == false)
                {
                    continue;
                }
                string publicName = one.PublicName;

                if (Singleton<GameManager>.Instance.IsKnownItem(one.ItemId) == false)
                {
                    publicName = "？？？";
                }

                ListControllerParameterDog work = new ListControllerParameterDog();

                work.Initialize(ListController.FactorType.NAME_ONLY, publicName, false, -1, -1, 0);
                work.SetSeal(true);
                work.SetSortText(one.SortName, "", "", "", "");
                if (Singleton<GameManager>.Instance.IsKnownItem(one.ItemId) == false)
                {
                    work.openFlag = false;
                }
                else
                {
                    work.openFlag = true;
                }
                work.masterDataWeapon = one;
                work.SetSortText(one.SortName, "", "", "", "");

                _listDog.Add(work);
            }
            // Protector pass; the same filters as the weapon pass, except that no protector is a
            // weapon master record.
            foreach (MmItemHumanProtector.Param one in Singleton<MasterManager>.Instance.ItemHumanProtectors.List)
            {
                if (IsSystemDummy(one.ItemId) == true)
                {
                    continue;
                }
                if (UiUtils.IsOmitItem(one.ItemId) == true)
                {
                    continue;
                }
                if (one.ForDogsOnly == false)
                {
                    continue;
                }
                string publicName = one.PublicName;

                if (Singleton<GameManager>.Instance.IsKnownItem(one.ItemId) == false)
                {
                    publicName = "？？？";
                }

                ListControllerParameterDog work = new ListControllerParameterDog();
                work.Initialize(ListController.FactorType.NAME_ONLY, publicName, false, -1, -1, 0);
                work.SetSeal(true);
                work.SetSortText(one.SortName, "", "", "", "");
                if (Singleton<GameManager>.Instance.IsKnownItem(one.ItemId) == false)
                {
                    work.openFlag = false;
                }
                else
                {
                    work.openFlag = true;
                }
                work.masterDataProtector = one;
                work.SetSortText(one.SortName, "", "", "", "");

                _listDog.Add(work);
            }
            // Placeholder row with neither master record set; FocusDog's final branch handles it.
            if (_listDog.Count == 0)
            {
                ListControllerParameterDog work = new ListControllerParameterDog();

                work.Initialize(ListController.FactorType.NAME_ONLY, "このタイプがマスターデータにいない", false, -1, -1, 0);
                work.SetSeal(true);

                _listDog.Add(work);
            }

            _listControllerDog.ClearSortType();
            _listControllerDog.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
            _listControllerDog.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            _listControllerDog.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));

            List<ListControllerParameterBase> list = new List<ListControllerParameterBase>();
            list.AddRange(_listDog);
            _listControllerDog.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerDog.Initialize(list, 0, 8, DecideMonster, CancelMonster, FocusDog);
            _listControllerDog.SetExtensionCallBack(Left, Right);
        }

        /// <summary>
        /// Loads the dog model when a known row is focused and the dog model is not current.
        /// Protector rows hide the model. Weapon rows show it only when the item is known and use a
        /// panel rotation of (0, 269, 0). The placeholder row hides the model.
        /// </summary>
        private void FocusDog(int id)
        {
            if (_listDog[id].openFlag && (_loadModelName != "DC000_00"))
            {
                _loadModelName = "DC000_00";
                _menuRendeHuman.LoadModel(_loadModelName, Const.UI_RENDER3D_POS_STATUS_VEHICLE, ModelLoadCallBack);
            }
            // The protector field is tested first; a row built by MakeDogList never has both
            // fields set, so the order only matters for which branch the placeholder skips.
            if (_listDog[id].masterDataProtector != null)
            {
                GameObject work = _menuRendeHuman.GetModel();
                if (work != null)
                {
                    work.SetActive(false);
                }

                string itemID = _listDog[id].masterDataProtector.ItemId;
                if (_listDog[id].openFlag == false)
                {
                    ItemEntityBase item = null;
                    _statusHumanDescription.gameObject.SetActive(true);
                    _statusHumanDescription.SetUpProtector(item, null);
                }
                else
                {
                    ItemHumanProtectorEntity item = ItemHumanProtectorEntity.Create(itemID);
                    _statusHumanDescription.gameObject.SetActive(true);
                    _statusHumanDescription.SetUpProtector(item, null);
                }
            }
            else if (_listDog[id].masterDataWeapon != null)
            {
                GameObject objWork = _menuRendeHuman.GetModel();
                if (objWork != null)
                {
                    if (_listDog[id].openFlag)
                    {
                        objWork.SetActive(true);
                    }
                    else
                    {
                        objWork.SetActive(false);
                    }
                }

                string itemID = _listDog[id].masterDataWeapon.ItemId;
                Vector3 baseRot = new Vector3(0, 269.0f, 0);
                if (_listDog[id].openFlag == false)
                {
                    ItemEntityBase item = null;
                    _statusHumanDescription.gameObject.SetActive(true);
                    _statusHumanDescription.SetUpWeapon(item, null, baseRot);
                }
                else
                {
                    ItemHumanWeaponEntity item = ItemHumanWeaponEntity.Create(itemID);
                    _statusHumanDescription.gameObject.SetActive(true);
                    _statusHumanDescription.SetUpWeapon(item, null, baseRot);
                }
            }
            else
            {
                GameObject work = _menuRendeHuman.GetModel();
                if (work != null)
                {
                    work.SetActive(false);
                }
            }

            SetButtonGuide(ButtonGuideType.NOT_ACTION);

            UpdateSortName();
        }

        private void DecideMonster(int id)
        {
        }

        /// <summary>
        /// Cancel callback shared by all four lists. It undoes Initialize: hides the panel and
        /// render, releases the light request, pops cursor history and notifies the owning menu. It
        /// then removes three title entries, the two pushed by Initialize plus one more.
        /// </summary>
        private void CancelMonster(int id)
        {
            _statusHumanDescription.HideAll();
            _menuRendeHuman.gameObject.SetActive(false);
            Singleton<LightControllerForUI3DModels>.Instance.HideRequest();
            Singleton<MenuCursor>.Instance.MoveHistoryPop();
            _dataMenu.OnCancelListItem_LibrarySubTab();

            _menuTitle.RemoveLastTitle();
            _menuTitle.RemoveLastTitle();
            _menuTitle.RemoveLastTitle();
        }

        /// <summary>
        /// Steps the group to the previous tab and plays the cursor sound on the camera. It then
        /// replaces title entry 2 with the new tab's list title. The sort name in the last entry is
        /// refreshed by the focus callback of the newly shown list.
        /// </summary>
        private void Left()
        {
            _listGroup.Back();
            AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);

            LoadModel();

            _menuTitle.Change(_listGroup.GetCurrentListTitle(), 2);
        }

        /// <summary>
        /// Mirror of Left, stepping the group to the next tab.
        /// </summary>
        private void Right()
        {
            _listGroup.Next();
            AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);

            LoadModel();

            _menuTitle.Change(_listGroup.GetCurrentListTitle(), 2);
        }

        private void LoadModel()
        {
        }

        /// <summary>
        /// Must run before the lists are registered so GetTitle and GetCurrentListTitle return
        /// these texts.
        /// </summary>
        private void SetListTitle()
        {
            _listControllerWeapon.SetTitle(_createMessageDictionary[MessageType.WEAPON]);
            _listControllerProtector.SetTitle(_createMessageDictionary[MessageType.PROTECTOR]);
            _listControllerAccessory.SetTitle(_createMessageDictionary[MessageType.ACCESSORY]);
            _listControllerDog.SetTitle(_createMessageDictionary[MessageType.DOG]);
        }

        /// <summary>
        /// Unity's object truth test treats unassigned or destroyed references as false, so a
        /// missing title or guide is skipped. The last title entry and guide slot 0 both show the
        /// sort name of the controller currently in focus.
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

        /// <summary>
        /// Clears the 3D render whenever the page is disabled, including when the owning menu
        /// closes it.
        /// </summary>
        private void OnDisable()
        {
            _menuRendeHuman.ClearRender3D();
        }
    }
}
