/*
 * Debug panel for raising skills, with one list of every human entity and one of the focused
 * entity's learnable skills and their current levels. Focusing an entity stores it in
 * _currentPcEntity and rebuilds the skill list at once, so the skill list always belongs to the
 * focused entity; deciding moves the cursor into the skill list. Focusing a skill stores its id.
 * Deciding it grants 100 skill points, calls DealSkillPoint and relabels that item, and cancelling
 * moves the cursor back. Decide relies on both stored values, which the focus handlers set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Pritavex.DebugMenu
{
    public class DebugSkillMenu : Pritavex.Core.Singleton<DebugSkillMenu>
    {
        [SerializeField] private Pritavex.UI.FollowSelectedNode _pcEntityList;
        [SerializeField] private Pritavex.UI.FollowSelectedNode _skillList;

        //要素のベースにする
        [SerializeField] private Pritavex.UI.MenuCursorTarget _prefabItem;

        private Pritavex.Character.HumanEntity _currentPcEntity;
        private string _currentSkillId;
        private int _currentPcSibling;
        private Color _baseColor;

        //外部から呼ばれるもの
        public void Open()
        {
            transform.GetChild(0).gameObject.SetActive(true);

            RefreshPcEntityList();

            // The cursor starts on the first entity item, which needs at least one human entity.
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.ResetCurrent(_pcEntityList.transform.GetChild(0).GetComponent<Pritavex.UI.MenuCursorTarget>());
        }

        //外部から呼ばれるもの
        public void Close()
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        private void ClearItemList(Pritavex.UI.FollowSelectedNode list)
        {
            // Destroys from the last child down so indices stay valid; DestroyImmediate keeps the
            // old items out of the new sibling indices.
            for (int build = list.transform.childCount; build > 0; build--)
            {
                Object.DestroyImmediate(list.transform.GetChild(build - 1).gameObject);
            }
        }

        private void RefreshPcEntityList()
        {
            ClearItemList(_pcEntityList);
            var pcEntityList = Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.GetAllHumanEntities(false);

            Pritavex.UI.MenuCursorTarget firstItem = null;
            Pritavex.UI.MenuCursorTarget preItem = null;
            foreach (var pcEntity in pcEntityList)
            {
                var newItem = Instantiate(_prefabItem).GetComponent<Pritavex.UI.MenuCursorTarget>();
                newItem.transform.Find("Text").GetComponent<Text>().text = pcEntity.EntityId;
                newItem.transform.SetParent(_pcEntityList.transform);
                // SetParent keeps world scale by default, so local scale is reset to one under the
                // list.
                newItem.transform.localScale = Vector3.one;

                //上下の関係
                if (firstItem == null)
                {
                    firstItem = newItem;
                }

                // Items form a vertical chain through Up and Down; the first has no Up and the
                // last no Down.
                if (preItem != null)
                {
                    newItem.Up = preItem;
                    preItem.Down = newItem;
                }
                preItem = newItem;
                // Each lambda captures its own loop entity, so focus passes the entity shown on
                // that item.
                newItem.OnFocus.AddListener((cursor) => OnFocusPcEntity(cursor, pcEntity));
                newItem.OnDecide.AddListener((cursor) => OnDecidePcEntity());
            }
        }

        private void RefreshSkillList(Pritavex.Character.HumanEntity humanEntity)
        {
            ClearItemList(_skillList);
            var skillList = humanEntity.GetLearnableSkills();

            Pritavex.UI.MenuCursorTarget firstItem = null;
            Pritavex.UI.MenuCursorTarget preItem = null;
            foreach (var skill in skillList)
            {
                var newItem = Instantiate(_prefabItem).GetComponent<Pritavex.UI.MenuCursorTarget>();
                newItem.transform.Find("Text").GetComponent<Text>().text = GetText_SkillNameLv(humanEntity, skill.SkillId);
                newItem.transform.SetParent(_skillList.transform);
                newItem.transform.localScale = Vector3.one;

                //上下の関係
                if (firstItem == null)
                {
                    firstItem = newItem;
                }

                if (preItem != null)
                {
                    newItem.Up = preItem;
                    preItem.Down = newItem;
                }
                preItem = newItem;
                newItem.OnFocus.AddListener((cursor) => OnFocusSkill(cursor, skill.SkillId));
                newItem.OnDecide.AddListener((cursor) => OnDecideSkill());
                // Cancel on any skill item calls MoveBack, pairing with the MoveInto in
                // OnDecidePcEntity.
                newItem.OnCancel.AddListener((cursor) => OnCancelSkill());
            }
        }

        /// <summary>
        /// The level shown is the first matching learned entry's mastering step plus one, or "-"
        /// when the skill is not learned or the learned list is null: a learned skill at step 2
        /// named "Fire" reads "Fire(Lv3)", an unlearned one "Fire(Lv-)".
        /// </summary>
        private string GetText_SkillNameLv(Pritavex.Character.HumanEntity humanEntity, string skillId)
        {
            var retLv = "-";
            var learnedSkills = humanEntity.GetAllLearnedSkills();
            if (learnedSkills != null)
            {
                var learnedSkillEntity = learnedSkills.Where(learned => learned.SkillId == skillId).ToArray();
                retLv = (learnedSkillEntity.Length != 0) ? (learnedSkillEntity[0].GetMasteringStep() + 1).ToString() : "-";
            }
            return Pritavex.Core.Singleton<Pritavex.Core.MasterManager>.Instance.Skills.Find(skillId).PublicName + "(Lv" + retLv + ")";
        }

        //メニューイベント
        private void OnFocusPcEntity(Pritavex.UI.MenuCursorTarget cursor, Pritavex.Character.HumanEntity humanEntity)
        {
            _currentPcEntity = humanEntity;
            _pcEntityList.Scroll(cursor.transform.GetSiblingIndex());
            // Every focus change destroys and recreates all skill items for the newly focused
            // entity.
            RefreshSkillList(humanEntity);
        }

        private void OnDecidePcEntity()
        {
            // Entering needs the skill list to have at least one item.
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.MoveInto(_skillList.transform.GetChild(0).GetComponent<Pritavex.UI.MenuCursorTarget>());
        }

        private void OnFocusSkill(Pritavex.UI.MenuCursorTarget cursor, string skillId)
        {
            _currentSkillId = skillId;
            _skillList.Scroll(cursor.transform.GetSiblingIndex());
        }

        private void OnDecideSkill()
        {
            // Adds 100 skill points, then calls DealSkillPoint on the skill id stored by the last
            // skill focus.
            _currentPcEntity.AddSkillPoint(100);
            _currentPcEntity.DealSkillPoint(_currentSkillId, false, false);

            // Only the focused item's label is rewritten, so the list is not rebuilt and the
            // cursor keeps its target.
            var currentItemText = Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.Current.transform.Find("Text");
            currentItemText.GetComponent<Text>().text = GetText_SkillNameLv(_currentPcEntity, _currentSkillId);
        }

        public void OnCancelSkill()
        {
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.MoveBack();
        }
    }
}
