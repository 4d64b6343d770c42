/*
 * Fills a dialog that compares a skill before and after a level-up. The name comes from master
 * data, the "before" description is shown only when the character already has the skill, and the
 * "after" description is always filled. The dialog behaviour itself comes from CommonDialog.
 */
using TMPro;
using UnityEngine;

using Pritavex.Character;
using Pritavex.Core;

namespace Pritavex.UI.MainMenu
{
    public class SkillTreeLevelUpDialog : CommonDialog
    {
        #region インスペクターアサインフィールド

        /// <summary>
        /// スキル説明文オブジェクト変更前
        /// </summary>
        [SerializeField, Header("スキル説明文変更前")]
        private SkillDescription _skillDescriptionBefore;

        /// <summary>
        /// スキル説明文オブジェクト変更後
        /// </summary>
        [SerializeField, Header("スキル説明文変更後")]
        private SkillDescription _skillDescriptionAfter;

        /// <summary>
        /// スキル名テキスト
        /// </summary>
        [SerializeField, Header("スキル名")]
        private TextMeshProUGUI _textName;



        #endregion

        #region プライベート関数

        /// <summary>
        /// スキル名の設定
        /// </summary>
        private void SetName(string name)
        {
            // The single name text receives the public name looked up in Initialize.
            _textName.text = name;
        }

        #endregion


        #region パブリック関数

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="skillId">スキルID</param>
        public void Initialize(string skillTreeId, string skillId, SkillEntity skillEntity)
        {
            // スキルの名称設定
            SetName(MasterManager.Instance.Skills.Find(skillId).PublicName);

            // A null SkillEntity means the skill is not learned yet, so there is no current level
            // for the "before" panel.
            bool isLearnedSkill = true;
            if(skillEntity == null)
            {
                isLearnedSkill = false;
            }

            if (!isLearnedSkill)
            {
                _skillDescriptionBefore.gameObject.SetActive(false);
            }
            else
            {
                _skillDescriptionBefore.gameObject.SetActive(true);
                _skillDescriptionBefore.Initialize(skillTreeId, skillId, skillEntity, false);
            }


            // The "after" panel gets the same entity, with the learned flag as its last argument,
            // and is filled whether or not the skill is learned.
            _skillDescriptionAfter.Initialize(skillTreeId, skillId, skillEntity, isLearnedSkill);
        }

        #endregion

    }
}
