/*
 * Chooses one battle action per turn for a dog character. While enabled, this component installs
 * AiSelect as the HumanBrain's BattleAi delegate. AiSelect walks a fixed chain of states: aid,
 * bark, dig, weapon attack, then wait. Each state either fills the shared SelectionInfo and ends,
 * or passes control on. SkillSetup is the shared helper that turns a chosen skill and one target
 * into a skill action.
 */
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Character
{
    /// <summary>
    /// 犬キャラクターの戦闘AI
    /// </summary>
    public class DogBattleAi : MonoBehaviour
    {
        /// <summary>
        /// The switch in AiSelect only ever moves the state forward, so the loop ends after at most
        /// five passes.
        /// </summary>
        private enum POCHI_FLOW
        {
            TOP,      // 先頭
            AID,      // 救助
            BARK,     // 攻撃
            DIG,      // 掘る
            WEAPON,   // 武器攻撃
            WAIT,     // 待機
            END,      // 終了
        }

        /// <summary>
        /// Adding this component is enough to take over battle decisions. OnDisable clears the
        /// delegate so the brain stops calling a disabled AI.
        /// </summary>
        void OnEnable()
        {
            GetComponent<HumanBrain>().BattleAi = AiSelect;
        }

        void OnDisable()
        {
            GetComponent<HumanBrain>().BattleAi = null;
        }

        /// <summary>
        /// Builds a skill action aimed at exactly one character. The same target object goes into
        /// selectTarget and is the only entry of decidedTargets, so skills do no range search.
        /// </summary>
        void SkillSetup(SelectionInfo result, BattleBrainBase target, SkillEntity skill)
        {
            var targets = new List<ReferenceHelper>();
            targets.Add(ReferenceHelper.Get(target.gameObject, true, true));
            result.actionType = ActionType.SKILL;
            result.data1 = skill;
            result.selectTarget = ReferenceHelper.Get(target.gameObject, true, true);
            result.decidedTargets = targets;
        }

        /// <summary>
        /// Returns a fresh SelectionInfo on each call. If no state picks an action, such as when
        /// the dog knows neither waiting special, the result keeps its default values.
        /// </summary>
        SelectionInfo AiSelect(CharacterBrainBase brain, BattleBrainBase battleBrain, SelectionInfo lastSelection)
        {
            var myBrain = (HumanBrain)brain;
            var entity = myBrain.GetEntity();
            var result = new SelectionInfo();

            var flow = POCHI_FLOW.TOP;
            while (flow != POCHI_FLOW.END)
            {
                switch (flow)
                {
                    // 先頭
                    case POCHI_FLOW.TOP:
                        var skillAid = entity.GetLearnedSkill("AID");
                        List<BattleBrainBase> aidTargets = new List<BattleBrainBase>();
                        // Each chance check compares a Const percentage with Random.Range(0, 100),
                        // which returns 0 to 99. A setting of 30 passes on rolls 0–29, a 30%
                        // chance; 0 never passes and 100 always does. The roll happens only when
                        // the skill is learned and has uses left. Party members are scanned only
                        // if the roll passes.
                        if (skillAid != null && skillAid.GetRemainningCount() != 0 && Const.GetInt("DOG_AI_AID") > Random.Range(0, 100))
                        {
                            foreach (var member in GameManager.Instance.GetAllPartyMembers(false))
                            {
                                var targetBrain = GameManager.Instance.FindHumanGameObject(member).GetComponent<HumanBattleBrain>();
                                // A member qualifies only while in battle, alive and at or below
                                // half of maximum HP. One qualifying member is then picked at
                                // random.
                                if (targetBrain.IsInBattle() && targetBrain.IsDead == false && targetBrain.Hp <= targetBrain.HpMax / 2)
                                {
                                    aidTargets.Add(targetBrain);
                                }
                            }
                        }
                        if (aidTargets.Count > 0)
                        {
                            SkillSetup(result, aidTargets[Random.Range(0, aidTargets.Count)], skillAid);
                            flow = POCHI_FLOW.END;
                        }
                        else
                        {
                            flow = POCHI_FLOW.BARK;
                        }
                        break;

                    // 攻撃
                    case POCHI_FLOW.BARK:
                        var skillBark = entity.GetLearnedSkill("BARK");
                        if (skillBark != null && skillBark.GetRemainningCount() != 0 && Const.GetInt("DOG_AI_BARK") > Random.Range(0, 100))
                        {
                            // If the current target is not an enemy, the brain is asked to switch.
                            // If there is still no target, the dog goes straight to waiting and
                            // skips the dig and weapon states.
                            if ((battleBrain.GetTarget() is EnemyBattleBrain) == false) { brain.ChangeOtherTarget(); }
                            if (battleBrain.GetTarget() == null)
                            {
                                flow = POCHI_FLOW.WAIT;
                            }
                            else
                            {
                                SkillSetup(result, battleBrain.GetTarget(), skillBark);
                                flow = POCHI_FLOW.END;
                            }
                        }
                        else
                        {
                            flow = POCHI_FLOW.DIG;
                        }
                        break;

                    // 掘る
                    case POCHI_FLOW.DIG:
                        var skillDig = entity.GetLearnedSkill("DIG");
                        if (skillDig != null && skillDig.GetRemainningCount() != 0 && Const.GetInt("DOG_AI_DIG") > Random.Range(0, 100))
                        {
                            // Digging is aimed at the dog's own battle brain rather than at an
                            // enemy.
                            SkillSetup(result, battleBrain, skillDig);
                            flow = POCHI_FLOW.END;
                        }
                        else
                        {
                            flow = POCHI_FLOW.WEAPON;
                        }
                        break;

                    // 武器攻撃
                    case POCHI_FLOW.WEAPON:
                        ItemHumanWeaponEntity weapon = myBrain.GetEntity().GetWeapon(0);
                        // Skipped when slot 0 is empty or holds HUMAN_WEAPON_SUDE. Failing this
                        // check or the roll leads to waiting.
                        if (weapon != null && weapon.MasterData.ItemId != "HUMAN_WEAPON_SUDE" && Const.GetInt("DOG_AI_WEAPON") > Random.Range(0, 100))
                        {
                            MmItemHumanWeapon.Param weaponDate = weapon.MasterData;

                            if ((battleBrain.GetTarget() is EnemyBattleBrain) == false) { brain.ChangeOtherTarget(); }
                            if (battleBrain.GetTarget() == null)
                            {
                                flow = POCHI_FLOW.WAIT;
                            }
                            else
                            {
                                result.actionType = ActionType.ATTACK;
                                result.data1 = myBrain.GetEntity().GetWeapon(0);
                                result.selectTarget = ReferenceHelper.Get(battleBrain.GetTarget().gameObject, true, true);
                                // Unlike skills, a weapon attack gathers its targets from the
                                // weapon's range shape, size and distance around the selected
                                // enemy.
                                result.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(battleBrain, result.selectTarget, weaponDate.RangeShapeType, weaponDate.RangeSize, weaponDate.RangeDistance);
                                flow = POCHI_FLOW.END;
                            }
                        }
                        else
                        {
                            flow = POCHI_FLOW.WAIT;
                        }
                        break;

                    // 待機
                    case POCHI_FLOW.WAIT:
                        string[] dogSpecials = { "CANINE_INSTINCT", "GROOMING" };
                        List<SkillEntity> specials = new List<SkillEntity>();

                        foreach (var specialId in dogSpecials)
                        {
                            SkillEntity special = entity.GetLearnedSkill(specialId);
                            if (special != null)
                            {
                                specials.Add(special);
                            }
                        }

                        if (specials.Count > 0)
                        {
                            // Specials are listed in array order, so index 1 exists only when both
                            // are learned. In that case GROOMING is used if its roll passes, and
                            // CANINE_INSTINCT otherwise. With only one learned, that one is used.
                            int idx = specials.Count > 1 && Const.GetInt("DOG_AI_GROOMING") > Random.Range(0, 100) ? 1 : 0;
                            SkillSetup(result, battleBrain, specials[idx]);
                        }
                        flow = POCHI_FLOW.END;
                        break;
                }
            }

            return result;
        }
    }
}
