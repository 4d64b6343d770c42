/*
 * Fills a skill detail panel with the skill's name, its current and maximum level markers, its
 * usage count and its description text. Initialize finds the skill's node in the tree by id and
 * reads the maximum level from it. It works out a 1-based level from the learned skill, which can
 * be raised by one to preview the next level. That level selects the per-level entries of Counts
 * and Params from the skill master data.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using TMPro;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
    public class SkillDescription : MonoBehaviour
    {
        [SerializeField, Header("アニメーター")]
        Animator _animator = default;
        [SerializeField, Header("スキル名")]
        TextMeshProUGUI _textName = default;
        [SerializeField, Header("利用回数のタイトル")]
        TextMeshProUGUI _textTimesTitle = default;
        [SerializeField, Header("利用回数の数値")]
        TextMeshProUGUI _textTimesValue = default;
        [SerializeField, Header("スキルの説明文")]
        TextMeshProUGUI _textDescription = default;
        /// <summary>
        /// Paired with _skillLevelCanvass by index. These objects are shown up to the maximum
        /// level, and the canvas groups are lit up to the current level.
        /// </summary>
        [SerializeField, Header("スキルLVのアイコン")]
        GameObject[] _skillLevels = default;
        [SerializeField, Header("スキルLVのキャンバスグループ")]
        CanvasGroup[] _skillLevelCanvass = default;
        public void Initialize(string skillTreeId, string skillId, SkillEntity skill, bool isNext = false)
        {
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

            SetName(Singleton<MasterManager>.Instance.Skills.Find(skillId).PublicName);
            // A skill that is not learned shows level 1. For example, with MasteringStep 3,
            // GetMasteringStep 1 gives level 2. With isNext it becomes 3, and a skill already at 3
            // stays at 3.
            int level = skill == null ? 1 : skill.GetMasteringStep() + 1;
            if (isNext && level < node.MasteringStep)
            {
                level += 1;
            }
            SetLevel(level);
            SetMaxLevel(node.MasteringStep);
            // Counts and Params are indexed by level - 1. A count of 0 hides both the times title
            // and its value.
            int timesValue = Singleton<MasterManager>.Instance.Skills.Find(skillId).Counts[level - 1];
            if (timesValue == 0)
            {
                _textTimesTitle.gameObject.SetActive(false);
                _textTimesValue.gameObject.SetActive(false);
            }
            else
            {
                _textTimesTitle.gameObject.SetActive(true);
                _textTimesValue.gameObject.SetActive(true);
                SetAvailableNumber(timesValue.ToString());
            }
            // The description template and the level's parameter are passed to
            // TextUtils.GetReplaceValue.
            SetDescription(Singleton<MasterManager>.Instance.Skills.Find(skillId).Description, Singleton<MasterManager>.Instance.Skills.Find(skillId).Params[level - 1]);
        }

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }

        void SetName(string name)
        {
            _textName.text = name;
        }

        void SetLevel(int levl)
        {
            // The first levl canvas groups get alpha 1 and the rest get 0. Level 2 with five
            // markers gives 1, 1, 0, 0, 0.
            for (int i = 0; i < _skillLevelCanvass.Length; i++)
            {
                if (i < levl)
                {
                    _skillLevelCanvass[i].alpha = 1.0f;
                }
                else
                {
                    _skillLevelCanvass[i].alpha = 0.0f;
                }
            }
        }

        void SetMaxLevel(int levl)
        {
            // Activates the first levl marker objects and deactivates the rest, so the marker
            // count matches the node's maximum level.
            for (int i = 0; i < _skillLevels.Length; i++)
            {
                if (i < levl)
                {
                    _skillLevels[i].SetActive(true);
                }
                else
                {
                    _skillLevels[i].SetActive(false);
                }
            }
        }

        void SetAvailableNumber(string num)
        {
            _textTimesValue.text = num;
        }

        void SetDescription(string text, int value)
        {
            _textDescription.text = TextUtils.GetReplaceValue(text, value);
        }
    }
}
