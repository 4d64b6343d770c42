/*
 * Drives the in-dungeon player HUD as one step of the MenuManager sequence. Most sequence
 * callbacks just call MenuSequenceNext, and MenuUpdate polls the player every frame.
 * MenuInitualize runs Initialize to bind the weapon slots, the buff, collar and dodge gauges and
 * the status module. MenuStart caches the active and sub player from GameManager and shows or
 * hides the 2P panel. MenuUpdate then pushes name, HP, level and EXP into PlayerStatusModule,
 * refreshes the child gauges, and in multi-player dungeons fills the 2P item and trap gauges from
 * the sub player's DogBrain counts.
 */
using DG.Tweening;
using Dogs.Character;
using Dogs.Core;
using Dogs.Map;
using Garvaren.Core;
using TMPro;
using UnityEngine;

namespace Garvaren.UI
{
    /// <summary>
    /// プレイヤーのステータス表示。
    /// </summary>
    public class PlayerStatusHudController : MenuSequenceBase
    {
        /// <summary>
        /// Shared status block that handles change detection and drawing for name, icon, level, HP
        /// and EXP; this controller only forwards values to it.
        /// </summary>
        [SerializeField] PlayerStatusModule _statusModule = default;
        [SerializeField] MenuText _floorValue = default;
        /// <summary>
        /// Shows the number one below the current floor, but only after a floor has already been
        /// set once.
        /// </summary>
        [SerializeField] MenuText _floorValuePrevious = default;
        [SerializeField] Animator _floorPlateAnimator = default;
        [SerializeField] Animator _weaponStatusHudsAnimator = default;
        [SerializeField] BuffIconController _buffIconController = default;
        [SerializeField] CollarGaugeController _collarGaugeController = default;
        [SerializeField] DodgeGaugeController _dodgeGaugeController = default;
        /// <summary>
        /// Three entries, bound in Initialize by index 0, 1 and 2 to the left, center and right
        /// weapon slots; MenuUpdate refreshes every element, so each must be assigned in the
        /// inspector.
        /// </summary>
        [SerializeField] WeaponStatusHud[] weaponStatusHuds = new WeaponStatusHud[3];
        [SerializeField] GameObject _buttonGuideRoot = default;

        // 2pガイド
        [SerializeField] GameObject _statusPanel2P = default;
        [SerializeField] HudGaugeController _gauge2PTrap = default;
        [SerializeField] HudGaugeController _gauge2PItem = default;
        [SerializeField] GameObject _buttonGuide2PTrap = default;
        [SerializeField] GameObject _buttonGuide2PItem = default;

        /// <summary>
        /// Active player cached in MenuStart; MenuUpdate and PinchVoice read it and do nothing
        /// while it is null.
        /// </summary>
        CharacterEntity _player = default;
        /// <summary>
        /// Sub player cached in MenuStart; MenuUpdate casts its Brain to DogBrain only when the
        /// dungeon has more than one player.
        /// </summary>
        CharacterEntity _subPlayer = default;
        /// <summary>
        /// Latch for the pinch voice: cleared when the scream plays and set again only when the HP
        /// ratio rises above the threshold, so the scream plays once per drop below it.
        /// </summary>
        bool _canPinchVoice = default;

        /// <summary>
        /// Trigger names used on the weapon HUD animator by MainMenuOpen and MainMenuClose.
        /// </summary>
        const string _showKey = "Show";
        const string _hideKey = "Hide";
        /// <summary>
        /// Const key whose value PinchVoice compares against HP as a percentage from 0 to 100.
        /// </summary>
        const string _hpWarningLv1 = "DOGS_HP_WARNING_LV1";

