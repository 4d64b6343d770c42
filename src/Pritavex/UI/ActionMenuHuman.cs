/*
 * Builds the list of party targets for a human-targeted item or skill in the action menu, and
 * reports the chosen target back through the callbacks. InitActionMenu filters party members and
 * the dog into _humanListData, wraps them for the list controller, and passes Decide, Cancel and
 * Focus as its callbacks. Decide later indexes _humanListData by the id the controller returns, so
 * the list order and the controller ids must stay aligned. Both Decide and Cancel call their
 * callback first and then Exit.
 */
using System.Collections.Generic;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.UI.MainMenu;

namespace Pritavex.UI
{
    public class ActionMenuHuman : ActionMenuBase
    {
        #region define
        /// <summary>
        /// Rows shown per page, passed to the list controller as its page size.
        /// </summary>
        private const int ONE_PAGE_COUNT = 5;
        #endregion

        #region field
        /// <summary>
        /// Rebuilt on each InitActionMenu call; an entry's position is the id the list controller
        /// later hands to Decide.
        /// </summary>
        private List<ListControllerParamHuman> _humanListData = new List<ListControllerParamHuman>();
        #endregion

        #region class
        //リストコントローラパラメータ
        private class ListControllerParamHuman : ListControllerParameterBase
        {
            //キャラクタエンティティ
            public HumanEntity humanEntity;
        }
        #endregion

        #region method

        //初期化
        protected override void InitActionMenu()
        {
            //データクリア
            _humanListData.Clear();

            //キャラクターの取得
            IReadOnlyList<HumanEntity> entities = GameManager.Instance.GetAllPartyMembers();

            //子猫の状態を保存する
            bool isKoneko = false;
            //ターゲット項目の取得
            if (_info.actionType == ActionType.ITEM && ((ItemHumanOtherEntity)_info.data1).MasterData.ProcessType == ProcessType.WANWAN_GURUME)
            {
                // Because of the short-circuit, the cast runs only for ITEM actions, so data1 must
                // then be an ItemHumanOtherEntity. When this matches, party members are skipped
                // and only the dog entry, if any, can be listed.
                isKoneko = true;
            }

            //ダメなSkillが選択された状態を保存する
            bool isDownSkill = false;
            //ターゲット項目の取得
            if (_info.actionType == ActionType.SKILL)
            {
                // The as-cast yields null for data that is not a SkillEntity, and the next check
                // allows for that.
                SkillEntity skillEntity = _info.data1 as SkillEntity;
                if (skillEntity != null && skillEntity.SkillId == "BATTLEFIELD_AED")
                {
                    // With this skill, only members whose BattleBrainBase reports IsDead are
                    // listed; the same test is applied to the dog further down.
                    isDownSkill = true;
                }
            }

            //リストデータの作成
            if (isKoneko == false)
            {
                // Null slots in the party list are skipped and never shown.
                foreach (HumanEntity data in entities)
                {
                    if (data == null)
                    {
                        continue;
                    }

                    //リスト設定
                    ListControllerParamHuman param = new ListControllerParamHuman();
                    param.Initialize(ListController.FactorType.HUMAN, data.PublicName);
                    param.humanEntity = data;
                    if (isDownSkill == false)
                    {
                        // In the ordinary case every non-null member becomes a target.
                        _humanListData.Add(param);
                    }
                    else
                    {
                        //バトル参照取得
                        BattleBrainBase battleBase = GameManager.Instance.FindHumanGameObject(data).GetComponent<BattleBrainBase>();

                        //死亡状態か確認する
                        if (battleBase.IsDead == true)
                        {
                            _humanListData.Add(param);
                        }
                    }
                }
            }

            //Dogが生存している
            if (GameManager.Instance.GetDogPartyMembers() != null)
            {
                //犬のエンティティを生成する
                HumanEntity dogDataEntity = GameManager.Instance.GetDogPartyMembers();

                //リスト設定
                ListControllerParamHuman param = new ListControllerParamHuman();
                // The dog is appended after the party members, so when present it takes the last
                // id.
                param.Initialize(ListController.FactorType.HUMAN, dogDataEntity.PublicName);
                param.humanEntity = dogDataEntity;
                if (isDownSkill == false)
                {
                    _humanListData.Add(param);
                }
                else
                {
                    //バトル参照取得
                    BattleBrainBase battleBase = GameManager.Instance.FindHumanGameObject(dogDataEntity).GetComponent<BattleBrainBase>();

                    //死亡状態か確認する
                    if (battleBase.IsDead == true)
                    {
                        _humanListData.Add(param);
                    }
                }
            }

            // When filtering leaves nothing, for example with the skill above while everyone is
            // alive, a single blank entry is shown instead of an empty list.
            if (_humanListData.Count == 0)
            {
                //ダミーデータ作成
                SetDummyData();
            }

            //リスト項目
            List<ListControllerParameterBase> tempListData = new List<ListControllerParameterBase>();
            // The controller takes the base parameter type, so entries are copied into a list of
            // that type in the same order.
            foreach (ListControllerParamHuman param in _humanListData)
            {
                tempListData.Add(param);
            }

            // Focus does nothing here but is still passed to the controller. The list starts
            // focused on index 0 and shows ONE_PAGE_COUNT rows per page.
            ListController.FocusCallback focusCallBack = Focus;

            //リストを初期化する
            _listController.Initialize(tempListData, 0, ONE_PAGE_COUNT, Decide, Cancel, focusCallBack);
        }

