/*
 * Places and styles one skill node in a skill tree. Using master data and the character's learned
 * skills, it decides whether the node is hidden, shown faint, shown with its name masked, or shown
 * as partly or fully learned. Initialize does this once per node: it sets the name, the level
 * diamonds, the next-level cost, a SkillState through SetState, and the background variant.
 * SetState is the single place that turns a state into object visibility, link lines and the
 * animator's Acquisition flag, and GetState, IsHide and IsLinkable read the stored state
 * afterwards. Focus, decide and cancel triggers are forwarded to the callbacks stored by
 * Initialize, together with this node's skill ID.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// スキルツリー内に配置するフェイス表示用担当
    /// </summary>
    public class SkillTreeFactor : MonoBehaviour
    {
        #region パブリックプロパティ

        /// <summary>
        /// スキルIDの取得
        /// </summary>
        public string SkillId => _skillId;

        #endregion

        #region インスペクターアサインフィールド

        /// <summary>
        /// スキルId
        /// </summary>
        [SerializeField, Header("スキルID [入力必須]")]
        private string _skillId = "";

        /// <summary>
        /// スキルツリーにおける深さの値
        /// </summary>
        [SerializeField, Header("スキルがツリーの階層のいくつめに属するかの値 [入力必須]")]
        private int _depth;

        /// <summary>
        /// 前提習得スキルID
        /// </summary>
        [SerializeField, Header("前提習得スキル")]
        private string[] _preSkillIds;

        /// <summary>
        /// アニメーター
        /// </summary>
        [SerializeField, Header("アニメーター")]
        private Animator _animator;

        /// <summary>
        /// 表示フレーム親
        /// </summary>
        [SerializeField, Header("LVの親オブジェクト")]
        private GameObject _gameObjectLV;

        /// <summary>
        /// 表示フレーム親
        /// </summary>
        [SerializeField, Header("ポイントの親オブジェクト")]
        private GameObject _gameObjectPoint;

        /// <summary>
        /// 表示フレーム菱形
        /// </summary>
        [SerializeField, Header("スキルLVのアイコン")]
        private GameObject[] _skillLevels;

        /// <summary>
        /// 獲得できるスキルのアイコン
        /// </summary>
        [SerializeField, Header("スキル修得可能のアイコン")]
        private GameObject _newIcon;

        /// <summary>
        /// 菱形
        /// </summary>
        [SerializeField, Header("スキルLVのキャンバスグループ")]
        private CanvasGroup[] _skillLevelCanvass;

        /// <summary>
        /// スキル名テキスト
        /// </summary>
        [SerializeField, Header("スキル名")]
        private TextMeshProUGUI[] _textSkillNames;

        /// <summary>
        /// 必要ポイントテキスト
        /// </summary>
        [SerializeField, Header("要求ポイント")]
        private TextMeshProUGUI[] _textRequiredPoints;

        /// <summary>
        /// カーソルターゲット
        /// </summary>
        [SerializeField, Header("カーソルターゲット")]
        private MenuCursorTarget _menuCursorTarget;

        /// <summary>
        /// キャラ固有用背景画像
        /// </summary>
        [SerializeField, Header("キャラ固有用背景画像")]
        private Image[] _characterBackgroundImages;

        /// <summary>
        /// 差しかえ元背景画像
        /// </summary>
        [SerializeField, Header("差しかえ元背景画像")]
        private Image[] _sourceBackgroundImages;
        
        /// <summary>
        /// スキル同士をつなぐライン格納用配列
        /// </summary>
        [SerializeField, Header("スキル同士をつなぐライン")]
        private GameObject[] _lineObjectArray;

        /// <summary>
        /// スキル同士をつなぐライン格納用配列、アクティブ
        /// </summary>
        [SerializeField, Header("スキル同士をつなぐライン、アクティブ")]
        private GameObject[] _lineActiveObjectArray;

        /// <summary>
        /// PlayLevelUpEffect re-fires this object's Animator "LevelUp" trigger when the object is
        /// already active, and only activates the object otherwise.
        /// </summary>
        [SerializeField, Header("レベルアップエフェクト")]
        private GameObject _levelUpEffect = null;

        #endregion

        #region コールバック定義

        /// <summary>
        /// Each callback receives this node's _skillId, so one handler can serve every node in the
        /// tree.
        /// </summary>
        public delegate void CancelCallback(string id);
        public delegate void DecideCallback(string id);
        public delegate void FocusCallback(string id);

        #endregion
        #region プライベートフィールド

        /// <summary>
        /// Assigned in Initialize. OnCancel, OnDecide and OnFocus invoke these without a null
        /// check, so those triggers must not fire before Initialize.
        /// </summary>
        private CancelCallback _cancelCallback = null;
        private DecideCallback _decideCallback = null;
        private FocusCallback _focusCallback = null;

        /// <summary>
        /// Holds the last state passed to SetState; until Initialize runs it is
        /// default(SkillState), which is HIDE.
        /// </summary>
        private SkillState _skillState;

        // メッセージタイプ
        private enum MessageType
        {
            HIDE_NAME,
        }
        private Dictionary<MessageType, string> _createMessageDictionary;
        #endregion

        public SkillTreeFactor()
        {
            // Filled at construction so the masked name is ready before Initialize needs it for
            // SHOW_LIGHT_COLOR_HIDE_NAME.
            _createMessageDictionary = new Dictionary<MessageType, string>() { { MessageType.HIDE_NAME, "？？？" } };
        }

        #region パブリック関数

        /// <summary>
        /// スキル状態の取得
        /// </summary>
        public SkillState GetState()
        {
            return _skillState;
        }

        /// <summary>
        /// スキルツリーにおける深さの値を取得
        /// </summary>
        /// <returns>_depth</returns>
        public int GetDepth()
        {
            return _depth;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="skillTreeId">スキルツリーID</param>
        /// <param name="cancelCallback">キャンセル時のコールバック</param>
        /// <param name="decideCallback">決定時のコールバック</param>
        /// <param name="focusCallback">選択時のコールバック</param>
        public void Initialize(string skillTreeId, HumanEntity humanEntity, CancelCallback cancelCallback, DecideCallback decideCallback, FocusCallback focusCallback)
        {
            // フォーカスをコールバックにコール登録する
            _focusCallback = focusCallback;

            // スキル情報の問い合わせ
            IReadOnlyList<SkillEntity> pcSkills = humanEntity.GetAllLearnedSkills();

            // pcIdの取得
            string pcId = humanEntity.PcId;

            // The focus callback is stored above and these two here; all three are overwritten on
            // each Initialize.
            _cancelCallback = cancelCallback;
            _decideCallback = decideCallback;

            // スキルの名称設定
            SetName(MasterManager.Instance.Skills.Find(_skillId).PublicName);

            // 表示用の現在のスキル取得
            int skillLevel = 0;
            SkillEntity skill = null;

            // Linear search of the learned skills; the first entry whose ID matches wins.
            foreach (var s in pcSkills)
            {
                if (s.SkillId == _skillId)
                {
                    skill = s;
                    break;
                }
            }

            if (skill == null)
            {
                skillLevel = 0;
            }
            else
            {
                // The display level is the mastering step plus one, so a learned skill at step 0
                // shows as level 1 and an unlearned skill shows as 0.
                skillLevel = skill.GetMasteringStep() + 1;
            }

            // Lights the first skillLevel diamonds; for example, level 2 with three diamonds gives
            // alphas 1, 1, 0.
            SetLevel(skillLevel);

            // スキルツリーの取得
            IReadOnlyList<MmSkillTree.TreeNode> skillTree = MasterManager.Instance.SkillTrees.Find(skillTreeId).Nodes;

            // The node for _skillId must exist in this tree's Nodes, because skillData is
            // dereferenced below without a null check.
            MmSkillTree.TreeNode skillData = null;
            foreach (var skillNode in skillTree)
            {
                if (skillNode.SkillId == _skillId)
                {
                    skillData = skillNode;
                    break;
                }
            }

            // 最大レベルぶんの表示
            SetMaxLevel(skillData.MasteringStep);

            // 詳細情報
            string requiredPointString = skillLevel == skillData.MasteringStep ? "" : skillData.RequiredPoints[skillLevel].ToString();
            // RequiredPoints is indexed by the current level, so it gives the cost of the next
            // level. With MasteringStep 3 and level 1 the text is RequiredPoints[1]; at level 3
            // the text is empty.
            SetRequiredPoint(requiredPointString);


            // An unlearned skill decides its visibility from restrictions and prerequisites, while
            // a learned one goes straight to the dark or complete state below.
            if (skillLevel == 0)
            {
                // The node is eligible when it is unrestricted, restricted to this character's
                // job, a character skill for this PC (including the fixed PC006 list), or
                // restricted to this character's sex. Any other node is hidden.
                if (skillData.RestrictType == MmSkillTree.SkillTreeRestrictType.NONE
                    || (skillData.RestrictType == MmSkillTree.SkillTreeRestrictType.JOB && humanEntity.JobId == skillData.RestrictedTo)
                    || (IsCharactorSkill(skillData, humanEntity.PcId))
                    || (skillData.RestrictType == MmSkillTree.SkillTreeRestrictType.SEX && humanEntity.Sex == StringToSex(skillData.RestrictedTo)))
                {
                    // With no prerequisites an eligible node is simply shown as learnable.
                    if (skillData.Preconditions.Count > 0)
                    {

                        switch (skillData.ShowCondition)
                        {
                            // SOME: the node appears as soon as any prerequisite is learned at
                            // all. The check passes level 0 without the sex exemption, so for a
                            // learned skill it only asks whether its step is at least -1.
                            case MmSkillTree.ShowCondition.SOME:
                                //１つでも満たしていれば解放
                                if (skillData.Preconditions.Any(preSkill => CheckSkillLevel(humanEntity, skillTree, preSkill.SkillId, 0, false)))
                                {
                                    // If every prerequisite also reaches its required Step
                                    // (sex-exempt ones count as met), points are shown; otherwise
                                    // the cost is hidden. Example: A needs Step 2 and is learned
                                    // at step 0, and B needs Step 1 and is not learned. Any passes
                                    // through A, All fails, and the result is
                                    // SHOW_LIGHT_COLOR_HIDE_POINT.
                                    if (skillData.Preconditions.All(preSkill => CheckSkillLevel(humanEntity, skillTree, preSkill.SkillId, preSkill.Step)))
                                    {
                                        SetState(SkillState.SHOW_LIGHT_COLOR);
                                    }
                                    else
                                    {
                                        SetState(SkillState.SHOW_LIGHT_COLOR_HIDE_POINT);
                                    }
                                }
                                else
                                {
                                    // No prerequisite is learned, so the node stays hidden.
                                    SetState(SkillState.HIDE);
                                }
                                break;

                            // COMPLETE: every prerequisite must first pass at level 0 with the sex
                            // exemption, meaning each one is either learned or restricted to the
                            // other sex.
                            case MmSkillTree.ShowCondition.COMPLETE:
                                // 全部満たしていれば表示
                                if (skillData.Preconditions.All(preSkill => CheckSkillLevel(humanEntity, skillTree, preSkill.SkillId, 0)))
                                {
                                    // Same split as in SOME: if all required steps are reached the
                                    // points are shown, otherwise only the faint node is shown.
                                    if (skillData.Preconditions.All(preSkill => CheckSkillLevel(humanEntity, skillTree, preSkill.SkillId, preSkill.Step)))
                                    {
                                        SetState(SkillState.SHOW_LIGHT_COLOR);
                                    }
                                    else
                                    {
                                        SetState(SkillState.SHOW_LIGHT_COLOR_HIDE_POINT);
                                    }
                                }
                                // 前提条件　個数が0より上なら取得済みスキルがあるかもしれない
                                else if (skillData.Preconditions.Any(preSkill => CheckSkillLevel(humanEntity, skillTree, preSkill.SkillId, 0, false)))
                                {
                                    // Some but not all prerequisites are learned, so the node is
                                    // shown faint with a masked name. This SetName runs after the
                                    // one at the top of Initialize, so the "？？？" text replaces the
                                    // real name.
                                    SetState(SkillState.SHOW_LIGHT_COLOR_HIDE_NAME);
                                    SetName(_createMessageDictionary[MessageType.HIDE_NAME]);
                                }
                                else
                                {
                                    SetState(SkillState.HIDE);
                                }
                                break;
                            default:
                                // Reached only when the node has prerequisites and a ShowCondition
                                // other than SOME or COMPLETE.
                                throw new System.Exception("未実装のShowConditionタイプ");
                        }
                    }
                    else
                    {

                        SetState(SkillState.SHOW_LIGHT_COLOR);
                    }
                    
                }
                else
                {
                    SetState(SkillState.HIDE);
                }
            }
            else if(skillLevel < skillData.MasteringStep)
            {
                // Partly learned: 0 < level < MasteringStep.
                SetState(SkillState.SHOW_DARK_COLOR);
            }
            else if(skillLevel == skillData.MasteringStep)
            {
                SetState(SkillState.SHOW_COMPLETE);
            }
            else
            {
                // A level above MasteringStep is rejected here.
                throw new System.Exception("想定外のスキルlevel");
            }

            // キャラ別スキルの場合は、キャラ共通背景変わり映え用
            if (skillData.RestrictType == MmSkillTree.SkillTreeRestrictType.CHARACTER)
            {
                // A character-restricted node swaps each source background for its
                // character-specific counterpart. The loop runs over
                // _sourceBackgroundImages.Length and uses the same index in
                // _characterBackgroundImages, so the character array must be at least as long.
                for (int i = 0;i < _sourceBackgroundImages.Length;i++)
                {
                    _characterBackgroundImages[i].gameObject.SetActive(true);
                    _sourceBackgroundImages[i].gameObject.SetActive(false);

                }
            }
            // キャラ別スキル以外は共通背景変わり映え用
            else
            {
                // Any other node shows the source backgrounds and hides the character-specific
                // ones, under the same length rule.
                for(int i = 0,lenth = _sourceBackgroundImages.Length; i < lenth; i++)
                {
                    _characterBackgroundImages[i].gameObject.SetActive(false);
                    _sourceBackgroundImages[i].gameObject.SetActive(true);
                }
            }
        }

        public void PlayLevelUpEffect()
        {
            // If the effect is already active, only its LevelUp trigger is set; if it is inactive,
            // the object is just activated and no trigger is set.
            if (_levelUpEffect.activeInHierarchy)
            {
                var effectAnimator = _levelUpEffect.GetComponent<Animator>();
                effectAnimator.SetTrigger("LevelUp");
            }
            else
            {
                _levelUpEffect.SetActive(true);
            }


        }

        /// <summary>
        /// Toggles the active-line set, separately from the lines that SetState controls; unlike
        /// SetSkillLinkLineVisible, it does not skip null entries.
        /// </summary>
        public void SetSkillActiveLinkLineVisible(bool visibleFlag)
        {
            for (int i = 0, length = _lineActiveObjectArray.Length; i < length; i++)
            {
                _lineActiveObjectArray[i].SetActive(visibleFlag);
            }
        }
        #endregion

        #region プライベート関数

        /// <summary>
        /// 特定キャラでのみ有効なキャラスキルの判定
        /// </summary>
        /// <param name="pcID">pcID</param>
        private bool IsCharactorSkill(MmSkillTree.TreeNode treeNode,string pcID)
        {
            // Returns true when the node is CHARACTER-restricted to exactly this pcID. It also
            // returns true when pcID is "PC006" and the skill ID is in the fixed list below,
            // whatever the node's restriction type.
            bool result = false;
            // キャラスキルであり(RestrictType)、該当スキルが一致するpcTypeであれば問答無用でtrue
            if (treeNode.RestrictType == MmSkillTree.SkillTreeRestrictType.CHARACTER && pcID == treeNode.RestrictedTo)
            {
                result = true;
            }

            // ドーベルとドライツが持つことで改修の習得条件を満たしても、表示の仕様が窪塚先生だけ習得しているときと同じになるように特例を追加
            // ドライツのみ習得時に、有効化する項目(ドーベルと共通では有効化しない項目)のID一覧
            List<string> onlyDweetsSkills = new List<string>();
            onlyDweetsSkills.Clear();
            // カーソルの表示が変わってしまうので、ドーベルと共通では有効化しない項目
            onlyDweetsSkills.Add("DRIVE_TAUNT");
            // ポイント取得可能になるので、ドーベルと共通では有効化しない項目
            onlyDweetsSkills.Add("DAMAGED_REPAIR");
            onlyDweetsSkills.Add("CHUG");
            onlyDweetsSkills.Add("EARTH_RUMBLE");
            onlyDweetsSkills.Add("HIJACK");
            onlyDweetsSkills.Add("SMOKE_BOMB");
            // ドライツ用の装飾追加
            if (pcID == "PC006" && onlyDweetsSkills.Contains(treeNode.SkillId))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// スキルの習得状態判定
        /// </summary>
        /// <param name="skillId">スキルID</param>
        /// <param name="requestLevel">要求するスキルレベル</param>
        private bool CheckSkillLevel(HumanEntity humanEntity,IReadOnlyList<MmSkillTree.TreeNode> skillTree, string skillId, int requestLevel, bool IncludingGender = true)
        {
            // The learned skills are fetched again on every call, and this method runs once per
            // prerequisite inside each Any and All lambda in Initialize.
            IReadOnlyList<SkillEntity> pcSkills = humanEntity.GetAllLearnedSkills();

            // 性別絡みの処理
            if (IncludingGender)
            {
                // With IncludingGender, skillId must be present in skillTree, because skillNode is
                // dereferenced below without a null check.
                MmSkillTree.TreeNode skillNode = null;
                foreach (var skillD in skillTree)
                {
                    if (skillD.SkillId == skillId)
                    {
                        skillNode = skillD;
                        break;
                    }
                }

                //性別絡みの変動
                if (skillNode.RestrictType == MmSkillTree.SkillTreeRestrictType.SEX && StringToSex(skillNode.RestrictedTo) == MmCharacter.Sex.MAN && humanEntity.Sex != MmCharacter.Sex.MAN)
                {
                    // A prerequisite restricted to the other sex counts as satisfied, since the
                    // eligibility check in Initialize keeps such a skill from this character.
                    return true;
                }
                else if (skillNode.RestrictType == MmSkillTree.SkillTreeRestrictType.SEX && StringToSex(skillNode.RestrictedTo) == MmCharacter.Sex.WOMAN && humanEntity.Sex != MmCharacter.Sex.WOMAN)
                {
                    return true;
                }

            }
            // スキル情報との比較
            SkillEntity skill = null;

            foreach (var s in pcSkills)
            {
                if (s.SkillId == skillId)
                {
                    skill = s;
                    break;
                }
            }

            // スキルの検索の結果０（未習得）だった場合
            if (skill == null)
            {
                // An unlearned prerequisite fails whatever level was requested.
                return false;
            }

            // もし、同じであれば
            if (skill.GetMasteringStep() >= requestLevel - 1)
            {
                // Reached when step >= requestLevel - 1, since requestLevel is a display level.
                // For example, requestLevel 2 needs step 1 or more.
                return true;
            }
            // レベルが足りなければ
            else
            {
                return false;
            }
        }

        /// <summary>
        /// レベルの設定
        /// </summary>
        private void SetLevel(int levl)
        {
            // Uses CanvasGroup alpha instead of SetActive, so every diamond stays active and only
            // its visibility changes; indexes below levl are opaque.
            for (int i = 0; i < _skillLevelCanvass.Length; i++)
            {
                if (i < levl)
                {
                    _skillLevelCanvass[i].alpha = 1f;
                }
                else
                {
                    _skillLevelCanvass[i].alpha = 0f;
                }
            }
        }

        /// <summary>
        /// 最大レベルの設定
        /// </summary>
        private void SetMaxLevel(int levl)
        {
            // Activates one diamond frame per level up to levl and deactivates the rest; if levl
            // exceeds the array length, the extra levels have no frame.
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

        /// <summary>
        /// スキル名の設定
        /// </summary>
        private void SetName(string name)
        {
            // Every name text gets the same string, including the masked "？？？" name when it is
            // set.
            foreach (var n in _textSkillNames)
            {
                n.text = name;
            }
        }

        /// <summary>
        /// 要求ポイントの設定
        /// </summary>
        private void SetRequiredPoint(string point)
        {
            foreach (var n in _textRequiredPoints)
            {
                n.text = point;
            }
        }

        /// <summary>
        /// スキルの状態設定
        /// </summary>
        private void SetState(SkillState state)
        {
            // Stored first so that GetState, IsHide and IsLinkable reflect the last requested
            // state.
            _skillState = state;

            switch (state)
            {
                // 非表示
                case SkillState.HIDE:
                    // HIDE deactivates the whole node; the new icon and link lines are also
                    // switched off explicitly, so they stay off if the node is reactivated
                    // elsewhere.
                    this.gameObject.SetActive(false);
                    SetNewIconVisible(false);
                    SetSkillLinkLineVisible(false);
                    break;
                // 薄い色、習得可能範囲内
                case SkillState.SHOW_LIGHT_COLOR:
                    // Learnable now: the new icon and the required points are shown, the level
                    // group is hidden, and Acquisition is false.
                    this.gameObject.SetActive(true);
                    SetNewIconVisible(true);
                    _gameObjectLV.SetActive(false);
                    _gameObjectPoint.SetActive(true);
                    _animator.SetBool("Acquisition", false);
                    SetSkillLinkLineVisible(true);
                    break;
                // 薄い色、前提スキルの取得が条件
                case SkillState.SHOW_LIGHT_COLOR_HIDE_POINT:
                // 薄い色、条件に満たさない（？？？表示）
                case SkillState.SHOW_LIGHT_COLOR_HIDE_NAME:
                    // Both faint variants hide the new icon, the level group and the point group,
                    // while keeping the link lines on.
                    this.gameObject.SetActive(true);
                    SetNewIconVisible(false);
                    _gameObjectLV.SetActive(false);
                    _gameObjectPoint.SetActive(false);
                    _animator.SetBool("Acquisition", false);
                    SetSkillLinkLineVisible(true);
                    break;
                // 濃い色
                // 完成済み
                case SkillState.SHOW_DARK_COLOR:
                case SkillState.SHOW_COMPLETE:
                    // Learned states show the level group instead of points and set Acquisition
                    // true; SHOW_DARK_COLOR and SHOW_COMPLETE are styled identically here.
                    this.gameObject.SetActive(true);
                    SetNewIconVisible(false);
                    _gameObjectLV.SetActive(true);
                    _gameObjectPoint.SetActive(false);
                    _animator.SetBool("Acquisition", true);
                    SetSkillLinkLineVisible(true);
                    break;
                default:
                    // Reached only for a value outside the declared SkillState members.
                    throw new System.NotImplementedException("SkillState");
            }
        }

        /// <summary>
        /// スキル間をつなぐラインの表示切り替え
        /// </summary>
        /// <param name="visibleFlag">表示しているか否か</param>
        private void SetSkillLinkLineVisible(bool visibleFlag)
        {
            for (int i = 0, length = _lineObjectArray.Length; i < length; i++)
            {
                // Null entries are skipped, so slots in the inspector array may be left empty.
                if (_lineObjectArray[i] == null) { continue; }
                _lineObjectArray[i].SetActive(visibleFlag);
            }
        }

        /// <summary>
        /// スキル獲得アイコンの表示切り替え
        /// </summary>
        /// <param name="visibleFlag">表示しているか否か</param>
        private void SetNewIconVisible(bool visibleFlag)
        {
            _newIcon.SetActive(visibleFlag);
        }

        #endregion

        #region トリガー用メソッド（コールバック）
        public void OnFocus()
        {
            // Passes this node's ID to the handler stored by Initialize.
            _focusCallback(_skillId);
        }
        public void OnDecide()
        {
            _decideCallback(_skillId);
        }
        public void OnCancel()
        {
            _cancelCallback(_skillId);
        }

        public MenuCursorTarget GetMenuCursorTarget()
        {
            return _menuCursorTarget;
        }

        /// <summary>
        /// スキル名判定
        /// </summary>
        public bool IsMatchSkillD(string id)
        {
            bool isHit = false;
            // Matches only an exact, case-sensitive string equality with _skillId.
            if (id == _skillId)
            {
                isHit = true;
            }
            return isHit;
        }

        /// <summary>
        /// 非表示判定
        /// </summary>
        public bool IsHide()
        {
            bool isHit = false;
            // Only HIDE counts; the faint and masked-name states are visible and therefore not
            // hidden.
            if (_skillState == SkillState.HIDE)
            {
                isHit = true;
            }
            return isHit;
        }

        /// <summary>
        /// ライン接続判定
        /// </summary>
        public bool IsLinkable()
        {
            bool isHit = false;
            // Always the opposite of IsHide: every state other than HIDE can be linked.
            if (_skillState != SkillState.HIDE)
            {
                isHit = true;
            }
            return isHit;
        }

        /// <summary>
        /// Ordered so that HIDE is the default value; SkillTreeDisplayController switches on these
        /// same values.
        /// </summary>
        public enum SkillState
        {
            HIDE,
            SHOW_LIGHT_COLOR,
            SHOW_LIGHT_COLOR_HIDE_POINT,
            SHOW_LIGHT_COLOR_HIDE_NAME,
            SHOW_DARK_COLOR,
            SHOW_COMPLETE,
        }

        private Master.MmCharacter.Sex StringToSex(string sex)
        {
            // Only the first character of RestrictedTo is parsed, as a decimal digit, and cast to
            // the Sex enum, so "1" and "1x" both give (Sex)1. An empty string throws
            // ArgumentOutOfRangeException, and a non-digit first character throws FormatException.
            return (MmCharacter.Sex)int.Parse(sex.Substring(0, 1));
        }
        #endregion
    }
}
