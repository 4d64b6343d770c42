/*
 * Runs the party-formation screen that comes before a sortie. Open loads the prefab under a given
 * root, fills three character slots and one dog slot from the game manager, and places the menu
 * cursor on the departure button. Choosing a slot opens a list popup that rebinds a vehicle or
 * swaps, adds or removes a party member, then refreshes the slots. Departure goes through a
 * time-of-day popup and a travel-point list, then Sortie sets the clock and GoSequence fades out
 * and hands "scene,point" to the caller's callback. Popups share the selected slot, the listed
 * entities and the cursor history, so each push must be matched by a pop before MoveBack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// デッキアップ画面
    /// </summary>
    public class DeckUpMenu : MenuBase
    {
        /// <summary>
        /// Holds the most recently opened menu; each Open overwrites it, and OnDestroy clears it.
        /// </summary>
        private static DeckUpMenu _instance;

        /// <summary>
        /// パーティメンバのステータス表示
        /// </summary>
        [SerializeField]
        List<PartyCharaStatus> _partyCharaStatus;
        /// <summary>
        /// Status view for the dog slot, filled by RefreshPartyDog with the dog party member or
        /// null.
        /// </summary>
        [SerializeField]
        private PartyDogStatus _partyDogStatus;
        /// <summary>  
        /// 初期カーソルターゲット(出発ボタン)
        /// </summary>
        [SerializeField]
        private MenuCursorTarget _defaultCursorTarget;
        /// <summary>
        /// 初期カーソルターゲット(犬ポップアップ)
        /// </summary>
        [SerializeField]
        private MenuCursorTarget _defaultCursorTargetDogPopUp;
        /// <summary>
        /// 初期カーソルターゲット(出撃時間ポップアップ)
        /// </summary>
        [SerializeField]
        private MenuCursorTarget _defaultCursorTargetSortiePopUp;
        /// <summary>
        /// 犬ポップアップ
        /// </summary>
        [SerializeField]
        private Animator _popUpDog;
        /// <summary>
        /// 出撃ポップアップ
        /// </summary>
        [SerializeField]
        private GameObject _popUpSortie;
        /// <summary>
        /// Every text here gets the same join or leave prompt in OnDecide_Dog before the dog popup
        /// animates in.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] _textPopUpDog;
        [HeaderAttribute("ダイヤログ生成位置")]
        [SerializeField]
        GameObject _dialogRootObject;
        /// <summary>
        /// Destination list shown after a sortie time is picked; its decide callback supplies the
        /// scene and point used by GoSequence.
        /// </summary>
        [SerializeField]
        TravelPointList _travelPointList;
        /// <summary>
        /// Default scene name; DecideCallBack overwrites it with the destination chosen in the
        /// travel-point list.
        /// </summary>
        [SerializeField]
        [Header("出撃先シーン名")]
        string _seneName = "Z01";
        /// <summary>
        /// Default point name, joined to the scene name with a comma when the scene-move callback
        /// runs, e.g. "Z01,Z01_0000".
        /// </summary>
        [SerializeField]
        [Header("出撃先ポイント名")]
        string _pointName = "Z01_0000";
        /// <summary>
        /// Hour passed to TimeUtils.TimeSpecification with zero minutes and seconds when the
        /// morning sortie is chosen.
        /// </summary>
        [SerializeField]
        [Header("出撃朝の時間")]
        int _morningTime = 8;
        /// <summary>
        /// Hour used the same way for the night sortie, e.g. 20 sets the clock to 20:00:00.
        /// </summary>
        [SerializeField]
        [Header("出撃夜の時間")]
        int _nightTime = 20;
        /// <summary>
        /// NOW leaves the game clock unchanged; MORNING and NIGHT set it to the hours above.
        /// </summary>
        enum SortieType { NOW, MORNING, NIGHT }
        /// <summary>
        /// Set by the three OnDecide_Sortie_* handlers before the travel-point list opens, and read
        /// in Sortie once a destination is confirmed.
        /// </summary>
        private SortieType _sortieType;
        /// <summary>
        /// 選択中のキャラのインスタンスにアクセスする
        /// </summary>
        private PartyCharaStatus _currentChara;

        /// <summary>
        /// シーン移動用
        /// </summary>
        private UnityAction<string> _callback_Go;

        /// <summary>
        /// Snapshot of the vehicle rows last shown, in row order, so the index the list returns
        /// maps straight back to a vehicle.
        /// </summary>
        IReadOnlyList<Character.VehicleEntity> _vehicleList;
        /// <summary>
        /// Snapshot of the human rows last shown, in row order; an index equal to its Count means
        /// the trailing remove row.
        /// </summary>
        IReadOnlyList<Character.HumanEntity> _humanList;

        private MenuVehicleElement _currentVehicleElement;
        private MenuHumanElement _currentHumanElement;

        /// <summary>
        /// Caution dialog created under _dialogRootObject when sortie or removal is refused; its
        /// close callback restores the cursor.
        /// </summary>
        private CommonDialog _commonDialogComponent;
        /// <summary>
        /// Cursor target saved before a caution dialog opens, so CallBackDialog_Common can return
        /// the cursor there and then clear it.
        /// </summary>
        private MenuCursorTarget backupCursorTarget;

        /// <summary>
        /// 初期化
        /// </summary>
        public static DeckUpMenu Open(Transform root, UnityAction callback, UnityAction<string> callback_Go)
        {
            // User input stays locked while the prefab is instantiated and initialised, so no
            // cursor move can land on a half-built menu.
            Core.Singleton<MenuCursor>.Instance.LockUserInput();

            // The prefab is parented to root, and the DeckUpMenu component on it becomes the
            // shared instance.
            _instance = Instantiate(Resources.Load<GameObject>("Prefabs/DeckUp/DeckUp2")
                , root).GetComponent<DeckUpMenu>();

            // These values are set before Init, because Init calls MenuIn and the cursor code,
            // which may read the state, alpha, root and callbacks.
            _instance._state = MenuState.INIT;
            // Alpha starts at 0, so the screen stays invisible until MenuIn in Init runs.
            _instance._canvasGroup.alpha = 0;
            _instance._menuRoot = root;
            // Handed to the base class as the hide-complete callback, separate from callback_Go,
            // which receives the destination when the party departs.
            _instance._onHideComplete = callback;
            _instance._callback_Go = callback_Go;

            _instance.Init();

            // Input is unlocked only after Init has placed the cursor on the departure button.
            Core.Singleton<MenuCursor>.Instance.UnlockUserInput();

            return _instance;
        }

        [SerializeField]
        private ButtonGuide _buttonGuide;

        /// <summary>
        /// Each value names one fixed set of controller hints; NONE matches no case in
        /// SetButtonGuide, so it builds nothing.
        /// </summary>
        private enum ButtonGuideType
        {
            SORTIE,
            TIME_SELECT,
            CHARACTER_JOIN,
            CHARACTER_NOT_JOIN,
            DOG_JOIN,
            DOG_NOT_JOIN_EXISTS,
            DOG_NOT_JOIN_NOT_EXISTS,
            NONE,
        }

        /// <summary>
        /// Remembers the last hint set that was built, so focusing the same kind of slot again does
        /// not rebuild the guide.
        /// </summary>
        private ButtonGuideType _currentButtonGuideType = ButtonGuideType.NONE;

        private enum ButtonGuideMessage
        {
            DECISION,
            RETURN,
            SORTIE,
            FORMATION,
            EQUIPMENT,
        }

        /// <summary>
        /// Built with each new instance, so the texts are fetched from Core.TextUtils when the menu
        /// is created.
        /// </summary>
        private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
        {
            {  ButtonGuideMessage.DECISION,  Core.TextUtils.GetMessage("ui_000_00_0086")},
            {  ButtonGuideMessage.RETURN,  Core.TextUtils.GetMessage("ui_000_00_0087")},
            {  ButtonGuideMessage.SORTIE,  Core.TextUtils.GetMessage("ui_220_00_0001")},
            {  ButtonGuideMessage.FORMATION,  Core.TextUtils.GetMessage("ui_220_00_0020")},
            {  ButtonGuideMessage.EQUIPMENT,  Core.TextUtils.GetMessage("ui_220_00_0021")},
        };

        /// <summary>
        /// Keys for the list-row texts and caution messages used in the popups and dialogs.
        /// </summary>
        private enum MessageType
        {
            LIST_COUNT_ZERO,
            LIST_REMOVE_VEHICLE,
            LIST_REMOVE_HUMAN,
            DOG_PT_IN,
            DOG_PT_OUT,
            PT_COUNT_ZERO,
            PT_HP_ZERO,
        };

        private Dictionary<MessageType, string> _createMessageDictionary = new Dictionary<MessageType, string>()
        {
            {  MessageType.LIST_COUNT_ZERO,  Core.TextUtils.GetMessage("ui_220_00_0086")},
            {  MessageType.LIST_REMOVE_VEHICLE,  Core.TextUtils.GetMessage("ui_220_00_0080")},
            {  MessageType.LIST_REMOVE_HUMAN,  Core.TextUtils.GetMessage("ui_220_00_0081")},
            {  MessageType.DOG_PT_IN,  Core.TextUtils.GetMessage("ui_220_00_0082")},
            {  MessageType.DOG_PT_OUT,  Core.TextUtils.GetMessage("ui_220_00_0083")},
            {  MessageType.PT_COUNT_ZERO,  Core.TextUtils.GetMessage("ui_220_00_0084")},
            {  MessageType.PT_HP_ZERO,  Core.TextUtils.GetMessage("ui_220_00_0085")},
        };

        /// <summary>
        /// ボタンガイドUIのセット
        /// </summary>
        /// <param name="type"></param>
        private void SetButtonGuide(ButtonGuideType type)
        {
            // The guide is only rebuilt when the kind of hint changes; repeated focus events for
            // the same kind return at once.
            if (_currentButtonGuideType != type)
            {
                _currentButtonGuideType = type;
                // Every case sets all six guide elements, 0 to 5, and switches off the unused ones
                // with empty text, so no hint from the previous set is left showing.
                switch (type)
                {
                    // Departure button: element 0 is return on B and element 1 is decide on A.
                    case ButtonGuideType.SORTIE:
                        _buttonGuide.InitializeElement(
                            0,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.RETURN],
                            UiUtils.IconType.TYPE_B,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            1,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.DECISION],
                            UiUtils.IconType.TYPE_A,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            2,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            3,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            4,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            5,
                            false,
                            "",
                            ""
                        );

                        break;
                    // Time-select popup: same layout as SORTIE, but the A hint reads sortie
                    // instead of decide.
                    case ButtonGuideType.TIME_SELECT:
                        _buttonGuide.InitializeElement(
                            0,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.RETURN],
                            UiUtils.IconType.TYPE_B,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            1,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.SORTIE],
                            UiUtils.IconType.TYPE_A,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            2,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            3,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            4,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            5,
                            false,
                            "",
                            ""
                        );
                        break;
                    // Occupied slot: element 0 adds equipment on X, followed by return on B and
                    // formation on A.
                    case ButtonGuideType.CHARACTER_JOIN:
                        _buttonGuide.InitializeElement(
                            0,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.EQUIPMENT],
                            UiUtils.IconType.TYPE_X,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            1,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.RETURN],
                            UiUtils.IconType.TYPE_B,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            2,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.FORMATION],
                            UiUtils.IconType.TYPE_A,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            3,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            4,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            5,
                            false,
                            "",
                            ""
                        );
                        break;
                    // Empty slot, or a slot with no vehicle when focused from the vehicle side:
                    // equipment is left out, leaving return and formation.
                    case ButtonGuideType.CHARACTER_NOT_JOIN:
                       _buttonGuide.InitializeElement(
                            0,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.RETURN],
                            UiUtils.IconType.TYPE_B,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            1,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.FORMATION],
                            UiUtils.IconType.TYPE_A,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            2,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            3,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            4,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            5,
                            false,
                            "",
                            ""
                        );
                        break;
                    // Dog in the party: same three hints as an occupied character slot.
                    case ButtonGuideType.DOG_JOIN:
                        _buttonGuide.InitializeElement(
                            0,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.EQUIPMENT],
                            UiUtils.IconType.TYPE_X,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            1,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.RETURN],
                            UiUtils.IconType.TYPE_B,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            2,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.FORMATION],
                            UiUtils.IconType.TYPE_A,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            3,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            4,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            5,
                            false,
                            "",
                            ""
                        );
                        break;
                    // Dog entity exists but is not in the party: return and formation only.
                    case ButtonGuideType.DOG_NOT_JOIN_EXISTS:
                        _buttonGuide.InitializeElement(
                            0,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.RETURN],
                            UiUtils.IconType.TYPE_B,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            1,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.FORMATION],
                            UiUtils.IconType.TYPE_A,
                            false,
                            false
                        );

                        _buttonGuide.InitializeElement(
                            2,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            3,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            4,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            5,
                            false,
                            "",
                            ""
                        );
                        break;
                    // No dog entity at all: only return is shown, matching OnDecide_Dog, which
                    // only plays a fail sound in this state.
                    case ButtonGuideType.DOG_NOT_JOIN_NOT_EXISTS:
                        _buttonGuide.InitializeElement(
                            0,
                            true,
                            _buttonGuideDictionary[ButtonGuideMessage.RETURN],
                            UiUtils.IconType.TYPE_B,
                            false,
                            false
                        );
                        _buttonGuide.InitializeElement(
                            1,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            2,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            3,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            4,
                            false,
                            "",
                            ""
                        );

                        _buttonGuide.InitializeElement(
                            5,
                            false,
                            "",
                            ""
                        );
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 画面の初期化
        /// </summary>
        private void Init()
        {
            // The dialog root is switched on so later caution dialogs created under it can be
            // seen.
            _dialogRootObject.gameObject.SetActive(true);
            
            SetButtonGuide(ButtonGuideType.NONE);

            // dogUpdate is true on first display, so the dog slot is filled along with the three
            // character slots.
            RefreshPartyMembers(dogUpdate: true);

            MenuIn();
            // If the cursor already has a current target, it moves into the departure button and
            // keeps history; otherwise the cursor is reset to start at it.
            if (Core.Singleton<MenuCursor>.Instance.Current)
            {
                Core.Singleton<MenuCursor>.Instance.MoveInto(_defaultCursorTarget);
            }
            else
            {
                Core.Singleton<MenuCursor>.Instance.ResetCurrent(_defaultCursorTarget);
            }

        }

        /// <summary>
        /// 開始
        /// </summary>
        public override void MenuStart()
        {
            // Asks the shared light controller for UI 3D models to show, and MenuEnd asks it to
            // hide, so each start is paired with an end.
            Core.Singleton<LightControllerForUI3DModels>.Instance.ShowRequest();

            Core.Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void MenuEnd()
        {
            Core.Singleton<LightControllerForUI3DModels>.Instance.HideRequest();
        }

        /// <summary>
        /// 終了
        /// </summary>
        protected override void OnDestroy()
        {
            // Only the static reference is cleared here, so a later Open creates a fresh instance.
            if (_instance)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// パーティメンバの更新
        /// </summary>
        /// <param name="vehicleUpdate">乗り物更新か</param>
        /// <param name="dogUpdate">ドッグの更新か</param>
        public void RefreshPartyMembers(bool vehicleUpdate = false, bool dogUpdate = false)
        {
            // 最新状態で再取得
            var members = Core.Singleton<Core.GameManager>.Instance.GetAllPartyMembers(false);

            // パーティメンバの数だけ
            for (int i = 0; i < 3; i++)
            {
                // 既存メンバーの場所
                if (i < members.Count)
                {
                    // 設定
                    _partyCharaStatus[i].Setup(members[i], Core.Const.UI_RENDER3D_POS_STATUS, vehicleUpdate);
                }
                else
                {
                    // 空欄情報
                    _partyCharaStatus[i].Setup(null, Vector3.zero, false);
                }
            }

            // 犬
            if (dogUpdate)
            {
                RefreshPartyDog();
            }

        }

        /// <summary>
        /// パーティ犬の更新
        /// </summary>
        public void RefreshPartyDog()
        {
            // 加入しているか
            if (Core.Singleton<Core.GameManager>.Instance.GetDogPartyMembers() != null)
            {
                _partyDogStatus.Setup(Core.Singleton<Core.GameManager>.Instance.GetDogPartyMembers());
            }
            else
            {
                _partyDogStatus.Setup(null);
            }
        }

        /// <summary>
        /// 出撃
        /// </summary>
        private void Sortie()
        {
            // The cursor is reset before the fade, so no button stays focused while the scene
            // changes.
            Core.Singleton<MenuCursor>.Instance.ResetCurrent();

            // ゲートが開く音
            AkSoundEngine.PostEvent("Play_Sarry", Core.Singleton<Core.CamController>.Instance.Camera.gameObject);

            // 出撃する時間の選択
            switch (_sortieType)
            {
                case SortieType.NOW:
                    break;
                case SortieType.MORNING:
                    // 朝
                    Library.TimeUtils.TimeSpecification(
                        _morningTime,
                        0,
                        0
                    );
                    break;
                case SortieType.NIGHT:
                    // 夜
                    Library.TimeUtils.TimeSpecification(
                        _nightTime,
                        0,
                        0
                    );
                    break;
                default:
                    // Any value outside the three listed cases throws, with the enum text as the
                    // message.
                    throw new Exception(_sortieType.ToString());
            }

            // The scene change runs as a coroutine, so the fade-out can be waited on across
            // frames.
            StartCoroutine(GoSequence());
        }

        /// <summary>
        /// The scene-move callback runs only after the fade-out finishes; the party then goes back
        /// into its vehicles, the jukebox sound is cleared and the lights are released through
        /// MenuEnd.
        /// </summary>
        internal IEnumerator GoSequence()
        {
            // 出撃時処理

            // 画面暗転
            yield return Core.Singleton<Core.FadeSystem>.Instance.FadeOut(Core.MapJumpManager.MAP_OUT_FADE_DURATION, Core.MapJumpManager.MAP_OUT_FADE_COLOR);

            // シーン移動
            _callback_Go.Invoke(_seneName + "," + _pointName);

            // 全員乗り物に戻る 全員下車させた後に戻さないとロケーターON/OFFが不可
            foreach (var entity in Core.Singleton<Core.GameManager>.Instance.GetAllPartyMembers(false))
            {
                // Members with no last vehicle are skipped and stay on foot.
                var vehicle = entity.GetLastVehicle();
                if (vehicle != null)
                {
                    entity.IntoVehicle(vehicle.EntityId, true);
                }
            }
            JukeBoxMenu.ClearPlaySound();
            // 終了
            MenuEnd();
        }

        /// <summary>
        /// 乗り物ボタン(左)が押された
        /// </summary>
        public void OnFunction2_Vehicle(PartyCharaStatus charaStatus)
        {
            // Does nothing for an empty slot or a character with no vehicle, so the vehicle status
            // screen always gets a vehicle.
            if (charaStatus.HumanEntity != null && charaStatus.HumanEntity.GetLastVehicle() != null)
            {
                // This menu fades out while the status screen opens over the same root, and fades
                // back in from that screen's close callback.
                StartCoroutine(MenuOut());
                StatusVehicleMenu.Open(
                    charaStatus.HumanEntity.GetLastVehicle(),
                    StatusVehicleMenu.MenuType.DECKUP,
                    _menuRoot,
                    () =>
                    {
                        // The refresh passes vehicleUpdate true, because vehicle changes made on
                        // the status screen must show in the slot.
                        RefreshPartyMembers(true);
                        MenuIn();
                    }
                );
            }
        }

        /// <summary>
        /// 乗り物ボタン(右)が押された
        /// </summary>
        public void OnFunction2_Human(PartyCharaStatus charaStatus)
        {
            if(charaStatus.HumanEntity != null)
            {
                StartCoroutine(MenuOut());
                StatusHumanMenu.Open(
                    charaStatus.HumanEntity,
                    StatusHumanMenu.MenuType.DECKUP,
                    _menuRoot,
                    () =>
                    {
                        // The second argument is dogUpdate, so the dog slot is refreshed too after
                        // the character status screen closes.
                        RefreshPartyMembers(false, true);
                        MenuIn();
                    }
                );
            }
        }

        /// <summary>
        /// 乗り物ボタン(横)が押された
        /// </summary>
        public void OnFunction2_Dog(PartyDogStatus dogStatus)
        {
            // The dog slot uses the same human status screen as the character slots, and only
            // opens when a dog is shown in the slot.
            if(dogStatus.HumanEntity != null)
            {
                StartCoroutine(MenuOut());
                StatusHumanMenu.Open(
                    dogStatus.HumanEntity,
                    StatusHumanMenu.MenuType.DECKUP,
                    _menuRoot,
                    () =>
                    {
                        RefreshPartyMembers(false, true);
                        MenuIn();
                    }
                );
            }
        }

        /// <summary>
        /// 出発ボタンにフォーカス
        /// </summary>
        public void OnFocus_Sortie()
        {
            // Focus on the departure button selects the return and decide hints.
            SetButtonGuide(ButtonGuideType.SORTIE);
        }

        /// <summary>
        /// 出発ボタンが押された
        /// </summary>
        public void OnDecide_Sortie()
        {
            // hp0の味方がいたら
            if (IsSortieDisallowed())
            {
                // The cursor target is saved because the caution dialog takes the cursor;
                // CallBackDialog_Common moves it back.
                backupCursorTarget = Core.Singleton<MenuCursor>.Instance.Current;

                _commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(_dialogRootObject);
                _commonDialogComponent.OpenCaution("タイトル", _createMessageDictionary[MessageType.PT_HP_ZERO], CallBackDialog_Common);
            }
            else
            {
                // The time-select popup opens and the cursor moves into it with history, so
                // OnCancel_Sortie can MoveBack to the departure button.
                _popUpSortie.SetActive(true);
                Core.Singleton<MenuCursor>.Instance.MoveInto(_defaultCursorTargetSortiePopUp);

                SetButtonGuide(ButtonGuideType.TIME_SELECT);
            }
        }

        /// <summary>
        /// 出撃決定 すぐ
        /// </summary>
        public void OnDecide_Sortie_Soon()
        {
            // Only the time choice is stored here; the sortie itself waits until a destination is
            // confirmed in the travel-point list.
            _sortieType = SortieType.NOW;
            OpenTravelPointList();
        }

        /// <summary>
        /// 出撃決定 朝
        /// </summary>
        public void OnDecide_Sortie_Morning()
        {
            _sortieType = SortieType.MORNING;
            OpenTravelPointList();
        }

        /// <summary>
        /// 出撃決定 夜
        /// </summary>
        public void OnDecide_Sortie_Night()
        {
            _sortieType = SortieType.NIGHT;
            OpenTravelPointList();
        }

        /// <summary>
        /// 出撃キャンセル
        /// </summary>
        public void OnCancel_Sortie()
        {
            // Hides the time popup and returns the cursor to the target it left in
            // OnDecide_Sortie.
            _popUpSortie.SetActive(false);
            Core.Singleton<MenuCursor>.Instance.MoveBack();
        }

        /// <summary>
        /// フォーカス関数
        /// </summary>
        public void OnFocus_Vehicle(PartyCharaStatus charaStatus)
        {
            ButtonGuideType type;
            // From the vehicle side, the equipment hint needs both a character and a vehicle;
            // either one missing gives the short hint set.
            if (charaStatus.HumanEntity == null)
            {
                type = ButtonGuideType.CHARACTER_NOT_JOIN;
            }
            else if (charaStatus.HumanEntity.GetLastVehicle() == null)
            {
                type = ButtonGuideType.CHARACTER_NOT_JOIN;
            }
            else
            {
                type = ButtonGuideType.CHARACTER_JOIN;
            }

            SetButtonGuide(type);
        }

        /// <summary>
        /// フォーカス関数
        /// </summary>
        public void OnFocus_Human(PartyCharaStatus charaStatus)
        {
            ButtonGuideType type;
            // From the human side, only an empty slot gives the short hint set.
            if (charaStatus.HumanEntity == null)
            {
                type = ButtonGuideType.CHARACTER_NOT_JOIN;
            }
            else
            {
                type = ButtonGuideType.CHARACTER_JOIN;
            }

            SetButtonGuide(type);
        }

        /// <summary>
        /// メンバ一覧UIの乗り物部分での決定
        /// </summary>
        public void OnDecide_Vehicle(PartyCharaStatus charaStatus)
        {
            // キャラがいない場合はボタン効く効かない
            if (charaStatus.HumanEntity == null)
            {
                AkSoundEngine.PostEvent("Play_failed", Core.Singleton<Core.CamController>.Instance.Camera.gameObject);
                return;
            }

            // 選択中のインスタンスを保持する
            _currentChara = charaStatus;

            // 選択中キャラの乗り物を取得
            var vehicle = charaStatus.HumanEntity.GetLastVehicle();


            IEnumerable<Character.VehicleEntity> available;
            // A character with no vehicle sees every vehicle; otherwise the current vehicle is
            // left out, since choosing it again would change nothing.
            if (vehicle == null)
            {
                available = Core.Singleton<Core.GameManager>.Instance.GetAllVehicleEntities(false);
            }
            else
            {
                available = Core.Singleton<Core.GameManager>.Instance.GetAllVehicleEntities(false).Where(entity => entity.EntityId != vehicle.EntityId);
            }
            // The list is copied in the same order as the rows built below, so a row index matches
            // a _vehicleList index.
            _vehicleList = available.ToList();

            List<ListControllerParameterBase> parameterList = new List<ListControllerParameterBase>();

            foreach (var el in available)
            {
                ListControllerParameterBase temp = new ListControllerParameterBase();
                temp.Initialize(
                    ListController.FactorType.NAME_ONLY
                    , el.VehicleName
                    , false
                    , -1
                    , -1
                    , 0
                    , false
                    , false
                );
                parameterList.Add(temp);
            }

            // 取り外し
            if (vehicle != null)
            {
                ListControllerParameterBase temp = new ListControllerParameterBase();
                temp.Initialize(
                    ListController.FactorType.NAME_ONLY
                    , _createMessageDictionary[MessageType.LIST_REMOVE_VEHICLE]
                    , false
                    , -1
                    , -1
                    , 0
                    , false
                    , false
                );
                parameterList.Add(temp);
            }

            // 所持数ゼロ
            if (parameterList.Count == 0)
            {
                ListControllerParameterBase temp = new ListControllerParameterBase();
                temp.Initialize(
                    ListController.FactorType.NAME_ONLY
                    , _createMessageDictionary[MessageType.LIST_COUNT_ZERO]
                    , false
                    , -1
                    , -1
                    , 0
                    , true
                    , false
                );
                parameterList.Add(temp);
            }

            // The cursor moves into the list and the history is pushed; OnCancel_Popup_Vehicle
            // pops and moves back, so the two must stay paired.
            Core.Singleton<MenuCursor>.Instance.MoveInto(charaStatus.ListControllerVehicle.gameObject.GetComponent<MenuCursorTarget>());

            Core.Singleton<MenuCursor>.Instance.MoveHistoryPush();

            charaStatus.ListControllerVehicle.SetMode(ListController.Mode.MAIN_MENU);
            // Decide and cancel both go to this class's popup handlers; the row count passed
            // equals the number of rows built.
            charaStatus.ListControllerVehicle.Initialize(
                parameterList,
                0,
                parameterList.Count,
                OnDecide_Popup_Vehicle,
                OnCancel_Popup_Vehicle
            );
            charaStatus.ListControllerVehicle.SetActive(true);

            // The slot's popup animator plays its MenuIn trigger, and the cancel handler later
            // plays MenuOut.
            charaStatus.PopUpIBVehicleAnimator.SetTrigger("MenuIn");
        }

        /// <summary>
        /// メンバ一覧UIの人間部分での決定
        /// </summary>
        public void OnDecide_Human(PartyCharaStatus charaStatus)
        {
            // 選択中のインスタンスを保持する
            _currentChara = charaStatus;

            // 選択中キャラを取得
            var human = charaStatus.HumanEntity;

            IEnumerable<Character.HumanEntity> all;

            // Entities with JobId "DOG" are always left out, because the dog is managed only
            // through the dog slot; an occupied slot also leaves out its own character.
            if (charaStatus.HumanEntity != null)
            {
                all = Core.Singleton<Core.GameManager>.Instance.GetAllHumanEntities(false).Where(entity => entity.EntityId != human.EntityId && entity.JobId != "DOG");
            }
            else
            {
                all = Core.Singleton<Core.GameManager>.Instance.GetAllHumanEntities(false).Where(entity => entity.JobId != "DOG");
            }

            // Copied in row order so the index from the list maps back to an entity, with Count
            // marking the remove row.
            _humanList = all.ToList();

            List<ListControllerParameterBase> parameterList = new List<ListControllerParameterBase>();

            foreach (var element in all)
            {
                ListControllerParameterBase temp = new ListControllerParameterBase();

                temp.Initialize(
                    ListController.FactorType.NAME_ONLY
                    , element.PcId == "PC000" ? Core.Singleton<Core.GameManager>.Instance.PlayerName : element.PublicName
                    , false
                    , -1
                    , -1
                    , 0
                    , false
                    , false
                );
                parameterList.Add(temp);
            }

            // A remove row is only added for an occupied slot, so for an empty slot every index is
            // a real entity.
            if (human != null)
            {
                ListControllerParameterBase temp = new ListControllerParameterBase();
                temp.Initialize(
                    ListController.FactorType.NAME_ONLY
                    , _createMessageDictionary[MessageType.LIST_REMOVE_HUMAN]
                    , false
                    , -1
                    , -1
                    , 0
                    , false
                    , false
                );
                parameterList.Add(temp);
            }

            // Same cursor pattern as the vehicle list: move in, push history, and rely on
            // OnCancel_Popup_Human to pop and move back.
            Core.Singleton<MenuCursor>.Instance.MoveInto(charaStatus.ListControllerHuman.gameObject.GetComponent<MenuCursorTarget>());

            Core.Singleton<MenuCursor>.Instance.MoveHistoryPush();

            charaStatus.ListControllerHuman.SetMode(ListController.Mode.MAIN_MENU);
            charaStatus.ListControllerHuman.Initialize(
                parameterList,
                0,
                parameterList.Count,
                OnDecide_Popup_Human,
                OnCancel_Popup_Human
            );
            charaStatus.ListControllerHuman.SetActive(true);

            charaStatus.PopUpIBHumanAnimator.SetTrigger("MenuIn");
        }

        /// <summary>
        /// 犬のフォーカス関数
        /// </summary>
        public void OnFocus_Dog(PartyDogStatus charaStatus)
        {
            ButtonGuideType type;

            // The dog hints depend on game-manager state, not on the status passed in: dog in the
            // party, dog entity "DC001" present, or neither.
            if (Core.Singleton<Core.GameManager>.Instance.GetDogPartyMembers() != null)
            {
                type= ButtonGuideType.DOG_JOIN;
            }
            else if(Core.Singleton<Core.GameManager>.Instance.GetHumanEntity("DC001", false, false) != null)
            {
                type = ButtonGuideType.DOG_NOT_JOIN_EXISTS;
            }
            else
            {
                type = ButtonGuideType.DOG_NOT_JOIN_NOT_EXISTS;
            }

            SetButtonGuide(type);
        }

        /// <summary>
        /// 犬の決定
        /// </summary>
        public void OnDecide_Dog(PartyDogStatus charaStatus)
        {
            // Without the "DC001" entity there is no dog to add, so only a fail sound plays.
            if(Core.Singleton<Core.GameManager>.Instance.GetHumanEntity("DC001", false, false) == null)
            {
                AkSoundEngine.PostEvent("Play_failed", Core.Singleton<Core.CamController>.Instance.Camera.gameObject);
                return;
            }


            // 犬がパーティに入ってなかった
            if(Core.Singleton<Core.GameManager>.Instance.GetDogPartyMembers() == null)
            {
                foreach(var TMP in _textPopUpDog)
                {
                    TMP.text = _createMessageDictionary[MessageType.DOG_PT_IN];
                }
            }
            else
            {
                if (Core.Singleton<Core.GameManager>.Instance.GetDogPartyMembers() != null)
                {
                    foreach (var TMP in _textPopUpDog)
                    {
                        TMP.text = _createMessageDictionary[MessageType.DOG_PT_OUT];
                    }
                }
            }

            // The cursor moves into the dog popup without pushing history, so OnCancel_Popup_Dog
            // only calls MoveBack.
            _popUpDog.SetTrigger("MenuIn");
            Core.Singleton<MenuCursor>.Instance.MoveInto(_defaultCursorTargetDogPopUp);
        }

        /// <summary>
        /// メンバ一覧UIの乗り物フォーカスの時の関数
        /// </summary>
        private void OnDecide_Popup_Vehicle(int id)
        {
            // _currentChara is the slot set in OnDecide_Vehicle; that method returns early for an
            // empty slot, so this entity is not null when the list was opened from there.
            var human = _currentChara.HumanEntity;
            // An index equal to the snapshot size is the trailing remove row, so the vehicle is
            // detached; any smaller index rebinds to the vehicle in that row.
            if (id == _vehicleList.Count)
            {
                human.DisAssociationVehicle();
            }
            else
            {
                human.ChangeVehicleAssociation(_vehicleList[id].EntityId);
            }
            // Only the character slots are refreshed here, because a vehicle change does not touch
            // the dog.
            RefreshPartyMembers(dogUpdate: false);
            // Closing the list reuses the cancel handler, so the popup animation and cursor
            // history are unwound the same way on decide and cancel.
            OnCancel_Popup_Vehicle();
        }

        /// <summary>
        /// メンバ一覧UIの人間フォーカスの時の関数
        /// </summary>
        private void OnDecide_Popup_Human(int id)
        {
            
            var human = _currentChara.HumanEntity;

            // Set when a caution dialog takes over the cursor, so the list is not closed and the
            // cursor history is not popped under it.
            bool isDialogOpen = false;

            if (id == _humanList.Count)
            {
                if (human != null)
                {
                    // Removal is only allowed while at least two members remain, so the party is
                    // never left empty; otherwise a caution dialog opens instead.
                    if(Core.Singleton<Core.GameManager>.Instance.GetAllPartyMembers(false).Count >= 2)
                    {
                        Core.Singleton<Core.GameManager>.Instance.LeavePartyMember(human.EntityId);
                    }
                    else
                    {
                        backupCursorTarget = Core.Singleton<MenuCursor>.Instance.Current;

                        _commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(_dialogRootObject);
                        _commonDialogComponent.OpenCaution("タイトル", _createMessageDictionary[MessageType.PT_COUNT_ZERO], CallBackDialog_Common);

                        isDialogOpen = true;
                    }
                }
            }
            else
            {
                // The target is never the slot's own character, because OnDecide_Human left that
                // character out of the list.
                var target = _humanList[id];

                // PTにいる時
                if (human != null)
                {
                    int partyIndexBefore = Core.Singleton<Core.GameManager>.Instance.GetPartyIndex(human.EntityId);
                    int partyIndexAfter = Core.Singleton<Core.GameManager>.Instance.GetPartyIndex(target.EntityId);

                    // 内から外
                    if (partyIndexAfter < 0)
                    {
                        // With one member or fewer, the target is added before the current member
                        // leaves, so the party never becomes empty between the two calls.
                        if (Core.Singleton<Core.GameManager>.Instance.GetAllPartyMembers(false).Count <= 1)
                        {
                            Core.Singleton<Core.GameManager>.Instance.AddPartyMember(target.EntityId);

                            Core.Singleton<Core.GameManager>.Instance.LeavePartyMember(human.EntityId);
                        }
                        else
                        {
                            // きき手除く
                            Core.Singleton<Core.GameManager>.Instance.LeavePartyMember(human.EntityId);

                            Core.Singleton<Core.GameManager>.Instance.AddPartyMember(target.EntityId);
                        }

                        partyIndexAfter = Core.Singleton<Core.GameManager>.Instance.GetPartyIndex(target.EntityId);

                        // 色々挿入できたのであとはもとにあった場所まで戻す
                        while (partyIndexAfter > partyIndexBefore)
                        {
                            Core.Singleton<Core.GameManager>.Instance.SwapPartyMember(partyIndexAfter - 1, partyIndexAfter);
                            partyIndexAfter = Core.Singleton<Core.GameManager>.Instance.GetPartyIndex(target.EntityId);
                        }
                    }
                    else
                    {
                        // The target is already in the party, so the two members swap places and
                        // the party size stays the same.
                        Core.Singleton<Core.GameManager>.Instance.SwapPartyMember(partyIndexBefore, partyIndexAfter);
                    }

                }
                else
                {
                    // どっちもいない時
                    if (Core.Singleton<Core.GameManager>.Instance.GetPartyIndex(target.EntityId) < 0)
                    {
                        Core.Singleton<Core.GameManager>.Instance.AddPartyMember(target.EntityId);
                    }
                }
            }

            // Slots are refreshed and the list closed only when no dialog was opened; with a
            // dialog, the list and cursor stay as they were until the dialog closes.
            if(!isDialogOpen)
            {
                RefreshPartyMembers(false, false);
                OnCancel_Popup_Human();
            }
            
        }

        public void OnDecide_Popup_Dog()
        {
            // 犬がPTにいない時
            if (Core.Singleton<Core.GameManager>.Instance.GetDogPartyMembers() == null)
            {
                Core.Singleton<Core.GameManager>.Instance.AddPartyMember("DC001");
            }
            else
            {
                if (Core.Singleton<Core.GameManager>.Instance.GetDogPartyMembers() != null)
                {
                    Core.Singleton<Core.GameManager>.Instance.LeavePartyMember("DC001");
                }
            }

            // Only the dog slot is refreshed, since the three character slots are not touched
            // here.
            RefreshPartyDog();
            OnCancel_Popup_Dog();
        }

        /// <summary>
        /// メンバ一覧UIの乗り物部分でのキャンセル
        /// </summary>
        private void OnCancel_Popup_Vehicle(int id = -1)
        {
            // _currentChara must still be the slot that opened this list, because its animator is
            // closed here.
            _currentChara.PopUpIBVehicleAnimator.SetTrigger("MenuOut");

            // The history pop undoes the push made when the list opened, before MoveBack returns
            // to the slot's button.
            Core.Singleton<MenuCursor>.Instance.MoveHistoryPop();
            Core.Singleton<MenuCursor>.Instance.MoveBack();
        }

        /// <summary>
        /// メンバ一覧UIの人間部分でのキャンセル
        /// </summary>
        private void OnCancel_Popup_Human(int id = -1)
        {
            _currentChara.PopUpIBHumanAnimator.SetTrigger("MenuOut");

            Core.Singleton<MenuCursor>.Instance.MoveHistoryPop();
            Core.Singleton<MenuCursor>.Instance.MoveBack();
        }

        /// <summary>
        /// メンバ一覧UIの犬部分でのキャンセル
        /// </summary>
        public void OnCancel_Popup_Dog()
        {
            // The dog popup pushed no history when it opened, so there is no pop here.
            _popUpDog.SetTrigger("MenuOut");
            Core.Singleton<MenuCursor>.Instance.MoveBack();
        }

        /// <summary>
        /// デッキアップ画面を閉じる
        /// </summary>
        public void OnCancel_Common()
        {
            // Hiding runs as a coroutine in the base class; the callback given to Open is stored
            // as its hide-complete callback.
            StartCoroutine(HideMenu());
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        public void OnCancel_MoveBack()
        {
            Core.Singleton<MenuCursor>.Instance.MoveBack();
        }

        /// <summary>
        /// ダイアログを閉じた時
        /// </summary>
        private void CallBackDialog_Common()
        {
            // Restores the cursor saved before the caution dialog opened, then clears it so a
            // stale target is not reused.
            Core.Singleton<MenuCursor>.Instance.Move(backupCursorTarget);
            backupCursorTarget = null;
        }

        /// <summary>
        /// 出撃時移動先一覧を開く
        /// </summary>
        private void OpenTravelPointList()
        {
            _travelPointList.gameObject.SetActive(true);
            // MoveInto the current target records it in the cursor history, and the push pairs
            // with the pop in CancelCallBack.
            Core.Singleton<MenuCursor>.Instance.MoveInto(Core.Singleton<MenuCursor>.Instance.Current);
            Core.Singleton<MenuCursor>.Instance.MoveHistoryPush();
            // The list reports a chosen scene and point to DecideCallBack, or a cancel to
            // CancelCallBack.
            _travelPointList.Initialize(DecideCallBack, CancelCallBack, true);
        }

        /// <summary>
        /// 決定を押した時の処理
        /// </summary>
        /// <param name="sceneName">シーン名</param>
        /// <param name="pointName">ポイント名</param>
        private void DecideCallBack(string sceneName, string pointName)
        {
            // The chosen destination replaces the inspector defaults, so GoSequence passes it to
            // the scene-move callback.
            _seneName = sceneName;
            _pointName = pointName;
            Sortie();
        }

        /// <summary>
        /// キャンセルを押した時の処理
        /// </summary>
        private void CancelCallBack()
        {
            // Hides the list and unwinds the history pushed in OpenTravelPointList, returning the
            // cursor to the time popup.
            _travelPointList.gameObject.SetActive(false);
            Core.Singleton<MenuCursor>.Instance.MoveHistoryPop();
            Core.Singleton<MenuCursor>.Instance.MoveBack();
        }

        /// <summary>
        /// 出撃禁止フラグのチェック
        /// </summary>
        /// <returns>出撃可能 : false</returns>
        private bool IsSortieDisallowed()
        {
            // All over an empty party returns true, so a party with no members is refused the same
            // way as one where every member has zero or less HP.
            return Core.Singleton<Core.GameManager>.Instance.GetAllPartyMembers(false).All(element => element.Hp <= 0);
        }
    }
}