        //決定処理
        protected override void Decide(int id)
        {
            //キャラクターの取得
            HumanEntity targetEntity = _humanListData[id].humanEntity;

            //アイテム or スキル 以外が確定されたら閉じる
            CharacterBrainBase charaBase =
                GameManager.Instance.FindHumanGameObject(_humanEntity);
            // ITEM and SKILL fill the same three fields: the acting character comes from
            // _humanEntity, a base member, and the picked entity is stored both as selectTarget
            // and as the only entry of decidedTargets. Any other action type is reported through
            // the cancel callback.
            switch (_info.actionType)
            {
                case ActionType.ITEM:
                    _info.actionCharacter = ReferenceHelper.Get(charaBase.gameObject); 
                    _info.selectTarget = ReferenceHelper.Get(GameManager.Instance.FindHumanGameObject(targetEntity).gameObject);//targetを１つのみ返却
                    _info.decidedTargets = new List<ReferenceHelper>
                    {
                        ReferenceHelper.Get(GameManager.Instance.FindHumanGameObject(targetEntity).gameObject)
                    };
                    _decideCallBack(ActionMenuRoot.MenuListType.ACTION, 0);
                    break;

                case ActionType.SKILL:
                    _info.actionCharacter = ReferenceHelper.Get(charaBase.gameObject);
                    _info.selectTarget = ReferenceHelper.Get(GameManager.Instance.FindHumanGameObject(targetEntity).gameObject);//targetを１つのみ返却
                    _info.decidedTargets = new List<ReferenceHelper>
                    {
                        ReferenceHelper.Get(GameManager.Instance.FindHumanGameObject(targetEntity).gameObject)
                    };
                    _decideCallBack(ActionMenuRoot.MenuListType.ACTION, 0);
                    break;

                default:
                    _cancelCallBack(id);
                    break;
            }

            //フェードアウト("他行動メニュー"選択時はここ経由ではない。)
            Exit(id);

        }

        //取消処理
        protected override void Cancel(int id)
        {
            // The id is reported to the caller before the menu fades out, the same order that
            // Decide uses.
            _cancelCallBack(id);

            //フェードアウト("他行動メニュー"選択時はここ経由ではない。)
            Exit(id);

        }

        //フォーカス処理
        protected override void Focus(int id)
        {
        }

        //ダミーデータ作成
        private void SetDummyData()
        {
            // This entry carries no humanEntity; it only provides the BLANK row text.
            ListControllerParamHuman param = new ListControllerParamHuman();
            param.Initialize(ListController.FactorType.BLANK, "対象がいません", true);
            _humanListData.Add(param);
        }
        #endregion
    }
}
