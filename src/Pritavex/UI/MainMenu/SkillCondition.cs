/*
 * Shows what a character still needs for the next level of one skill in a skill tree: the point
 * cost and each prerequisite skill with its required level. Initialize finds the skill's node in
 * master data by id and counts the character's learned levels. It hides the panel once that count
 * reaches the node's MasteringStep; otherwise it builds SkillCondition rows. SetPoint and SetSkill
 * draw those rows, using one colour and a visible check icon for met conditions and another colour
 * for unmet ones.
 */
using System.Collections.Generic;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// One display row: the text to show and whether the condition is met.
    /// </summary>
    public class SkillCondition
    {
        public bool isComplete;
        public string text;
    }

    public class SkillConditions : MonoBehaviour
    {
        [SerializeField, Header("条件達成時の色")]
        Color _colorAchieve = default;
        [SerializeField, Header("条件未達成時の色")]
        Color _coloNotAchieve = default;
        [SerializeField, Header("アニメーター")]
        Animator _animator = default;
        [SerializeField, Header("必要ポイント数値")]
        TextMeshProUGUI _textCostValue = default;
        [SerializeField, Header("必要ポイントチェックアイコン")]
        Image _iconCheckCost = default;
        [SerializeField, Header("必要レベル数値")]
        TextMeshProUGUI _textLevelValue = default;
        [SerializeField, Header("必要レベルチェックアイコン")]
        Image _iconCheckLevel = default;
        [SerializeField, Header("スキル名称 + 要求Lv")]
        TextMeshProUGUI[] _textCondition = default;
        [SerializeField, Header("習得条件のチェックアイコン")]
        Image[] _iconCheckCondition = default;
        /// <summary>
        /// Set by Initialize when the skill is fully learned. While true, SetVisible keeps the
        /// object inactive whatever it is passed.
        /// </summary>
        bool isMaster = false;
        public void Initialize(string skillTreeId, string skillId, HumanEntity humanEntity)
        {
            // The node is found by a linear search on SkillId; the first match wins.
            var entities = Singleton<MasterManager>.Instance.SkillTrees.Find(skillTreeId).Nodes;
            MmSkillTree.TreeNode node = null;
            foreach (var entity in entities)
            {
                if (entity.SkillId == skillId)
                {
                    node = entity;
                    break;
                }
            }
            var skills = humanEntity.GetAllLearnedSkills();
            // Levels learned: 0 when the skill is not learned, otherwise GetMasteringStep() + 1.
            // With node.MasteringStep 3, a return of 2 gives 3, so the panel hides. A return of 1
            // gives 2, and the cost comes from RequiredPoints[2].
            int masteringStep = 0;
            foreach (var skill in skills)
            {
                if (skill.SkillId == skillId)
                {
                    masteringStep = skill.GetMasteringStep() + 1;
                    break;
                }
            }

            if (masteringStep >= node.MasteringStep)
            {
                isMaster = true;
                SetVisible(false);
                return;
            }
            isMaster = false;

            // The cost is met when SkillPoint is at least the requirement; for example, 5 points
            // against a requirement of 4 is met.
            SkillCondition costCondition = new SkillCondition() { text = node.RequiredPoints[masteringStep].ToString(), isComplete = humanEntity.SkillPoint >= node.RequiredPoints[masteringStep] ? true : false };
            SetPoint(costCondition);

            List<SkillCondition> conditions = new List<SkillCondition>();
            // Each precondition is resolved to its tree node by skill id so its restriction can be
            // checked.
            foreach (var preNode in node.Preconditions)
            {
                MmSkillTree.TreeNode nextNode = null;
                foreach (var entity in entities)
                {
                    if (entity.SkillId == preNode.SkillId)
                    {
                        nextNode = entity;
                        break;
                    }
                }
                // A prerequisite is skipped only when its node is limited to a different
                // character, job or sex. Any other restriction type is always listed.
                if (!(nextNode.RestrictType == MmSkillTree.SkillTreeRestrictType.CHARACTER && nextNode.RestrictedTo != humanEntity.PcId)
                    && !(nextNode.RestrictType == MmSkillTree.SkillTreeRestrictType.JOB && nextNode.RestrictedTo != humanEntity.JobId)
                    && !(nextNode.RestrictType == MmSkillTree.SkillTreeRestrictType.SEX && StringToSex(nextNode.RestrictedTo) != humanEntity.Sex))
                {
                    var condition = new SkillCondition();
                    // Row text is the skill's public name followed by "LV" and the required step.
                    condition.text = string.Format("{0} LV{1}", Singleton<MasterManager>.Instance.Skills.Find(preNode.SkillId).PublicName, preNode.Step);
                    int currentMasterLevel = 0;
                    foreach (var skill in skills)
                    {
                        if (skill.SkillId == preNode.SkillId)
                        {
                            currentMasterLevel = skill.GetMasteringStep() + 1;
                            break;
                        }
                    }
                    // Met when the learned count is at least the required step. A prerequisite
                    // that is not learned counts as 0.
                    condition.isComplete = currentMasterLevel >= preNode.Step ? true : false;
                    conditions.Add(condition);
                }
            }
            SetSkill(conditions);
        }

        public void SetVisible(bool visible)
        {
            if (isMaster)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(visible);
        }

        void SetPoint(SkillCondition condition)
        {
            _textCostValue.text = condition.text;
            _textCostValue.color = condition.isComplete ? _colorAchieve : _coloNotAchieve;
            _iconCheckCost.gameObject.SetActive(condition.isComplete);
        }

        /// <summary>
        /// Draws the level row in the same way as SetPoint draws the cost row.
        /// </summary>
        void SetLevel(SkillCondition condition)
        {
            _textLevelValue.text = condition.text;
            _textLevelValue.color = condition.isComplete ? _colorAchieve : _coloNotAchieve;
            _iconCheckLevel.gameObject.SetActive(condition.isComplete);
        }

        /// <summary>
        /// Rows are filled by index up to _textCondition.Length, using the matching
        /// _iconCheckCondition entry. Conditions beyond that length are not shown, and unused rows
        /// hide both their text and icon.
        /// </summary>
        void SetSkill(List<SkillCondition> conditions)
        {
            for (int i = 0; i < _textCondition.Length; i++)
            {
                if (conditions.Count > i)
                {
                    _textCondition[i].text = conditions[i].text;
                    _textCondition[i].color = conditions[i].isComplete ? _colorAchieve : _coloNotAchieve;
                    _iconCheckCondition[i].gameObject.SetActive(conditions[i].isComplete);
                    _textCondition[i].gameObject.SetActive(true);
                }
                else
                {
                    _textCondition[i].gameObject.SetActive(false);
                    _iconCheckCondition[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only the first character of RestrictedTo is parsed as a number and cast to the Sex enum;
        /// "1" gives enum value 1.
        /// </summary>
        Master.MmCharacter.Sex StringToSex(string sex)
        {
            return (Master.MmCharacter.Sex)int.Parse(sex.Substring(0, 1));
        }
    }
}
