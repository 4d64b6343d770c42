/*
 * Runs the vehicle status screen, where the player looks at one vehicle's weapons, engines and
 * trait chips, swaps them with inventory items, paints or renames the vehicle, and steps to other
 * vehicles with L and R. Open picks or builds the screen object for the MenuType. Setup then binds
 * the vehicle, and Init builds the list of vehicles to step through and gives the cursor to the
 * sub menu column. Focusing a sub menu builds its equip list. Deciding a slot opens the matching
 * inventory list, and deciding an item runs the Equip chain of dialogs before Equip_Run changes
 * the vehicle.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Three static fields link the screens: the loaded prefab, one hidden prebuilt screen that
    /// STATUS reuses, and _instance, the screen opened last. _instance is what static
    /// UpdateVehicleName works on, and OnDestroy clears it.
    /// </summary>
    public class StatusVehicleMenu : MenuBase
    {
        /// <summary>
        /// Loads the main prefab and builds the hidden STATUS screen once. Later calls do nothing
        /// while both statics are set. Open needs this to have run before a STATUS open, because
        /// that branch only fetches the component from _instanceMainMenu.
        /// </summary>
        public static void Load()
        {
            if (StatusVehicleMenu.statusVehicleMenuPrefab == null)
            {
                StatusVehicleMenu.statusVehicleMenuPrefab = Resources.Load<GameObject>("Prefabs/Status/StatusVehicle");
            }
            if (StatusVehicleMenu._instanceMainMenu == null)
            {
                // This copy is built with no parent. Open reparents it under the caller's root
                // each time STATUS is chosen, so one object serves every STATUS opening.
                GameObject instanceMainMenu = UnityEngine.Object.Instantiate<GameObject>(StatusVehicleMenu.statusVehicleMenuPrefab);
                instanceMainMenu.name = "UI_MAINMENU_STATUS_VEHICLE";
                // The copy stays hidden until Open activates it. Deactivate can hide it again
                // between uses.
                instanceMainMenu.SetActive(false);
                StatusVehicleMenu._instanceMainMenu = instanceMainMenu;
            }
        }

        /// <summary>
        /// Builds or reuses a screen for the given type, resets its view state, binds the vehicle
        /// and runs Init, then returns the screen. The callback is kept in _closeCallback and runs
        /// from HideMenu after the closing animation. User input is locked for the whole setup, so
        /// no button press reaches a half-built screen.
        /// </summary>
        public static StatusVehicleMenu Open(VehicleEntity vehicleEntity, StatusVehicleMenu.MenuType type, Transform root, UnityAction callback)
        {
            Singleton<MenuCursor>.Instance.LockUserInput();
            if (type == StatusVehicleMenu.MenuType.STATUS)
            {
                // STATUS reuses the one hidden object that Load prepared, so the screen keeps its
                // inner objects between openings. HideMenu skips destroying it for the same
                // reason.
                StatusVehicleMenu._instance = StatusVehicleMenu._instanceMainMenu.GetComponent<StatusVehicleMenu>();
                StatusVehicleMenu._instance.transform.parent = root;
            }
            else if (type == StatusVehicleMenu.MenuType.GET_VEHICLE)
            {
                // GET_VEHICLE uses its own prefab. The copy is created under root and is destroyed
                // again when it closes.
                StatusVehicleMenu._instance = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Status/StatusGetVehicle"), root).GetComponent<StatusVehicleMenu>();
            }
            else if (type == StatusVehicleMenu.MenuType.SHOP || type == StatusVehicleMenu.MenuType.DECKUP)
            {
                // SHOP and DECKUP share one prefab. LoadInstance also gives these two types the
                // matching dialog variant.
                StatusVehicleMenu._instance = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Status/StatusVehicleIB"), root).GetComponent<StatusVehicleMenu>();
            }
            else
            {
                // Any other MenuType value falls through to the main prefab. Load is called first
                // if the prefab has not been loaded yet.
                if (StatusVehicleMenu.statusVehicleMenuPrefab == null)
                {
                    StatusVehicleMenu.Load();
                }
                StatusVehicleMenu._instance = UnityEngine.Object.Instantiate<GameObject>(StatusVehicleMenu.statusVehicleMenuPrefab, root).GetComponent<StatusVehicleMenu>();
            }
            // These resets matter most for the reused STATUS screen, which still holds the state,
            // scale and alpha from its last use. A new copy gets the same values.
            StatusVehicleMenu._instance._state = MenuBase.MenuState.INIT;
            StatusVehicleMenu._instance.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            StatusVehicleMenu._instance.gameObject.SetActive(true);
            StatusVehicleMenu._instance._canvasGroup.alpha = 0f;
            StatusVehicleMenu._instance._menuRoot = root;
            StatusVehicleMenu._instance._closeCallback = callback;
            StatusVehicleMenu._instance._menuType = type;
            // Setup must come before Init, because Init looks for _vehicleEntity in the vehicle
            // switch list to set the starting index.
            StatusVehicleMenu._instance.Setup(vehicleEntity);
            StatusVehicleMenu._instance.Init();
            Singleton<MenuCursor>.Instance.UnlockUserInput();
            return StatusVehicleMenu._instance;
        }

        /// <summary>
        /// Tells the screen opened last to redraw the vehicle's name, for example after a rename
        /// made elsewhere. It does nothing when no screen is open.
        /// </summary>
        public static void UpdateVehicleName()
        {
            if (StatusVehicleMenu._instance == null)
            {
                return;
            }
            StatusVehicleMenu._instance._vehicleData.UpdateVehicleName();
        }

        /// <summary>
        /// Fills the six button guide slots for one layout. Slots are filled from index 0, and
        /// every slot not used is switched off with empty text. A call with the layout already
        /// shown returns at once. On a new screen the field starts at CANCEL_ONLY, the enum's first
        /// value, so Init's first call with NONE draws.
        /// </summary>
        public void SetButtonGuide(StatusVehicleMenu.ButtonGuideType type)
        {
            if (this._currentButtonGuideType != type)
            {
                this._currentButtonGuideType = type;
                switch (type)
                {
                    case StatusVehicleMenu.ButtonGuideType.NONE:
                        this._buttonGuide.InitializeElement(0, false, "", "", false);
                        this._buttonGuide.InitializeElement(1, false, "", "", false);
                        this._buttonGuide.InitializeElement(2, false, "", "", false);
                        this._buttonGuide.InitializeElement(3, false, "", "", false);
                        this._buttonGuide.InitializeElement(4, false, "", "", false);
                        this._buttonGuide.InitializeElement(5, false, "", "", false);
                        return;
                    case StatusVehicleMenu.ButtonGuideType.CANCEL_ONLY:
                        // Slot 0 shows only the B return prompt. This layout is used when no item
                        // sits in the focused slot and the slot is sealed, or when a GET_VEHICLE
                        // slot is empty.
                        this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        this._buttonGuide.InitializeElement(1, false, "", "", false);
                        this._buttonGuide.InitializeElement(2, false, "", "", false);
                        this._buttonGuide.InitializeElement(3, false, "", "", false);
                        this._buttonGuide.InitializeElement(4, false, "", "", false);
                        this._buttonGuide.InitializeElement(5, false, "", "", false);
                        return;
                    // These two layouts look the same, return on B and decide on A. EQUIP_NOT_ITEM
                    // is chosen by OnFocusEquipMenu_Common for an empty, unsealed slot.
                    case StatusVehicleMenu.ButtonGuideType.CANCEL_DECISION:
                    case StatusVehicleMenu.ButtonGuideType.EQUIP_NOT_ITEM:
                        this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
                        this._buttonGuide.InitializeElement(2, false, "", "", false);
                        this._buttonGuide.InitializeElement(3, false, "", "", false);
                        this._buttonGuide.InitializeElement(4, false, "", "", false);
                        this._buttonGuide.InitializeElement(5, false, "", "", false);
                        return;
                    // A filled equip slot adds ZR for the description and Y for remove. Y matches
                    // the remove handler that RefreshEquipList binds as the first function
                    // callback.
                    case StatusVehicleMenu.ButtonGuideType.EQUIP_ITEM:
                        this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.DESCRIPTION], UiUtils.IconType.TYPE_ZR, false, false);
                        this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.REMOVE], UiUtils.IconType.TYPE_Y, false, false);
                        this._buttonGuide.InitializeElement(2, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        this._buttonGuide.InitializeElement(3, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
                        this._buttonGuide.InitializeElement(4, false, "", "", false);
                        this._buttonGuide.InitializeElement(5, false, "", "", false);
                        return;
                    // This is the paint layout. Nothing in this class selects it, so it is there
                    // for code that receives _buttonGuide, such as the paint component.
                    case StatusVehicleMenu.ButtonGuideType.SELECT_COLOR:
                        this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.DEFAULT], UiUtils.IconType.TYPE_Y, false, false);
                        this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.CAMOUFLAGE], UiUtils.IconType.TYPE_X, false, false);
                        this._buttonGuide.InitializeElement(2, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        this._buttonGuide.InitializeElement(3, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
                        this._buttonGuide.InitializeElement(4, false, "", "", false);
                        this._buttonGuide.InitializeElement(5, false, "", "", false);
                        return;
                    // GET_VEHICLE slots can only be viewed, so there is no decide or remove
                    // prompt, only the description and return.
                    case StatusVehicleMenu.ButtonGuideType.EQUIP_GET_VEHICLE:
                        this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.DESCRIPTION], UiUtils.IconType.TYPE_ZR, false, false);
                        this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        this._buttonGuide.InitializeElement(2, false, "", "", false);
                        this._buttonGuide.InitializeElement(3, false, "", "", false);
                        this._buttonGuide.InitializeElement(4, false, "", "", false);
                        this._buttonGuide.InitializeElement(5, false, "", "", false);
                        return;
                    case StatusVehicleMenu.ButtonGuideType.SELECT_RENAME:
                        this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
                        this._buttonGuide.InitializeElement(2, false, "", "", false);
                        this._buttonGuide.InitializeElement(3, false, "", "", false);
                        this._buttonGuide.InitializeElement(4, false, "", "", false);
                        this._buttonGuide.InitializeElement(5, false, "", "", false);
                        return;
                    // Slot 1 holds the sort prompt. The inventory focus handlers then overwrite
                    // slot 1's text with the list's current sort name.
                    case StatusVehicleMenu.ButtonGuideType.INVENTORY:
                        this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.DESCRIPTION], UiUtils.IconType.TYPE_ZR, false, false);
                        this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X, false, false);
                        this._buttonGuide.InitializeElement(2, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        this._buttonGuide.InitializeElement(3, true, this._buttonGuideDictionary[StatusVehicleMenu.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
                        this._buttonGuide.InitializeElement(4, false, "", "", false);
                        this._buttonGuide.InitializeElement(5, false, "", "", false);
                        return;
                    default:
                        return;
                }
            }
        }

        public VehicleEntity VehicleEntity
        {
            get
            {
                return this._vehicleEntity;
            }
        }

        /// <summary>
        /// Resets the title stack to TOP, builds the sub panel list, picks the vehicles that L and
        /// R can step through, and moves the cursor in. The state becomes OPERATION only at the
        /// end, after MenuIn and the cursor move.
        /// </summary>
        private void Init()
        {
            this.SetButtonGuide(StatusVehicleMenu.ButtonGuideType.NONE);
            this._menuTitle.Clear();
            this._menuTitle.Add(this._menuTitleDictionary[StatusVehicleMenu.TitleType.TOP]);
            // The L and R icons are drawn from the current button icon set. They sit beside the
            // guide that SetChangeActive shows.
            this._textSelectGuideLeft.text = UiUtils.GetButtonIconName(UiUtils.IconType.TYPE_L, false);
            this._textSelectGuideRight.text = UiUtils.GetButtonIconName(UiUtils.IconType.TYPE_R, false);
            // HideAllSubMenu walks this list. Any new panel must be added here, or it will stay
            // visible when another sub menu gets focus.
            this._allSubMenuList = new List<GameObject>();
            this._allSubMenuList.Add(this._weaponEquipObj);
            this._allSubMenuList.Add(this._engineEquipObj);
            this._allSubMenuList.Add(this._chipEquipObj);
            this._allSubMenuList.Add(this._paintObj);
            this._allSubMenuList.Add(this._renameObj);
            this._allSubMenuList.Add(this._weaponListObj);
            this._allSubMenuList.Add(this._engineListObj);
            this._allSubMenuList.Add(this._chipListObj);
            // The shop hides paint and rename. It also links the weapon and specials entries
            // directly to each other, so cursor moves wrap between them and skip the hidden rows.
            if (this._menuType == StatusVehicleMenu.MenuType.SHOP)
            {
                this._subMenuWeapon.Up = this._subMenuSpecials;
                this._subMenuSpecials.Down = this._subMenuWeapon;
                this._subMenuPaint.gameObject.SetActive(false);
                this._subMenuRename.gameObject.SetActive(false);
            }
            if (this._menuType == StatusVehicleMenu.MenuType.SHOP)
            {
                // In the shop, every vehicle can be browsed, not only those of the party.
                this._listChangeChassis = Singleton<GameManager>.Instance.GetAllVehicleEntities(false);
            }
            else if (this._menuType == StatusVehicleMenu.MenuType.GET_VEHICLE)
            {
                // With an empty list, SetChangeActive keeps switching off. Next and Prev also
                // return at once, because they need more than one entry.
                this._listChangeChassis = new List<VehicleEntity>();
            }
            else
            {
                // Elsewhere, the list holds each party member's last vehicle in party order.
                // Members with no last vehicle are skipped, so two members give at most two
                // entries.
                List<VehicleEntity> list = new List<VehicleEntity>();
                using (IEnumerator<HumanEntity> enumerator = Singleton<GameManager>.Instance.GetAllPartyMembers(false).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        HumanEntity humanEntity = enumerator.Current;
                        if (humanEntity.GetLastVehicle() != null)
                        {
                            list.Add(humanEntity.GetLastVehicle());
                        }
                    }
                }
                this._listChangeChassis = list;
            }
            // The match is by reference. If the vehicle is not in the list, _currentChassisIndex
            // keeps its old value, which is 0 on a new screen and the last index on a reused
            // STATUS screen.
            for (int i = 0; i < this._listChangeChassis.Count; i++)
            {
                if (this._vehicleEntity == this._listChangeChassis[i])
                {
                    this._currentChassisIndex = i;
                    break;
                }
            }
            this.MenuIn();
            // If the cursor already has a target, MoveInto is used, which this class later undoes
            // with MoveBack in HideMenu. With no current target, the cursor is reset straight to
            // the default target.
            if (Singleton<MenuCursor>.Instance.Current)
            {
                Singleton<MenuCursor>.Instance.MoveInto(this._subMenuDefaultCursorTarget);
            }
            else
            {
                Singleton<MenuCursor>.Instance.ResetCurrent(this._subMenuDefaultCursorTarget);
            }
            this._state = MenuBase.MenuState.OPERATION;
        }

        /// <summary>
        /// Binds a vehicle and loads its figures into the data panel. ChangeCharacter calls it
        /// again when the player steps to another vehicle, so it must not depend on Init having
        /// run.
        /// </summary>
        public void Setup(VehicleEntity vehicleEntity)
        {
            this._vehicleEntity = vehicleEntity;
            this._vehicleData.SetUpParameter(vehicleEntity, true, true);
        }

        /// <summary>
        /// With a panel given, that panel is shown and every other panel in _allSubMenuList is
        /// hidden. With null, all of them are hidden. A panel not in the list is left alone.
        /// </summary>
        private void HideAllSubMenu(GameObject obj = null)
        {
            using (List<GameObject>.Enumerator enumerator = this._allSubMenuList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GameObject gameObject = enumerator.Current;
                    if (obj != null)
                    {
                        if (gameObject != obj)
                        {
                            gameObject.SetActive(false);
                        }
                        else
                        {
                            gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Bound to R through the tab manager in MenuStart. It does nothing while switching is off,
        /// which is during equip lists and dialogs, or when there is one vehicle or none.
        /// </summary>
        private void NextCharacter()
        {
            if (!this._canChange || this._listChangeChassis.Count <= 1)
            {
                return;
            }
            this.ChangeCharacter(true);
        }

        private void PrevCharacter()
        {
            if (!this._canChange || this._listChangeChassis.Count <= 1)
            {
                return;
            }
            this.ChangeCharacter(false);
        }

        /// <summary>
        /// Steps the index with wrap-around, binds the new vehicle and runs the focused target's
        /// focus handler again. That rebuilds the visible equip list, or the paint or rename panel,
        /// for the new vehicle.
        /// </summary>
        private void ChangeCharacter(bool toForward)
        {
            AkSoundEngine.PostEvent("Play_Tab", Singleton<CamController>.Instance.Camera.gameObject);
            int step = toForward ? 1 : -1;
            // Mathf.Repeat keeps the index in range. For example, with 3 vehicles, index 0 and
            // step -1 give Repeat(-1, 3) = 2, and index 2 and step +1 give Repeat(3, 3) = 0.
            this._currentChassisIndex = (int)Mathf.Repeat(this._currentChassisIndex + step, this._listChangeChassis.Count);
            this.Setup(this._listChangeChassis[this._currentChassisIndex]);
            Singleton<MenuCursor>.Instance.Current.OnFocus.Invoke(Singleton<MenuCursor>.Instance.Current);
        }

        /// <summary>
        /// Pairs with MenuEnd. The L and R listeners pushed here are popped there, so every
        /// MenuStart needs a matching MenuEnd, or other menus would get this screen's L and R
        /// handlers.
        /// </summary>
        public override void MenuStart()
        {
            Singleton<LightControllerForUI3DModels>.Instance.ShowRequest();
            Singleton<UiTabManager>.Instance.RequestHideTab();
            Singleton<UiTabManager>.Instance.PushButtonDownLRInListener(new UnityAction(this.PrevCharacter), new UnityAction(this.NextCharacter));
            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
        }

        public override void MenuEnd()
        {
            Singleton<LightControllerForUI3DModels>.Instance.HideRequest();
            Singleton<UiTabManager>.Instance.ReleasetHideTab();
            Singleton<UiTabManager>.Instance.PopButtonDownLRInListenerForLast();
            // Frees the vehicle's 3D model view, in addition to undoing what MenuStart set up.
            this._vehicleData.ClearRender3D();
        }

        protected override void OnDestroy()
        {
            // Only the static reference is cleared. UpdateVehicleName then does nothing until Open
            // runs again.
            if (StatusVehicleMenu._instance)
            {
                StatusVehicleMenu._instance = null;
            }
        }

        /// <summary>
        /// Closes the screen. The state is set to CLOSE and input is locked, the out animation
        /// runs, then the close callback runs, then the cursor steps back out of the screen. Every
        /// type except STATUS destroys its object afterwards. Input stays locked until the callback
        /// and cursor move are done.
        /// </summary>
        protected override IEnumerator HideMenu()
        {
            this._state = MenuBase.MenuState.CLOSE;
            Singleton<MenuCursor>.Instance.LockUserInput();
            yield return base.StartCoroutine(base.MenuOut(null));
            UnityAction unityAction = this._closeCallback;
            if (unityAction != null)
            {
                unityAction();
            }
            // Undoes the MoveInto from Init, so the cursor returns to the target that was current
            // when the screen opened.
            Singleton<MenuCursor>.Instance.MoveBack();
            Singleton<MenuCursor>.Instance.UnlockUserInput();
            // The STATUS object is kept for the next Open. Every other type built a new copy in
            // Open, so it is destroyed here.
            if (StatusVehicleMenu._instance._menuType != StatusVehicleMenu.MenuType.STATUS)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
            yield break;
        }


        /// <summary>
        /// Keeps Sp within SpMax after a change of parts. In the iron base scene, outside survival
        /// mode, Sp is also refilled to the maximum. Elsewhere it is only lowered when it exceeds
        /// the maximum. For example, Sp 120 with SpMax 100 becomes 100.
        /// </summary>
        private void UpdateVehicleSp()
        {
            if (Singleton<MapJumpManager>.Instance.CurrentSceneName == Const.IRONBASE_SCENE && !Singleton<GameManager>.Instance.SurvivalModeFlag)
            {
                this._vehicleEntity.Sp = this._vehicleEntity.SpMax;
                return;
            }
            if (this._vehicleEntity.Sp > this._vehicleEntity.SpMax)
            {
                this._vehicleEntity.Sp = this._vehicleEntity.SpMax;
            }
        }

        /// <summary>
        /// Vehicle switching turns on only when asked and when at least two vehicles can be
        /// reached. Otherwise it turns off and the L and R guide is hidden.
        /// </summary>
        private void SetChangeActive(bool active)
        {
            if (active && this._listChangeChassis.Count > 1)
            {
                this._canChange = true;
                this._selectGuide.SetActive(true);
                return;
            }
            this._canChange = false;
            this._selectGuide.SetActive(false);
        }

        /// <summary>
        /// Shared start for every sub menu focus. It shows only the target panel, turns switching
        /// back on, hides the item description and sets the return and decide guide. The callers
        /// then fill the panel.
        /// </summary>
        private void OnFocusSubMenu_Common(GameObject targetMenuObj)
        {
            this.HideAllSubMenu(targetMenuObj);
            this.SetChangeActive(true);
            this._vehicleData.gameObject.SetActive(true);
            this.Description_HideAll();
            this.SetButtonGuide(StatusVehicleMenu.ButtonGuideType.CANCEL_DECISION);
        }

        /// <summary>
        /// Rebuilds the weapon slot list on every focus, so the slots match the vehicle currently
        /// bound, including after ChangeCharacter.
        /// </summary>
        public void OnFocusSubMenu_Weapon()
        {
            this.OnFocusSubMenu_Common(this._weaponEquipObj);
            this.Make_ListEquipWeapon();
        }

        public void OnFocusSubMenu_Engine()
        {
            this.OnFocusSubMenu_Common(this._engineEquipObj);
            this.Make_ListEquipEngine();
        }

        public void OnFocusSubMenu_Specials()
        {
            this.OnFocusSubMenu_Common(this._chipEquipObj);
            this.Make_ListEquipChip();
        }

        /// <summary>
        /// The false flag and null callback set the paint panel up as a preview for the bound
        /// vehicle. OnDecideSubMenu_Paint calls the same method with true and a callback to start
        /// editing.
        /// </summary>
        public void OnFocusSubMenu_Paint()
        {
            this.OnFocusSubMenu_Common(this._paintObj);
            if (this._paintObj.GetComponent<VehicleColorChange>() != null)
            {
                this._paintObj.GetComponent<VehicleColorChange>().Initialize(this._vehicleEntity, this._vehicleData, this._buttonGuide, this._menuTitle, false, null);
            }
        }

        public void OnFocusSubMenu_Rename()
        {
            this.OnFocusSubMenu_Common(this._renameObj);
            if (this._renameObj.GetComponent<VehicleRename>() != null)
            {
                this._renameObj.GetComponent<VehicleRename>().Initialize(this._vehicleEntity, this._vehicleData, false, null);
            }
        }

        /// <summary>
        /// Once a sub menu is entered, L and R no longer switch vehicles. OnFocusSubMenu_Common
        /// turns switching back on when the cursor returns to the column.
        /// </summary>
        private void OnDecideSubMenu_Common()
        {
            this.SetChangeActive(false);
        }


        /// <summary>
        /// Moves the cursor into the weapon slot list, records the step in cursor history, and
        /// pushes the WEAPON title. The shop uses the sub history stack. OnCancelEquipMenu_Common
        /// pops the same stack by the same MenuType test, so the two tests must stay the same.
        /// </summary>
        public void OnDecideSubMenu_Weapon()
        {
            this.OnDecideSubMenu_Common();
            Singleton<MenuCursor>.Instance.MoveInto(this._listControllerEquipWeapon.gameObject.GetComponent<MenuCursorTarget>());
            if (this._menuType == StatusVehicleMenu.MenuType.SHOP)
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPushSub();
            }
            else
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPush();
            }
            this._menuTitle.Add(this._menuTitleDictionary[StatusVehicleMenu.TitleType.WEAPON]);
            this._listControllerEquipWeapon.SetActive(true);
        }

        public void OnDecideSubMenu_Engine()
        {
            this.OnDecideSubMenu_Common();
            Singleton<MenuCursor>.Instance.MoveInto(this._listControllerEquipEngine.gameObject.GetComponent<MenuCursorTarget>());
            if (this._menuType == StatusVehicleMenu.MenuType.SHOP)
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPushSub();
            }
            else
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPush();
            }
            this._menuTitle.Add(this._menuTitleDictionary[StatusVehicleMenu.TitleType.ENGINE]);
            this._listControllerEquipEngine.SetActive(true);
        }

        public void OnDecideSubMenu_Specials()
        {
            this.OnDecideSubMenu_Common();
            Singleton<MenuCursor>.Instance.MoveInto(this._listControllerEquipChip.gameObject.GetComponent<MenuCursorTarget>());
            if (this._menuType == StatusVehicleMenu.MenuType.SHOP)
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPushSub();
            }
            else
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPush();
            }
            this._menuTitle.Add(this._menuTitleDictionary[StatusVehicleMenu.TitleType.CHIP]);
            this._listControllerEquipChip.SetActive(true);
        }

        /// <summary>
        /// SAFETY holds the screen out of OPERATION while the paint panel has control. The callback
        /// given to the panel sets OPERATION again and pops the PAINT title pushed here.
        /// </summary>
        public void OnDecideSubMenu_Paint()
        {
            this.OnDecideSubMenu_Common();
            this._state = MenuBase.MenuState.SAFETY;
            if (this._paintObj.GetComponent<VehicleColorChange>() != null)
            {
                this._paintObj.GetComponent<VehicleColorChange>().Initialize(this._vehicleEntity, this._vehicleData, this._buttonGuide, this._menuTitle, true, delegate
                {
                    this._state = MenuBase.MenuState.OPERATION;
                    this._menuTitle.RemoveLastTitle();
                });
                this._menuTitle.Add(this._menuTitleDictionary[StatusVehicleMenu.TitleType.PAINT]);
            }
        }

        /// <summary>
        /// Works like paint. The RENAME title pushed here is popped by the callback when the rename
        /// panel finishes, and the guide switches to the rename layout until then.
        /// </summary>
        public void OnDecideSubMenu_Rename()
        {
            this.OnDecideSubMenu_Common();
            this._state = MenuBase.MenuState.SAFETY;
            if (this._renameObj.GetComponent<VehicleRename>() != null)
            {
                this._renameObj.GetComponent<VehicleRename>().Initialize(this._vehicleEntity, this._vehicleData, true, delegate
                {
                    this._state = MenuBase.MenuState.OPERATION;
                    this._menuTitle.RemoveLastTitle();
                });
                this.SetButtonGuide(StatusVehicleMenu.ButtonGuideType.SELECT_RENAME);
                this._menuTitle.Add(this._menuTitleDictionary[StatusVehicleMenu.TitleType.RENAME]);
            }
        }

        /// <summary>
        /// Closing runs as a coroutine, so the out animation can finish before the callback runs
        /// and the object is destroyed.
        /// </summary>
        public void OnCancel_Common()
        {
            base.StartCoroutine(this.HideMenu());
        }

        public void OnCancel_MoveBack()
        {
            Singleton<MenuCursor>.Instance.MoveBack();
        }

        /// <summary>
        /// Shows the focused slot's item and picks the guide layout. In GET_VEHICLE the layout is
        /// return only, or description and return. Elsewhere an empty slot gets return only if
        /// sealed or return and decide if not, and a filled slot gets the full equip layout with
        /// remove.
        /// </summary>
        private void OnFocusEquipMenu_Common(bool isSeal)
        {
            this.Description_Show(this._currentEquipItem);
            if (this._menuType == StatusVehicleMenu.MenuType.GET_VEHICLE)
            {
                if (this._currentEquipItem == null)
                {
                    this.SetButtonGuide(StatusVehicleMenu.ButtonGuideType.CANCEL_ONLY);
                    return;
                }
                this.SetButtonGuide(StatusVehicleMenu.ButtonGuideType.EQUIP_GET_VEHICLE);
                return;
            }
            else
            {
                if (this._currentEquipItem == null)
                {
                    if (isSeal)
                    {
                        this.SetButtonGuide(StatusVehicleMenu.ButtonGuideType.CANCEL_ONLY);
                        return;
                    }
                    this.SetButtonGuide(StatusVehicleMenu.ButtonGuideType.EQUIP_NOT_ITEM);
                    return;
                }
                else
                {
                    this.SetButtonGuide(StatusVehicleMenu.ButtonGuideType.EQUIP_ITEM);
                    return;
                }
            }
        }

        /// <summary>
        /// The id is the row index in listParamEquipWeapon. Recording the item here is what the
        /// remove handler, the Equip chain and Description_Show compare against later.
        /// </summary>
        private void OnFocusEquipMenu_Weapon(int id)
        {
            this._currentEquipItem = ((ListControllerParameterItem)this.listParamEquipWeapon[id]).GetItem();
            this.OnFocusEquipMenu_Common(this.listParamEquipWeapon[id].GetSeal());
        }

        private void OnFocusEquipMenu_Engine(int id)
        {
            this._currentEquipItem = ((ListControllerParameterItem)this.listParamEquipEngine[id]).GetItem();
            this.OnFocusEquipMenu_Common(this.listParamEquipEngine[id].GetSeal());
        }

        private void OnFocusEquipMenu_Chip(int id)
        {
            this._currentEquipItem = ((ListControllerParameterItem)this.listParamEquipChip[id]).GetItem();
            this.OnFocusEquipMenu_Common(this.listParamEquipChip[id].GetSeal());
        }

        /// <summary>
        /// Pushes two titles: EQUIP and an empty entry. The inventory focus handlers replace that
        /// empty entry, title index 3, with the sort name. OnCancelInventoryList_Common pops both.
        /// </summary>
        private void OnDecideEquipMenu_Common()
        {
            this._menuTitle.Add(this._menuTitleDictionary[StatusVehicleMenu.TitleType.EQUIP]);
            this._menuTitle.Add("");
        }

        /// <summary>
        /// The slot list panel is hidden while the inventory list is open.
        /// OnCancelInventoryList_Weapon shows it again.
        /// </summary>
        private void OnDecideEquipMenu_Weapon(int id)
        {
            this.OnDecideEquipMenu_Common();
            this._weaponEquipObj.SetActive(false);
            this.Make_ListInventoryWeapon();
        }

        private void OnDecideEquipMenu_Engine(int id)
        {
            this.OnDecideEquipMenu_Common();
            this._engineEquipObj.SetActive(false);
            this.Make_ListInventoryEngine();
        }

        private void OnDecideEquipMenu_Chip(int id)
        {
            this.OnDecideEquipMenu_Common();
            this._chipEquipObj.SetActive(false);
            this.Make_ListInventoryChip();
        }

        /// <summary>
        /// Y on a filled weapon slot removes that weapon at once, with no capacity check, then
        /// rebuilds the list on the same row. RefreshParameter gets true here, unlike the engine
        /// and chip removals, and passes it to UpdateParameter.
        /// </summary>
        private void OnFunction1_Remove_Weapon(int id)
        {
            if (this._currentEquipItem == null)
            {
                return;
            }
            AkSoundEngine.PostEvent("Play_EquipmentVW_Remove", Singleton<CamController>.Instance.Camera.gameObject);
            this._vehicleEntity.UnequipWeapon(id);
            this.RefreshEquipList(StatusVehicleMenu.ItemType.WEAPON, id);
            this._listControllerEquipWeapon.SetActive(true);
            this.UpdateVehicleSp();
            this.RefreshParameter(true);
        }

        /// <summary>
        /// Removing an engine can bring a capacity caution. When the vehicle is not already
        /// overloaded and the data panel reports a problem for this removal, a yes/no caution opens
        /// and the engine is removed only on yes. Otherwise the engine is removed at once.
        /// </summary>
        private void OnFunction1_Remove_Engine(int id)
        {
            if (this._currentEquipItem == null)
            {
                return;
            }
            if (!this._vehicleData.IsOverloadCapacity(false) && this._vehicleData.UpdateParameterRemoveItem(StatusVehicleData.ItemType.ENGINE, id, 0, 0, 0))
            {
                this._state = MenuBase.MenuState.SAFETY;
                // Saved so CallBackDialog_Common can return the cursor to this row after the
                // dialog. On yes the handler does not call it.
                this.backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                List<string> param = new List<string>
                {
                    this._currentEquipItem.MasterData.PublicName
                };
                this._commonDialogComponent = this.LoadInstance(true);
                // The title string is fixed. The message takes the engine's name, which
                // GetMessageDialog colours before inserting it.
                this._commonDialogComponent.OpenCautionYesNo("タイトル", this.GetMessageDialog(StatusVehicleMenu.MessageType.CAUTION_REMOVE_CAPACITY_SELF, param), delegate
                {
                    AkSoundEngine.PostEvent("Play_EquipmentVW_Remove", Singleton<CamController>.Instance.Camera.gameObject);
                    this._vehicleEntity.UnequipEngine(id);
                    this.RefreshEquipList(StatusVehicleMenu.ItemType.ENGINE, id);
                    this._listControllerEquipEngine.SetActive(true);
                    this.UpdateVehicleSp();
                    this.RefreshParameter(false);
                    this._state = MenuBase.MenuState.OPERATION;
                }, delegate
                {
                    this.CallBackDialog_Common();
                    this._state = MenuBase.MenuState.OPERATION;
                });
                return;
            }
            AkSoundEngine.PostEvent("Play_EquipmentVW_Remove", Singleton<CamController>.Instance.Camera.gameObject);
            this._vehicleEntity.UnequipEngine(id);
            this.RefreshEquipList(StatusVehicleMenu.ItemType.ENGINE, id);
            this._listControllerEquipEngine.SetActive(true);
            this.UpdateVehicleSp();
            this.RefreshParameter(false);
        }

        /// <summary>
        /// Works like the engine removal, but the index passed to the vehicle can differ from the
        /// row.
        /// </summary>
        private void OnFunction1_Remove_Chip(int id)
        {
            if (this._currentEquipItem == null)
            {
                return;
            }
            ItemEntityBase item = ((ListControllerParameterItem)this.listParamEquipChip[id]).GetItem();
            // A three-socket chip fills three rows that hold the same item. The vehicle is asked
            // for the chip's own index instead of using the row, so any of the three rows removes
            // the same chip. The list is still rebuilt on the row the player was on.
            int select = UiUtils.Is3Socket(item.ItemId) ? UiUtils.SearchItemIndexForVehicle(this._vehicleEntity, item) : id;
            if (!this._vehicleData.IsOverloadCapacity(false) && this._vehicleData.UpdateParameterRemoveItem(StatusVehicleData.ItemType.CHIP, select, 0, 0, 0))
            {
                this._state = MenuBase.MenuState.SAFETY;
                this.backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                List<string> param = new List<string>
                {
                    this._currentEquipItem.MasterData.PublicName
                };
                this._commonDialogComponent = this.LoadInstance(true);
                this._commonDialogComponent.OpenCautionYesNo("タイトル", this.GetMessageDialog(StatusVehicleMenu.MessageType.CAUTION_REMOVE_CAPACITY_SELF, param), delegate
                {
                    AkSoundEngine.PostEvent("Play_EquipmentVW_Remove", Singleton<CamController>.Instance.Camera.gameObject);
                    this._vehicleEntity.UnequipTraitChip(select);
                    this.RefreshEquipList(StatusVehicleMenu.ItemType.CHIP, id);
                    this._listControllerEquipChip.SetActive(true);
                    this.UpdateVehicleSp();
                    this.RefreshParameter(false);
                    this._state = MenuBase.MenuState.OPERATION;
                }, delegate
                {
                    this.CallBackDialog_Common();
                    this._state = MenuBase.MenuState.OPERATION;
                });
                return;
            }
            AkSoundEngine.PostEvent("Play_EquipmentVW_Remove", Singleton<CamController>.Instance.Camera.gameObject);
            this._vehicleEntity.UnequipTraitChip(select);
            this.RefreshEquipList(StatusVehicleMenu.ItemType.CHIP, id);
            this._listControllerEquipChip.SetActive(true);
            this.UpdateVehicleSp();
            this.RefreshParameter(false);
        }

        /// <summary>
        /// Leaves the slot list. The pop must use the same stack as the OnDecideSubMenu push, sub
        /// for the shop and main for the rest. The cursor then steps back to the sub menu column
        /// and the weapon, engine or chip title is popped.
        /// </summary>
        private void OnCancelEquipMenu_Common(int id)
        {
            if (this._menuType == StatusVehicleMenu.MenuType.SHOP)
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPopSub();
            }
            else
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPop();
            }
            Singleton<MenuCursor>.Instance.MoveBack();
            this._menuTitle.RemoveLastTitle();
        }

        /// <summary>
        /// Stores the focused inventory item and previews the change. The open inventory panel
        /// shows which equip list's selected slot the preview compares against, so only one of the
        /// three panels should be active at a time. The description then shows the new item next to
        /// the equipped one.
        /// </summary>
        private void UpdateEquipItem(ItemEntityBase item)
        {
            this._nextEquipItem = item;
            if (this._weaponListObj.activeSelf)
            {
                this._vehicleData.UpdateParameterCengeItem(this._nextEquipItem, this._listControllerEquipWeapon.GetChoiceFactorId());
            }
            else if (this._engineListObj.activeSelf)
            {
                this._vehicleData.UpdateParameterCengeItem(this._nextEquipItem, this._listControllerEquipEngine.GetChoiceFactorId());
            }
            else if (this._chipListObj.activeSelf)
            {
                this._vehicleData.UpdateParameterCengeItem(this._nextEquipItem, this._listControllerEquipChip.GetChoiceFactorId());
            }
            this.Description_Show(this._nextEquipItem);
        }

        private void OnFocusInventoryList_Common()
        {
            this.SetButtonGuide(StatusVehicleMenu.ButtonGuideType.INVENTORY);
        }

        /// <summary>
        /// After the preview, the title entry at index 3, which is the empty slot pushed by
        /// OnDecideEquipMenu_Common, shows sort name 0. Guide slot 1, the sort prompt of the
        /// inventory layout, shows sort name 1.
        /// </summary>
        private void OnFocusInventoryList_Weapon(int id)
        {
            this.UpdateEquipItem(((ListControllerParameterItem)this.listParamInventoryWeapon[id]).GetItem());
            this.OnFocusInventoryList_Common();
            this._menuTitle.Change(this._listControllerInventoryWeapon.GetNowSortName(0), 3);
            this._buttonGuide.SetTextGuide(1, this._listControllerInventoryWeapon.GetNowSortName(1));
        }

        private void OnFocusInventoryList_Engine(int id)
        {
            this.UpdateEquipItem(((ListControllerParameterItem)this.listParamInventoryEngine[id]).GetItem());
            this.OnFocusInventoryList_Common();
            this._menuTitle.Change(this._listControllerInventoryEngine.GetNowSortName(0), 3);
            this._buttonGuide.SetTextGuide(1, this._listControllerInventoryEngine.GetNowSortName(1));
        }

        private void OnFocusInventoryList_Chip(int id)
        {
            this.UpdateEquipItem(((ListControllerParameterItem)this.listParamInventoryChip[id]).GetItem());
            this.OnFocusInventoryList_Common();
            this._menuTitle.Change(this._listControllerInventoryChip.GetNowSortName(0), 3);
            this._buttonGuide.SetTextGuide(1, this._listControllerInventoryChip.GetNowSortName(1));
        }

        /// <summary>
        /// Runs the Equip chain for the chosen weapon. The id is the inventory row, and it is
        /// passed on unchanged to the cancel handler that returns to the slot list. A null item,
        /// such as the empty list placeholder, does nothing.
        /// </summary>
        private void OnDecideInventoryList_Weapon(int id)
        {
            this.UpdateEquipItem(((ListControllerParameterItem)this.listParamInventoryWeapon[id]).GetItem());
            if (this._nextEquipItem == null)
            {
                return;
            }
            // The mount type is captured before Equip, so the callback counts the equip under the
            // slot's type.
            MmItemVehicleWeapon.VehicleWeaponType type = this._vehicleEntity.Mounts[this._listControllerEquipWeapon.GetChoiceFactorId()].Type;
            switch (type)
            {
                case MmItemVehicleWeapon.VehicleWeaponType.NONE:
                    // A NONE mount reaching this point is treated as an error and throws.
                    throw new Exception("VehicleWeaponType is NONE");
                case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                case MmItemVehicleWeapon.VehicleWeaponType.SE:
                    // The callback runs only when the chain finishes. Only a true reply plays the
                    // sound, updates Sp and figures, raises the counter and returns to the slot
                    // list. A false reply leaves the inventory list open.
                    this.Equip(StatusVehicleMenu.ItemType.WEAPON, delegate (bool Reply)
                    {
                        if (Reply)
                        {
                            AkSoundEngine.PostEvent("Play_EquipmentVW", Singleton<CamController>.Instance.Camera.gameObject);
                            this.UpdateVehicleSp();
                            this.RefreshParameter(true);
                            string param;
                            switch (type)
                            {
                                case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                                    param = "SF_EQUIP_CANNON_COUNT";
                                    break;
                                case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                                    param = "SF_EQUIP_MACHINE_GUN_COUNT";
                                    break;
                                case MmItemVehicleWeapon.VehicleWeaponType.SE:
                                    param = "SF_EQUIP_SE_COUNT";
                                    break;
                                default:
                                    throw new Exception("VehicleWeaponType is unknown");
                            }
                            // One counter per weapon type is raised for each confirmed equip.
                            Singleton<GameManager>.Instance.IncrementFlag(param);
                            this.OnCancelInventoryList_Weapon(id);
                        }
                    });
                    return;
                default:
                    return;
            }
        }

        private void OnDecideInventoryList_Engine(int id)
        {
            this.UpdateEquipItem(((ListControllerParameterItem)this.listParamInventoryEngine[id]).GetItem());
            if (this._nextEquipItem == null)
            {
                return;
            }
            this.Equip(StatusVehicleMenu.ItemType.ENGINE, delegate (bool Reply)
            {
                if (Reply)
                {
                    AkSoundEngine.PostEvent("Play_EquipmentVW", Singleton<CamController>.Instance.Camera.gameObject);
                    this.UpdateVehicleSp();
                    this.RefreshParameter(false);
                    Singleton<GameManager>.Instance.IncrementFlag("SF_EQUIP_ENGINE_COUNT");
                    this.OnCancelInventoryList_Engine(id);
                }
            });
        }

        /// <summary>
        /// Same flow as the weapon and engine handlers, with the chip counter.
        /// </summary>
        private void OnDecideInventoryList_Chip(int id)
        {
            this.UpdateEquipItem(((ListControllerParameterItem)this.listParamInventoryChip[id]).GetItem());
            if (this._nextEquipItem == null)
            {
                return;
            }
            this.Equip(StatusVehicleMenu.ItemType.CHIP, delegate (bool Reply)
            {
                if (Reply)
                {
                    AkSoundEngine.PostEvent("Play_EquipmentVW", Singleton<CamController>.Instance.Camera.gameObject);
                    this.UpdateVehicleSp();
                    this.RefreshParameter(false);
                    Singleton<GameManager>.Instance.IncrementFlag("SF_EQUIP_TRAITCHIP_COUNT");
                    // Besides the counter, equipping this one chip id sets a separate flag.
                    if (this._nextEquipItem.ItemId == "VCID_W_ENGINE")
                    {
                        Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_EQUIP_VCID_W_ENGINE_FIRST_TIME");
                    }
                    this.OnCancelInventoryList_Chip(id);
                }
            });
        }

        /// <summary>
        /// Pops the two titles pushed by OnDecideEquipMenu_Common and drops the preview by
        /// reloading the figures.
        /// </summary>
        private void OnCancelInventoryList_Common()
        {
            this.RefreshParameter(false);
            this._menuTitle.RemoveLastTitle();
            this._menuTitle.RemoveLastTitle();
        }

        private void OnCancelInventoryList_Weapon(int id)
        {
            this.OnCancelInventoryList_Common();
            this._weaponListObj.SetActive(false);
            this._weaponEquipObj.SetActive(true);
            // The slot list is rebuilt on the slot that was being filled, not on the inventory
            // row, so the cursor comes back to where it left.
            this.RefreshEquipList(StatusVehicleMenu.ItemType.WEAPON, this._listControllerEquipWeapon.GetChoiceFactorId());
            this._listControllerEquipWeapon.SetActive(true);
        }

        private void OnCancelInventoryList_Engine(int id)
        {
            this.OnCancelInventoryList_Common();
            this._engineListObj.SetActive(false);
            this._engineEquipObj.SetActive(true);
            this.RefreshEquipList(StatusVehicleMenu.ItemType.ENGINE, this._listControllerEquipEngine.GetChoiceFactorId());
            this._listControllerEquipEngine.SetActive(true);
        }

        private void OnCancelInventoryList_Chip(int id)
        {
            this.OnCancelInventoryList_Common();
            this._chipListObj.SetActive(false);
            this._chipEquipObj.SetActive(true);
            this.RefreshEquipList(StatusVehicleMenu.ItemType.CHIP, this._listControllerEquipChip.GetChoiceFactorId());
            this._listControllerEquipChip.SetActive(true);
        }

        /// <summary>
        /// Picks the description layout by item class. Weapons and engines get _currentEquipItem
        /// for comparison, chips get no comparison, and null or any other item hides the
        /// description.
        /// </summary>
        private void Description_Show(ItemEntityBase item)
        {
            if (item is ItemVehicleWeaponEntity)
            {
                this._vehicleDescription.SetUpWeapon(item, false, this._currentEquipItem);
                return;
            }
            if (item is ItemVehicleEngineEntity)
            {
                this._vehicleDescription.SetUpEngine(item, false, this._currentEquipItem);
                return;
            }
            if (item is ItemVehicleTraitChipEntity)
            {
                this._vehicleDescription.SetUpChip(item);
                return;
            }
            this._vehicleDescription.HideAll();
        }

        private void Description_HideAll()
        {
            this._vehicleDescription.HideAll();
        }

        /// <summary>
        /// Toggles the description panel, bound to a function button on every list. The id
        /// parameter only fits the list callback signature and is not used.
        /// </summary>
        private void Description_Active_Switching(int id = -1)
        {
            if (this._vehicleDescription.gameObject.activeSelf)
            {
                this._vehicleDescription.gameObject.SetActive(false);
                return;
            }
            this._vehicleDescription.gameObject.SetActive(true);
        }

        /// <summary>
        /// Runs the equip checks in order: same item, three-socket room, replacement from a
        /// vehicle, this vehicle's capacity, then the owner's capacity when the item is taken from
        /// another vehicle. Each step may open a dialog and calls back when done. The first false
        /// or CANCEL ends the chain with completed(false), and a full pass runs Equip_Run and
        /// completed(true). Every ending sets OPERATION again.
        /// </summary>
        private void Equip(StatusVehicleMenu.ItemType type, UnityAction<bool> completed)
        {
            // SAFETY lasts while the dialogs of the chain are open. Each of the six endings below
            // sets OPERATION again.
            this._state = MenuBase.MenuState.SAFETY;
            // Holds the replacement result across the nested callbacks. The capacity steps and
            // Equip_Run read it after Equip_Replacement has set it.
            StatusVehicleMenu.EquipType ret = StatusVehicleMenu.EquipType.CANCEL;
            this.Equip_Equal(delegate (bool equal_ret)
            {
                if (equal_ret)
                {
                    this.Equip_3Socket(type, delegate (bool socket_ret)
                    {
                        if (socket_ret)
                        {
                            this.Equip_Replacement(delegate (StatusVehicleMenu.EquipType replacement_type)
                            {
                                ret = replacement_type;
                                if (ret == StatusVehicleMenu.EquipType.CANCEL)
                                {
                                    completed(false);
                                    this._state = MenuBase.MenuState.OPERATION;
                                    return;
                                }
                                // The capacity check runs for every equip that was not cancelled.
                                // The owner check follows only when the item comes from another
                                // vehicle.
                                this.Equip_Capacity_Self(type, delegate (bool capacity_ret)
                                {
                                    if (capacity_ret)
                                    {
                                        if (ret == StatusVehicleMenu.EquipType.EQUIP_REPLACEMENT_OTHER)
                                        {
                                            this.Equip_Capacity_Other(type, delegate (bool other_ret)
                                            {
                                                if (other_ret)
                                                {
                                                    this.Equip_Run(ret, type);
                                                    completed(true);
                                                    this._state = MenuBase.MenuState.OPERATION;
                                                    return;
                                                }
                                                completed(false);
                                                this._state = MenuBase.MenuState.OPERATION;
                                            });
                                            return;
                                        }
                                        this.Equip_Run(ret, type);
                                        completed(true);
                                        this._state = MenuBase.MenuState.OPERATION;
                                        return;
                                    }
                                    completed(false);
                                    this._state = MenuBase.MenuState.OPERATION;
                                });
                            });
                            return;
                        }
                        completed(false);
                        this._state = MenuBase.MenuState.OPERATION;
                    });
                    return;
                }
                completed(false);
                this._state = MenuBase.MenuState.OPERATION;
            });
        }

        /// <summary>
        /// Choosing the item already in the slot opens an OK notice and ends the chain with false.
        /// Any other item passes with true and no dialog.
        /// </summary>
        private void Equip_Equal(UnityAction<bool> callback)
        {
            if (this._currentEquipItem == this._nextEquipItem)
            {
                this.backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                this._commonDialogComponent = this.LoadInstance(false);
                this._commonDialogComponent.OpenOK("タイトル", this.GetMessageDialog(StatusVehicleMenu.MessageType.EQUIPPED, null), delegate
                {
                    this.CallBackDialog_Common();
                    callback(false);
                });
                return;
            }
            callback(true);
        }


        /// <summary>
        /// Sends back how the item will be equipped. An item on no vehicle gives EQUIP with no
        /// dialog. An item on this vehicle asks to move it within the vehicle and gives
        /// EQUIP_REPLACEMENT_SELF. An item on another vehicle asks to take it and gives
        /// EQUIP_REPLACEMENT_OTHER. No in either dialog gives CANCEL.
        /// </summary>
        private void Equip_Replacement(UnityAction<StatusVehicleMenu.EquipType> callback)
        {  
            if (this.IsOwner(this._nextEquipItem))
            {
                VehicleEntity owner = this.GetOwner(this._nextEquipItem);
                if (owner.EntityId == this._vehicleEntity.EntityId)
                {
                    this.backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                    List<string> list = new List<string>();
                    list.Add(this._nextEquipItem.MasterData.PublicName);
                    this._commonDialogComponent = this.LoadInstance(false);
                    // Chips use the socket wording and weapons and engines the slot wording. Both
                    // messages take one name.
                    StatusVehicleMenu.MessageType type = (this._nextEquipItem is ItemVehicleTraitChipEntity) ? StatusVehicleMenu.MessageType.REPLACEMENT_SOCKET : StatusVehicleMenu.MessageType.REPLACEMENT_SLOT;
                    this._commonDialogComponent.OpenYesNo("タイトル", this.GetMessageDialog(type, list), delegate
                    {
                        this.CallBackDialog_Common();
                        callback(StatusVehicleMenu.EquipType.EQUIP_REPLACEMENT_SELF);
                    }, delegate
                    {
                        this.CallBackDialog_Common();
                        callback(StatusVehicleMenu.EquipType.CANCEL);
                    });
                }
                else
                {
                    // The message takes three names in this order: the owning vehicle, the item,
                    // this vehicle. GetMessageDialog formats them as 0, 1 and 2.
                    this.backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                    List<string> otherParam = new List<string>
                {
                    owner.VehicleName,
                    this._nextEquipItem.MasterData.PublicName,
                    this._vehicleEntity.VehicleName
                };
                    this._commonDialogComponent = this.LoadInstance(false);
                    this._commonDialogComponent.OpenYesNo("タイトル", this.GetMessageDialog(StatusVehicleMenu.MessageType.REPLACEMENT_REMOVE, otherParam), delegate
                    {
                        this.CallBackDialog_Common();
                        callback(StatusVehicleMenu.EquipType.EQUIP_REPLACEMENT_OTHER);
                    }, delegate
                    {
                        this.CallBackDialog_Common();
                        callback(StatusVehicleMenu.EquipType.CANCEL);
                    });
                }
                return;
            }
            callback(StatusVehicleMenu.EquipType.EQUIP);
        }

        /// <summary>
        /// If the vehicle is already overloaded, with false passed, the step passes without a
        /// dialog. Otherwise, if the check with true reports an overload, a yes/no caution decides.
        /// With neither overload, it passes.
        /// </summary>
        private void Equip_Capacity_Self(StatusVehicleMenu.ItemType type, UnityAction<bool> callback)
        {
            if (this._vehicleData.IsOverloadCapacity(false))
            {
                callback(true);
                return;
            }
            if (this._vehicleData.IsOverloadCapacity(true))
            {
                this.backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                List<string> list = new List<string>();
                StatusVehicleMenu.MessageType messageType;
                // For chips the caution names the chip being replaced, the current item. For
                // weapons and engines it names the new item.
                if (type == StatusVehicleMenu.ItemType.CHIP)
                {
                    list.Add(this._currentEquipItem.MasterData.PublicName);
                    messageType = StatusVehicleMenu.MessageType.CAUTION_REMOVE_CAPACITY_SELF;
                }
                else
                {
                    list.Add(this._nextEquipItem.MasterData.PublicName);
                    messageType = StatusVehicleMenu.MessageType.CAUTION_EQUIP_CAPACITY;
                }
                this._commonDialogComponent = this.LoadInstance(true);
                this._commonDialogComponent.OpenCautionYesNo("タイトル", this.GetMessageDialog(messageType, list), delegate
                {
                    this.CallBackDialog_Common();
                    callback(true);
                }, delegate
                {
                    this.CallBackDialog_Common();
                    callback(false);
                });
                return;
            }
            callback(true);
        }

        /// <summary>
        /// Checks the capacity of the vehicle losing the item. A separate StatusVehicleData is
        /// built for the owner, so this screen's data panel is not changed. An owner already
        /// overloaded passes. Otherwise the item's index on the owner is found and removal is
        /// tested, and a problem opens a yes/no caution.
        /// </summary>
        private void Equip_Capacity_Other(StatusVehicleMenu.ItemType type, UnityAction<bool> callback)
        {
            VehicleEntity owner = this.GetOwner(this._nextEquipItem);
            StatusVehicleData statusVehicleData = new StatusVehicleData();
            statusVehicleData.SetVehicle(owner);
            if (statusVehicleData.IsOverloadCapacity(false))
            {
                callback(true);
                return;
            }
            // Stays -1 if the item is not found in the owner's lists. That value is then passed to
            // UpdateParameterRemoveItem unchanged.
            int itemIndex = -1;
            if (type == StatusVehicleMenu.ItemType.WEAPON)
            {
                List<ItemVehicleWeaponEntity> allWeapons = owner.GetAllWeapons(false, true);
                for (int i = 0; i < allWeapons.Count; i++)
                {
                    if (allWeapons[i] != null && allWeapons[i].EntityId == ((ItemVehicleWeaponEntity)this._nextEquipItem).EntityId)
                    {
                        itemIndex = i;
                        break;
                    }
                }
            }
            if (type == StatusVehicleMenu.ItemType.ENGINE)
            {
                IReadOnlyList<ItemVehicleEngineEntity> allEngines = owner.GetAllEngines(false, true);
                for (int j = 0; j < allEngines.Count; j++)
                {
                    if (allEngines[j] != null && allEngines[j].EntityId == ((ItemVehicleEngineEntity)this._nextEquipItem).EntityId)
                    {
                        itemIndex = j;
                        break;
                    }
                }
            }
            if (type == StatusVehicleMenu.ItemType.CHIP)
            {
                IReadOnlyList<ItemVehicleTraitChipEntity> allTraitChip = owner.GetAllTraitChip(true);
                for (int k = 0; k < allTraitChip.Count; k++)
                {
                    if (allTraitChip[k] != null && allTraitChip[k].EntityId == ((ItemVehicleTraitChipEntity)this._nextEquipItem).EntityId)
                    {
                        itemIndex = k;
                        break;
                    }
                }
            }
            // The cast converts by number, so this class's ItemType must keep WEAPON 0, ENGINE 1
            // and CHIP 2 in line with StatusVehicleData.ItemType.
            if (statusVehicleData.UpdateParameterRemoveItem((StatusVehicleData.ItemType)type, itemIndex, 0, 0, 0))
            {
                this.backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                List<string> param = new List<string>
            {
                owner.VehicleName,
                this._nextEquipItem.MasterData.PublicName
            };
                this._commonDialogComponent = this.LoadInstance(true);
                this._commonDialogComponent.OpenCautionYesNo("タイトル", this.GetMessageDialog(StatusVehicleMenu.MessageType.CAUTION_REMOVE_CAPACITY_OTHER, param), delegate
                {
                    this.CallBackDialog_Common();
                    callback(true);
                }, delegate
                {
                    this.CallBackDialog_Common();
                    callback(false);
                });
                return;
            }
            callback(true);
        }

        /// <summary>
        /// Only a chip that takes three sockets needs this check. It looks for three free sockets
        /// in a row around the selected row. If none are found, a caution ends the chain. If a run
        /// is found, its first socket is kept in equip3SocketIndex for Equip_Run.
        /// </summary>
        private void Equip_3Socket(StatusVehicleMenu.ItemType type, UnityAction<bool> callback)
        {
            // Reset first, so a value from an earlier equip cannot reach Equip_Run. It stays -1
            // for weapons, engines and single-socket chips.
            this.equip3SocketIndex = -1;
            if (type != StatusVehicleMenu.ItemType.CHIP)
            {
                callback(true);
                return;
            }
            if (!UiUtils.Is3Socket(this._nextEquipItem.ItemId))
            {
                callback(true);
                return;
            }
            // The chip slot list and the socket numbers line up one to one, because
            // RefreshEquipList gives a three-socket chip three rows. That lets the selected row be
            // used as a socket number.
            int select = this._listControllerEquipChip.GetChoiceFactorId();
            int startIndex = this.SearchFor3ConsecutiveSockets(select);
            if (startIndex == -1)
            {
                this.backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                this._commonDialogComponent = this.LoadInstance(true);
                List<string> param = new List<string>
            {
                this._nextEquipItem.MasterData.PublicName
            };
                this._commonDialogComponent.OpenCaution("タイトル", this.GetMessageDialog(StatusVehicleMenu.MessageType.CAUTION_3SOCKET, param), delegate
                {
                    this.CallBackDialog_Common();
                    callback(false);
                });
                return;
            }
            this.equip3SocketIndex = startIndex;
            callback(true);
        }

        /// <summary>
        /// Makes the change the chain agreed on. Three steps are done in order. First the engine in
        /// slot 1 is saved if the old chip allows a double engine. Then the old chip is freed if it
        /// takes three sockets. Then the item is equipped by type, after removing it from its owner
        /// for either replacement type. At the end, the saved engine is put back into slot 1 when
        /// both chips allow a double engine.
        /// </summary>
        private void Equip_Run(StatusVehicleMenu.EquipType equipType, StatusVehicleMenu.ItemType type)
        {
            ItemVehicleEngineEntity item = null;
            // Saved before anything changes, because swapping the chip can empty the second engine
            // slot. The last step uses it.
            if (type == StatusVehicleMenu.ItemType.CHIP && UiUtils.IsDoubleEngine((ItemVehicleTraitChipEntity)this._currentEquipItem))
            {
                item = this._vehicleEntity.GetAllEngines(false, true)[1];
            }
            // A three-socket chip is removed by its own index on the vehicle first. That frees all
            // three of its sockets before the new item takes the selected one.
            if (this._currentEquipItem != null && UiUtils.Is3Socket(this._currentEquipItem.ItemId))
            {
                IReadOnlyList<ItemVehicleTraitChipEntity> allTraitChip = this._vehicleEntity.GetAllTraitChip(true);
                for (int i = 0; i < allTraitChip.Count; i++)
                {
                    if (allTraitChip[i] != null && allTraitChip[i].EntityId == ((ItemVehicleTraitChipEntity)this._currentEquipItem).EntityId)
                    {
                        this._vehicleEntity.UnequipTraitChip(i);
                        break;
                    }
                }
            }
            switch (equipType)
            {
                case StatusVehicleMenu.EquipType.CANCEL:
                    break;
                case StatusVehicleMenu.EquipType.EQUIP:
                    if (type != StatusVehicleMenu.ItemType.WEAPON)
                    {
                        if (type != StatusVehicleMenu.ItemType.ENGINE)
                        {
                            if (type == StatusVehicleMenu.ItemType.CHIP)
                            {
                                // A three-socket chip goes to the start of the run found by
                                // Equip_3Socket. Any other chip goes to the selected row. For
                                // example, with a run found at sockets 2 to 4 while row 3 was
                                // chosen, the chip is equipped at 2.
                                int select = UiUtils.Is3Socket(this._nextEquipItem.ItemId) ? this.equip3SocketIndex : this._listControllerEquipChip.GetChoiceFactorId();
                                this._vehicleEntity.EquipTraitChip((ItemVehicleTraitChipEntity)this._nextEquipItem, select);
                            }
                        }
                        else
                        {
                            this._vehicleEntity.EquipEngine((ItemVehicleEngineEntity)this._nextEquipItem, this._listControllerEquipEngine.GetChoiceFactorId());
                        }
                    }
                    else
                    {
                        this._vehicleEntity.EquipWeapon((ItemVehicleWeaponEntity)this._nextEquipItem, this._listControllerEquipWeapon.GetChoiceFactorId());
                    }
                    break;
                case StatusVehicleMenu.EquipType.EQUIP_REPLACEMENT_OTHER:
                case StatusVehicleMenu.EquipType.EQUIP_REPLACEMENT_SELF:
                    {
                        // For both replacement types the item is first removed from its owner,
                        // found by entity id, and then equipped here. For a SELF replacement the
                        // owner is this vehicle, so the item moves from its old slot to the
                        // selected one.
                        VehicleEntity owner = this.GetOwner(this._nextEquipItem);
                        if (type != StatusVehicleMenu.ItemType.WEAPON)
                        {
                            if (type != StatusVehicleMenu.ItemType.ENGINE)
                            {
                                if (type == StatusVehicleMenu.ItemType.CHIP)
                                {
                                    IReadOnlyList<ItemVehicleTraitChipEntity> traitChip = owner.GetAllTraitChip(true);
                                    for (int l = 0; l < traitChip.Count; l++)
                                    {
                                        if (traitChip[l] != null && traitChip[l].EntityId == ((ItemVehicleTraitChipEntity)this._nextEquipItem).EntityId)
                                        {
                                            owner.UnequipTraitChip(l);
                                            break;
                                        }
                                    }
                                    int select = UiUtils.Is3Socket(this._nextEquipItem.ItemId) ? this.equip3SocketIndex : this._listControllerEquipChip.GetChoiceFactorId();
                                    this._vehicleEntity.EquipTraitChip((ItemVehicleTraitChipEntity)this._nextEquipItem, select);
                                }
                            }
                            else
                            {
                                IReadOnlyList<ItemVehicleEngineEntity> allEngines = owner.GetAllEngines(false, true);
                                for (int k = 0; k < allEngines.Count; k++)
                                {
                                    if (allEngines[k] != null && allEngines[k].EntityId == ((ItemVehicleEngineEntity)this._nextEquipItem).EntityId)
                                    {
                                        owner.UnequipEngine(k);
                                        break;
                                    }
                                }
                                this._vehicleEntity.EquipEngine((ItemVehicleEngineEntity)this._nextEquipItem, this._listControllerEquipEngine.GetChoiceFactorId());
                            }
                        }
                        else
                        {
                            List<ItemVehicleWeaponEntity> allWeapons = owner.GetAllWeapons(false, true);
                            for (int j = 0; j < allWeapons.Count; j++)
                            {
                                if (allWeapons[j] != null && allWeapons[j].EntityId == ((ItemVehicleWeaponEntity)this._nextEquipItem).EntityId)
                                {
                                    owner.UnequipWeapon(j);
                                    break;
                                }
                            }
                            this._vehicleEntity.EquipWeapon((ItemVehicleWeaponEntity)this._nextEquipItem, this._listControllerEquipWeapon.GetChoiceFactorId());
                            break;
                        }
                        break;
                    }
            }
            // item is set only when the old chip allowed a double engine. The engine comes back
            // only when the new chip allows it too. Otherwise the engine stays removed.
            if (type == StatusVehicleMenu.ItemType.CHIP && UiUtils.IsDoubleEngine((ItemVehicleTraitChipEntity)this._nextEquipItem) && UiUtils.IsDoubleEngine((ItemVehicleTraitChipEntity)this._currentEquipItem) && item != null)
            {
                this._vehicleEntity.EquipEngine(item, 1);
            }
        }

        /// <summary>
        /// Rebuilds one equip slot list from the vehicle and binds its callbacks. select is the row
        /// the cursor starts on. The state is SAFETY while building and is restored to the saved
        /// value afterwards, so a nested call inside a dialog callback does not change the outer
        /// state.
        /// </summary>
        private void RefreshEquipList(StatusVehicleMenu.ItemType type, int select = 0)
        {
            MenuBase.MenuState state = this._state;
            this._state = MenuBase.MenuState.SAFETY;
            List<ItemEntityBase> list = new List<ItemEntityBase>();
            switch (type)
            {
                case StatusVehicleMenu.ItemType.WEAPON:
                    {
                        // Five weapon slots are read, and mountIndex walks Mounts alongside them,
                        // so Mounts must have at least five entries.
                        for (int i = 0; i < 5; i++)
                        {
                            list.Add(this._vehicleEntity.GetWeapon(i));
                        }
                        this.listParamEquipWeapon = new List<ListControllerParameterBase>();
                        int mountIndex = 0;
                        foreach (ItemEntityBase itemEntityBase in list)
                        {
                            ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                            if (itemEntityBase == null)
                            {
                                // An empty slot shows a placeholder for its mount type. A NONE
                                // mount shows a fixed name with the seventh Initialize flag set,
                                // like a closed chip socket.
                                switch (this._vehicleEntity.Mounts[mountIndex].Type)
                                {
                                    case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                                        listControllerParameterItem.Initialize(ListController.FactorType.MENU_CANNON, "", false, -1, -1, 0, false, false);
                                        break;
                                    case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                                        listControllerParameterItem.Initialize(ListController.FactorType.MENU_MACHINEGUN, "", false, -1, -1, 0, false, false);
                                        break;
                                    case MmItemVehicleWeapon.VehicleWeaponType.SE:
                                        listControllerParameterItem.Initialize(ListController.FactorType.MENU_SE, "", false, -1, -1, 0, false, false);
                                        break;
                                    case MmItemVehicleWeapon.VehicleWeaponType.NONE:
                                        // The shared text key is used only for mounts of type
                                        // NONE.
                                        listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, TextUtils.GetMessage("ui_110_10_0070"), false, -1, -1, 0, true, false);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                listControllerParameterItem.SetItem(itemEntityBase);
                                listControllerParameterItem.Initialize(this.GetFactorType(itemEntityBase), itemEntityBase.MasterData.PublicName, false, -1, -1, 0, false, false);
                                ItemVehicleWeaponEntity itemVehicleWeaponEntity = (ItemVehicleWeaponEntity)itemEntityBase;
                                // The damage level sets the text colour: large is red, medium
                                // orange, small yellow. An undamaged part keeps the default
                                // colour.
                                if (itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
                                {
                                    listControllerParameterItem.SetTextColor(UiUtils.ColorType.RED);
                                }
                                else if (itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
                                {
                                    listControllerParameterItem.SetTextColor(UiUtils.ColorType.ORANGE);
                                }
                                else if (itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN)
                                {
                                    listControllerParameterItem.SetTextColor(UiUtils.ColorType.YELLOW);
                                }
                            }
                            this.listParamEquipWeapon.Add(listControllerParameterItem);
                            mountIndex++;
                        }
                        this._listControllerEquipWeapon.SetMode(ListController.Mode.MAIN_MENU, false);
                        // GET_VEHICLE binds only cancel, focus and the description toggle, so
                        // slots can be viewed but not changed or removed. The other types also
                        // bind decide and remove.
                        if (this._menuType == StatusVehicleMenu.MenuType.GET_VEHICLE)
                        {
                            this._listControllerEquipWeapon.Initialize(this.listParamEquipWeapon, select, 5, null, new ListController.CancelCallback(this.OnCancelEquipMenu_Common), new ListController.FocusCallback(this.OnFocusEquipMenu_Weapon), null, null, new ListController.FunctionCallback(this.Description_Active_Switching));
                            break;
                        }
                        this._listControllerEquipWeapon.Initialize(this.listParamEquipWeapon, select, 5, new ListController.DecideCallback(this.OnDecideEquipMenu_Weapon), new ListController.CancelCallback(this.OnCancelEquipMenu_Common), new ListController.FocusCallback(this.OnFocusEquipMenu_Weapon), new ListController.FunctionCallback(this.OnFunction1_Remove_Weapon), null, new ListController.FunctionCallback(this.Description_Active_Switching));
                        break;
                    }
                case StatusVehicleMenu.ItemType.ENGINE:
                    {
                        IReadOnlyList<ItemVehicleEngineEntity> allEngines = this._vehicleEntity.GetAllEngines(false, true);
                        // The second engine slot is listed only on a double-engine vehicle, so the
                        // list has one or two rows. list.Count is also the number of visible rows
                        // passed to Initialize.
                        for (int j = 0; j < 2; j++)
                        {
                            if (this._vehicleEntity.IsDoubleEngine() || j != 1)
                            {
                                if (allEngines[j] == null)
                                {
                                    list.Add(null);
                                }
                                else
                                {
                                    list.Add(allEngines[j]);
                                }
                            }
                        }
                        this.listParamEquipEngine = new List<ListControllerParameterBase>();
                        for (int index = 0; index < list.Count; index++)
                        {
                            ListControllerParameterItem engineParam = new ListControllerParameterItem();
                            engineParam.SetItem(list[index]);
                            string publicName = (list[index] == null) ? "" : list[index].MasterData.PublicName;
                            engineParam.Initialize(ListController.FactorType.MENU_ENGINE, publicName, false, -1, -1, 0, false, false);
                            // The damage colour is tested against allEngines by row. This lines up
                            // with list because row 1 exists only when the second slot is listed.
                            if (allEngines[index] != null)
                            {
                                ItemVehicleEngineEntity itemVehicleEngineEntity = (ItemVehicleEngineEntity)list[index];
                                if (itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
                                {
                                    engineParam.SetTextColor(UiUtils.ColorType.RED);
                                }
                                else if (itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
                                {
                                    engineParam.SetTextColor(UiUtils.ColorType.ORANGE);
                                }
                                else if (itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN)
                                {
                                    engineParam.SetTextColor(UiUtils.ColorType.YELLOW);
                                }
                            }
                            this.listParamEquipEngine.Add(engineParam);
                        }
                        this._listControllerEquipEngine.SetMode(ListController.Mode.MAIN_MENU, false);
                        if (this._menuType == StatusVehicleMenu.MenuType.GET_VEHICLE)
                        {
                            this._listControllerEquipEngine.Initialize(this.listParamEquipEngine, select, list.Count, null, new ListController.CancelCallback(this.OnCancelEquipMenu_Common), new ListController.FocusCallback(this.OnFocusEquipMenu_Engine), null, null, new ListController.FunctionCallback(this.Description_Active_Switching));
                            break;
                        }
                        this._listControllerEquipEngine.Initialize(this.listParamEquipEngine, select, list.Count, new ListController.DecideCallback(this.OnDecideEquipMenu_Engine), new ListController.CancelCallback(this.OnCancelEquipMenu_Common), new ListController.FocusCallback(this.OnFocusEquipMenu_Engine), new ListController.FunctionCallback(this.OnFunction1_Remove_Engine), null, new ListController.FunctionCallback(this.Description_Active_Switching));
                        break;
                    }
                case StatusVehicleMenu.ItemType.CHIP:
                    {
                        // Five chip sockets are read. Empty sockets become null entries, so list
                        // index equals socket number.
                        for (int k = 0; k < 5; k++)
                        {
                            if (this._vehicleEntity.GetTraitChip(k) == null)
                            {
                                list.Add(null);
                            }
                            else
                            {
                                list.Add(this._vehicleEntity.GetTraitChip(k));
                            }
                        }
                        this.listParamEquipChip = new List<ListControllerParameterBase>();
                        // Every wiring line is hidden first. Only the lines for three-socket chips
                        // found below are shown again.
                        foreach (GameObject gameObject in this._wiring)
                        {
                            gameObject.SetActive(false);
                        }
                        // Steps through sockets. A three-socket chip adds three rows with the same
                        // item and skips the two sockets it covers, so each socket still gets
                        // exactly one row. For example, a three-socket chip at socket 1 gives rows
                        // 1 to 3 and the loop goes on at socket 4.
                        int socketIndex = 0;
                        while (socketIndex < 5)
                        {
                            ListControllerParameterItem chipParam = new ListControllerParameterItem();
                            ListControllerParameterItem secondParam = null;
                            ListControllerParameterItem thirdParam = null;
                            // A closed socket shows a fixed name with the seventh Initialize flag
                            // set and holds no item. SearchFor3ConsecutiveSockets also treats it
                            // as a break.
                            if (this._vehicleEntity.Sockets[socketIndex].IsOpen)
                            {
                                if (list[socketIndex] != null && 
                                    UiUtils.Is3Socket(list[socketIndex].ItemId))
                                {
                                    secondParam = new ListControllerParameterItem();
                                    thirdParam = new ListControllerParameterItem();
                                    string chipName = list[socketIndex].MasterData.PublicName;
                                    chipParam.SetItem(list[socketIndex]);
                                    chipParam.Initialize(ListController.FactorType.MENU_CHARACTERSTIC_THREE, chipName, false, -1, -1, 0, false, false);
                                    // Two wiring lines, at the chip's first and second socket,
                                    // link its three rows. _wiring needs an entry at socketIndex +
                                    // 1.
                                    this._wiring[socketIndex].SetActive(true);
                                    secondParam.SetItem(list[socketIndex]);
                                    secondParam.Initialize(ListController.FactorType.MENU_CHARACTERSTIC_THREE, chipName, false, -1, -1, 0, false, false);
                                    this._wiring[socketIndex + 1].SetActive(true);
                                    thirdParam.SetItem(list[socketIndex]);
                                    thirdParam.Initialize(ListController.FactorType.MENU_CHARACTERSTIC_THREE, chipName, false, -1, -1, 0, false, false);
                                    socketIndex += 2;
                                }
                                else
                                {
                                    chipParam.SetItem(list[socketIndex]);
                                    string publicName = (list[socketIndex] == null) ? "" : list[socketIndex].MasterData.PublicName;
                                    chipParam.Initialize(ListController.FactorType.MENU_CHARACTERSTIC, publicName, false, -1, -1, 0, false, false);
                                }
                            }
                            else
                            {
                                chipParam.Initialize(ListController.FactorType.NAME_ONLY, TextUtils.GetMessage("ui_110_10_0071"), false, -1, -1, 0, true, false);
                            }
                            this.listParamEquipChip.Add(chipParam);
                            if (secondParam != null)
                            {
                                this.listParamEquipChip.Add(secondParam);
                            }
                            if (thirdParam != null)
                            {
                                this.listParamEquipChip.Add(thirdParam);
                            }
                            socketIndex++;
                        }
                        this._listControllerEquipChip.SetMode(ListController.Mode.MAIN_MENU, false);
                        // As with weapons, GET_VEHICLE can only view. The row count passed is 5
                        // whatever the row layout.
                        if (this._menuType == StatusVehicleMenu.MenuType.GET_VEHICLE)
                        {
                            this._listControllerEquipChip.Initialize(this.listParamEquipChip, select, 5, null, new ListController.CancelCallback(this.OnCancelEquipMenu_Common), new ListController.FocusCallback(this.OnFocusEquipMenu_Chip), null, null, new ListController.FunctionCallback(this.Description_Active_Switching));
                            break;
                        }
                        this._listControllerEquipChip.Initialize(this.listParamEquipChip, select, 5, new ListController.DecideCallback(this.OnDecideEquipMenu_Chip), new ListController.CancelCallback(this.OnCancelEquipMenu_Common), new ListController.FocusCallback(this.OnFocusEquipMenu_Chip), new ListController.FunctionCallback(this.OnFunction1_Remove_Chip), null, new ListController.FunctionCallback(this.Description_Active_Switching));
                        break;
                    }
            }
            this._state = state;
        }

        /// <summary>
        /// Rebuilds one inventory list, binds its callbacks and sets its sort options. The list
        /// always starts on row 0 with 9 visible rows. The state is saved, set to SAFETY while
        /// building and restored afterwards.
        /// </summary>
        public void RefreshInventoryList(StatusVehicleMenu.ItemType type)
        {
            MenuBase.MenuState state = this._state;
            this._state = MenuBase.MenuState.SAFETY;
            // order numbers the rows in inventory order. It is stored as a sort value, so the GET
            // sort can put the list back in the order items were obtained.
            int order = 0;
            IEnumerable<ItemEntityBase> source = new List<ItemEntityBase>();
            switch (type)
            {
                case StatusVehicleMenu.ItemType.WEAPON:
                    {
                        // Only weapons that fit the selected slot's mount type are shown. A NONE
                        // mount leaves the source empty, so the list shows just the placeholder.
                        MmItemVehicleWeapon.VehicleWeaponType weaponType = this._vehicleEntity.Mounts[this._listControllerEquipWeapon.GetChoiceFactorId()].Type;
                        switch (weaponType)
                        {
                            case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                                source = from entity in Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleWeaponEntity>().Cast<ItemVehicleWeaponEntity>()
                                         where entity.MasterData.Type == MmItemVehicleWeapon.VehicleWeaponType.CANNON
                                         select entity;
                                break;
                            case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                                source = from entity in Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleWeaponEntity>().Cast<ItemVehicleWeaponEntity>()
                                         where entity.MasterData.Type == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN
                                         select entity;
                                break;
                            case MmItemVehicleWeapon.VehicleWeaponType.SE:
                                source = from entity in Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleWeaponEntity>().Cast<ItemVehicleWeaponEntity>()
                                         where entity.MasterData.Type == MmItemVehicleWeapon.VehicleWeaponType.SE
                                         select entity;
                                break;
                            case MmItemVehicleWeapon.VehicleWeaponType.NONE:
                                break;
                            default:
                                break;
                        }
                        this.listParamInventoryWeapon = new List<ListControllerParameterBase>();
                        foreach (ItemEntityBase itemEntityBase in source)
                        {
                            ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                            listControllerParameterItem.SetItem(itemEntityBase);
                            // The last flag marks items that some vehicle already holds, as
                            // reported by IsOwner.
                            listControllerParameterItem.Initialize(this.GetFactorType(itemEntityBase), itemEntityBase.MasterData.PublicName, false, -1, -1, 0, false, this.IsOwner(itemEntityBase));
                            listControllerParameterItem.SetSortText(itemEntityBase.MasterData.SortName, "", "", "", "");
                            switch (((ItemVehicleWeaponEntity)itemEntityBase).MasterData.Type)
                            {
                                case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                                case MmItemVehicleWeapon.VehicleWeaponType.SE:
                                    // Cannon and SE rows store attack, defence, magazine, weight
                                    // and order as values A to E. Weight is scaled by 100 and
                                    // truncated to an int, so 1.25 becomes 125 and 0.999 becomes
                                    // 99. The sort options below must use the same positions.
                                    listControllerParameterItem.SetSortValue(((ItemVehicleWeaponEntity)itemEntityBase).Attack, ((ItemVehicleWeaponEntity)itemEntityBase).Defence, UiUtils.GetSortParamMagazine((ItemVehicleWeaponEntity)itemEntityBase), (int)(((ItemVehicleWeaponEntity)itemEntityBase).Weight * 100f), order);
                                    break;
                                case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                                    // Machine guns store weight in C and range in D instead of
                                    // magazine and weight. order stays in E.
                                    listControllerParameterItem.SetSortValue(((ItemVehicleWeaponEntity)itemEntityBase).Attack, ((ItemVehicleWeaponEntity)itemEntityBase).Defence, (int)(((ItemVehicleWeaponEntity)itemEntityBase).Weight * 100f), (int)((ItemVehicleWeaponEntity)itemEntityBase).MasterData.RangeDistance, order);
                                    break;
                                default:
                                    break;
                            }
                            order++;
                            ItemVehicleWeaponEntity itemVehicleWeaponEntity = (ItemVehicleWeaponEntity)itemEntityBase;
                            if (itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
                            {
                                listControllerParameterItem.SetTextColor(UiUtils.ColorType.RED);
                            }
                            else if (itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
                            {
                                listControllerParameterItem.SetTextColor(UiUtils.ColorType.ORANGE);
                            }
                            else if (itemVehicleWeaponEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN)
                            {
                                listControllerParameterItem.SetTextColor(UiUtils.ColorType.YELLOW);
                            }
                            this.listParamInventoryWeapon.Add(listControllerParameterItem);
                        }
                        // An empty result gets one name-only placeholder row with no item. The
                        // decide and focus handlers then see a null item.
                        if (this.listParamInventoryWeapon.Count == 0)
                        {
                            ListControllerParameterItem emptyParam = new ListControllerParameterItem();
                            emptyParam.Initialize(ListController.FactorType.NAME_ONLY, "選択できるものがありません", false, -1, -1, 0, true, false);
                            this.listParamInventoryWeapon.Add(emptyParam);
                        }
                        this._listControllerInventoryWeapon.ClearSortType();
                        // The GET sorts use VALUE_E because order was put in the fifth value for
                        // weapons. Engines put order in D and chips in A, and their GET sorts use
                        // those.
                        this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
                        this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
                        this._listControllerInventoryWeapon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
                        this._listControllerInventoryWeapon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
                        this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
                        this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
                        this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
                        this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
                        // The C and D options follow the value layout above: magazine and weight
                        // for cannon and SE, weight and range for machine guns.
                        switch (weaponType)
                        {
                            case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                            case MmItemVehicleWeapon.VehicleWeaponType.SE:
                                this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.ASCENDING));
                                this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
                                this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
                                this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
                                break;
                            case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                                this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
                                this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
                                this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
                                this._listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
                                break;
                            default:
                                break;
                        }
                        this._listControllerInventoryWeapon.SetMode(ListController.Mode.MAIN_MENU, false);
                        this._listControllerInventoryWeapon.Initialize(this.listParamInventoryWeapon, 0, 9, new ListController.DecideCallback(this.OnDecideInventoryList_Weapon), new ListController.CancelCallback(this.OnCancelInventoryList_Weapon), new ListController.FocusCallback(this.OnFocusInventoryList_Weapon), null, null, new ListController.FunctionCallback(this.Description_Active_Switching));
                        break;
                    }
                case StatusVehicleMenu.ItemType.ENGINE:
                    source = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleEngineEntity>();
                    this.listParamInventoryEngine = new List<ListControllerParameterBase>();
                    foreach (ItemEntityBase engineItem in source)
                    {
                        ListControllerParameterItem engineParam = new ListControllerParameterItem();
                        engineParam.SetItem(engineItem);
                        engineParam.Initialize(this.GetFactorType(engineItem), engineItem.MasterData.PublicName, false, -1, -1, 0, false, this.IsOwner(engineItem));
                        // Engine values: A is load capability times 100, B defence, C weight times
                        // 100, D order. For example, a load capability of 2.5 sorts as 250.
                        engineParam.SetSortValue((int)(((ItemVehicleEngineEntity)engineItem).LoadCapability * 100f), ((ItemVehicleEngineEntity)engineItem).Defence, (int)(((ItemVehicleEngineEntity)engineItem).Weight * 100f), order, -1);
                        engineParam.SetSortText(engineItem.MasterData.SortName, "", "", "", "");
                        order++;
                        ItemVehicleEngineEntity itemVehicleEngineEntity = (ItemVehicleEngineEntity)engineItem;
                        if (itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
                        {
                            engineParam.SetTextColor(UiUtils.ColorType.RED);
                        }
                        else if (itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN)
                        {
                            engineParam.SetTextColor(UiUtils.ColorType.ORANGE);
                        }
                        else if (itemVehicleEngineEntity.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN)
                        {
                            engineParam.SetTextColor(UiUtils.ColorType.YELLOW);
                        }
                        this.listParamInventoryEngine.Add(engineParam);
                    }
                    if (this.listParamInventoryEngine.Count == 0)
                    {
                        ListControllerParameterItem emptyEngineParam = new ListControllerParameterItem();
                        emptyEngineParam.Initialize(ListController.FactorType.NAME_ONLY, "選択できるものがありません", false, -1, -1, 0, true, false);
                        this.listParamInventoryEngine.Add(emptyEngineParam);
                    }
                    this._listControllerInventoryEngine.ClearSortType();
                    this._listControllerInventoryEngine.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
                    this._listControllerInventoryEngine.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
                    this._listControllerInventoryEngine.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
                    this._listControllerInventoryEngine.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
                    this._listControllerInventoryEngine.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.ASCENDING));
                    this._listControllerInventoryEngine.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.DESCENDING));
                    this._listControllerInventoryEngine.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
                    this._listControllerInventoryEngine.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
                    this._listControllerInventoryEngine.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
                    this._listControllerInventoryEngine.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
                    this._listControllerInventoryEngine.SetMode(ListController.Mode.MAIN_MENU, false);
                    this._listControllerInventoryEngine.Initialize(this.listParamInventoryEngine, 0, 9, new ListController.DecideCallback(this.OnDecideInventoryList_Engine), new ListController.CancelCallback(this.OnCancelInventoryList_Engine), new ListController.FocusCallback(this.OnFocusInventoryList_Engine), null, null, new ListController.FunctionCallback(this.Description_Active_Switching));
                    break;
                case StatusVehicleMenu.ItemType.CHIP:
                    source = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleTraitChipEntity>();
                    this.listParamInventoryChip = new List<ListControllerParameterBase>();
                    foreach (ItemEntityBase chipItem in source)
                    {
                        ListControllerParameterItem chipParam = new ListControllerParameterItem();
                        chipParam.SetItem(chipItem);
                        chipParam.Initialize(this.GetFactorType(chipItem), chipItem.MasterData.PublicName, false, -1, -1, 0, false, this.IsOwner(chipItem));
                        // Chips carry only order, in A. Their sort options are GET and name.
                        chipParam.SetSortValue(order, -1, -1, -1, -1);
                        chipParam.SetSortText(chipItem.MasterData.SortName, "", "", "", "");
                        order++;
                        this.listParamInventoryChip.Add(chipParam);
                    }
                    if (this.listParamInventoryChip.Count == 0)
                    {
                        ListControllerParameterItem emptyChipParam = new ListControllerParameterItem();
                        emptyChipParam.Initialize(ListController.FactorType.NAME_ONLY, "選択できるものがありません", false, -1, -1, 0, true, false);
                        this.listParamInventoryChip.Add(emptyChipParam);
                    }
                    this._listControllerInventoryChip.ClearSortType();
                    this._listControllerInventoryChip.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
                    this._listControllerInventoryChip.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
                    this._listControllerInventoryChip.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
                    this._listControllerInventoryChip.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
                    this._listControllerInventoryChip.SetMode(ListController.Mode.MAIN_MENU, false);
                    this._listControllerInventoryChip.Initialize(this.listParamInventoryChip, 0, 9, new ListController.DecideCallback(this.OnDecideInventoryList_Chip), new ListController.CancelCallback(this.OnCancelInventoryList_Chip), new ListController.FocusCallback(this.OnFocusInventoryList_Chip), null, null, new ListController.FunctionCallback(this.Description_Active_Switching));
                    break;
            }
            this._state = state;
        }

        /// <summary>
        /// Reloads the vehicle figures in the data panel. The flag goes to UpdateParameter, and
        /// only the weapon paths pass true.
        /// </summary>
        private void RefreshParameter(bool mountUpdateFlag = false)
        {
            this._vehicleData.UpdateParameter(mountUpdateFlag);
        }

        /// <summary>
        /// Looks for three open, free chip sockets in a row within two sockets of select. A socket
        /// with the current item counts as free, because Equip_Run removes that item first. Returns
        /// the first socket of the run, or -1. Any run it returns includes select.
        /// </summary>
        private int SearchFor3ConsecutiveSockets(int select)
        {
            int startIndex = -1;
            int count = 0;
            // The window starts two before select, but not below 0, and ends two after select or
            // at socket 4. For example, select 0 looks at 0 to 2, and select 4 looks at 2 to 4.
            int index = (select - 2 < 0) ? 0 : (select - 2);
            while (index < select + 3 && count < 3 && index < 5)
            {
                if (!this._vehicleEntity.Sockets[index].IsOpen)
                {
                    startIndex = -1;
                    count = 0;
                }
                else
                {
                    // This reads listParamEquipChip by socket number, which works because
                    // RefreshEquipList gives each socket one row.
                    ItemEntityBase item = ((ListControllerParameterItem)this.listParamEquipChip[index]).GetItem();
                    if (item != null && !(item == this._currentEquipItem))
                    {
                        startIndex = -1;
                        count = 0;
                    }
                    else
                    {
                        if (startIndex == -1)
                        {
                            startIndex = index;
                        }
                        count++;
                    }
                }
                index++;
            }
            // Fewer than three free sockets in a row gives -1. For example, with all sockets open,
            // another chip at socket 1 and select 3, sockets 2 to 4 are free and 2 is returned.
            // With select 2, socket 1 breaks the run and 2 to 4 gives 2 again.
            if (count <= 2)
            {
                startIndex = -1;
            }
            return startIndex;
        }

        /// <summary>
        /// Shows the weapon slot panel and rebuilds its list on row 0. The engine and chip versions
        /// below follow the same pattern.
        /// </summary>
        private void Make_ListEquipWeapon()
        {
            this._weaponEquipObj.SetActive(true);
            this.RefreshEquipList(StatusVehicleMenu.ItemType.WEAPON, 0);
        }

        /// <summary>
        /// The panel is shown before the list is built. UpdateEquipItem finds the active list
        /// through _weaponListObj.activeSelf, so the panel must be active by then.
        /// </summary>
        private void Make_ListInventoryWeapon()
        {
            this._weaponListObj.SetActive(true);
            this.RefreshInventoryList(StatusVehicleMenu.ItemType.WEAPON);
            this._listControllerInventoryWeapon.SetActive(true);
        }

        private void Make_ListEquipEngine()
        {
            this._engineEquipObj.SetActive(true);
            this.RefreshEquipList(StatusVehicleMenu.ItemType.ENGINE, 0);
        }

        private void Make_ListInventoryEngine()
        {
            this._engineListObj.SetActive(true);
            this.RefreshInventoryList(StatusVehicleMenu.ItemType.ENGINE);
            this._listControllerInventoryEngine.SetActive(true);
        }

        private void Make_ListEquipChip()
        {
            this._chipEquipObj.SetActive(true);
            this.RefreshEquipList(StatusVehicleMenu.ItemType.CHIP, 0);
        }

        private void Make_ListInventoryChip()
        {
            this._chipListObj.SetActive(true);
            this.RefreshInventoryList(StatusVehicleMenu.ItemType.CHIP);
            this._listControllerInventoryChip.SetActive(true);
        }

        /// <summary>
        /// Maps a vehicle item to its row style. A weapon gets the style for its type, an engine
        /// the engine style, a chip the chip style. A weapon type outside the three, or an item of
        /// another class, throws.
        /// </summary>
        private ListController.FactorType GetFactorType(ItemEntityBase itemEntity)
        {
            ListController.FactorType result;
            if (itemEntity is ItemVehicleWeaponEntity)
            {
                ItemVehicleWeaponEntity itemVehicleWeaponEntity = (ItemVehicleWeaponEntity)itemEntity;
                switch (itemVehicleWeaponEntity.MasterData.Type)
                {
                    case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                        result = ListController.FactorType.MENU_CANNON;
                        break;
                    case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                        result = ListController.FactorType.MENU_MACHINEGUN;
                        break;
                    case MmItemVehicleWeapon.VehicleWeaponType.SE:
                        result = ListController.FactorType.MENU_SE;
                        break;
                    default:
                        throw new Exception("対象外のタイプ");
                }
            }
            else if (itemEntity is ItemVehicleEngineEntity)
            {
                result = ListController.FactorType.MENU_ENGINE;
            }
            else
            {
                if (!(itemEntity is ItemVehicleTraitChipEntity))
                {
                    throw new Exception("対象外のアイテム");
                }
                result = ListController.FactorType.MENU_CHARACTERSTIC;
            }
            return result;
        }

        /// <summary>
        /// True when the item reports an owning vehicle through IVehicleOwnership. An item of a
        /// class other than the three throws. Equip_Replacement and the inventory mark rely on it.
        /// </summary>
        private bool IsOwner(ItemEntityBase itemEntity)
        {
            bool result;
            if (itemEntity is ItemVehicleWeaponEntity)
            {
                result = (((ItemVehicleWeaponEntity)itemEntity as VehicleEntity.IVehicleOwnership).GetOwner() != null);
            }
            else if (itemEntity is ItemVehicleEngineEntity)
            {
                result = (((ItemVehicleEngineEntity)itemEntity as VehicleEntity.IVehicleOwnership).GetOwner() != null);
            }
            else
            {
                if (!(itemEntity is ItemVehicleTraitChipEntity))
                {
                    throw new Exception("対象外のアイテム");
                }
                result = (((ItemVehicleTraitChipEntity)itemEntity as VehicleEntity.IVehicleOwnership).GetOwner() != null);
            }
            return result;
        }

        /// <summary>
        /// Returns the vehicle holding the item, or null for other item classes or an item with no
        /// owner. Callers check IsOwner first or get the owner from an item already known to be
        /// held.
        /// </summary>
        private VehicleEntity GetOwner(ItemEntityBase itemEntity)
        {
            if (itemEntity is ItemVehicleWeaponEntity)
            {
                return (itemEntity as VehicleEntity.IVehicleOwnership).GetOwner();
            }
            if (itemEntity is ItemVehicleEngineEntity)
            {
                return (itemEntity as VehicleEntity.IVehicleOwnership).GetOwner();
            }
            if (itemEntity is ItemVehicleTraitChipEntity)
            {
                return (itemEntity as VehicleEntity.IVehicleOwnership).GetOwner();
            }
            return null;
        }

        /// <summary>
        /// Returns the cursor to the target saved before a dialog opened and clears the saved
        /// target. Every dialog path that saves backupCursorTarget should end here.
        /// </summary>
        private void CallBackDialog_Common()
        {
            Singleton<MenuCursor>.Instance.Move(this.backupCursorTarget);
            this.backupCursorTarget = null;
        }

        /// <summary>
        /// Builds dialog text from the message table. Each name in param is wrapped in an orange
        /// colour tag in place, so the caller's list is changed. REPLACEMENT_REMOVE needs three
        /// names, CAUTION_REMOVE_CAPACITY_OTHER two, EQUIPPED none, and the rest one. A type not
        /// listed throws.
        /// </summary>
        private string GetMessageDialog(StatusVehicleMenu.MessageType type, List<string> param = null)
        {
            if (param != null)
            {
                for (int i = 0; i < param.Count; i++)
                {
                    param[i] = TextUtils.InsertColorTag(param[i], UiUtils.ColorType.ORANGE);
                }
            }
            switch (type)
            {
                case StatusVehicleMenu.MessageType.EQUIPPED:
                    return this._createMessageDictionary[type];
                case StatusVehicleMenu.MessageType.REPLACEMENT_SLOT:
                    return string.Format(this._createMessageDictionary[type], param[0]);
                case StatusVehicleMenu.MessageType.REPLACEMENT_SOCKET:
                    return string.Format(this._createMessageDictionary[type], param[0]);
                case StatusVehicleMenu.MessageType.REPLACEMENT_REMOVE:
                    return string.Format(this._createMessageDictionary[type], param[0], param[1], param[2]);
                case StatusVehicleMenu.MessageType.CAUTION_EQUIP_CAPACITY:
                    return string.Format(this._createMessageDictionary[type], param[0]);
                case StatusVehicleMenu.MessageType.CAUTION_REMOVE_CAPACITY_OTHER:
                    return string.Format(this._createMessageDictionary[type], param[0], param[1]);
                case StatusVehicleMenu.MessageType.CAUTION_REMOVE_CAPACITY_SELF:
                    return string.Format(this._createMessageDictionary[type], param[0]);
                case StatusVehicleMenu.MessageType.CAUTION_3SOCKET:
                    return string.Format(this._createMessageDictionary[type], param[0]);
                default:
                    throw new Exception("定義されていないメッセージ");
            }
        }

        /// <summary>
        /// Creates a dialog under the caution or normal anchor. SHOP and DECKUP get the IB dialog
        /// variant, and every other type the standard one.
        /// </summary>
        private CommonDialog LoadInstance(bool IsCaution)
        {
            GameObject parent = IsCaution ? this._dialogPosition_Caution : this._dialogPosition_Normal;
            CommonDialog result;
            switch (this._menuType)
            {
                case StatusVehicleMenu.MenuType.STATUS:
                    result = UiUtils.InstantiateCommonDialog(parent);
                    break;
                case StatusVehicleMenu.MenuType.DECKUP:
                    result = UiUtils.InstantiateCommonDialogForIB(parent);
                    break;
                case StatusVehicleMenu.MenuType.SHOP:
                    result = UiUtils.InstantiateCommonDialogForIB(parent);
                    break;
                case StatusVehicleMenu.MenuType.GET_VEHICLE:
                    result = UiUtils.InstantiateCommonDialog(parent);
                    break;
                default:
                    result = UiUtils.InstantiateCommonDialog(parent);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Hides the prebuilt STATUS screen without destroying it, so a later STATUS Open can reuse
        /// it.
        /// </summary>
        public static void Deactivate()
        {
            if (StatusVehicleMenu._instanceMainMenu != null)
            {
                StatusVehicleMenu._instanceMainMenu.SetActive(false);
            }
        }

        /// <summary>
        /// Filled once by Load and shared by every screen. The fallback branch of Open also builds
        /// its copy from it.
        /// </summary>
        private static GameObject statusVehicleMenuPrefab;

        /// <summary>
        /// The single STATUS screen, kept hidden between uses and never destroyed by HideMenu.
        /// </summary>
        private static GameObject _instanceMainMenu;

        /// <summary>
        /// The screen Open returned last. OnDestroy sets it to null, which makes UpdateVehicleName
        /// do nothing.
        /// </summary>
        private static StatusVehicleMenu _instance;
        /// <summary>Set by Open; runs once the menu has closed.</summary>
        private UnityAction _closeCallback;

        /// <summary>
        /// The cursor target Init moves into, such as the first sub menu entry.
        /// </summary>
        [SerializeField]
        private MenuCursorTarget _subMenuDefaultCursorTarget;

        [SerializeField]
        private MenuCursorTarget _defaultCursorTargetPaint;

        [SerializeField]
        private GameObject _weaponEquipObj;

        [SerializeField]
        private GameObject _engineEquipObj;

        [SerializeField]
        private GameObject _chipEquipObj;

        [SerializeField]
        private GameObject _paintObj;

        [SerializeField]
        private GameObject _renameObj;

        [SerializeField]
        private GameObject _weaponListObj;

        [SerializeField]
        private GameObject _engineListObj;

        [SerializeField]
        private GameObject _chipListObj;

        /// <summary>
        /// Shows the bound vehicle's figures and model. Most changes here go through it: previews,
        /// capacity checks and figure reloads.
        /// </summary>
        [SerializeField]
        private StatusVehicleData _vehicleData;

        [SerializeField]
        private StatusVehicleDescription _vehicleDescription;

        /// <summary>
        /// Shop mode rewires Up and Down on these entries in Init.
        /// </summary>
        [SerializeField]
        private MenuCursorTarget _subMenuWeapon;

        [SerializeField]
        private MenuCursorTarget _subMenuEngine;

        [SerializeField]
        private MenuCursorTarget _subMenuSpecials;

        [SerializeField]
        private MenuCursorTarget _subMenuPaint;

        [SerializeField]
        private MenuCursorTarget _subMenuRename;

        /// <summary>
        /// The L and R switch guide. SetChangeActive shows and hides it together with _canChange.
        /// </summary>
        [SerializeField]
        private GameObject _selectGuide;

        [SerializeField]
        private TMPro.TextMeshProUGUI _textSelectGuideLeft;

        [SerializeField]
        private TMPro.TextMeshProUGUI _textSelectGuideRight;

        /// <summary>
        /// Dialog anchors. LoadInstance picks the caution one for capacity and socket cautions and
        /// the normal one for other dialogs.
        /// </summary>
        [SerializeField]
        private GameObject _dialogPosition_Normal;

        [SerializeField]
        private GameObject _dialogPosition_Caution;

        /// <summary>
        /// Equip lists hold the vehicle's current slots. Their selected row gives the slot that
        /// Equip_Run and the previews use.
        /// </summary>
        [Header("リストコントローラ装備中兵器")]
        [SerializeField]
        private ListController _listControllerEquipWeapon;

        [Header("リストコントローラ装備中エンジン")]
        [SerializeField]
        private ListController _listControllerEquipEngine;

        [Header("リストコントローラ装備中特性チップ")]
        [SerializeField]
        private ListController _listControllerEquipChip;

        /// <summary>
        /// Inventory lists hold items that can be equipped. Their rows carry sort values set in
        /// RefreshInventoryList.
        /// </summary>
        [Header("リストコントローラ所持兵器")]
        [SerializeField]
        private ListController _listControllerInventoryWeapon;

        [Header("リストコントローラ所持エンジン")]
        [SerializeField]
        private ListController _listControllerInventoryEngine;

        [Header("リストコントローラ所持特性チップ")]
        [SerializeField]
        private ListController _listControllerInventoryChip;

        /// <summary>
        /// The vehicle being shown and edited. Setup replaces it on each vehicle switch.
        /// </summary>
        private VehicleEntity _vehicleEntity;

        private List<GameObject> _allSubMenuList;

        /// <summary>
        /// The item in the focused equip slot, or null for an empty slot. The Equip chain compares
        /// it to _nextEquipItem and replaces or removes it.
        /// </summary>
        private ItemEntityBase _currentEquipItem;

        /// <summary>
        /// The item focused in the inventory list, or null on the placeholder row. It is the item
        /// that Equip_Run puts on the vehicle.
        /// </summary>
        private ItemEntityBase _nextEquipItem;

        private GameObject _targetMenuObj;

        private StatusVehicleMenu.MenuType _menuType;

        /// <summary>
        /// Vehicles that L and R step through. Init picks them by MenuType: every vehicle in the
        /// shop, none for GET_VEHICLE, party members' last vehicles otherwise.
        /// </summary>
        private IReadOnlyList<VehicleEntity> _listChangeChassis;

        /// <summary>
        /// Position of _vehicleEntity in _listChangeChassis. ChangeCharacter wraps it with
        /// Mathf.Repeat.
        /// </summary>
        private int _currentChassisIndex;

        /// <summary>
        /// True only while a sub menu entry has focus and more than one vehicle can be reached.
        /// </summary>
        private bool _canChange;

        /// <summary>
        /// The last dialog opened. Each LoadInstance call replaces it.
        /// </summary>
        private CommonDialog _commonDialogComponent;

        /// <summary>
        /// Cursor target saved before a dialog. CallBackDialog_Common returns the cursor to it and
        /// clears it.
        /// </summary>
        private MenuCursorTarget backupCursorTarget;

        /// <summary>
        /// Row data for the equip lists, rebuilt by RefreshEquipList. The focus and remove handlers
        /// read them by row index.
        /// </summary>
        private List<ListControllerParameterBase> listParamEquipWeapon;

        private List<ListControllerParameterBase> listParamEquipEngine;

        private List<ListControllerParameterBase> listParamEquipChip;

        /// <summary>
        /// Row data for the inventory lists, rebuilt by RefreshInventoryList and read by row index
        /// in the inventory handlers.
        /// </summary>
        private List<ListControllerParameterBase> listParamInventoryWeapon;

        private List<ListControllerParameterBase> listParamInventoryEngine;

        private List<ListControllerParameterBase> listParamInventoryChip;

        /// <summary>
        /// Wiring lines between chip sockets. A three-socket chip at socket n shows entries n and
        /// n+1.
        /// </summary>
        [Header("3スロットチップ接続線")]
        [SerializeField]
        private GameObject[] _wiring;

        /// <summary>
        /// First socket of the three-socket run found by Equip_3Socket, or -1. Equip_Run reads it
        /// only for three-socket chips.
        /// </summary>
        private int equip3SocketIndex;

        /// <summary>
        /// Dialog text by message type. The texts are read when the object is built, so they are
        /// fixed for the life of the screen. GetMessageDialog uses them as format strings.
        /// </summary>
        private Dictionary<StatusVehicleMenu.MessageType, string> _createMessageDictionary = new Dictionary<StatusVehicleMenu.MessageType, string>
    {
        {
            StatusVehicleMenu.MessageType.LIST_COUNT_ZERO,
            "選択できるものがありません"
        },
        {
            StatusVehicleMenu.MessageType.EQUIPPED,
            TextUtils.GetMessage("ui_110_00_0080")
        },
        {
            StatusVehicleMenu.MessageType.REPLACEMENT_SLOT,
            TextUtils.GetMessage("ui_110_20_0081")
        },
        {
            StatusVehicleMenu.MessageType.REPLACEMENT_SOCKET,
            TextUtils.GetMessage("ui_110_20_0082")
        },
        {
            StatusVehicleMenu.MessageType.REPLACEMENT_REMOVE,
            TextUtils.GetMessage("ui_110_00_0081")
        },
        {
            StatusVehicleMenu.MessageType.CAUTION_EQUIP_CAPACITY,
            TextUtils.GetMessage("ui_110_20_0080")
        },
        {
            StatusVehicleMenu.MessageType.CAUTION_REMOVE_CAPACITY_OTHER,
            TextUtils.GetMessage("ui_110_20_0083")
        },
        {
            StatusVehicleMenu.MessageType.CAUTION_REMOVE_CAPACITY_SELF,
            TextUtils.GetMessage("ui_110_20_0084")
        },
        {
            StatusVehicleMenu.MessageType.CAUTION_3SOCKET,
            TextUtils.GetMessage("ui_110_20_0085")
        }
    };

        /// <summary>
        /// Prompt text for the button guide slots, read when the object is built. SetButtonGuide
        /// looks each one up by key.
        /// </summary>
        private Dictionary<StatusVehicleMenu.ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<StatusVehicleMenu.ButtonGuideMessage, string>
    {
        {
            StatusVehicleMenu.ButtonGuideMessage.DECISION,
            TextUtils.GetMessage("ui_000_00_0086")
        },
        {
            StatusVehicleMenu.ButtonGuideMessage.RETURN,
            TextUtils.GetMessage("ui_000_00_0087")
        },
        {
            StatusVehicleMenu.ButtonGuideMessage.DESCRIPTION,
            TextUtils.GetMessage("ui_000_00_0088")
        },
        {
            StatusVehicleMenu.ButtonGuideMessage.REMOVE,
            TextUtils.GetMessage("ui_100_00_0014")
        },
        {
            StatusVehicleMenu.ButtonGuideMessage.DEFAULT,
            TextUtils.GetMessage("ui_000_00_0090")
        },
        {
            StatusVehicleMenu.ButtonGuideMessage.CAMOUFLAGE,
            TextUtils.GetMessage("ui_110_10_0100")
        },
        {
            StatusVehicleMenu.ButtonGuideMessage.SORT,
            TextUtils.GetMessage("ui_000_00_0085")
        }
    };

        [SerializeField]
        private ButtonGuide _buttonGuide;

        /// <summary>
        /// The layout SetButtonGuide drew last. It lets the method skip a redraw when asked for the
        /// same layout.
        /// </summary>
        private StatusVehicleMenu.ButtonGuideType _currentButtonGuideType;

        /// <summary>
        /// The title stack. Sub menus, equip lists and the paint and rename panels push entries,
        /// and the matching cancel paths pop them.
        /// </summary>
        [Header("メニュータイトル")]
        [SerializeField]
        private MenuTitle _menuTitle;

        /// <summary>
        /// Title text for each level of the screen, read when the object is built.
        /// </summary>
        private Dictionary<StatusVehicleMenu.TitleType, string> _menuTitleDictionary = new Dictionary<StatusVehicleMenu.TitleType, string>
    {
        {
            StatusVehicleMenu.TitleType.TOP,
            TextUtils.GetMessage("ui_110_10_0010")
        },
        {
            StatusVehicleMenu.TitleType.WEAPON,
            TextUtils.GetMessage("ui_110_10_0000")
        },
        {
            StatusVehicleMenu.TitleType.ENGINE,
            TextUtils.GetMessage("ui_110_10_0001")
        },
        {
            StatusVehicleMenu.TitleType.CHIP,
            TextUtils.GetMessage("ui_110_10_0002")
        },
        {
            StatusVehicleMenu.TitleType.PAINT,
            TextUtils.GetMessage("ui_110_10_0003")
        },
        {
            StatusVehicleMenu.TitleType.RENAME,
            TextUtils.GetMessage("ui_110_10_0004")
        },
        {
            StatusVehicleMenu.TitleType.EQUIP,
            TextUtils.GetMessage("ui_110_00_0100")
        }
    };

        /// <summary>
        /// Chooses the prefab in Open, the vehicle list in Init, the cursor history stack and the
        /// dialog variant. GET_VEHICLE also makes the slot lists view only.
        /// </summary>
        public enum MenuType
        {
            STATUS,
            DECKUP,
            SHOP,
            GET_VEHICLE
        }

        /// <summary>
        /// The numbers must match StatusVehicleData.ItemType, because Equip_Capacity_Other casts
        /// between the two enums.
        /// </summary>
        public enum ItemType
        {
            WEAPON,
            ENGINE,
            CHIP
        }

        /// <summary>
        /// Keys for _createMessageDictionary. GetMessageDialog sets how many names each one takes.
        /// </summary>
        public enum MessageType
        {
            EQUIPPED,
            REPLACEMENT_SLOT,
            REPLACEMENT_SOCKET,
            REPLACEMENT_REMOVE,
            CAUTION_EQUIP_CAPACITY,
            CAUTION_REMOVE_CAPACITY_OTHER,
            CAUTION_REMOVE_CAPACITY_SELF,
            CAUTION_3SOCKET,
            LIST_COUNT_ZERO
        }

        /// <summary>
        /// The result of Equip_Replacement. CANCEL ends the chain, EQUIP is a plain equip, and the
        /// two replacement values make Equip_Run remove the item from its owner first.
        /// </summary>
        public enum EquipType
        {
            CANCEL,
            EQUIP,
            EQUIP_REPLACEMENT_OTHER,
            EQUIP_REPLACEMENT_SELF
        }

        /// <summary>
        /// Layouts for SetButtonGuide. NONE is last, so the first value, CANCEL_ONLY, is what the
        /// field holds before any call.
        /// </summary>
        public enum ButtonGuideType
        {
            CANCEL_ONLY,
            CANCEL_DECISION,
            SELECT_COLOR,
            SELECT_RENAME,
            EQUIP_NOT_ITEM,
            EQUIP_ITEM,
            EQUIP_GET_VEHICLE,
            INVENTORY,
            NONE
        }

        /// <summary>
        /// Keys for the prompt texts in _buttonGuideDictionary.
        /// </summary>
        public enum ButtonGuideMessage
        {
            DECISION,
            RETURN,
            DESCRIPTION,
            REMOVE,
            DEFAULT,
            CAMOUFLAGE,
            SORT
        }

        /// <summary>
        /// Keys for _menuTitleDictionary. TOP is the base of the stack that Init sets.
        /// </summary>
        public enum TitleType
        {
            TOP,
            WEAPON,
            ENGINE,
            CHIP,
            PAINT,
            RENAME,
            EQUIP
        }
    }
}
