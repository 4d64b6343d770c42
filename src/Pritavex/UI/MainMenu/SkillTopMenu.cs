/*
 * Drives the skill category screen of the status menu for one party member at a time. It builds a
 * category list for the member, and when the focus rests on a row for 0.2 seconds it loads that
 * category's skill tree prefab as a scaled-down preview beside the list. Confirming a row enlarges
 * the preview and activates its SkillTreeSheet, which is given FactorCancel to rebuild the list;
 * cancelling the list tears everything down and returns the cursor to the target passed to
 * Initialize. Initialize must run first, since every other method reads the member list, status
 * menu and title it stores. While a preview is loaded but not active, the MainTab Next and Prev
 * buttons cycle through members, keeping the preview when the new member uses the same tree and
 * reloading it otherwise.
 */
using UnityEngine;
using System.Collections;
using Pritavex.Character;
using System.Collections.Generic;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Holds the state of one visit to the skill menu: the member list and current index, the
    /// category list built for that member, and a reference to the loaded skill tree object with
    /// its SkillTreeSheet component.
    /// </summary>
    public class SkillTopMenu : MonoBehaviour
    {
        /// <summary>
        /// Step ③ キャラクター顔ウィンドウの生成
        /// </summary>
        [SerializeField, Header("キャラクター顔ウィンドウ")]
        SkillTreeCharacter _characterWindow;
        /// <summary>
        /// Step ① スキルのリスト
        /// </summary>
        [SerializeField, Header("リストコントローラ")]
        ListController _listController;
        /// <summary>
        /// Step ① スキル説明文とスキル取得条件
        /// </summary>
        [SerializeField, Header("スキル説明文とスキル取得条件のコントローラ")]
        SkillTreeDisplayController _skillTreeDisplayController;
        /// <summary>
        /// Step ① 選択時のカテゴリ表示（選択したものが何かわかるように）
        /// </summary>
        [SerializeField, Header("選択時のカテゴリ表示")]
        ListController _listControllerSelecting;

        /// <summary>
        /// One category row before it becomes a list entry: the label shown in the list and the
        /// sheet type used to look up the tree id and prefab path for the current member.
        /// </summary>
        class SkillTreeData
        {
            public string name;
            public SkillTreeSheet.SheetType type;
        }

        /// <summary>
        /// スキルデータを保持
        /// ：String:表示するスキルの名称
        /// ：SheetType:スキルツリーのデータタイプ
        /// </summary>
        List<SkillTreeData> listSkillTreeData = new List<SkillTreeData>();
        /// <summary>
        /// 左のリストコントローラー用のデータリスト
        /// </summary>
        List<ListControllerParamSkill> _skilltListData = new List<ListControllerParamSkill>();

        /// <summary>
        /// 対象キャラクター
        /// </summary>
        HumanEntity _humanEntity;
        /// <summary>
        /// 現在選択しているスキルツリーの種類
        /// </summary>
        string _skillTreeName;
        /// <summary>
        /// ステータス画面からスキルメニューまで来た時ステータス画面に戻る際に使う
        /// </summary>
        MenuCursorTarget _previousCursorTarget;
        /// <summary>
        /// キャラクター切り替え用のメンバーリスト
        /// </summary>
        IReadOnlyList<HumanEntity> _memberList;
        /// <summary>
        /// 生成済みskill treeオブジェクト
        /// </summary>
        GameObject _skillTreeObject;
        /// <summary>
        /// SkillTreeSheet
        /// </summary>
        SkillTreeSheet _skillTreeSheet;
        /// <summary>
        /// 前回選択したスキルのインデックス（スキルが並んでいる場合を表す）
        /// </summary>
        int _lastFocusIndex;
        /// <summary>
        /// 現在のキャラスキルのインデックス
        /// </summary>
        int _targetCharaIndex = 0;
        /// <summary>
        /// リストの初期化が完了しているか
        /// </summary>
        bool _initialized = false;
        /// <summary>
        /// ステータスボタンガイドにアクセスするため
        /// </summary>
        StatusHumanMenu _statusHumanMenu;

        /// <summary>
        /// メニュータイトル
        /// </summary>
        [SerializeField, Header("メニュータイトル")]
        MenuTitle _menuTitle;

        /// <summary>
        /// The pending delayed sheet load started by FocusSkill; FocusSkill and CancelSkill stop it
        /// so that a load for a row the cursor has already left never finishes and replaces the
        /// current one.
        /// </summary>
        Coroutine _updateCoroutine;

        /// <summary>
        /// Opens the menu for the member at currentMenberIndex, which must be a valid index into
        /// humanEntities because ChangeTargetMember reads it without a check. The member has to be
        /// set before SetSkillMenuData, which reads its PcId. intoFlag becomes the back flag of
        /// InitializeSkillList: false pushes the cursor move history that CancelSkill later pops,
        /// true skips the push and activates the list controller directly.
        /// </summary>
        public void Initialize(MenuCursorTarget currentCursor, StatusHumanMenu statusHumanMenu, IReadOnlyList<HumanEntity> humanEntities, int currentMenberIndex, MenuTitle menuTitle, bool intoFlag = false)
        {
            this.gameObject.SetActive(true);
            _previousCursorTarget = currentCursor;
            _statusHumanMenu = statusHumanMenu;
            _menuTitle = menuTitle;
            _memberList = humanEntities;
            _targetCharaIndex = currentMenberIndex;
            _characterWindow.gameObject.SetActive(true);
            ChangeTargetMember();                       // ここでhumanEntityが設定される
            // Step1
            // 渡してきたスキルを設定する
            SetSkillMenuData(_humanEntity.PcId);

            // Step3
            //現在のスキルポイントと取得しているスキルデータを渡す
            InitializeSkillList(intoFlag);

            // A sheet object still alive from an earlier step is shown again; once CancelSkill or
            // FocusSkill has destroyed it, Unity's null comparison is true and nothing happens.
            if(_skillTreeObject != null)
            {
                _skillTreeObject.SetActive(true);
            }
        }

        /// <summary>
        /// スキルリストを作る
        /// </summary>
        private void InitializeSkillList(bool backFlag = false)
        {
            // Cleared while the list is rebuilt so FocusSkill ignores any focus callback that
            // arrives before setup is complete and does not start a sheet load for a half-built
            // list.
            _initialized = false;
            // The full list is shown and the one-row label list from DicideSkill is hidden,
            // undoing a confirmed state.
            _listController.gameObject.SetActive(true);
            _listControllerSelecting.gameObject.SetActive(false);

            // まずlistDataの中身を空にする
            _skilltListData.Clear();

            // _skilltListDataに最新の情報を送る
            // SetListData（初期設定：値があまり変化しないもの）
            foreach (var element in listSkillTreeData)
            {
                // Rows are built in the same order as listSkillTreeData, so a row index from the
                // list controller indexes both lists; DicideSkill and RetargetSkillSheet rely on
                // this.
                var item = new ListControllerParamSkill();
                item.Initialize(
                    ListController.FactorType.NAME_ONLY,
                    element.name,
                    false,
                    -1,
                    -1,
                    0,
                    false, false);
                // The label and sheet type are copied onto the row so SkillSheetUpdate can read
                // the type back by index.
                item.name = element.name;
                item.type = element.type;
                _skilltListData.Add(item);
            }
            // The description and acquisition condition panel is hidden whenever the list is
            // rebuilt.
            _skillTreeDisplayController.SetVisible(false);

            // List型への変更
            List<ListControllerParameterBase> result = new List<ListControllerParameterBase>();
            // The list controller takes base-class parameters, so the rows are copied into a list
            // of ListControllerParameterBase.
            foreach (var element in _skilltListData)
            {
                result.Add(element);
            }


            // Only a fresh entry records cursor history, so CancelSkill's single pop matches the
            // single push made on entry; rebuilding from a sheet or a member switch does not push
            // again.
            if(!backFlag)
            {
                Pritavex.Core.Singleton<MenuCursor>.Instance.MoveHistoryPush();
            }

            _listController.SetMode(ListController.Mode.MAIN_MENU);
            // The focus starts at _lastFocusIndex, so returning from a sheet or switching member
            // keeps the same row, and confirm, cancel and focus changes are routed to DicideSkill,
            // CancelSkill and FocusSkill.
            _listController.Initialize(
                result, _lastFocusIndex,
                8,
                DicideSkill,
                CancelSkill,
                FocusSkill);

            _initialized = true;

            // Only the back path calls the controller's own SetActive here; a fresh entry skips
            // it.
            if(backFlag)
            {
                _listController.SetActive(true);
            }


        }

        /// <summary>
        /// Confirms row id: the preview already loaded for that row becomes the full-size active
        /// sheet and a one-row list shows the chosen category name.
        /// </summary>
        void DicideSkill(int id)
        {
            _statusHumanMenu.SetButtonGuide(StatusHumanMenu.ButtonGuideType.SELECT_SKILL);

            // Nothing more happens if no sheet is loaded, for example while the 0.2 second delay
            // in SkillSheetUpdate is still running or the prefab failed to load.
            if (_skillTreeObject == null)
            {
                return;
            }

            // The category list is hidden while the sheet is open; InitializeSkillList shows it
            // again.
            _listController.gameObject.SetActive(false);

            // The label is read from listSkillTreeData by the same index as the list rows.
            var labelString = listSkillTreeData[id].name;
            _listControllerSelecting.gameObject.SetActive(true); //左上のスキルラベル用のスキルツリー

            ListControllerParameterBase listdata_label = new ListControllerParameterBase();

            listdata_label.Initialize(ListController.FactorType.NAME_ONLY,
                                labelString,
                                false,
                                -1, -1, 0, false, false);

            List<ListControllerParameterBase> listControllerParam = new List<ListControllerParameterBase>();

            listControllerParam.Add(listdata_label);

            _listControllerSelecting.SetMode(ListController.Mode.MAIN_MENU);
            // A single entry with focus 0 and no confirm, cancel or focus handlers, so this list
            // only labels the open category.
            _listControllerSelecting.Initialize(
                listControllerParam,
                0,
                1,
                null,
                null,
                null);

            if(_skillTreeObject != null)
            {
                // Moves the preview from its offset at x 120 and scale 0.85, set in
                // SkillSheetUpdate, to the origin at full scale.
                _skillTreeObject.transform.localPosition = new Vector3(0, 0, 0);
                _skillTreeObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
            // Remembered so the list refocuses this row when FactorCancel rebuilds it.
            _lastFocusIndex = id;

            _skillTreeSheet.SetActive(true);
        }

        /// <summary>
        /// Leaves the skill menu from the list: removes the sheet and any pending load, hides the
        /// list and face window, and returns the cursor to the target captured by Initialize. id is
        /// saved as _lastFocusIndex so a later Initialize starts on the same row.
        /// </summary>
        void CancelSkill(int id)
        {
            if(_skillTreeObject != null)
            {
                Destroy(_skillTreeObject);
            }
            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
            }
            _lastFocusIndex = id;
            _listController.gameObject.SetActive(false);
            // Destroy takes effect at the end of the frame, so the reference still compares
            // non-null here and the object is hidden at once.
            if (_skillTreeObject != null)
                {
                    _skillTreeObject.SetActive(false);
                }
            _characterWindow.gameObject.SetActive(false);
            // Pops the history entry pushed by InitializeSkillList on a fresh entry, then moves
            // the cursor explicitly to the saved target.
            Pritavex.Core.Singleton<MenuCursor>.Instance.MoveHistoryPop();
            Pritavex.Core.Singleton<MenuCursor>.Instance.Move(_previousCursorTarget);
            // Drops this menu's entry from the shared MenuTitle passed to Initialize.
            _menuTitle.RemoveLastTitle();
        }

        /// <summary>
        /// Called when the list focus moves to row id. Each call discards the current preview and
        /// restarts the delayed load, so scrolling quickly through rows loads only the row where
        /// the cursor stays for 0.2 seconds.
        /// </summary>
        void FocusSkill(int id)
        {
            _statusHumanMenu.SetButtonGuide(StatusHumanMenu.ButtonGuideType.SELECT_SKILL_TREE);

            if (!_initialized)
            {
                return;
            }
            _lastFocusIndex = id;
            if (_skillTreeObject != null)
            {
                Destroy(_skillTreeObject);
            }
            
            // Only one load is pending at a time; an older one is stopped before its delay ends.
            if(_updateCoroutine != null){
                StopCoroutine(_updateCoroutine);
            }
            _updateCoroutine = StartCoroutine(SkillSheetUpdate(id));
        }

        /// <summary>
        /// Waits 0.2 seconds of unscaled time, then loads the prefab for row id of the current
        /// member, instantiates it as a child of this menu and initialises its SkillTreeSheet.
        /// Unscaled delta time keeps the delay independent of Time.timeScale. Row id and
        /// _humanEntity are read after the wait, so they reflect any change made during it.
        /// </summary>
        private IEnumerator SkillSheetUpdate(int id)
        {
            float paramUpdateWaitTime = 0.0f;

            // Example: at 60 frames per second each step adds about 0.0167, so the loop yields for
            // about 12 frames before 0.2 is reached.
            while (paramUpdateWaitTime < 0.2f)
            {
                paramUpdateWaitTime += Time.unscaledDeltaTime;

                yield return null;
            }

            // Both lookups throw KeyNotFoundException if the row's type is missing from the
            // member's table; for every id in their switch, SetSkillMenuData adds only types that
            // the id's table contains.
            string modelPrefabPath = GetMasterUsePrefabName(_humanEntity.PcId, _skilltListData[id].type);
            GameObject generateBasePrafab = Resources.Load<GameObject>(modelPrefabPath);

            // resouceを読み込めなかった場合の処理
            if (generateBasePrafab == null)
            {
                // A missing prefab ends the load with only a warning; _skillTreeObject then holds
                // no live sheet, so DicideSkill does nothing for this row.
                Debug.LogWarning("generateBasePrafab is Null." + modelPrefabPath);
                yield break;
            }

            //プレハブからスキルツリーを生成する
            GameObject generateObject = Instantiate(generateBasePrafab, this.gameObject.transform);

            //スキルツリーの位置と大きさを調整
            generateObject.transform.localPosition = new Vector3(120.0f, 0.0f, 0.0f);
            // Position x 120 and scale 0.85 place the sheet as a smaller preview beside the list;
            // DicideSkill resets both when the row is confirmed.
            generateObject.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);

            // 生成できているかをチェック
            if (generateObject == null)
            {
                yield break;
            }

            // Setting _skillTreeSheet also lets Update handle member switching, which it skips
            // while the sheet is null.
            _skillTreeObject = generateObject;
            _skillTreeSheet = generateObject.GetComponent<SkillTreeSheet>();


            // The tree id is kept so RetargetSkillSheet can compare it with the tree of the next
            // member's category at the same index.
            _skillTreeName = GetMasterUseTreeName(_humanEntity.PcId, _skilltListData[id].type);

            // FactorCancel is passed as the sheet's callback; it destroys the sheet and rebuilds
            // the category list.
            _skillTreeSheet.Initialize(_humanEntity, _statusHumanMenu, _skillTreeName, _skillTreeDisplayController, _characterWindow, FactorCancel);  
            
            yield return null;          
        }

        /// <summary>
        /// Rebuilds the category list for the current member after destroying the sheet, using the
        /// back path so no cursor history is pushed and the list refocuses _lastFocusIndex.
        /// </summary>
        public void FactorCancel()
        {
            if (_skillTreeObject != null)
            {
                Destroy(_skillTreeObject);
            }

            // The categories are rebuilt before the rows so InitializeSkillList reads data for the
            // current member.
            SetSkillMenuData(_humanEntity.PcId);

            InitializeSkillList(true);
        }

        /// <summary>
        /// Polls the MainTab Next and Prev buttons to switch member, only while a sheet component
        /// exists and is not active.
        /// </summary>
        private void Update()
        {
            // 子メニューを起動させている場合は切り替えない
            if (_skillTreeSheet == null)
            {
                // Also true once a destroyed sheet's component compares equal to null, so
                // switching waits until a preview has loaded.
                return;
            }

            // While the sheet's IsActive returns true, no member switch happens here.
            if (_skillTreeSheet != null && _skillTreeSheet.IsActive())
            {
                return;
            }
           
            // Next is checked first, so pressing both buttons in one frame moves forward only.
            if (Input.GetButtonDown("MainTab Next"))
            {
                ChangeTargetMemberNext();
            }
            else if (Input.GetButtonDown("MainTab Prev"))
            {
                ChangeTargetMemberBack();
            }
        }

        /// <summary>
        /// Steps to the previous member, wrapping to the last one, then rebuilds categories and the
        /// list and either retargets the loaded preview or loads a new one.
        /// </summary>
        void ChangeTargetMemberBack()
        {
            IReadOnlyList<HumanEntity> humanEntitys = _memberList;
                  _targetCharaIndex--;
            // Example: with 4 members, index 0 becomes -1 and wraps to 3.
            if (_targetCharaIndex < 0) { _targetCharaIndex = humanEntitys.Count - 1; }
                  ChangeTargetMember();

                  // Must follow ChangeTargetMember, because RetargetSkillSheet compares against
                  // the new member's categories built here.
                  SetSkillMenuData(_humanEntity.PcId);
            // The existing sheet is retargeted to the new member when that member has the tree of
            // the category loaded last. Otherwise the sheet is loaded again for the new list.
            bool keepSheet = RetargetSkillSheet();

                  // InitializeSkillList runs before FocusSkill, so _initialized is true and the
                  // reload is not ignored; the list also refocuses on the possibly clamped
                  // _lastFocusIndex.
                  InitializeSkillList(true);
            if (!keepSheet) { FocusSkill(_lastFocusIndex); }
        }
                   
        void ChangeTargetMemberNext()
        {
            IReadOnlyList<HumanEntity> humanEntitys = _memberList;
                  _targetCharaIndex++;
            // Example: with 4 members, index 3 becomes 4, equals Count and wraps to 0.
            if (humanEntitys.Count == _targetCharaIndex) { _targetCharaIndex = 0; }                                   
                  ChangeTargetMember();
                  
                  SetSkillMenuData(_humanEntity.PcId);
            // Same order as in ChangeTargetMemberBack: categories first, then retarget, then the
            // list, then a reload if needed.
            bool keepSheet = RetargetSkillSheet();

                  InitializeSkillList(true);
            if (!keepSheet) { FocusSkill(_lastFocusIndex); }
        }

        /// <summary>
        /// Keeps the loaded sheet for the new member when the focused category has the same tree.
        /// Returns false when the sheet has to be loaded again.
        /// </summary>
        private bool RetargetSkillSheet()
        {
            // With no sheet component there is no preview to keep or replace, so true tells the
            // caller not to call FocusSkill.
            if (_skillTreeSheet == null) { return true; }
            // Example: on PC001 at MEDICAL, index 2, switching to PC002 yields STID_MEDICAL again,
            // so the same sheet is given the new member. Switching from PC000 at DRIVE, index 0,
            // to DC001 passes the bounds test, but its only row is Dog with STID_DOG, so the sheet
            // is reloaded.
            if (_lastFocusIndex < listSkillTreeData.Count
                && GetMasterUseTreeName(_humanEntity.PcId, listSkillTreeData[_lastFocusIndex].type) == _skillTreeName)
            {
                _skillTreeSheet.SetTargetHuman(_humanEntity, _skillTreeName);
                return true;
            }
            // Example: from PC000 at NephTech, index 5, to PC001, whose list has 5 rows, index 5
            // fails the bounds test and is clamped to 4, the SURVIVE row, which the caller then
            // loads.
            if (_lastFocusIndex >= listSkillTreeData.Count) { _lastFocusIndex = listSkillTreeData.Count - 1; }
            return false;
        }

        /// <summary>
        /// 対象の人物を切り替える
        /// </summary>
        void ChangeTargetMember()
        {
            // Posts the Play_Tab event on the camera's GameObject through the Wwise sound engine,
            // so the sound plays on every member change, including the first one from Initialize.
            AkSoundEngine.PostEvent("Play_Tab", Pritavex.Core.Singleton<Pritavex.Core.CamController>.Instance.Camera.gameObject);

            IReadOnlyList<HumanEntity> humanEntitys = _memberList;
            // _targetCharaIndex is not range checked here; the switch methods wrap it and
            // Initialize takes it as given.
            _humanEntity = humanEntitys[_targetCharaIndex];
            // The face window is refreshed with the new member and its current skill points.
            _characterWindow.Initialize(_humanEntity, _humanEntity.SkillPoint, false);
        }

        /// <summary>
        /// スキルデータの更新、未発動のスキルを設定
        /// </summary>
        /// <param name="id"></param>
        void SetSkillMenuData(string id)
        {
            // Rebuilds listSkillTreeData for the member with this PcId; the order of the Add calls
            // is the row order of the list. All eight entries are created up front and only the
            // ones for this id are added.
            listSkillTreeData.Clear();

            var drive = new SkillTreeData()
            {
                name = "DRIVE",
                type = SkillTreeSheet.SheetType.DRIVE_00,
            };
            var repair = new SkillTreeData()
            {
                name = "REPAIR",
                type = SkillTreeSheet.SheetType.REPAIR_00,
            };
            var medical = new SkillTreeData()
            {
                name = "MEDICAL",
                type = SkillTreeSheet.SheetType.MEDICAL_00,
            };
            var millitia = new SkillTreeData()
            {
                name = "MILITIA",
                type = SkillTreeSheet.SheetType.MILLITIA_00,
            };
            var survive = new SkillTreeData()
            {
                name = "SURVIVE",
                type = SkillTreeSheet.SheetType.SURVIVE_00,
            };
            var tech = new SkillTreeData()
            {
                name = "NephTech",
                type = SkillTreeSheet.SheetType.NehTech_00,
            };
            var dog = new SkillTreeData()
            {
                name = "Dog",
                type = SkillTreeSheet.SheetType.Dog_00,
            };
            var pom = new SkillTreeData()
            {
                name = "PoM",
                type = SkillTreeSheet.SheetType.PoM_00,
            };

            // DC001 and PC009 each get a single category and skip the shared five.
            if (id == "DC001")
            {
                listSkillTreeData.Add(dog);
                return;
            }
            if (id == "PC009")
            {
                listSkillTreeData.Add(pom);
                return;
            }
            // Any other id gets the five shared categories; PC000 alone also gets NephTech as a
            // sixth row.
            listSkillTreeData.Add(drive);
            listSkillTreeData.Add(repair);
            listSkillTreeData.Add(medical);
            listSkillTreeData.Add(millitia);
            listSkillTreeData.Add(survive);
            if (id == "PC000")
            {
                listSkillTreeData.Add(tech);
            }
        }

        /// <summary>
        /// Gives the member HAND_OF_REVENGE through DealSkillPoint when it is not among the learned
        /// skills, including when no skills are learned.
        /// </summary>
        void SetDefaultSkill()
        {
            IReadOnlyList<SkillEntity> skillEntities= _humanEntity.GetAllLearnedSkills();
            bool isEmpty = true;
            foreach (var element in skillEntities)
            {
                
                if (element.SkillId == "HAND_OF_REVENGE")
                {
                    isEmpty = false;
                    continue;
                }
            }
            if(isEmpty)
            {
                _humanEntity.DealSkillPoint("HAND_OF_REVENGE", true, true);
            }
        }

        /// <summary>
        /// When this component is disabled, its GameObject is deactivated as well.
        /// </summary>
        void OnDisable()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// スキルシート初期設定
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        string GetMasterUseTreeName(string id, SkillTreeSheet.SheetType type)
        {
            // スキルツリーのprefabをマスター参照
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_ena = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "STID_DRIVE" },
                { SkillTreeSheet.SheetType.REPAIR_00, "STID_REPAIR" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "STID_MEDICAL" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "STID_MILLITIA" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "STID_SURVIVE" },
                { SkillTreeSheet.SheetType.NehTech_00, "STID_NEPHTECH" },
            };
            // PC001 through PC006 map the same five shared types; only PC000's table adds
            // NephTech.
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_jun = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "STID_DRIVE" },
                { SkillTreeSheet.SheetType.REPAIR_00, "STID_REPAIR" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "STID_MEDICAL" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "STID_MILLITIA" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "STID_SURVIVE" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_metal = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "STID_DRIVE" },
                { SkillTreeSheet.SheetType.REPAIR_00, "STID_REPAIR" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "STID_MEDICAL" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "STID_MILLITIA" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "STID_SURVIVE" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_anzu = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "STID_DRIVE" },
                { SkillTreeSheet.SheetType.REPAIR_00, "STID_REPAIR" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "STID_MEDICAL" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "STID_MILLITIA" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "STID_SURVIVE" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_Twi = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "STID_DRIVE" },
                { SkillTreeSheet.SheetType.REPAIR_00, "STID_REPAIR" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "STID_MEDICAL" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "STID_MILLITIA" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "STID_SURVIVE" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_PC005 = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "STID_DRIVE" },
                { SkillTreeSheet.SheetType.REPAIR_00, "STID_REPAIR" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "STID_MEDICAL" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "STID_MILLITIA" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "STID_SURVIVE" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_PC006 = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "STID_DRIVE" },
                { SkillTreeSheet.SheetType.REPAIR_00, "STID_REPAIR" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "STID_MEDICAL" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "STID_MILLITIA" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "STID_SURVIVE" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_Dog = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.Dog_00, "STID_DOG" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_PoM = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.PoM_00, "STID_POM" },
            };

            // The tables are rebuilt on every call. An id with no case returns the empty string; a
            // known id with a type missing from its table throws KeyNotFoundException from the
            // dictionary indexer.
            string prefabLoadBasePath = "";
            switch (id)
            {
                case "PC000":
                    prefabLoadBasePath = masterUse_Prefabs_ena[type];
                    break;
                case "PC001":
                    prefabLoadBasePath = masterUse_Prefabs_jun[type];
                    break;
                case "PC002":
                    prefabLoadBasePath = masterUse_Prefabs_metal[type];
                    break;
                case "PC003":
                    prefabLoadBasePath = masterUse_Prefabs_anzu[type];
                    break;
                case "PC004":
                    prefabLoadBasePath = masterUse_Prefabs_Twi[type];
                    break;
                case "PC005":
                    prefabLoadBasePath = masterUse_Prefabs_PC005[type];
                    break;
                case "PC006":
                    prefabLoadBasePath = masterUse_Prefabs_PC006[type];
                    break;
                case "DC001":
                    prefabLoadBasePath = masterUse_Prefabs_Dog[type];
                    break;
                case "PC009":
                    prefabLoadBasePath = masterUse_Prefabs_PoM[type];
                    break;
            }
            return prefabLoadBasePath;
        }
        /// <summary>
        /// そのキャラクターのスキルシート初期設定
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetMasterUsePrefabName(string id, SkillTreeSheet.SheetType type)
        {
            // スキルツリーのprefabをマスター参照
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_ena = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Drive00" },
                { SkillTreeSheet.SheetType.REPAIR_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Repair00" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Medical00" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Millitia00" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Survive00" },
                { SkillTreeSheet.SheetType.NehTech_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_NehTech00" },
            };
            // PC001 through PC006 use identical tables; PC000's table adds only the NephTech
            // prefab.
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_jun = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Drive00" },
                { SkillTreeSheet.SheetType.REPAIR_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Repair00" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Medical00" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Millitia00" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Survive00" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_metal = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Drive00" },
                { SkillTreeSheet.SheetType.REPAIR_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Repair00" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Medical00" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Millitia00" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Survive00" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_anzu = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Drive00" },
                { SkillTreeSheet.SheetType.REPAIR_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Repair00" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Medical00" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Millitia00" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Survive00" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_Twi = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Drive00" },
                { SkillTreeSheet.SheetType.REPAIR_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Repair00" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Medical00" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Millitia00" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Survive00" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_PC005 = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Drive00" },
                { SkillTreeSheet.SheetType.REPAIR_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Repair00" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Medical00" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Millitia00" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Survive00" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_PC006 = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.DRIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Drive00" },
                { SkillTreeSheet.SheetType.REPAIR_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Repair00" },
                { SkillTreeSheet.SheetType.MEDICAL_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Medical00" },
                { SkillTreeSheet.SheetType.MILLITIA_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Millitia00" },
                { SkillTreeSheet.SheetType.SURVIVE_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Survive00" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_Dog = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.Dog_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_Dog00" },
            };
            Dictionary<SkillTreeSheet.SheetType, string> masterUse_Prefabs_PoM = new Dictionary<SkillTreeSheet.SheetType, string>()
            {
                { SkillTreeSheet.SheetType.PoM_00, "Prefabs/Status/SkillSheet/SkillTreeSheet_PoM00" },
            };

            // Same id switch as GetMasterUseTreeName, returning a path that SkillSheetUpdate
            // passes to Resources.Load; the same empty-string and missing-key cases apply.
            string prefabLoadBasePath = "";
            switch (id)
            {
                case "PC000":
                    prefabLoadBasePath = masterUse_Prefabs_ena[type];
                    break;
                case "PC001":
                    prefabLoadBasePath = masterUse_Prefabs_jun[type];
                    break;
                case "PC002":
                    prefabLoadBasePath = masterUse_Prefabs_metal[type];
                    break;
                case "PC003":
                    prefabLoadBasePath = masterUse_Prefabs_anzu[type];
                    break;
                case "PC004":
                    prefabLoadBasePath = masterUse_Prefabs_Twi[type];
                    break;
                case "PC005":
                    prefabLoadBasePath = masterUse_Prefabs_PC005[type];
                    break;
                case "PC006":
                    prefabLoadBasePath = masterUse_Prefabs_PC006[type];
                    break;
                case "DC001":
                    prefabLoadBasePath = masterUse_Prefabs_Dog[type];
                    break;
                case "PC009":
                    prefabLoadBasePath = masterUse_Prefabs_PoM[type];
                    break;
            }
            return prefabLoadBasePath;
        }

            /// <summary>
            /// 左のスキルリストのデータをパック状態で送る
            /// </summary>
        class ListControllerParamSkill : ListControllerParameterBase
        {
            /// <summary>
            /// Row parameter for the category list; name and type are filled in
            /// InitializeSkillList, and type is read back by index in SkillSheetUpdate.
            /// </summary>
            public string skillID;
            public string name;
            public SkillTreeSheet.SheetType type;
            public string prefabName;
        }
    }
}
