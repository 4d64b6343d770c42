/*
 * Drives the side panel for a selected skill node. It always fills the acquisition-conditions
 * view, and it fills or hides the description view depending on the node's SkillState. Initialize
 * records in _isHide whether the description must stay hidden, and SetVisible reads that flag
 * later. Initialize must therefore run before SetVisible for the node's state to be respected.
 */
using TMPro;
using UnityEngine;

using Pritavex.Character;
using Pritavex.Core;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// スキルの表示等を行うコントローラー
    /// </summary>
    public class SkillTreeDisplayController : MonoBehaviour
    {
        #region インスペクターアサインフィールド

        /// <summary>
        /// スキル取得条件オブジェクト
        /// </summary>
        [SerializeField, Header("スキル取得条件")]
        private SkillConditions _skillConditions;

        /// <summary>
        /// スキル説明文オブジェクト
        /// </summary>
        [SerializeField, Header("スキル説明文")]
        private SkillDescription _skillDescription;

        #endregion

        #region プライベートフィールド

        /// <summary>
        /// スキル説明文と前提条件の非表示判定
        /// </summary>
        private bool _isHide = false;

        #endregion


        #region パブリック関数

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="skillState">スキルの状態</param>
        public void Initialize(string skillTreeId, string skillId, HumanEntity humanEntity, SkillTreeFactor.SkillState skillState = SkillTreeFactor.SkillState.SHOW_LIGHT_COLOR)
        {
            // スキル取得条件情報更新
            _skillConditions.Initialize(skillTreeId, skillId, humanEntity);

            // スキルの状態により別の表示変更を行う
            switch(skillState)
            {
                // 非表示
                case SkillTreeFactor.SkillState.HIDE:
                    // A hidden node gets no description content, and the flag keeps a later
                    // SetVisible(true) from showing the empty description.
                    _isHide = true;
                    _skillDescription.SetVisible(false);
                    break;
                // 薄い色、習得可能範囲内
                // 薄い色、前提スキルの取得が条件
                // 濃い色
                // 完成済み
                case SkillTreeFactor.SkillState.SHOW_LIGHT_COLOR:
                case SkillTreeFactor.SkillState.SHOW_LIGHT_COLOR_HIDE_POINT:
                case SkillTreeFactor.SkillState.SHOW_DARK_COLOR:
                case SkillTreeFactor.SkillState.SHOW_COMPLETE:
                    _isHide = false;

                    // For a skill not yet learned this entity may be null; it is passed to
                    // SkillDescription as is.
                    SkillEntity learnedSkillEntity = humanEntity.GetLearnedSkill(skillId);

                    _skillDescription.Initialize(skillTreeId, skillId, learnedSkillEntity, false);
                    break;
                // 名前非表示
                case SkillTreeFactor.SkillState.SHOW_LIGHT_COLOR_HIDE_NAME:
                    // A name-hidden node is treated like HIDE here: its description is turned off
                    // and stays off through later SetVisible calls.
                    _isHide = true;
                    _skillDescription.SetVisible(false);
                    break;
                // Any other state leaves _isHide at its value from the previous Initialize call
                // and does not touch the description.
                default:
                    break;
            }
        }

        /// <summary>
        /// スキル説明文と取得条件オブジェクトの表示設定を行う
        /// </summary>
        public void SetVisible(bool visible)
        {
            // The conditions view always follows the requested visibility; only the description is
            // gated by _isHide.
            _skillConditions.SetVisible(visible);

            // 説明非表示設定が入っている場合は説明を非表示にする
            if (_isHide)
            {
                _skillDescription.SetVisible(false);
            }
            // 通常通り表示する
            else
            {
                _skillDescription.SetVisible(visible);
            }
        }

        #endregion
    }
}