        /// <summary>
        /// 初期化。
        /// </summary>
        public void Initialize()
        {
            // 武器表示
            weaponStatusHuds[0].Initalize(CharacterEntity.EquipSlot.WEAPON_LEFT);
            weaponStatusHuds[1].Initalize(CharacterEntity.EquipSlot.WEAPON_CENTER);
            weaponStatusHuds[2].Initalize(CharacterEntity.EquipSlot.WEAPON_RIGHT);

            // バフ
            _buffIconController.Initialize();

            // 呪いの首輪
            _collarGaugeController.Initialize(CharacterEntity.EquipSlot.COLLAR);

            // 回避
            _dodgeGaugeController.Initialize();

            _statusModule.Initialize();

            // Keeps the weapon HUD and floor plate animators in their last state when their
            // objects are disabled, instead of resetting them on re-enable.
            _weaponStatusHudsAnimator.keepAnimatorControllerStateOnDisable = true;
            _floorPlateAnimator.keepAnimatorControllerStateOnDisable = true;
            // Cleared so the first SetFloorCount after initialization leaves the previous-floor
            // label untouched.
            hasSetFloor = false;

            // Arms the pinch voice so the first drop below the threshold can play it.
            _canPinchVoice = true;
        }

        /// <summary>
        /// プレイヤーの名前のセット。
        /// </summary>
        public void SetPlayerName(string characterId)
        {
            // MenuUpdate calls this every frame, so the early return limits the UiUtils name
            // lookup to frames where the ID actually changes.
            if (_previousCharacterId == characterId)
            {
                return;
            }

            _previousCharacterId = characterId;
            _statusModule.SetPlayerName(UiUtils.GetCharacterName(_previousCharacterId));
        }

        /// <summary>
        /// プレイヤーのアイコン変更。
        /// </summary>
        public void SetPlayerIcon(string characterId)
        {
            _statusModule.SetPlayerIcon(characterId);
        }

        /// <summary>
        /// Lvをセットします。
        /// </summary>
        public void SetLv(int lv)
        {
            _statusModule.SetLv(lv);
        }

        /// <summary>
        /// HPをセットします。
        /// </summary>
        public void SetHp(int hp, int hpMax)
        {
            _statusModule.SetHp(hp, hpMax);
        }

        bool hasSetFloor = false; // 最初にSetFloorCountした場合だけ前床板を+1床にしたくないので、最初にセットされたかどうかのフラグ
        string _previousCharacterId = default;

        /// <summary>
        /// 階数表示。
        /// </summary>
        public void SetFloorCount(int floorCount)
        {
            // Example: a first call with 3 shows "3" and leaves the previous label alone; a
            // following call with 4 shows "4" and sets the previous label to "3".
            _floorValue.SetText(floorCount.ToString());

            if (hasSetFloor)
            {
                _floorValuePrevious.SetText((floorCount - 1).ToString());
            }

            // Fires the literal "Show" trigger on the floor plate on every call, including when
            // the floor number is unchanged.
            _floorPlateAnimator.SetTrigger("Show");

            hasSetFloor = true;
        }

        /// <summary>
        /// EXPをセットする。
        /// </summary>
        public void SetExp(int exp, int expMax)
        {
            _statusModule.SetExp(exp, expMax);
        }

        /// <summary>
        /// Null guard; the module then compares the total EXP against the last total it drew.
        /// </summary>
        public void UpdateExp(CharacterEntity player)
        {
            if (player == null)
            {
                return;
            }

            _statusModule.UpdateExp(player);
        }

        /// <summary>
        /// ピンチボイス
        /// </summary>
        bool PinchVoice()
        {
            if (_player == null)
            {
                return false;
            }

            // Casting before dividing keeps the ratio from truncating to 0 in integer division;
            // e.g. Hp 30 of 120 gives 25.
            float currentHpRatio = 100f * (_player.Hp / (float)(_player.GetMaxHp()));
            // HP 警告LV1より小さくなったらピンチボイスを出す
            if (currentHpRatio <= Const.Get(_hpWarningLv1))
            {
                // Only the first call at or below the threshold plays the voice; later calls still
                // return true but stay silent.
                if (_canPinchVoice)
                {
                    Singleton<SoundManager>.Instance.PlayVoice("VOICE_SMALL_SCREAM");
                    _canPinchVoice = false;
                }
                return true;
            }
            else
            {
                // Re-arms the latch once HP is back above the threshold.
                _canPinchVoice = true;
            }

            return false;
        }

