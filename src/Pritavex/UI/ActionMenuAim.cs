/*
 * Runs the aiming step of a battle action. Init slows the system clock, works out which vehicle
 * weapon the action uses, and opens the aim view with a callback. When aiming ends, that callback
 * restores the clock. On a cancel it goes back one or two menus. Otherwise it stores the chosen
 * target, finds every target in the weapon's attack range, and finishes through Decide.
 */
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.UI.MainMenu;
using UnityEngine;

namespace Pritavex.UI
{
public class ActionMenuAim : ActionMenuBase
{
    public SelectionInfo _aimInfo;

    /// <summary>
    /// Latch that lets Decide fire the decide callback only once per menu opening. InitActionMenu
    /// clears it again.
    /// </summary>
    bool _finishAim = false;

    protected override void InitActionMenu()
    {
        _finishAim = false;
        var vehicleBrain = GameManager.Instance.FindVehicleGameObject(_humanEntity.GetLastVehicle());

        // タイマーをゆるやかに減速させる //
        TimeManager.SystemTime.Resume();
        // Resume is paired with the Pause and TimeScale 1.0 that the aim callback runs when aiming
        // ends, whether it confirms or cancels.
        TimeManager.SystemTime.TimeScale = Const.Get("AIM_VIEW_TIME_SCALE");

        ItemVehicleWeaponEntity weaponEntity;

        SkillEntity aimSkillEntity = null;

        // For skills, data1 holds the skill and data2 holds the weapon. For other actions, data1
        // holds either a weapon or a trait chip.
        if (_info.actionType == ActionType.SKILL)
        {
            aimSkillEntity = (SkillEntity)_info.data1;
        }

        if (_info.actionType == ActionType.SKILL)
        {
            weaponEntity = (ItemVehicleWeaponEntity)_info.data2;
        }
        else
        {
            weaponEntity = _info.data1 as ItemVehicleWeaponEntity;
            if (weaponEntity == null)
            {
                var vehicleEntity = _humanEntity.GetLastVehicle();
                var traitChip     = _info.data1 as ItemVehicleTraitChipEntity;
                // A trait chip has no range data of its own, so the weapon it fires with on the
                // last-ridden vehicle supplies it.
                weaponEntity      = UiUtils.GetTraitChipUseWeapon(traitChip, vehicleEntity);
            }
        }


        // The callback gets a null selection when aiming was cancelled, and finalSequence tells
        // how it was cancelled.
        AimView.Open(vehicleBrain, aimSkillEntity, (SelectionInfo _aimInfo, AimView.Sequence finalSequence) =>
        {
            if (_aimInfo == null)
            {
                // キャンセルされた場合、あるいは //
                if (finalSequence == AimView.Sequence.FORCE_CANCELED)
                {
                    // メニュー全部を閉じた際は二つ戻る //

                    TimeManager.SystemTime.Pause();
                    TimeManager.SystemTime.TimeScale = 1.0f;
                    // A forced cancel closes the whole menu stack, so it goes back two screens
                    // through the cancel callback.
                    _cancelCallBack(0);
                }
                if (finalSequence == AimView.Sequence.CANCELED)
                {
                    // キャンセルされたのでスキルかチップか武器に戻る //
                    TimeManager.SystemTime.Pause();
                    TimeManager.SystemTime.TimeScale = 1.0f;
                    // A normal cancel reopens the command list so another skill, chip or weapon
                    // can be picked.
                    _decideCallBack(ActionMenuRoot.MenuListType.COMMAND, 0);
                }
                return;
            }
            // タイマーを普通の速度に戻す //
            TimeManager.SystemTime.Pause();
            TimeManager.SystemTime.TimeScale = 1.0f;

            _info.selectTarget = _aimInfo.selectTarget; //エイムビューから取得した選択ターゲットを代入する

            VehicleBattleBrain vehicleBattleBrain = GameManager.Instance.FindVehicleGameObject(_humanEntity.GetLastVehicle()).GetComponent<VehicleBattleBrain>();
            // This is the weapon's base reach, which the range search below uses as its distance.
            float attackRange                     = weaponEntity.MasterData.RangeDistance;

            if (aimSkillEntity is { } skillEntity
            &&  skillEntity.MasterData.SkillId == "SKY_SPEAR")
            {
                // SKY_SPEAR stretches the reach by its parameter as a percent. For example, a
                // range of 10 with a parameter of 50 gives 10 + 10 × 0.5 = 15.
                attackRange += attackRange * (skillEntity.GetParameter() /100.0f);
            }

            // The weapon's shape and size are applied around the chosen main target, and the
            // results become the action's final target list.
            _info.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange
            (
                actor:      vehicleBattleBrain,
                mainTarget   : _info.selectTarget,
                rangeType    : weaponEntity.MasterData.RangeShapeType,
                rangeSize    : weaponEntity.MasterData.RangeSize,
                rangeDistance: attackRange
            );

            Decide(0);
        }, weaponEntity);
    }

    protected override void Decide(int id)
    {
        // A repeat call after the first decision returns here, so the action is never submitted
        // twice.
        if (_finishAim)
        {
            return;
        }
        _finishAim = true;

        CharacterBrainBase actionCharacter = GameManager.Instance.FindVehicleGameObject(_humanEntity.GetVehicle());
        // The acting vehicle is stored as a reference handle rather than the component itself.
        _info.actionCharacter = ReferenceHelper.Get(actionCharacter.gameObject);
        _decideCallBack(ActionMenuRoot.MenuListType.ACTION, id);
    }

    protected override void Cancel(int id)
    {
        _cancelCallBack(id);
    }
}
}
