/*
 * Drives one skill-tree page of the main menu. It gathers the SkillTreeFactor chips that are
 * children of its GameObject, wires each chip's cancel, decide and focus callbacks back to itself,
 * and links the chips for menu-cursor movement by position and depth. When a chip is chosen,
 * Decide checks the master skill-tree node against the character's points, level, current rank and
 * prerequisites. It then opens either an OK dialog explaining the refusal or a yes/no
 * confirmation. Confirming spends the points through the HumanEntity, rebuilds the chips and
 * cursor links, and refreshes the point display and status menu. Initialize must run first, since
 * the other members read the entity, tree name and chip lists it fills.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.Master;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Holds per-sheet state between Initialize and the dialog callbacks; _skillID ties a Decide
    /// call to the later DialogYes, DialogNo and cursor reset.
    /// </summary>
    public class SkillTreeSheet : MonoBehaviour
    {
        //定数------------------------------------------------------------
        public enum SheetType
        {
            DRIVE_00,                   //運転
            REPAIR_00,                  //整備
            MEDICAL_00,                 //医療
            MILLITIA_00,                //民間軍事
            SURVIVE_00,                 //生存
            NehTech_00,                 //制服転記用装置
            Dog_00,                     //愛犬育成
            PoM_00,
        }

        private enum SkillTreeStep
        {
            INIT,
            SELECT_CHIP,
            COICE_DIALOG,
            EXIT,
        }

        /// <summary>
        /// Keys into _dialogMessage; each value selects the text of one dialog opened from Decide.
        /// </summary>
        private enum MessageType
        {
            GET_SKILL,
            UNDER_POINT,
            UNDER_NEPPOINT,
            UNDER_LEVEL,
            MAX_LEVEL,
            UNDER_PRECONDITON,
        }

        //変数------------------------------------------------------------

        private List<SkillTreeFactor> listSkillTreeFactor = new List<SkillTreeFactor>();
        /// <summary>
        /// Local positions of the chips, kept index-aligned with listSkillTreeFactor so index i in
        /// both lists is the same chip; both link builders rely on this pairing.
        /// </summary>
        private List<Vector3> listSkillTreePos = new List<Vector3>();
        private HumanEntity _humanEntity;
        private string _skillTreeName = "";
        private string _pcID = "";

        [SerializeField, Header("レベルアップ確認ダイヤログ")]
        private GameObject _dialogPrefab;
        private SkillTreeStep skillTreeStep = SkillTreeStep.INIT;
        private Callback _cancelCallback = null;
        private SkillTreeCharacter _characterWindow;
        private bool _activeFlag = false;
        /// <summary>
        /// Skill ID of the chip last passed to Decide; read later by OpenSkillGetDialog, DialogYes,
        /// DialogNo and ResetFactorCursor.
        /// </summary>
        private string _skillID = "";
        /// <summary>
        /// The most recently opened dialogs are kept so Decide can ignore input while one of them
        /// is still open.
        /// </summary>
        private CommonDialog _commonDialogComponent = null;
        private SkillTreeLevelUpDialog _levelUpDialogComponent = null;

        private StatusHumanMenu _statusHumanMenu = null;

        /// <summary>
        /// Dialog text per MessageType; the GET_SKILL text is appended directly after the skill's
        /// public name to form the confirmation question.
        /// </summary>
        private Dictionary<MessageType, string> _dialogMessage = new Dictionary<MessageType, string>
            {
                { MessageType.GET_SKILL, "を獲得しますか？"},
                { MessageType.UNDER_POINT, "スキルポイントが足りません"},
                { MessageType.UNDER_NEPPOINT, "ネフテクポイントが足りません"},
                { MessageType.UNDER_LEVEL, "キャラのレベルが足りません"},
                { MessageType.MAX_LEVEL, "スキルのレベルが最大です"},
                { MessageType.UNDER_PRECONDITON, "習得前提条件を満たしていません"}
            };

        private SkillTreeDisplayController _skillTreeDisplayController = null;
        /// <summary>
        /// Chips whose link line is currently shown, so SetPreconditionSkillLine can hide them
        /// before showing the next set.
        /// </summary>
        private List<SkillTreeFactor> _preSkillFactorList = new List<SkillTreeFactor>();
        private bool _skillTreeDisplayFlag = false;

        //コールバック用デリゲート
        public delegate void Callback();


        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="humanEntity"></param>
        /// <param name="statusHumanMenu"></param>
        public void Initialize(
            HumanEntity humanEntity, 
            StatusHumanMenu statusHumanMenu, 
            string skillTreeName, 
            SkillTreeDisplayController skillDisplay,
            SkillTreeCharacter charaWindow,
            Callback cancelCallback)
        {
            // Entity and tree name are stored first because the rest of Initialize reads them.
            SetTargetHuman(humanEntity, skillTreeName);
            _skillTreeDisplayController = skillDisplay;
            _cancelCallback = cancelCallback;
            _characterWindow = charaWindow;
            _statusHumanMenu = statusHumanMenu;

            // Both lists are cleared together so they stay index-aligned when the sheet is
            // initialised again.
            listSkillTreeFactor.Clear();
            listSkillTreePos.Clear();

            //リストに格納
            foreach (Transform child in gameObject.transform)
            {
                // Only direct children carrying a SkillTreeFactor become chips, in hierarchy
                // order; other children are skipped without leaving a gap in either list.
                SkillTreeFactor factor = child.gameObject.GetComponent<SkillTreeFactor>();
                if (factor != null)
                {
                    listSkillTreeFactor.Add(factor);
                    RectTransform rectTrans = factor.gameObject.GetComponent<RectTransform>();
                    // The local position is copied into the position list at the same index as its
                    // factor.
                    Vector3 pos = new Vector3(rectTrans.localPosition.x, rectTrans.localPosition.y, rectTrans.localPosition.z);
                    listSkillTreePos.Add(pos);
                }
            }

            // With no chips found the method stops here, leaving the character window, chip setup
            // and cursor links untouched.
            if (listSkillTreeFactor.Count == 0)
                return;

            _pcID = _humanEntity.PcId;

            // The NephTech tree is paid for with the held count of the HOID_NEPH_MATERIAL item
            // instead of skill points, and only this tree passes true as the third argument.
            if (_skillTreeName == "STID_NEPHTECH")
                _characterWindow.Initialize(_humanEntity, UiUtils.GetItemCount("HOID_NEPH_MATERIAL"), true);
            else
                _characterWindow.Initialize(_humanEntity, _humanEntity.SkillPoint, false);
            
            _humanEntity.GetAllLearnedSkills();
            
            // Each chip gets the tree name and entity plus delegates to Cancel, Decide and Focus,
            // so chip input comes back to this sheet carrying the chip's skill ID.
            foreach (var factor in listSkillTreeFactor)
                factor.Initialize(
                    _skillTreeName,
                    _humanEntity,
                    new SkillTreeFactor.CancelCallback(Cancel),
                    new SkillTreeFactor.DecideCallback(Decide),
                    new SkillTreeFactor.FocusCallback(Focus));

            // Cursor links are built only after every chip has been initialised.
            UpdateSkillChipLink();
        }

        /// <summary>
        /// スキルを習得する対象キャラを設定
        /// </summary>
        /// <param name="humanEntity"></param>
        /// <param name="skillTreeName"></param>
        public void SetTargetHuman(HumanEntity humanEntity, string skillTreeName)
        {
            _humanEntity = humanEntity;
            _skillTreeName = skillTreeName;
        }

        /// <summary>
        /// 表示状態
        /// </summary>
        /// <returns></returns>
        public bool IsActive()
        {
            return _activeFlag;
        }

        /// <summary>
        /// 表示/非表示切替
        /// </summary>
        /// <param name="activeFlag"></param>
        public void SetActive(bool activeFlag)
        {
            // Showing moves the cursor to the first chip, so SetActive(true) needs Initialize to
            // have found at least one chip.
            _activeFlag = activeFlag;

            if (activeFlag)
            {
                Singleton<MenuCursor>.Instance.Move(listSkillTreeFactor[0].GetMenuCursorTarget());
            }
            else
            {
                // Hiding clears the cursor's current target instead of moving it elsewhere.
                Singleton<MenuCursor>.Instance.ResetCurrent();
            }
        }

        /// <summary>
        /// SkillChipステータス更新
        /// </summary>
        /// <param name="skillID"></param>
        private void UpdateSkillChip(string skillID)
        {
            // Repeats the chip setup from Initialize on every chip so their displayed states
            // follow a newly learned or refused skill.
            foreach (var factor in listSkillTreeFactor)
            {
                _humanEntity.GetAllLearnedSkills();
                factor.Initialize(
                    _skillTreeName,
                    _humanEntity,
                    new SkillTreeFactor.CancelCallback(Cancel),
                    new SkillTreeFactor.DecideCallback(Decide),
                    new SkillTreeFactor.FocusCallback(Focus));
            }
        }

        /// <summary>
        /// SkillChipカーソルリンク更新
        /// </summary>
        private void UpdateSkillChipLink()
        {
            //左右リンク付け
            for (int i = 0; i < listSkillTreePos.Count; i++)
            {
                // Right links are set for every chip first, then left links in reverse index
                // order; each pass writes only the one direction it handles.
                MakeHorizontalLink(i);
            }
            for (int i = listSkillTreePos.Count - 1; 0 <= i; i--)
            {
                MakeHorizontalLink(i, true);
            }

            //上下リンク付け
            for (int i = 0; i < listSkillTreePos.Count; i++)
            {
                // Vertical links come last; they set Up on other chips as well as Down on the
                // target, so a later target can overwrite an Up written earlier.
                MakeVerticalLink(i);
            }
        }

        /// <summary>
        /// 決定ボタンを押した時のスキルスタータスの動作
        /// </summary>
        /// <param name="skillID"></param>
        public void Decide(string skillID)
        {
            // While a refusal or confirmation dialog from an earlier Decide is still open, further
            // decide input is ignored so dialogs do not stack.
            if (_commonDialogComponent != null && _commonDialogComponent.IsOpenDialog())
                return;

            if (_levelUpDialogComponent != null && _levelUpDialogComponent.IsOpenDialog())
                return;

            IReadOnlyList<SkillEntity> learnedSkillList = _humanEntity.GetAllLearnedSkills();

            SkillEntity learnedSkills = null;
            // If the learned list holds the ID more than once the last match wins; null means the
            // skill is not learned yet.
            foreach (SkillEntity skill in learnedSkillList)
            {
                if (skill.SkillId == skillID)
                    learnedSkills = skill;
            }

            //選択したものの詳細を習得条件含めて作成
            var treeNodeList = Singleton<MasterManager>.Instance.SkillTrees.Find(_skillTreeName).Nodes;
            // Master tree node for the chosen skill; it supplies the per-rank costs in
            // RequiredPoints, per-rank levels in RequiredLevels and the top rank in MasteringStep.
            MmSkillTree.TreeNode selectSkillNode = null;
            foreach (var node in treeNodeList)
            {
                if (node.SkillId == skillID)
                    selectSkillNode = node;
            }

            // Remembered for the dialogs and callbacks that run after the user answers.
            _skillID = skillID;

            IReadOnlyList<int> reqPoints = selectSkillNode.RequiredPoints;
            IReadOnlyList<int> reqLevels = selectSkillNode.RequiredLevels;

            int point = 0;
            // Same point source as Initialize: the material count for the NephTech tree, skill
            // points for every other tree.
            if (_skillTreeName == "STID_NEPHTECH")
                point = UiUtils.GetItemCount("HOID_NEPH_MATERIAL");
            else
                point = _humanEntity.SkillPoint;

            // A skill not yet learned is checked for the first rank's cost, its prerequisites
            // and its required level.
            if (learnedSkills == null)//未習得の時の処理
            {
                // Cost is checked before prerequisites and level, so a player short on points sees
                // the point message even if other checks would also fail. An empty RequiredLevels
                // list skips the level check for a first rank.
                if (point < reqPoints[0])
                {
                    if (_skillTreeName == "STID_NEPHTECH")
                        OpenNephPointEmptyDialog();
                    else
                        OpenPointEmptyDialog();
                }
                else if (!IsPrecondition(learnedSkillList, selectSkillNode, _skillID))
                {
                    OpenUnderPreconditionDialog();
                }
                else if (reqLevels.Count > 0 && reqLevels[0] > _humanEntity.Level)//必要レベル足りているかチェック
                {
                    OpenUnderLevelDialog();
                }
                else
                {
                    OpenSkillGetDialog(skillID);
                }
            }
            else//習得済みの時の処理
            {
                // Index of the next rank in RequiredPoints and RequiredLevels: a learned skill at
                // mastering step 1 gives 2, so the cost read below is reqPoints[2].
                int toCurrentStep = learnedSkills.GetMasteringStep() + 1;
                int maxStep = selectSkillNode.MasteringStep;

                // The three bound checks come before any indexing, so reqPoints[toCurrentStep] and
                // reqLevels[toCurrentStep] below are in range; each failing bound is reported as
                // max level. Example: MasteringStep 3 with mastering step 2 gives toCurrentStep 3,
                // and 3 <= 3 opens the max-level dialog.
                if (maxStep <= toCurrentStep)//MAXレベルかチェック
                {
                    OpenMaxLevelDialog();
                }
                else if (reqPoints.Count <= toCurrentStep)//SPが必要なレベル以上かチェック
                {
                    OpenMaxLevelDialog();
                }
                else if (reqLevels.Count <= toCurrentStep)//必要レベル以上かチェック
                {
                    OpenMaxLevelDialog();
                }
                else if (!IsPrecondition(learnedSkillList, selectSkillNode, _skillID))
                {
                    // For a learned skill, prerequisites are checked before cost, the reverse of
                    // the order used for a first rank.
                    OpenUnderPreconditionDialog();
                }
                else if (point < reqPoints[toCurrentStep])//SPが足りているかチェック
                {
                    if (_skillTreeName == "STID_NEPHTECH")
                        OpenNephPointEmptyDialog();
                    else
                        OpenPointEmptyDialog();
                }
                else if (reqLevels[toCurrentStep] > _humanEntity.Level)//必要レベル足りているかチェック
                {
                    OpenUnderLevelDialog();
                }
                else//レベルアップできる
                {
                    OpenSkillGetDialog(skillID);
                }
            }

            // The point display is refreshed with the value just read, whichever dialog was
            // chosen.
            _characterWindow.SetPoint(point);
        }

        /// <summary>
        /// 学習に必要な前提スキルを持っているかチェックする
        /// </summary>
        /// <param name="listSkillEntity"></param>
        /// <param name="treeNode"></param>
        /// <param name="choiceSkillID"></param>
        /// <returns></returns>
        bool IsPrecondition(IReadOnlyList<SkillEntity> listSkillEntity, MmSkillTree.TreeNode treeNode, string choiceSkillID)
        {
            bool isLearnedPrecondition = false;

            // A missing node or one without preconditions counts as satisfied.
            if (treeNode == null)
                return true;

            if (treeNode.Preconditions.Count == 0)
            {
                isLearnedPrecondition = true;
            }
            else
            {
                // Gathers one entry per satisfied precondition; the result compares only the count
                // with Preconditions.Count, not which ones matched.
                List<SkillEntity> tempList = new List<SkillEntity>();
                foreach(var reqSkill in treeNode.Preconditions)
                    foreach(var skill in listSkillEntity)
                    {
                        if(skill.SkillId == reqSkill.SkillId)
                        {
                            // A learned skill at mastering step 1 counts as rank 2, so it meets a
                            // precondition whose Step is 2 or less.
                            if(skill.GetMasteringStep() + 1 >= reqSkill.Step)
                            {
                                tempList.Add(skill);
                                //下記はフィスト、キック習得可能にするためのチェック処理
                                if(choiceSkillID == "COUNTER_ATTACK" || choiceSkillID == "DUAL_GUN" || choiceSkillID == "BLIND_FIRE")
                                {
                                    // For these three choices a qualifying MASCULINITY_FIST or
                                    // AMOROUSNESS_KICK entry is added twice. With preconditions on
                                    // exactly those two skills and only one learned far enough,
                                    // the list still reaches 2 entries and the check passes.
                                    if(skill.SkillId == "MASCULINITY_FIST" || 
                                        skill.SkillId == "AMOROUSNESS_KICK")
                                        tempList.Add(skill);
                                }
                            }

                        }
                    }

                if (treeNode.Preconditions.Count == tempList.Count)
                    isLearnedPrecondition = true;
            }

            return isLearnedPrecondition;
        }

        /// <summary>
        /// ファクターにカーソル位置を戻す
        /// </summary>
        void ResetFactorCursor()
        {
            // The cursor moves to each chip matching _skillID, so the last match ends up focused;
            // the dialog answer handlers call this to return to the chosen chip.
            foreach (var factor in listSkillTreeFactor)
            {
                if (factor.IsMatchSkillD(_skillID))
                    Singleton<MenuCursor>.Instance.Move(factor.GetMenuCursorTarget());
            }
        }

        /// <summary>
        /// キャンセルボタン処理
        /// </summary>
        /// <param name="skillID"></param>
        public void Cancel(string skillID)
        {
            // Hides the detail panel and clears the active flag but, unlike SetActive(false),
            // leaves the menu cursor as it is before handing control to the owner's callback.
            _skillTreeDisplayFlag = false;
            _skillTreeDisplayController.SetVisible(_skillTreeDisplayFlag);
            
            _activeFlag = false;
            
            // The owner's callback from Initialize receives no skill ID.
            _cancelCallback();
        }

        /// <summary>
        /// カーソルをスキルチップに合わせるとスキル詳細を表示する
        /// </summary>
        /// <param name="skillID"></param>
        public void Focus(string skillID)
        {
            // Without a display controller, focus changes only log a warning.
            if(_skillTreeDisplayController == null)
            {
                Debug.LogWarning("_skillTreeDisplayController is Null.");
                return;
            }

            // Falls back to SHOW_LIGHT_COLOR when no chip carries the ID; with several matches the
            // last chip's state is used.
            SkillTreeFactor.SkillState skillState = SkillTreeFactor.SkillState.SHOW_LIGHT_COLOR;
            foreach(var factor in listSkillTreeFactor)
            {
                if(factor.SkillId == skillID)
                {
                    skillState = factor.GetState();
                }
            }

            // The detail panel is re-initialised on every focus change and then shown, before the
            // link lines are updated.
            _skillTreeDisplayController.Initialize(_skillTreeName, skillID, _humanEntity, skillState);
            _skillTreeDisplayController.SetVisible(true);

            SetPreconditionSkillLine(skillID);
        }

        private void ChangeStep()
        {
        }

        /// <summary>
        /// スキル獲得の確認ダアログボックスを表示
        /// </summary>
        /// <param name="skillID"></param>
        private void OpenSkillGetDialog(string skillID)
        {
            // Master skill data supplies the public name used in the question.
            var skillParam = Singleton<MasterManager>.Instance.Skills.Find(skillID);

            // Each confirmation is a new prefab instance under this sheet; the field is replaced,
            // so Decide's open check looks only at the newest dialog.
            GameObject obj = Instantiate(_dialogPrefab, gameObject.transform);
            
            
            _levelUpDialogComponent = obj.GetComponent<SkillTreeLevelUpDialog>();
            if(_levelUpDialogComponent == null)
                Debug.LogWarning("LevelUpDialogComponent Null");

            // Looks up the learned entity for _skillID again; null is passed for a skill not
            // learned yet.
            IReadOnlyList<SkillEntity> learnedSkillList = _humanEntity.GetAllLearnedSkills();
            SkillEntity learnedSkills = null;
            foreach (var skill in learnedSkillList)
            {
                if (skill.SkillId == _skillID)
                {
                    learnedSkills = skill;
                }
            }

            _levelUpDialogComponent.Initialize(_skillTreeName, _skillID, learnedSkills);
            // Yes runs DialogYes and No runs DialogNo.
            _levelUpDialogComponent.OpenYesNo("スキル獲得", skillParam.PublicName + _dialogMessage[MessageType.GET_SKILL], DialogYes, DialogNo);
            
        }

        /// <summary>
        /// 獲得処理、Yesボタン押したらスキル習得してPT割合を減らす
        /// </summary>
        public void DialogYes()
        {

            // DealSkillPoint receives true only for the NephTech tree, the same tree whose points
            // come from the material count.
            bool isNephSkillTree = false;
            if (_skillTreeName == "STID_NEPHTECH")
                isNephSkillTree = true;

            _humanEntity.DealSkillPoint(_skillID, isNephSkillTree);
            // Chips are re-initialised after the spend so they show the new rank before the cursor
            // links are rebuilt from them.
            UpdateSkillChip(_skillID);
            UpdateSkillChipLink();

            foreach (var factor in listSkillTreeFactor)
            {
                // Only the first chip with the skill plays the level-up effect.
                if(factor.SkillId == _skillID)
                {
                    factor.PlayLevelUpEffect();
                    break;
                }
            }

            _statusHumanMenu.RefreshParameter();

            // Posts a Wwise sound event on the camera's GameObject.
            AkSoundEngine.PostEvent("Play_BGM44_SKILLUP", Singleton<CamController>.Instance.Camera.gameObject);

            // Points are read again after the spend so the window shows the amount left.
            var point = 0;
            if (_skillTreeName == "STID_NEPHTECH")
                point = UiUtils.GetItemCount("HOID_NEPH_MATERIAL");
            else
                point = _humanEntity.SkillPoint;

            _characterWindow.SetPoint(point);

            ResetFactorCursor();
        }

        /// <summary>
        /// Noボタン押したら処理終了
        /// </summary>
        public void DialogNo()
        {
            // Nothing is spent on No, yet the chips and links are still rebuilt before the cursor
            // returns to the chosen chip.
            UpdateSkillChip(_skillID);
            UpdateSkillChipLink();
            ResetFactorCursor();
        }

        /// <summary>
        /// CommonDialogインスタンスを生成
        /// </summary>
        /// <returns></returns>
        private CommonDialog InstantiateCommonDialog()
        {
            // All refusal dialogs share a yes/no prefab loaded from Resources; a missing asset
            // logs a warning and returns null.
            GameObject resourceObj = Resources.Load<GameObject>("Prefabs/Common/DialogYesNo");
            if(resourceObj == null)
            {
                Debug.LogWarning("SkillTreeSheet InstantiateCommonDialog Resources Not Found.");
                return null;
            }
            GameObject obj = Instantiate(resourceObj, gameObject.transform);
            CommonDialog component = obj.GetComponent<CommonDialog>();
            return component;
        }

        /// <summary>
        /// ポイントが足りないというダイヤログを出す
        /// </summary>
        private void OpenPointEmptyDialog()
        {
            // Each refusal dialog is a new instance; keeping it in _commonDialogComponent lets
            // Decide ignore input until it closes.
            _commonDialogComponent = InstantiateCommonDialog();
            _commonDialogComponent.OpenOK("", _dialogMessage[MessageType.UNDER_POINT], PointEmptyDialogCallback);
        }

        /// <summary>
        /// ポイントが足りないというダイヤログを出す
        /// </summary>
        private void OpenNephPointEmptyDialog()
        {
            _commonDialogComponent = InstantiateCommonDialog();
            // Same flow as OpenPointEmptyDialog with the NephTech shortage text.
            _commonDialogComponent.OpenOK("", _dialogMessage[MessageType.UNDER_NEPPOINT], PointEmptyDialogCallback);
        }


        /// <summary>
        /// 前提条件を満たしていないダイヤログを出す
        /// </summary>
        private void OpenUnderPreconditionDialog()
        {
            _commonDialogComponent = InstantiateCommonDialog();
            _commonDialogComponent.OpenOK("", _dialogMessage[MessageType.UNDER_PRECONDITON], PointEmptyDialogCallback);
        }

        /// <summary>
        /// レベルが足りないというダイヤログを出す
        /// </summary>
        private void OpenUnderLevelDialog()
        {
            _commonDialogComponent = InstantiateCommonDialog();
            _commonDialogComponent.OpenOK("", _dialogMessage[MessageType.UNDER_LEVEL], PointEmptyDialogCallback);
        }

        /// <summary>
        /// マックスに達したというダイヤログを出す
        /// </summary>
        private void OpenMaxLevelDialog()
        {
            _commonDialogComponent = InstantiateCommonDialog();
            // Reached for a true top rank and also when the master data has no cost or level entry
            // for the next rank.
            _commonDialogComponent.OpenOK("", _dialogMessage[MessageType.MAX_LEVEL], PointEmptyDialogCallback);
        }

        /// <summary>
        /// ポイントが足りないダイヤログコールバック
        /// </summary>
        public void PointEmptyDialogCallback()
        {
            // Every refusal dialog uses this callback, whatever its message, to return the cursor
            // to the chosen chip.
            ResetFactorCursor();
        }

        /// <summary>
        /// 横のリンク付け
        /// </summary>
        /// <param name="targetIndex"></param>
        /// <param name="leftFlag"></param>
        private void MakeHorizontalLink(int targetIndex, bool leftFlag = false)
        {
            // Starts from a large sentinel so the first qualifying chip is taken; a chip 9999.9
            // units or more away is never linked. If no chip qualifies, the existing link is left
            // as it was.
            float minimumDistance = 9999.9f;

            for (int i = 0; i < listSkillTreePos.Count; i++)
            {
                // Distance uses the full local position, x, y and z.
                float distance = Vector3.Distance(new Vector3(listSkillTreePos[targetIndex].x, listSkillTreePos[targetIndex].y, listSkillTreePos[targetIndex].z), listSkillTreePos[i]);

                if (targetIndex != i && minimumDistance > distance)
                {
                    if (!leftFlag)
                    {
                        // Right goes to the nearest linkable chip with greater depth; the link is
                        // rewritten each time a closer chip is found, so the final write is the
                        // nearest one.
                        if (listSkillTreeFactor[i].IsLinkable() && listSkillTreeFactor[targetIndex].GetDepth() < listSkillTreeFactor[i].GetDepth())
                        {
                            minimumDistance = distance;
                            listSkillTreeFactor[targetIndex].GetMenuCursorTarget().Right = listSkillTreeFactor[i].GetMenuCursorTarget();
                        }
                    }
                    else
                    {
                        // Left mirrors this with smaller depth. Example: a depth-1 chip with
                        // depth-0 chips at 50 and 30 units gets Left set to the one at 30.
                        if (listSkillTreeFactor[i].IsLinkable() && listSkillTreeFactor[targetIndex].GetDepth() > listSkillTreeFactor[i].GetDepth())
                        {
                            minimumDistance = distance;
                            listSkillTreeFactor[targetIndex].GetMenuCursorTarget().Left = listSkillTreeFactor[i].GetMenuCursorTarget();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 縦のリンク付け
        /// </summary>
        /// <param name="targetIndex"></param>
        private void MakeVerticalLink(int targetIndex)
        {
            float minimumDistance = 9999.9f;

            for (int i = 0; i < listSkillTreePos.Count; i++)
            {
                Vector3 targetPos = new Vector3(listSkillTreePos[targetIndex].x, listSkillTreePos[targetIndex].y, listSkillTreePos[targetIndex].z);
                float distance = Vector3.Distance(targetPos, listSkillTreePos[i]);
                // Only chips at or below the target's y qualify, so equal y counts and two chips
                // on one row can link to each other.
                if (targetIndex != i && targetPos.y >= listSkillTreePos[i].y)
                {
                    if (minimumDistance > distance && listSkillTreeFactor[i].IsLinkable() && listSkillTreeFactor[targetIndex].IsLinkable())
                    {
                        // Down goes to the nearest same-depth chip, and both chips must be
                        // linkable.
                        if (listSkillTreeFactor[targetIndex].GetDepth() == listSkillTreeFactor[i].GetDepth())
                        {
                            minimumDistance = distance;
                            listSkillTreeFactor[targetIndex].GetMenuCursorTarget().Down = listSkillTreeFactor[i].GetMenuCursorTarget();
                            // Up on the candidate is written whenever it becomes the nearest so
                            // far, so a farther candidate checked earlier keeps Up pointing at
                            // this target after a closer one takes over.
                            listSkillTreeFactor[i].GetMenuCursorTarget().Up = listSkillTreeFactor[targetIndex].GetMenuCursorTarget();
                        }
                    }
                }
            }
        }

        void SetPreconditionSkillLine(string skillID)
        {
            var treeNodeList = Singleton<MasterManager>.Instance.SkillTrees.Find(_skillTreeName).Nodes;
            foreach (var node in treeNodeList)
            {
                if (node.SkillId == skillID)
                    break;
            }

            // Link lines shown for the previous focus are hidden and the list emptied before the
            // new set is chosen.
            foreach (var factor in _preSkillFactorList)
            {
                factor.SetSkillActiveLinkLineVisible(false);
            }
            _preSkillFactorList.Clear();

            // The new set is every chip whose SkillId equals the focused ID.
            foreach (SkillTreeFactor factor in listSkillTreeFactor)
            {
                if (skillID == factor.SkillId)
                    _preSkillFactorList.Add(factor);
            }

            foreach (SkillTreeFactor addFactor in _preSkillFactorList)
                addFactor.SetSkillActiveLinkLineVisible(true);
        }

        public void ChangeDetailVisible()
        {
        }

        private void Update()
        {
        }
    }

    /// <summary>
    /// Plain container of integer combat values with public fields and no behaviour.
    /// </summary>
    public class HumanStatusParam
    {
        //攻撃力
        public int attack;
        //防御力
        public int defense;
        //速度
        public int speed;
        //命中力
        public int accuracy;
        //回避力
        public int dodge;
        //炎ダメージ耐性
        public int resistancesFire;
        //雷ダメージ耐性
        public int resistancesLightning;
        //音波ダメージ耐性
        public int resistancesSonic;
        //寒冷ダメージ耐性
        public int resistancesCold;
        //光線ダメージ耐性
        public int resistancesBeam;
        //秘密兵器:メイン攻撃力
        public int secretArmsMain;
    }
}