        public override void MenuInitualize()
        {
            Initialize();
            // Initialization finishes synchronously, so the sequence advances right away.
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {

        }

        /// <summary>
        /// シーケンス開始。
        /// </summary>
        public override void MenuStart()
        {
            // プレイヤー情報取得
            if (GameManager.IsReady())
            {
                // Cached here once; MenuUpdate keeps using this reference rather than asking
                // GameManager again.
                _player = GameManager.GetActivePc();

                // プレイヤーがいない場合は帰る
                if (_player == null)
                {
                    // Returning here skips MenuSequenceNext for this step; when GameManager is not
                    // ready the step still advances, with nothing cached.
                    return;
                }

                SetPlayerName(_player.CharacterId);
                SetPlayerIcon(_player.CharacterId);
                SetHp(_player.Hp, _player.GetMaxHp());
                SetLv(_player.Level);

                UpdateExp(_player);

                _subPlayer = GameManager.GetSubPc();

                // 2p用ガイド
                if (DungeonManager.GetPlayerCount() == 1)
                {
                    _statusPanel2P.SetActive(false);
                }
                else
                {
                    _statusPanel2P.SetActive(true);
                }
            }

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }


        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            if (GameManager.IsReady())
            {
                // プレイヤーがいない場合は帰る
                if (_player == null)
                {
                    return;
                }

                // These setters run every frame; PlayerStatusModule skips redrawing when the
                // values match what it last drew.
                SetPlayerName(_player.CharacterId);
                SetHp(_player.Hp, _player.GetMaxHp());
                SetLv(_player.Level);

                UpdateExp(_player);

                foreach (WeaponStatusHud weaponStatusHud in weaponStatusHuds)
                {
                    weaponStatusHud.StatusUpdate();
                }

                _buffIconController.StatusUpdate();

                _collarGaugeController.StatusUpdate();

                _dodgeGaugeController.StatusUpdate();

                // 2pがいるダンジョンのみ状態更新
                if (DungeonManager.GetPlayerCount() > 1)
                {
                    // Reached only when more than one player is counted; it reads the damage
                    // counters from the sub player's brain.
                    DogBrain dogBrain = (DogBrain)_subPlayer.Brain;

                    // アイテム
                    int maxCountItem = Mathf.FloorToInt(MasterManager.SystemConsts.Find("PLAYER2P_DROP_ITEM_LIMIT").Value);
                    _gauge2PItem.UpdateValue(dogBrain.GetDamageCountItem(), maxCountItem);

                    bool canItemGuide = false;
                    // The guide appears once the count reaches the limit; with a limit of 3 it
                    // shows at 3 and above.
                    if (dogBrain.GetDamageCountItem() >= maxCountItem)
                    {
                        canItemGuide = true;
                    }

                    _buttonGuide2PItem.SetActive(canItemGuide);

                    // 罠
                    int maxCountTrap = Mathf.FloorToInt(MasterManager.SystemConsts.Find("PLAYER2P_DROP_TRAP_LIMIT").Value);
                    _gauge2PTrap.UpdateValue(dogBrain.GetDamageCountTrap(), maxCountTrap);

                    bool canTrapGuide = false;
                    // Same rule as the item guide, applied to the trap count and its own limit.
                    if (dogBrain.GetDamageCountTrap() >= maxCountTrap)
                    {
                        canTrapGuide = true;
                    }

                    _buttonGuide2PTrap.SetActive(canTrapGuide);
                }
            }
        }


        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// シーケンス完了。
        /// </summary>
        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メインメニュー開いた
        /// </summary>
        public override void MainMenuOpen()
        {
            // Hides only the weapon HUDs while the main menu is open; the status block and floor
            // plate are left as they are.
            _weaponStatusHudsAnimator.SetTrigger(_hideKey);
        }

        /// <summary>
        /// メインメニュー閉じた
        /// </summary>
        public override void MainMenuClose()
        {
            // Plays the weapon HUDs' show animation again when the main menu closes.
            _weaponStatusHudsAnimator.SetTrigger(_showKey);
        }
    }
}
