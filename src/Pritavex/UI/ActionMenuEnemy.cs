/*
 * Builds and drives the list of enemies the player can target with the chosen battle action.
 * InitActionMenu fills _enemyListData in one of two ways: with _mode 0 it keeps enemies within the
 * action's reach and in sight, and otherwise it takes every battle enemy, nearest first, filtered
 * by skill. If no enemy qualifies it adds one blank row, then hands the rows to _listController
 * with Decide, Cancel and Focus as callbacks. Focus shows enemy info, a range effect, a lock-on
 * camera and a targeting line. Decide writes the actor, the chosen target and the targets inside
 * the area into _info, then returns to the ACTION menu. Cancel removes the visuals and calls
 * _cancelCallBack.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Character;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using static Pritavex.Master.MmItemHumanWeapon;
using SelectItem = Pritavex.Master.MmSkill.SelectItem;
using Pritavex.UI.MainMenu;

namespace Pritavex.UI
{
    /// <summary>
    /// 攻撃対象選択画面
    /// </summary>
    public class ActionMenuEnemy : ActionMenuBase
    {
        /// <summary>照準アイコンOriginal</summary>
        [SerializeField] private GameObject _markerOriginal = default;

        /// <summary>攻撃対象リスト</summary>
        private List<ListControllerParamEnemy> _enemyListData = new List<ListControllerParamEnemy>();

        /// <summary>照準リスト </summary>
        private List<AimViewMarker> _listAimMarker = new List<AimViewMarker>();

        /// <summary>攻撃範囲エフェクトの実体</summary>
        private GameObject _rangeEffect;

        /// <summary>ListControllerの現在値の格納用</summary>
        private int _cursorID;

        /// <summary>選択中の敵の照準アイコン</summary>
        private AimViewMarker _marker;


        /// <summary>
        /// 最初の初期化処理
        /// </summary>
        protected override void InitActionMenu()
        {
            // Removes any range effect left over from an earlier opening before the rows are
            // rebuilt.
            DestroyAttackAreaEffect();

            // Rows from an earlier opening are dropped so the list reflects only the current
            // action and current positions.
            _enemyListData.Clear();

            // _mode 0 lists only enemies inside the action's reach and line of sight. Any other
            // value lists every enemy that BattleManager reports.
            if (_mode == 0)
            {
                SetAttackRangeEnemyData();
            }
            else
            {
                SetBattleEnemyData();
            }

            // Ensures at least one row exists, so the list controller and _cursorID always have
            // index 0 to point at. The blank row has FactorType BLANK, so Focus and
            // ActionMenuUpdate ignore it.
            if (_enemyListData.Count == 0)
            {
                SetDummyData();
            }

            List<ListControllerParameterBase> newObj = new List<ListControllerParameterBase>();

            // The cursor starts on the first row unless a row's name equals the name Decide saved
            // for this human under the ENEMY menu. If several rows share that name, the last one
            // wins because the loop keeps overwriting.
            _cursorPositon = 0;

            for (int i = 0; i < _enemyListData.Count; i++)
            {
                var enemy = _enemyListData[i];

                // The blank row has no enemyName, so it never takes part in cursor restore.
                if (enemy.enemyName != null && enemy.enemyName != "")
                {
                    if (enemy.enemyName == GetLastSelectCommand(_humanEntity, ActionMenuRoot.MenuListType.ENEMY))
                    {
                        _cursorPositon = i;
                    }
                }

                // newObj holds the same rows in the same order, so the index the controller passes
                // back to Decide, Cancel and Focus is also an index into _enemyListData.
                newObj.Add(enemy);
            }

            // _cursorID mirrors the starting row so that ActionMenuUpdate reads a valid row even
            // before Focus first fires.
            _cursorID = _cursorPositon;
            _listController.SetCategorizeMode(false);
            // Categorize mode is switched off before Initialize so the rows appear as one flat
            // list. From here on, the controller drives the menu through the three callbacks.
            _listController.Initialize(newObj, _cursorPositon, 4, Decide, Cancel, Focus, null, null, null);
        }

        /// <summary>
        /// Updateで毎フレーム回る
        /// </summary>
        protected override void ActionMenuUpdate()
        {
            // The information button reopens the enemy panel for the row Focus last recorded in
            // _cursorID. The blank row is skipped because it carries no brain.
            if (Input.GetButtonDown("ActionMenuInformation"))
            {
                if (_enemyListData[_cursorID].GetFactorType() == ListController.FactorType.ENEMY)
                {
                    EnemyEntity enemyEntity = _enemyListData[_cursorID].enemyBrain.GetEntity();

                    _InformationComponent.Initialize(enemyEntity, _enemyListData[_cursorID].enemyBrain);
                    _InformationComponent.ChangeActive(false);
                }
            }
        }

        /// <summary>決定時</summary>
        protected override void Decide(int id)
        {
            // The information panel is hidden before the menu closes, so it does not stay on
            // screen during the next menu.
            if (_InformationComponent.gameObject.activeSelf)
            {
                _InformationComponent.ChangeActive(false);
            }

            // 選択してない敵のエフェクトがあれば削除しておく。
            DestroyAttackAreaEffect();
            // Passing null clears the forced targeting line that Focus drew toward the focused
            // enemy.
            GetMyBrain().GetComponent<BattleBrainBase>().SetForceDrawTargetingLine(null);

            var humanGameObject = GameManager.Instance.FindHumanGameObject(_humanEntity);
            var vehi = _humanEntity.GetLastVehicle();

            // Both branches set the actor and target in _info, save the chosen name for the next
            // cursor restore, fill decidedTargets and switch to the ACTION menu. They differ only
            // in the reference used for the enemy: enemyBrain for _mode 0, and the EnemyBrain on
            // enemyBattleBrain otherwise.
            if (_mode == 0)
            {
                // 攻撃対象選択時処理
                var player = GameManager.Instance.GetPlayerTransform();
                var enemies = BattleBrainBase.Enemies;

                // The actor comes from GetMyBrain, so while riding, the vehicle rather than the
                // human is recorded as the acting character.
                _info.actionCharacter = ReferenceHelper.Get(GetMyBrain().gameObject, true, true);
                _info.selectTarget = ReferenceHelper.Get(_enemyListData[id].enemyBrain.gameObject, true, true);

                // The human's HumanBattleBrain is passed to SetInfoTarget even while riding, so
                // area searches start from the human's brain, not from the vehicle's.
                HumanBattleBrain _humanBattleBrain = GameManager.Instance.FindHumanGameObject(_humanEntity).GetComponent<HumanBattleBrain>();

                // 敵の名前を保存
                SetLastSelectCommand(_humanEntity, ActionMenuRoot.MenuListType.ENEMY, _enemyListData[id].enemyName);
                // Must run after _info.selectTarget is assigned, because SetInfoTarget passes that
                // reference to the area search.
                SetInfoTarget(_humanBattleBrain, _enemyListData[id].enemyBrain.gameObject);

                // The name is saved before this callback, so the next opening of the menu can put
                // the cursor back on the same enemy.
                _decideCallBack(ActionMenuRoot.MenuListType.ACTION, 0, false);
            }
            else
            {
                // 戦闘参加時処理
                var _enemyBattleBrain = (EnemyBattleBrain)_enemyListData[id].enemyBattleBrain;
                var _enemyEntity = _enemyBattleBrain.GetComponent<EnemyBrain>().GetEntity();

                _info.actionCharacter = ReferenceHelper.Get(GetMyBrain().gameObject, true, true);
                // The target is taken from the EnemyBrain component on the same object as the
                // battle brain, which keeps it consistent with the object passed to SetInfoTarget
                // below.
                _info.selectTarget = ReferenceHelper.Get(_enemyBattleBrain.GetComponent<EnemyBrain>().gameObject, true, true);

                HumanBattleBrain _humanBattleBrain = GameManager.Instance.FindHumanGameObject(_humanEntity).GetComponent<HumanBattleBrain>();

                // 敵の名前を保存
                SetLastSelectCommand(_humanEntity, ActionMenuRoot.MenuListType.ENEMY, _enemyListData[id].enemyName);
                SetInfoTarget(_humanBattleBrain, _enemyBattleBrain.GetComponent<EnemyBrain>().gameObject);

                _decideCallBack(ActionMenuRoot.MenuListType.ACTION, 0, false);
            }

            // Every marker is destroyed before Exit, so none outlive the menu whichever branch
            // ran.
            DestroyAimIcon();
            Exit(id);
        }

        /// <summary>
        /// Fills _info.decidedTargets according to _info.actionType. Weapon, vehicle weapon and
        /// item actions collect every target that AttackRangeTarget finds around the selected
        /// target, using the item's shape, size and distance. A vehicle trait targets only the
        /// chosen enemy. Action types without a case leave decidedTargets as it was.
        /// </summary>
        private void SetInfoTarget(HumanBattleBrain humanBattleBrain, GameObject enemyGameObject)
        {
            switch (_info.actionType)
            {
                case ActionType.ATTACK:
                    // Requires _info.data1 to be an ItemHumanWeaponEntity for ATTACK; any other
                    // type makes the cast throw InvalidCastException.
                    var humanWeaponEntity = ((ItemHumanWeaponEntity)_info.data1);
                    _info.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(humanBattleBrain, _info.selectTarget, humanWeaponEntity.MasterData.RangeShapeType, humanWeaponEntity.MasterData.RangeSize, humanWeaponEntity.MasterData.RangeDistance);
                    break;
                case ActionType.VEHICLE_ATTACK:
                    var vehicleWeaponEntity = (ItemVehicleWeaponEntity)_info.data1;
                    _info.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(humanBattleBrain, _info.selectTarget, vehicleWeaponEntity.MasterData.RangeShapeType, vehicleWeaponEntity.MasterData.RangeSize, vehicleWeaponEntity.MasterData.RangeDistance);
                    break;
                case ActionType.VEHICLE_TRAIT:
                    _info.decidedTargets = new List<ReferenceHelper>
                    {
                        ReferenceHelper.Get(enemyGameObject, true, true)
                    };
                    break;
                case ActionType.ITEM:
                    var otherEntity = (ItemHumanOtherEntity)_info.data1;
                    _info.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(humanBattleBrain, _info.selectTarget, otherEntity.MasterData.RangeShapeType, otherEntity.MasterData.RangeSize, otherEntity.MasterData.RangeDistance);
                    break;
                // For skills the area comes from the item held in data2. If data2 is none of the
                // three item types, only the chosen enemy becomes a target.
                case ActionType.SKILL:
                    var skillEntity = (SkillEntity)_info.data1;

                    if (_info.data2 is ItemHumanOtherEntity)
                    {
                        var otherEntity2 = (ItemHumanOtherEntity)_info.data2;
                        _info.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(humanBattleBrain, _info.selectTarget, otherEntity2.MasterData.RangeShapeType, otherEntity2.MasterData.RangeSize, otherEntity2.MasterData.RangeDistance);
                    }
                    else if (_info.data2 is ItemHumanWeaponEntity)
                    {
                        var weaponHumanEntity = (ItemHumanWeaponEntity)_info.data2;
                        float range = weaponHumanEntity.MasterData.RangeDistance;

                        // 特殊スキルの場合
                        if (skillEntity.SkillId == "EARTH_RUMBLE")
                        {
                            // EARTH_RUMBLE widens the distance by GetParameter percent. For
                            // example, a distance of 10 with a parameter of 50 gives 10 + 10 × 0.5
                            // = 15. The same formula is used when the rows are listed, so listed
                            // enemies and the searched area agree.
                            range = weaponHumanEntity.MasterData.RangeDistance;
                            range += range * (skillEntity.GetParameter() / 100f);
                        }

                        _info.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(humanBattleBrain, _info.selectTarget, weaponHumanEntity.MasterData.RangeShapeType, weaponHumanEntity.MasterData.RangeSize, range);
                    }
                    else if (_info.data2 is ItemVehicleWeaponEntity)
                    {
                        var weaponVehicleEntity = (ItemVehicleWeaponEntity)_info.data2;
                        _info.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(humanBattleBrain, _info.selectTarget, weaponVehicleEntity.MasterData.RangeShapeType, weaponVehicleEntity.MasterData.RangeSize, weaponVehicleEntity.MasterData.RangeDistance);

                        // Logs the chosen vehicle weapon's ItemId at warning level every time this
                        // branch runs.
                        Debug.LogWarning("選択された武器：" + weaponVehicleEntity.MasterData.ItemId);
                    }
                    else
                    {
                        _info.decidedTargets = new List<ReferenceHelper>
                        {
                            ReferenceHelper.Get(enemyGameObject, true, true)
                        };
                    }
                    break;
            }
        }

        /// <summary>キャンセル</summary>
        protected override void Cancel(int id)
        {
            // The order is visuals first, then the parent's cancel callback, then a camera reset.
            DestroyAttackAreaEffect();            
            GetMyBrain().GetComponent<BattleBrainBase>().SetForceDrawTargetingLine(null);
            _cancelCallBack(id);

            if (_enemyListData.Count != 0)
            {
                // Returns the camera to free look around the acting brain, replacing the lock-on
                // camera that Focus set.
                CamController.Instance.ActivateFreeLookCamera(GetMyBrain());
            }

            DestroyAimIcon();
            Exit(id);
        }

        /// <summary>選択時</summary>
        protected override void Focus(int id)
        {
            // The previous row's effect is removed first, so at most one range effect exists at a
            // time.
            DestroyAttackAreaEffect();
            if (_enemyListData.Count != 0)
            {
                // On the blank row, only the effect is removed; the camera, the line and _cursorID
                // stay as they were.
                if (_enemyListData[id].GetFactorType() == ListController.FactorType.ENEMY)
                {
                    EnemyEntity enemyEntity = _enemyListData[id].enemyBrain.GetEntity();

                    _InformationComponent.Initialize(enemyEntity, _enemyListData[id].enemyBrain);
                    if (!_InformationComponent.gameObject.activeSelf)
                    {
                        _InformationComponent.ChangeActive(false);
                    }

                    // Draws the range effect for the current action between the acting brain and
                    // this enemy. The effect's parameters come from GetWeaponMasterData.
                    GenerateAttackAreaEffect(id);

                    BattleBrainBase enemy = _enemyListData[id].enemyBattleBrain;
                    // Locks the camera on this enemy and forces a targeting line toward it. Decide
                    // and Cancel clear the line again by passing null.
                    CamController.Instance.ActivateLockOnCamera(GetMyBrain().GetComponent<BattleBrainBase>(), enemy);
                    GetMyBrain().GetComponent<BattleBrainBase>().SetForceDrawTargetingLine(enemy.transform);

                    // With _mode 0, SetAttackRangeEnemyData already placed a marker on every
                    // listed enemy, so the single focus marker is created only in the other mode.
                    if (_mode != 0)
                    {
                        if (enemy.gameObject != null)
                        {
                            // 既存の照準アイコンを削除
                            DestroyAimIcon();

                            // The marker is tied to the enemy object and to the acting brain's
                            // CharacterBrain. Any earlier marker was destroyed just above, so only
                            // one focus marker exists.
                            _marker = AimViewMarker.CreateFrom(_markerOriginal, ReferenceHelper.Get(enemy.gameObject, true, true), ReferenceHelper.Get(GetMyBrain().gameObject, true, true).CharacterBrain, 9999);
                        }
                    }

                    // Recorded so the information button shows this row. It is left unchanged when
                    // a blank row is focused.
                    _cursorID = id;
                }
            }
        }

        /// <summary>
        /// Destroys the focus marker and every range marker. The list is cleared so destroyed
        /// markers are not destroyed again on a later call.
        /// </summary>
        private void DestroyAimIcon()
        {
            if (_marker != null)
            {
                // _marker is not set to null. Unity's overloaded equality reports a destroyed
                // object as null, so a later call skips it once destruction has completed.
                Destroy(_marker.gameObject);
            }

            foreach (AimViewMarker marker in _listAimMarker)
            {
                Destroy(marker.gameObject);
            }

            _listAimMarker.Clear();
        }

        /// <summary>
        /// 自分の車情報を取得
        /// </summary>
        /// <returns></returns>
        private CharacterBrainBase GetMyBrain()
        {
            // When the human is riding, the brain of the last vehicle is used; otherwise the
            // human's brain is. Camera, targeting line, sight checks and effects all originate
            // from this brain.
            CharacterBrainBase brain = _humanEntity.IsRiding ? GameManager.Instance.FindVehicleGameObject(_humanEntity.GetLastVehicle()) : GameManager.Instance.FindHumanGameObject(_humanEntity);

            return brain;
        }

        /// <summary>
        /// Returns the vehicle weapon with the smallest RangeDistance, skipping NOT_WEAPON and
        /// INTERCEPT shapes. Only a strictly smaller distance replaces the current pick, so ranges
        /// 30, 12, 12 choose the first 12. If no weapon qualifies, it returns null.
        /// </summary>
        private ItemVehicleWeaponEntity GetLowRangeWeapon()
        {
            List<ItemVehicleWeaponEntity> weapons = _humanEntity.GetLastVehicle().GetAllWeapons(false, false);

            ItemVehicleWeaponEntity weapon = null;

            foreach (ItemVehicleWeaponEntity weapon1 in weapons)
            {
                if (weapon1.MasterData.RangeShapeType != RangeShapeType.NOT_WEAPON && weapon1.MasterData.RangeShapeType != RangeShapeType.INTERCEPT)
                {
                    if (weapon == null)
                    {
                        weapon = weapon1;
                    }
                    else
                    {
                        if (weapon.MasterData.RangeDistance > weapon1.MasterData.RangeDistance)
                        {
                            weapon = weapon1;
                        }
                    }
                }
            }

            return weapon;
        }

        /// <summary>
        /// Applies the same smallest-range rule to human weapon slots 0 and 1 only, skipping empty
        /// slots. For example, ranges 5 and 3 pick slot 1; two empty slots return null.
        /// </summary>
        private ItemHumanWeaponEntity GetLowRangeHumanWeapon()
        {
            List<ItemHumanWeaponEntity> weapons = new List<ItemHumanWeaponEntity>();
            weapons.Clear();
            weapons.Add(_humanEntity.GetWeapon(0));
            weapons.Add(_humanEntity.GetWeapon(1));

            ItemHumanWeaponEntity weapon = null;

            foreach (ItemHumanWeaponEntity weapon1 in weapons)
            {
                if (weapon1 != null)
                {
                    if (weapon == null)
                    {
                        weapon = weapon1;
                    }
                    else
                    {
                        if (weapon.MasterData.RangeDistance > weapon1.MasterData.RangeDistance)
                        {
                            weapon = weapon1;
                        }
                    }
                }
            }


            return weapon;
        }

        /// <summary>
        /// 攻撃対象リストを更新
        /// </summary>
        private void SetAttackRangeEnemyData()
        {
            // Without data1 no range can be worked out. The list stays empty here, and
            // InitActionMenu adds the blank row.
            if (_info.data1 == null)
            {
                Debug.Log("SetAttackRangeEnemyData _info.data1 is null.");
                return;
            }

            // 99.9 stays in place for action types without a case below, such as VEHICLE_TRAIT,
            // and for skill branches that find no matching record.
            float enemyFindRange = 99.9f;
            switch (_info.actionType)
            {
                case ActionType.ATTACK:
                    enemyFindRange = ((ItemHumanWeaponEntity)_info.data1).MasterData.RangeDistance;
                    break;
                case ActionType.VEHICLE_ATTACK:
                    enemyFindRange = ((ItemVehicleWeaponEntity)_info.data1).MasterData.RangeDistance;
                    break;
                case ActionType.ITEM:
                    enemyFindRange = ((ItemHumanOtherEntity)_info.data1).MasterData.RangeDistance;
                    break;
                case ActionType.SKILL:
                    var skillEntity = (SkillEntity)_info.data1;

                    // 特殊スキルの場合
                    if (skillEntity.SkillId == "EARTH_RUMBLE")
                    {
                        // This branch expects data2 to be a human weapon; the range grows by the
                        // same percentage as in SetInfoTarget.
                        enemyFindRange = ((ItemHumanWeaponEntity)_info.data2).MasterData.RangeDistance;
                        enemyFindRange += enemyFindRange * (skillEntity.GetParameter() / 100f);
                    }
                    else if (skillEntity.SkillId == "FIRE_ALL" || skillEntity.SkillId == "MOBILE_STORM")
                    {
                        // FIRE_ALL and MOBILE_STORM use the shortest vehicle weapon reach, so a
                        // listed enemy is within the RangeDistance of every counted weapon.
                        // Without such a weapon the range is 10.
                        ItemVehicleWeaponEntity weapon = GetLowRangeWeapon();
                        if (weapon == null)
                        {
                            enemyFindRange = 10.0f;
                        }
                        else
                        {
                            enemyFindRange = weapon.MasterData.RangeDistance;
                        }
                    }
                    else if (UiUtils.IsHumanWeaponNeedSkill(((SkillEntity)_info.data1).MasterData.SkillId))
                    {
                        // Skills that need a human weapon use the shorter of the two slots. With
                        // both slots empty, they fall back to the HUMAN_WEAPON_SUDE record.
                        ItemHumanWeaponEntity weapon = GetLowRangeHumanWeapon();
                        if (weapon == null)
                        {
                            enemyFindRange = GetSudeAttackRange();
                        }
                        else
                        {
                            enemyFindRange = weapon.MasterData.RangeDistance;
                        }
                    }
                    else if (((SkillEntity)_info.data1).MasterData.SkillId == "SMOKE_BOMB")
                    {
                        // Scans the whole weapon table; if the ID appears more than once, the last
                        // record's distance wins.
                        foreach (Param param in MasterManager.Instance.ItemHumanWeapons.List)
                        {
                            if (param.ItemId == "HWID_RPG-7")
                            {
                                enemyFindRange = param.RangeDistance;
                            }
                        }
                    }
                    else if (IsRevengeGroupSkill((SkillEntity)_info.data1))
                    {
                        // Each revenge-group skill reads the weapon record whose ID equals the
                        // skill's own ID.
                        enemyFindRange = MasterManager.Instance.ItemHumanWeapons.Find(((SkillEntity)_info.data1).MasterData.SkillId).RangeDistance;
                    }
                    else if (((SkillEntity)_info.data1).MasterData.SkillId == "MASCULINITY_FIST")
                    {
                        // MASCULINITY_FIST and AMOROUSNESS_KICK take their reach from fixed weapon
                        // records, matching the mapping that GetWeaponMasterData uses for the
                        // effect.
                        enemyFindRange = MasterManager.Instance.ItemHumanWeapons.Find("HUMAN_WEAPON_PUNCH").RangeDistance;
                    }
                    else if (((SkillEntity)_info.data1).MasterData.SkillId == "AMOROUSNESS_KICK")
                    {
                        enemyFindRange = MasterManager.Instance.ItemHumanWeapons.Find("HUMAN_WEAPON_KICK").RangeDistance;
                    }
                    else
                    {
                        // Any other skill uses the range of the weapon or item in data2. If data2
                        // is neither, it falls back to the HUMAN_WEAPON_SUDE range.
                        ItemHumanWeaponEntity weaponHumanEntity = _info.data2 as ItemHumanWeaponEntity;
                        ItemHumanOtherEntity otherEntity2 = _info.data2 as ItemHumanOtherEntity;

                        if (weaponHumanEntity != null)
                        {
                            enemyFindRange = weaponHumanEntity.MasterData.RangeDistance;
                        }
                        else if (otherEntity2 != null)
                        {
                            enemyFindRange = otherEntity2.MasterData.RangeDistance;
                        }
                        else
                        {
                            enemyFindRange = GetSudeAttackRange();
                        }
                    }

                    break;
            }


            var humanGameObject = GameManager.Instance.FindHumanGameObject(_humanEntity);
            // Range markers from an earlier build are destroyed before new ones are made, so each
            // listed enemy carries exactly one.
            foreach (var marker in _listAimMarker)
            {
                Destroy(marker.gameObject);
            }
            _listAimMarker.Clear();

            var enemies = BattleBrainBase.Enemies;

            for (var enemmyListCount = 0; enemmyListCount < enemies.Count; enemmyListCount++)
            {
                BattleBrainBase enemy = enemies[enemmyListCount];
                // Distance is measured from the human object even while riding, but the sight
                // check uses GetMyBrain. The comparison is strict, so an enemy exactly at
                // enemyFindRange is left out.
                var rangeMag = Utils.GetCharaToCharaDistance(enemy.gameObject, humanGameObject.gameObject);
                if (enemy != null && rangeMag < enemyFindRange && GetMyBrain().IsInsight(enemy.gameObject))
                {
                    var enemyEntity = enemy.gameObject.GetComponent<EnemyBrain>().GetEntity();
                    // The row index is the enemy's position in BattleBrainBase.Enemies, not its
                    // position in the menu.
                    AddEnemyData(enemyEntity, enemy.gameObject.GetComponent<EnemyBrain>(), enemy, enemmyListCount);

                    // Each listed enemy gets its own marker here; DestroyAimIcon removes them all
                    // on Decide or Cancel.
                    AimViewMarker aim = AimViewMarker.CreateFrom(_markerOriginal, ReferenceHelper.Get(enemy.gameObject, true, true), ReferenceHelper.Get(GetMyBrain().gameObject, true, true).CharacterBrain, 9999);
                    _listAimMarker.Add(aim);
                }
            }
        }

        /// <summary>
        /// Returns the RangeDistance of the HUMAN_WEAPON_SUDE record, taking the last match if
        /// there are several, or 0 if there is none.
        /// </summary>
        private float GetSudeAttackRange()
        {
            IReadOnlyList<Param> weapons = MasterManager.Instance.ItemHumanWeapons.List;
            float range = 0.0f;

            foreach (Param param in weapons)
            {
                if (param.ItemId == "HUMAN_WEAPON_SUDE")
                {
                    range = param.RangeDistance;
                }
            }

            return range;
        }

        /// <summary>
        /// 攻撃対象リストを更新
        /// </summary>
        private void SetBattleEnemyData()
        {
            if (_info.data1 == null)
            {
                Debug.Log("SetBattleEnemyData _info.data1 is null.");
                return;
            }

            // Unlike _mode 0, this mode reads BattleManager's enemy list and applies no range or
            // sight check.
            IReadOnlyList<EnemyBattleBrain> enemyList = BattleManager.GetEnemies();
            List<EnemyBattleBrain> enemyListData = new List<EnemyBattleBrain>();

            if (enemyList.Count != 0)
            {
                // プレイヤーに近い方から順に敵データを整理
                foreach (EnemyBattleBrain enemy1 in enemyList)
                {
                    // Works as a selection sort: each outer pass adds the nearest enemy not yet
                    // chosen. After as many passes as there are enemies, every enemy is listed by
                    // rising distance; for example, distances 8, 3, 5 give the order 3, 5, 8.
                    EnemyBattleBrain enemy = null;
                    float minRange = 1000000000;
                    foreach (EnemyBattleBrain enemy2 in enemyList)
                    {
                        HumanBrain humanBrain = GameManager.Instance.FindHumanGameObject(_humanEntity);
                        var rangeMag = Utils.GetCharaToCharaDistance(enemy2.gameObject, humanBrain.gameObject);

                        // Contains makes each pass skip enemies already chosen. Because the
                        // comparison is strict, the first of two equally distant enemies is taken
                        // first.
                        if (rangeMag < minRange && !enemyListData.Contains(enemy2))
                        {
                            enemy = enemy2;
                            minRange = rangeMag;
                        }
                    }

                    if (enemy != null)
                    {
                        enemyListData.Add(enemy);
                    }
                }
            }

            // With no enemies, the blank row is added here and the method returns. InitActionMenu
            // then sees one row and adds no second blank.
            if (enemyListData.Count == 0)
            {
                SetDummyData();
                return;
            }

            foreach (EnemyBattleBrain enemy in enemyListData)
            {
                var enemyBattleBrain = enemy.GetComponent<EnemyBrain>();

                EnemyEntity enemyEntity = enemy.GetComponent<EnemyBrain>().GetEntity();

                // The skill filter runs after sorting, so the kept rows stay in distance order. If
                // every enemy is filtered out, the list is empty and InitActionMenu adds the blank
                // row.
                if (IsSkillTargetMatch(enemyEntity))
                {
                    // Every row in this mode gets index 0.
                    AddEnemyData(enemyEntity, enemyBattleBrain, enemyBattleBrain.gameObject.GetComponent<BattleBrainBase>(), 0);
                }
            }
        }

        /// <summary>
        /// Only LOOSENS and BANNED_SYRINGE restrict targets, each to one fixed Species value. Any
        /// other skill, and any action whose data1 is not a SkillEntity, matches every enemy.
        /// </summary>
        private bool IsSkillTargetMatch(EnemyEntity entity)
        {
            bool isMatch = true;

            SkillEntity skillEntity = _info.data1 as SkillEntity;

            if (skillEntity != null)
            {
                if (skillEntity.SkillId == "LOOSENS")
                {
                    if (entity.MasterData.Species != "機械")
                    {
                        isMatch = false;
                    }
                }
                else if (skillEntity.SkillId == "BANNED_SYRINGE")
                {
                    if (entity.MasterData.Species != "バイオ")
                    {
                        isMatch = false;
                    }
                }
            }

            return isMatch;
        }

        /// <summary>
        /// 攻撃対象リストにデータを追加
        /// </summary>
        private void AddEnemyData(EnemyEntity entity, EnemyBrain enemyBreain, BattleBrainBase enemyBattleBrain, int index)
        {
            ListControllerParamEnemy listData = new ListControllerParamEnemy();
            // PublicName is the text shown on the row. It is stored again as enemyName so cursor
            // restore can compare by name; enemies that share a name therefore share the saved
            // cursor position.
            listData.Initialize(ListController.FactorType.ENEMY, entity.PublicName, false, -1, -1, index, false, false);
            listData.enemyBrain = enemyBreain;
            listData.enemyBattleBrain = enemyBattleBrain;
            listData.enemyName = entity.PublicName;
            _enemyListData.Add(listData);
        }

        /// <summary>
        /// 攻撃対象リストが0件だった時のダミーデータを追加
        /// </summary>
        private void SetDummyData()
        {
            ListControllerParamEnemy listData = new ListControllerParamEnemy();
            // The fixed message becomes the row's text. The row carries no brain references, so
            // code that reads enemyBrain must first confirm that FactorType is ENEMY.
            listData.Initialize(ListController.FactorType.BLANK, "選択可能な敵がいません", true, -1, -1, 0, false, false);
            _enemyListData.Add(listData);
        }

        /// <summary>
        /// 攻撃範囲エフェクトの実体を生成し参照を _rangeEffect に格納。
        /// </summary>
        private void GenerateAttackAreaEffect(int enemyListID)
        {
            // A null result, for instance when a skill has no shortest-range weapon to use,
            // produces only a warning and no effect is drawn.
            IAttackRangeParam weaponData = GetWeaponMasterData();
            if (weaponData == null)
            {
                Debug.LogWarning("ChangeAttackAreaEffect _weaponData null.");
                return;
            }

            DestroyAttackAreaEffect();
            // The effect spans from the acting brain to the focused enemy's battle brain; the
            // reference is kept so DestroyAttackAreaEffect can remove it.
            _rangeEffect = Utils.GenerateAttackAreaEffect(weaponData, GetMyBrain().GetComponent<BattleBrainBase>(), _enemyListData[enemyListID].enemyBattleBrain);
        }

        /// <summary>
        /// 存在している攻撃範囲エフェクトの実体を破棄
        /// </summary>
        private void DestroyAttackAreaEffect()
        {
            // _rangeEffect is not set to null afterwards. Unity's null equality makes the check
            // false once the object is gone.
            if (_rangeEffect != null)
            {
                Destroy(_rangeEffect);
            }
        }

        /// <summary>
        /// Matches the skill ID exactly and case-sensitively against six fixed revenge IDs. The
        /// list is rebuilt on every call.
        /// </summary>
        private bool IsRevengeGroupSkill(SkillEntity skillEntity)
        {
            bool isMatch = false;
            List<string> revengeGroupSkill = new List<string>();
            revengeGroupSkill.Clear();
            revengeGroupSkill.Add("HAND_OF_REVENGE");
            revengeGroupSkill.Add("HAND_OF_REVENGE_FIRE");
            revengeGroupSkill.Add("HAND_OF_REVENGE_ICE");
            revengeGroupSkill.Add("HAND_OF_REVENGE_THUNDER");
            revengeGroupSkill.Add("HAND_OF_REVENGE_SONIC");
            revengeGroupSkill.Add("HAND_OF_REVENGE_LASER");

            if (revengeGroupSkill.Contains(skillEntity.MasterData.SkillId))
            {
                isMatch = true;
            }

            return isMatch;
        }

        /// <summary>
        /// Chooses the range parameters used to draw the effect, in parallel with how
        /// SetAttackRangeEnemyData chooses the listing range. For SKILL it branches on SelectItem:
        /// WEAPON and OTHER read the item in data2, and any other value maps the skill ID to a
        /// weapon record.
        /// </summary>
        private IAttackRangeParam GetWeaponMasterData()
        {
            IAttackRangeParam weaponData = null;

            switch (_info.actionType)
            {
                case ActionType.ATTACK:
                    weaponData = ((ItemHumanWeaponEntity)_info.data1).MasterData;
                    break;
                case ActionType.VEHICLE_ATTACK:
                    weaponData = ((ItemVehicleWeaponEntity)_info.data1).MasterData;
                    break;
                case ActionType.VEHICLE_TRAIT:
                    // A vehicle trait uses the weapon that UiUtils picks for the trait chip on the
                    // last vehicle.
                    weaponData = UiUtils.GetTraitChipUseWeapon((ItemVehicleTraitChipEntity)_info.data1, _humanEntity.GetLastVehicle()).MasterData;
                    break;
                case ActionType.ITEM:
                    weaponData = ((ItemHumanOtherEntity)_info.data1).MasterData;
                    break;
                case ActionType.SKILL:
                    switch (((SkillEntity)_info.data1).MasterData.SelectItem)
                    {
                        case SelectItem.WEAPON:
                            if (_info.data2 is ItemHumanWeaponEntity)
                            {
                                weaponData = ((ItemHumanWeaponEntity)_info.data2).MasterData;
                            }
                            else if (_info.data2 is ItemVehicleWeaponEntity)
                            {
                                weaponData = ((ItemVehicleWeaponEntity)_info.data2).MasterData;
                            }
                            else
                            {
                                // With SelectItem WEAPON, data2 must hold a human or vehicle
                                // weapon; anything else throws.
                                throw new System.InvalidProgramException();
                            }

                            break;

                        case SelectItem.OTHER:
                            weaponData = ((ItemHumanOtherEntity)_info.data2).MasterData;

                            break;

                        default:
                            // Maps skill IDs to weapon record IDs. BANNED_SYRINGE and the revenge
                            // skills map to records with their own ID, so the five elemental
                            // variants each resolve to their own record.
                            Dictionary<string, string> weaponMapping = new Dictionary<string, string>();
                            weaponMapping["MASCULINITY_FIST"] = "HUMAN_WEAPON_PUNCH";
                            weaponMapping["AMOROUSNESS_KICK"] = "HUMAN_WEAPON_KICK";
                            weaponMapping["BANNED_SYRINGE"] = "BANNED_SYRINGE";
                            weaponMapping["HAND_OF_REVENGE"] = "HAND_OF_REVENGE";
                            weaponMapping["HAND_OF_REVENGE_FIRE"] = ((SkillEntity)_info.data1).MasterData.SkillId;
                            weaponMapping["HAND_OF_REVENGE_ICE"] = ((SkillEntity)_info.data1).MasterData.SkillId;
                            weaponMapping["HAND_OF_REVENGE_THUNDER"] = ((SkillEntity)_info.data1).MasterData.SkillId;
                            weaponMapping["HAND_OF_REVENGE_SONIC"] = ((SkillEntity)_info.data1).MasterData.SkillId;
                            weaponMapping["HAND_OF_REVENGE_LASER"] = ((SkillEntity)_info.data1).MasterData.SkillId;

                            if (weaponMapping.ContainsKey(((SkillEntity)_info.data1).MasterData.SkillId))
                            {
                                string mappedWeaponName = weaponMapping[((SkillEntity)_info.data1).MasterData.SkillId];
                                weaponData = MasterManager.Instance.ItemHumanWeapons.Find(mappedWeaponName);
                            }
                            else if (((SkillEntity)_info.data1).MasterData.SkillId == "FIRE_ALL" || ((SkillEntity)_info.data1).MasterData.SkillId == "MOBILE_STORM")
                            {
                                // Uses the same shortest vehicle weapon as the listing range. When
                                // no weapon qualifies, weaponData stays null, unlike the listing,
                                // which falls back to 10.
                                ItemVehicleWeaponEntity lowRangeWeapon = GetLowRangeWeapon();
                                if (lowRangeWeapon != null)
                                {
                                    weaponData = lowRangeWeapon.MasterData;
                                }
                            }
                            else if (UiUtils.IsHumanWeaponNeedSkill(((SkillEntity)_info.data1).MasterData.SkillId))
                            {
                                ItemHumanWeaponEntity lowRangeHumanWeapon = GetLowRangeHumanWeapon();
                                if (lowRangeHumanWeapon != null)
                                {
                                    weaponData = lowRangeHumanWeapon.MasterData;
                                }
                                else
                                {
                                    // Both weapon slots are empty, so the effect falls back to the
                                    // HUMAN_WEAPON_SUDE record, as the listing range does.
                                    foreach (Param param in MasterManager.Instance.ItemHumanWeapons.List)
                                    {
                                        if (param.ItemId == "HUMAN_WEAPON_SUDE")
                                        {
                                            weaponData = param;
                                        }
                                    }
                                }
                            }
                            else if (((SkillEntity)_info.data1).MasterData.SkillId == "SMOKE_BOMB")
                            {
                                // Uses the same fixed record as the listing range; if the ID
                                // appears more than once, the last match wins.
                                foreach (Param param in MasterManager.Instance.ItemHumanWeapons.List)
                                {
                                    if (param.ItemId == "HWID_RPG-7")
                                    {
                                        weaponData = param;
                                    }
                                }
                            }
                            else
                            {
                                // Every remaining skill draws its effect from the
                                // HUMAN_WEAPON_SUDE record, even when the listing range came from
                                // data2.
                                foreach (Param param in MasterManager.Instance.ItemHumanWeapons.List)
                                {
                                    if (param.ItemId == "HUMAN_WEAPON_SUDE")
                                    {
                                        weaponData = param;
                                    }
                                }
                            }
                            break;
                    }
                    break;
            }

            return weaponData;
        }


        /// <summary>
        /// One menu row: the base list parameters plus the references Decide and Focus need for the
        /// enemy.
        /// </summary>
        private class ListControllerParamEnemy : ListControllerParameterBase
        {
            /// <summary>
            /// Set only by AddEnemyData; it stays null on the blank row.
            /// </summary>
            public EnemyBrain enemyBrain;
            public BattleBrainBase enemyBattleBrain;
            /// <summary>
            /// Compared with the saved last-select name to restore the cursor on the next opening.
            /// </summary>
            public string enemyName;
        }
    }
}
