/*
 * Shows the status screen of the main menu: up to three party members with their vehicles, a dog
 * slot, HUD counters, a per-slot row of state icons and a button guide that changes with the
 * focused slot. Load builds one hidden copy ahead of time, and Open either reuses that copy or
 * instantiates a new one under the given root; both paths end in Init, which fills the slots and
 * places the cursor. Open stores the shown menu in a static field, which UpdateVehicleName and the
 * decide handlers rely on. The focus handlers switch the guide, and the decide handlers fade this
 * menu out, open a sub-menu and, when it returns, refresh the slots and fade back in.
 */
using Pritavex.Character;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Core;
using Pritavex.Item;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Pritavex.UI.MainMenu
{

    public class StatusMenu : MenuBase
    {

        /// <summary>
        /// Does nothing on a second call. The prefab is loaded once, and one inactive copy with no
        /// parent is kept in the preload fields for Open to reuse.
        /// </summary>
        public static void Load()
        {
            if (statusPrefab == null)
            {
                statusPrefab = Resources.Load<GameObject>("Prefabs/Status/Status");
            }
            if(_instanceGameObjectPreLoad == null)
            {
                var instance = Instantiate(statusPrefab);
                instance.name = "UI_MAINMENU_STATUS";
                instance.SetActive(false);
                _instancePreLoad = instance.GetComponent<StatusMenu>();
                _instanceGameObjectPreLoad = instance;
            }

        }
   
        /// <summary>
        /// When fromMainMenu is true, Load must already have run, because the preloaded copy is
        /// reparented and shown instead of a new one being made. Otherwise a fresh copy of
        /// statusPrefab is created under root, which also needs Load to have set the prefab. Either
        /// way the static _instance points at the menu being opened, and user input stays locked
        /// until Init has finished.
        /// </summary>
        public static StatusMenu Open(Transform root, UnityAction callback, bool fromMainMenu = false)
        {
            Singleton<MenuCursor>.Instance.LockUserInput();

            var prefab = statusPrefab;
            if(fromMainMenu)
            {
                _instanceGameObject = _instanceGameObjectPreLoad;
                _instance = _instancePreLoad;

                _instanceGameObject.transform.SetParent(root);
                // Scale is set back to one after SetParent, because reparenting under a scaled
                // root may leave the preloaded copy at another scale.
                _instanceGameObject.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
                _instanceGameObject.SetActive(true);

            }
            else
            {
                _instanceGameObject = Instantiate(prefab, root);
                _instance = _instanceGameObject.GetComponent<StatusMenu>();
            }

            // The state and alpha are reset on every open, since a reused preloaded copy still
            // holds whatever values it had when it was last closed.
            _instance._state = MenuState.INIT;
            _instance._canvasGroup.alpha = 0f;
            _instance._menuRoot = root;
            _instance.Callback = callback;

            _instance.Init();

            Singleton<MenuCursor>.Instance.UnlockUserInput();

            return _instance;
        }

        /// <summary>
        /// Static so other code can refresh the vehicle names without a reference to the menu. It
        /// works only on the last opened instance and returns quietly when none is open.
        /// </summary>
        public static void UpdateVehicleName()
        {
            if (_instance == null) return;

            foreach (var status in _instance._partyCharaStatus)
            {
                status.UpdateVehicleName();
            }
        }

        /// <summary>
        /// Rewrites all six guide slots only when the requested type differs from the cached one,
        /// so repeated focus events on the same kind of slot cost nothing. The cache starts at
        /// CANCEL_ONLY, the enum's zero value, so Init requests NONE first to force one full write.
        /// A type that is not listed falls to the default branch and hides every slot.
        /// </summary>
        private void SetButtonGuide(ButtonGuideType type)
        {
            if (_currentButtonGuideType != type)
            {
                _currentButtonGuideType = type;
                switch (type)
                {
                    case ButtonGuideType.CANCEL_ONLY:
                        // Slot 0 shows the return label on the B icon and slots 1 to 5 are hidden,
                        // so every earlier layout is fully overwritten.
                        _buttonGuide.InitializeElement(0, true,                          _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(1, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(2, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(3, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(4, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(5, false,                         "",                           "",                     false);
                        break;
                    case ButtonGuideType.CANCEL_DECISION:
                        _buttonGuide.InitializeElement(0, true,                          _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(1, true,                          _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
                        _buttonGuide.InitializeElement(2, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(3, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(4, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(5, false,                         "",                           "",                     false);
                        break;
                    case ButtonGuideType.CANCEL_EQUIPMENTN:
                        _buttonGuide.InitializeElement(0, true,                         _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(1, true,                          _buttonGuideDictionary[ButtonGuideMessage.EQUIPMENT],     UiUtils.IconType.TYPE_A, false, false);
                        _buttonGuide.InitializeElement(2, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(3, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(4, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(5, false,                         "",                           "",                     false);
                        break;
                    case ButtonGuideType.CANCEL_SKILL:
                        _buttonGuide.InitializeElement(0, true,                         _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(1, true,                          _buttonGuideDictionary[ButtonGuideMessage.SKILL],     UiUtils.IconType.TYPE_A, false, false);
                        _buttonGuide.InitializeElement(2, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(3, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(4, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(5, false,                         "",                           "",                     false);
                        break;
                    case ButtonGuideType.BOARDING_CANCEL:
                        // In the boarding layouts the boarding label takes slot 0 on the X icon
                        // and return moves to slot 1, so the slot order is not the same as in the
                        // cancel-only layouts.
                        _buttonGuide.InitializeElement(0, true,                         _buttonGuideDictionary[ButtonGuideMessage.BOARDING], UiUtils.IconType.TYPE_X, false, false);
                        _buttonGuide.InitializeElement(1, true,                         _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(2, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(3, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(4, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(5, false,                         "",                           "",                     false);
                        break;
                    case ButtonGuideType.BOARDING_CANCEL_EQUIPMENT:
                        _buttonGuide.InitializeElement(0, true,                         _buttonGuideDictionary[ButtonGuideMessage.BOARDING], UiUtils.IconType.TYPE_X, false, false);
                        _buttonGuide.InitializeElement(1, true,                         _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(2, true,                          _buttonGuideDictionary[ButtonGuideMessage.EQUIPMENT],     UiUtils.IconType.TYPE_A, false, false);
                        _buttonGuide.InitializeElement(3, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(4, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(5, false,                         "",                           "",                     false);
                        break;
                    case ButtonGuideType.BOARDING_CANCEL_SKILL:
                        _buttonGuide.InitializeElement(0, true,                         _buttonGuideDictionary[ButtonGuideMessage.BOARDING], UiUtils.IconType.TYPE_X, false, false);
                        _buttonGuide.InitializeElement(1, true,                         _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(2, true,                          _buttonGuideDictionary[ButtonGuideMessage.SKILL],     UiUtils.IconType.TYPE_A, false, false);
                        _buttonGuide.InitializeElement(3, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(4, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(5, false,                         "",                           "",                     false);
                        break;
                    default:
                        _buttonGuide.InitializeElement(0, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(1, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(2, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(3, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(4, false,                         "",                           "",                     false);
                        _buttonGuide.InitializeElement(5, false,                         "",                           "",                     false);
                        break;
                }
            }
        }

        /// <summary>
        /// Order matters: the guide is cleared, the 3D render position is set before
        /// RefreshPartyMembers reads it, the HUD is updated and MenuIn starts before the cursor is
        /// placed. The first cursor target is the first slot's vehicle target when the first party
        /// member has a last vehicle, and its human target otherwise. This reads the first element
        /// of both the party list and the slot list, so both are expected to be non-empty.
        /// </summary>
        void Init()
        {
            SetButtonGuide(ButtonGuideType.NONE);

            // This is assigned on every open, so a position passed to SetRender3DPos before Open
            // is replaced here.
            _uiRender3DPos = Const.UI_RENDER3D_POS_STATUS;

            var members = Singleton<GameManager>.Instance.GetAllPartyMembers();
            RefreshPartyMembers();

            UpdateHud();

            MenuIn();

            MenuCursorTarget cursorTarget;
            if (members.FirstOrDefault().GetLastVehicle() != null)
            {
                cursorTarget = _partyCharaStatus.FirstOrDefault().MenuCursorTargetVehicle;
            }
            else
            {
                cursorTarget = _partyCharaStatus.FirstOrDefault().MenuCursorTargetHuman;
            }

            // MoveInto is used when the cursor already has a current target, and ResetCurrent when
            // it has none, so that a fresh cursor gets a starting point.
            if (Singleton<MenuCursor>.Instance.Current)
            {
                Singleton<MenuCursor>.Instance.MoveInto(cursorTarget);
            }
            else
            {
                Singleton<MenuCursor>.Instance.ResetCurrent(cursorTarget);
            }
        }

        #region Events

        /// <summary>
        /// Asks the light controller for the 3D model lights to be shown while this menu runs;
        /// MenuEnd sends the matching hide request.
        /// </summary>
        public override void MenuStart()
        {
            Singleton<LightControllerForUI3DModels>.Instance.ShowRequest();
            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
        }

        public override void MenuEnd()
        {
            Singleton<LightControllerForUI3DModels>.Instance.HideRequest();
        }
        #endregion

        /// <summary>
        /// The three HUD counters are read once on each Init and are not updated again while the
        /// menu stays open.
        /// </summary>
        void UpdateHud()
        {
            _survivalDaysInMenuController.UpdateSurvivalDays();
            _goldInMenuController.UpdateGold();
            _deathMeterInMenuController.UpdateDeathMeter();
        }

        /// <summary>
        /// Clears the static reference that Open set, so UpdateVehicleName stops reaching a
        /// destroyed menu. The check uses Unity's object truth test, which is false for a destroyed
        /// object.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_instance)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Fills exactly three character slots by index; party members after the third are not
        /// shown. With two members, for example, slots 0 and 1 get members 0 and 1 and slot 2 is
        /// set up with null and Vector3.zero. vehicleUpdate is passed only to filled slots, and the
        /// vehicle sub-menu callback sets it to true. The dog slot gets the dog party value or
        /// null, and the icon row is rebuilt last so it matches the new slots.
        /// </summary>
        public void RefreshPartyMembers(bool vehicleUpdate = false)
        {
            var members = Singleton<GameManager>.Instance.GetAllPartyMembers();
            
            for (int i = 0; i < 3; i++)
            {
                if (i < members.Count)
                {
                    _partyCharaStatus[i].Setup(members[i], _uiRender3DPos, vehicleUpdate);
                }
                else
                {
                    _partyCharaStatus[i].Setup(null, Vector3.zero);
                }
            }

            if (Singleton<GameManager>.Instance.GetDogPartyMembers() != null)
            {
                _partyDogStatus.Setup(Singleton<GameManager>.Instance.GetDogPartyMembers());
            }
            else
            {
                _partyDogStatus.Setup(null);
            }
            IconRefresh();
        }

        /// <summary>
        /// Replaces the render position used by later RefreshPartyMembers calls; slots that are
        /// already set up are not moved until the next refresh.
        /// </summary>
        public void SetRender3DPos(Vector3 setPos)
        {
            _uiRender3DPos = setPos;
        }

        /// <summary>
        /// Sets the five icons of each of the three slots. In the iron base scene, in empty slots
        /// and for members with no last vehicle, all five are off. Otherwise orange and red follow
        /// the vehicle's damage condition and cannot both be on, ride-on and ride-off are always
        /// opposite, and the distance icon shows when the member can neither ride nor is riding.
        /// Example: CanRide false and IsRiding false turn on the distance and ride-off icons.
        /// </summary>
        public void IconRefresh()
        {
            var memberList = Singleton<GameManager>.Instance.GetAllPartyMembers();
            for (int i = 0; i < 3; i++)
            {
                if (i < memberList.Count)
                {
                    if (Singleton<MapJumpManager>.Instance.CurrentSceneName != Const.IRONBASE_SCENE)
                    {
                        var vehicle = memberList[i].GetLastVehicle();
                        if (vehicle != null)
                        {
                            // The damage condition is asked for twice, once for each colour, and
                            // only MEDIUM_BROKEN and LARGE_BROKEN light an icon; any other
                            // condition leaves both off.
                            var isBrokenOrange =
                                vehicle.RequestDamagedCondition() ==
                                BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN; //損壊度_オレンジ
                            var isBrokenRed =
                                vehicle.RequestDamagedCondition() ==
                                BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN; //損壊度_レッド
                            var isDistant = !memberList[i].CanRide && !memberList[i].IsRiding; //遠距離
                            var isRideOn = memberList[i].IsRiding; // 搭乗中か。

                            _breakIconOrange[i].SetActive(isBrokenOrange);
                            _breakIconRed[i].SetActive(isBrokenRed);
                            _distantIcon[i].SetActive(isDistant);
                            _rideOnIcon[i].SetActive(isRideOn);
                            _rideOffIcon[i].SetActive(!isRideOn);
                        }
                        else
                        {
                            _breakIconOrange[i].SetActive(false);
                            _breakIconRed[i].SetActive(false);
                            _distantIcon[i].SetActive(false);
                            _rideOnIcon[i].SetActive(false);
                            _rideOffIcon[i].SetActive(false);
                        }
                    }
                    else
                    {
                        _breakIconOrange[i].SetActive(false);
                        _breakIconRed[i].SetActive(false);
                        _distantIcon[i].SetActive(false);
                        _rideOnIcon[i].SetActive(false);
                        _rideOffIcon[i].SetActive(false);
                    }
                }
                else
                {
                    _breakIconOrange[i].SetActive(false);
                    _breakIconRed[i].SetActive(false);
                    _distantIcon[i].SetActive(false);
                    _rideOnIcon[i].SetActive(false);
                    _rideOffIcon[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// An empty slot only offers return. A filled slot also offers skill, plus boarding when
        /// the scene is not the iron base, which matches OnDecideBoarding doing nothing in that
        /// scene.
        /// </summary>
        public void OnFocus_Human(PartyCharaStatus charaStatus)
        {
            if (Singleton<MapJumpManager>.Instance.CurrentSceneName == Const.IRONBASE_SCENE)
            {
                if (charaStatus.HumanEntity == null)
                {
                    SetButtonGuide(ButtonGuideType.CANCEL_ONLY);
                }
                else
                {
                    SetButtonGuide(ButtonGuideType.CANCEL_SKILL);
                }
            }
            else
            {
                if (charaStatus.HumanEntity == null)
                {
                    SetButtonGuide(ButtonGuideType.CANCEL_ONLY);
                }
                else
                {
                    SetButtonGuide(ButtonGuideType.BOARDING_CANCEL_SKILL);
                }
            }
        }

        /// <summary>
        /// Equipment is offered only when the slot has a member and that member has a last vehicle,
        /// which are the same conditions OnDecideVehicle checks before it opens anything.
        /// </summary>
        public void OnFocus_Vehicle(PartyCharaStatus charaStatus)
        {
            if (Singleton<MapJumpManager>.Instance.CurrentSceneName == Const.IRONBASE_SCENE)
            {
                if (charaStatus.HumanEntity == null || charaStatus.HumanEntity.GetLastVehicle() == null)
                {
                    SetButtonGuide(ButtonGuideType.CANCEL_ONLY);
                }
                else
                {
                    SetButtonGuide(ButtonGuideType.CANCEL_EQUIPMENTN);
                }
            }
            else
            {
                if (charaStatus.HumanEntity == null || charaStatus.HumanEntity.GetLastVehicle() == null)
                {
                    SetButtonGuide(ButtonGuideType.CANCEL_ONLY);
                }
                else
                {
                    SetButtonGuide(ButtonGuideType.BOARDING_CANCEL_EQUIPMENT);
                }
            }
        }

        /// <summary>
        /// The dog slot never offers boarding, in any scene.
        /// </summary>
        public void OnFocus_Dog(PartyDogStatus dogStatus)
        {
            if(dogStatus.HumanEntity!=null)
            {
                SetButtonGuide(ButtonGuideType.CANCEL_SKILL);
            }
            else
            {
                SetButtonGuide(ButtonGuideType.CANCEL_ONLY);
            }
        }

        /// <summary>
        /// MenuOut is started but not waited for, so the vehicle sub-menu opens under the same root
        /// while this menu fades out. The callback refreshes with vehicleUpdate true, so the slots
        /// pick up changes made in the vehicle screen, and then fades this menu back in.
        /// </summary>
        public void OnDecideVehicle(PartyCharaStatus charaStatus)
        {
            if (charaStatus.HumanEntity != null && charaStatus.HumanEntity.GetLastVehicle() != null)
            {
                StartCoroutine(MenuOut());
                StatusVehicleMenu.Open(charaStatus.HumanEntity.GetLastVehicle(), StatusVehicleMenu.MenuType.STATUS, _menuRoot, () =>
                {
                    RefreshPartyMembers(true);
                    MenuIn();
                });
            }
        }

        /// <summary>
        /// Does nothing for an empty slot. Otherwise it follows the same pattern as OnDecideVehicle
        /// with the human status sub-menu, and refreshes without the vehicle update flag.
        /// </summary>
        public void OnDecideHuman(PartyCharaStatus charaStatus)
        {
            if (charaStatus.HumanEntity != null)
            {
                StartCoroutine(MenuOut());
                StatusHumanMenu.Open(charaStatus.HumanEntity, StatusHumanMenu.MenuType.STATUS, _menuRoot, () =>
                {
                    RefreshPartyMembers();
                    MenuIn();
                });
            }
        }
        /// <summary>
        /// The dog opens the same human status sub-menu as a party member, passed the dog slot's
        /// entity.
        /// </summary>
        public void OnDecideDog(PartyDogStatus dogStatus)
        {
            if (dogStatus.HumanEntity != null)
            {
                StartCoroutine(MenuOut());
                StatusHumanMenu.Open(dogStatus.HumanEntity, StatusHumanMenu.MenuType.STATUS, _menuRoot, () =>
                {
                    RefreshPartyMembers();
                    MenuIn();
                });
            }
        }

        /// <summary>
        /// Returns without action in the iron base scene and when GameManager reports no vehicle
        /// entities, so the menu stays open and nothing changes.
        /// </summary>
        public void OnDecideBoarding()
        {
            if (Singleton<MapJumpManager>.Instance.CurrentSceneName == Const.IRONBASE_SCENE) return;

            if (Singleton<GameManager>.Instance.GetAllVehicleEntities().Length == 0)
            {
                return;
            }

            StartCoroutine(MenuOut());
            BoardingMenu.Open(_menuRoot, () =>
            {
                RefreshPartyMembers();
                MenuIn();
            });
        }

        /// <summary>
        /// Closing runs as a coroutine so that the fade-out can finish before the callback runs.
        /// </summary>
        public void OnCancelCommon()
        {
            StartCoroutine(HideMenu());
        }

        /// <summary>
        /// Input is locked for the whole close. The fade-out finishes first, then the caller's
        /// callback runs, and only then does the cursor move back, so the callback sees the menu
        /// already hidden.
        /// </summary>
        protected override IEnumerator HideMenu()
        {
            Singleton<MenuCursor>.Instance.LockUserInput();
            yield return StartCoroutine(MenuOut());
            Callback?.Invoke();
            Singleton<MenuCursor>.Instance.MoveBack();
            Singleton<MenuCursor>.Instance.UnlockUserInput();
        }

        /// <summary>
        /// Only hides the preloaded copy and keeps it, so a later Load finds it still set and
        /// builds no second copy.
        /// </summary>
        public static void Deactivate()
        {
            if (_instanceGameObjectPreLoad != null)
            {
                _instanceGameObjectPreLoad.SetActive(false);
            }
        }

        // -------------------------------------------------------------------
        // private properties
        // -------------------------------------------------------------------

        static GameObject statusPrefab = null;
        /// <summary>
        /// The preload pair is filled by Load and reused by Open with fromMainMenu; the pair below
        /// it holds the menu currently open, whichever way it was made.
        /// </summary>
        static GameObject _instanceGameObjectPreLoad;
        static StatusMenu _instancePreLoad;
        static GameObject _instanceGameObject;
        static StatusMenu _instance;
        /// <summary>Set by Open; runs once the menu has closed.</summary>
        private UnityAction Callback;

        /// <summary>
        /// Indexed 0 to 2 by RefreshPartyMembers and IconRefresh, so the list needs at least three
        /// entries.
        /// </summary>
        [SerializeField] List<PartyCharaStatus> _partyCharaStatus = default;
        [SerializeField] PartyDogStatus _partyDogStatus = default;

        /// <summary>
        /// The five icon arrays are indexed by party slot 0 to 2 in IconRefresh and each need at
        /// least three elements.
        /// </summary>
        [SerializeField] GameObject[] _rideOnIcon = default;
        [SerializeField] GameObject[] _rideOffIcon = default;
        [SerializeField] GameObject[] _breakIconOrange = default;
        [SerializeField] GameObject[] _breakIconRed = default;
        [SerializeField] GameObject[] _distantIcon= default;

        [SerializeField] SurvivalDaysInMenuController _survivalDaysInMenuController = default;
        [SerializeField] GoldInMenuController _goldInMenuController = default;
        [SerializeField] DeathMeterInMenuController _deathMeterInMenuController = default;

        /// <summary>
        /// Position handed to each slot's Setup for its 3D render; Init sets it from the status
        /// constant and SetRender3DPos can replace it.
        /// </summary>
        Vector3 _uiRender3DPos = default;

        //ボタンガイド
        enum ButtonGuideType
        {
            CANCEL_ONLY,        //戻る
            CANCEL_DECISION,    //戻る、決定
            CANCEL_EQUIPMENTN,  //戻る、装備品
            CANCEL_SKILL,  //戻る、スキル
            BOARDING_CANCEL,//乗る、戻る
            BOARDING_CANCEL_EQUIPMENT,//乗る、戻る、装備品
            BOARDING_CANCEL_SKILL,//乗る、戻る、スキル
            /// <summary>
            /// NONE has no case of its own in SetButtonGuide and falls to the default branch, which
            /// hides all six slots.
            /// </summary>
            NONE,//なし
        }
        /// <summary>
        /// Keys for the localized labels in _buttonGuideDictionary that SetButtonGuide places in
        /// the guide slots.
        /// </summary>
        private enum ButtonGuideMessage
        {
            DECISION,
            RETURN,
            BOARDING,
            EQUIPMENT,
            SKILL
        }

        private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary;

        [SerializeField] ButtonGuide _buttonGuide = default;
        /// <summary>
        /// The layout last written by SetButtonGuide; it holds its enum default, CANCEL_ONLY, until
        /// the first write.
        /// </summary>
        private ButtonGuideType _currentButtonGuideType;

        // -------------------------------------------------------------------
        // constructor
        // -------------------------------------------------------------------
        public StatusMenu()
        {
            // The labels are looked up when the component object is constructed, so each instance,
            // preloaded or newly made, has them before SetButtonGuide reads them. Each key used in
            // SetButtonGuide must be present here, or the dictionary lookup throws.
            _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
            {
                { ButtonGuideMessage.DECISION, TextUtils.GetMessage("ui_000_00_0086") },
                { ButtonGuideMessage.RETURN, TextUtils.GetMessage("ui_000_00_0087") },
                { ButtonGuideMessage.BOARDING, TextUtils.GetMessage("ui_110_00_0200") },
                { ButtonGuideMessage.EQUIPMENT, TextUtils.GetMessage("ui_110_00_0201") },
                { ButtonGuideMessage.SKILL, TextUtils.GetMessage("ui_110_00_0202") },
            };
        }
    }

    /// <summary>
    /// Plain holder of vehicle figures with public fields and no behaviour; the menu code above
    /// does not read or write it.
    /// </summary>
    public class VehicleStatusParam
    {
        public int attack;
        public int defense;
        public float weight;
        public float engineLoadCapability;
        public int resistancesFire;
        public int resistancesLightning;
        public int resistancesSonic;
        public int resistancesCold;
        public int resistancesBeam;
        public int secretAim;

    }

}
