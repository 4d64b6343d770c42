/*
 * Runs the end-of-dungeon result screen for the last played quest. MenuInitualize settles gold,
 * items and flags, fills the quest and reward panels and picks the first result step. The
 * manager's MenuSequenceNext calls then walk the menu phases, with MenuStart waiting until the
 * wanted reward panel reports it has loaded. MenuUpdate then drives _resultStep once per frame:
 * the optional wanted-reward animation, the howl, the quest panel, a slide-out coroutine, the
 * reward panel, and item delivery. Reward items gathered into _listItemEntity are handed to the
 * inventory one per frame from the end of the list. Once that list is empty, the scene callback
 * runs and the menu closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Garvaren.Core;
using Dogs.Item;
using Dogs.Map;
using Dogs.Core;
using Dogs.Master;

namespace Garvaren.UI
{
    public class ResultMenuRoot : MenuSequenceBase
    {
        [SerializeField]
        [Header("クエスト達成状況パネル")]
        private QuestPanel _questPanel = null;

        [SerializeField]
        [Header("報酬パネル")]
        private RewardPanel _rewardPanel = null;

        [SerializeField]
        [Header("WANTED報酬パネル")]
        private WantedReward _wantedReward = null;

        [SerializeField]
        [Header("背景パネル")]
        private GameObject _backGroundPanel = null;

        [SerializeField]
        [Header("黒背景")]
        private GameObject _blackPanel = null;

        /// <summary> 渡すアイテムリスト</summary>
        private List<ItemEntity> _listItemEntity = new List<ItemEntity>();

        /// <summary> クエスト報酬リスト</summary>
        private List<ItemEntity> _listQuestItemEntity = new List<ItemEntity>();

        /// <summary> チャレンジ報酬リスト</summary>
        private List<ItemEntity> _listChallangeItemEntity = new List<ItemEntity>();

        /// <summary> リザルト演出のステップ</summary>
        enum RESULT_STEP
        {
            /// <summary>
            /// Steps advance in declaration order, with two exceptions: WANTED_REWARD is only
            /// chosen by MenuInitualize, and the move from QUEST_OUT to REWARD is made by
            /// QuestOutCoroutine rather than by MenuUpdate.
            /// </summary>
            WANTED_REWARD,
            DOG_HOWL,
            QUEST,
            QUEST_OUT,
            REWARD,
            SEND_ITEM,
        }
        /// <summary>
        /// Starts at DOG_HOWL, so if the floor boss list is null the wanted reward is skipped
        /// and the howl step still shows the quest panel.
        /// </summary>
        private RESULT_STEP _resultStep = RESULT_STEP.DOG_HOWL;

        /// <summary>
        /// WanteReward読み込み完了を待ちます
        /// </summary>
        private IEnumerator WaitWantedRewardLoading()
        {
            // Polls once per frame, so the MenuStart phase does not advance until IsLoaded turns
            // true.
            while (_wantedReward.IsLoaded == false)
            {
                yield return null;
            }
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニューの初期化
        /// </summary>
        public override void MenuInitualize()
        {
            // The guide opened here stays up through every result step and is closed in
            // SendRewardItem once all items have been delivered.
            Singleton<MenuManager>.Instance.OpenButtonGuide();
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, MasterManager.MessageTexts.Find("MESSAGE_WINDOW_BUTTON_NEXT").Text);
            Singleton<MenuManager>.Instance.UpdateButtonGuide();

            var listQuest = MasterManager.MmQuests.List;
            var questId = DungeonManager.GetLastPlayDungeonQuestID();

            // エアロドッグスのプレイ時はスキップBGM指定
            if (questId == "QUEST_360")
            {
                Singleton<MenuManager>.Instance.SetSkipBgmPlay();
            }

            MmQuest.Param param = null;
            // The loop has no break, so if the master list held the same id twice, the last match
            // would be used.
            foreach (var quest in listQuest)
            {
                if (quest.Id == questId)
                {
                    param = quest;
                }
            }

            // With no master entry for the quest, the method returns before the panels are
            // initialized and before the MenuSequenceNext call at the end, so the sequence is not
            // advanced from here.
            if (param == null)
            {
                return;
            }

            // ゴールしたかどうか
            var isGoal = DungeonManager.IsGoalDungeon();
            // A quest flag below 3 counts as a first clear, because the flag is set to 3 just
            // after. So the tutorial and dog unlocks happen once per quest, while gold, items and
            // the other flags are granted on every goal.
            if (isGoal == true)
            {
                // 初回クリアかどうか
                if (FlagManager.GetIntegerFlag("SF_" + questId) < 3)
                {
                    // ゴールしたクエストが初回クリアの場合、チュートリアルデータのIdをセットします
                    Singleton<MenuManager>.Instance.SetReturnTownTutorialID(param.OpenTutorialId);

                    // ゴールしたクエストが初回クリアの場合、ドッグキャラクターを解放します
                    if (!string.IsNullOrEmpty(param.OpenPlayerCharaId))
                    {
                        GameManager.AddDogCharacter(param.OpenPlayerCharaId);
                    }
                }

                // 帰還時のスクリプトIDをセット
                Singleton<MenuManager>.Instance.SetReturnScriptID(param.OpenReturnScript);

                // クリアしたフラグをセット
                FlagManager.SetFlag("SF_" + questId, 3);

                // お金をゲット
                GameManager.AddGold(param.RewardGold);

                // 記念品をゲット
                for (int i = 0; i < param.RewardItems.Length; i++)
                {
                    // Each reward id becomes one entity, and lottery ids are rolled here. Ids
                    // matching no master table give null and are skipped. The same instance goes
                    // to both the delivery list and the quest-reward display list.
                    var item = MakeRewardItem(param.RewardItems[i]);
                    if (item != null)
                    {
                        _listItemEntity.Add(item);
                        _listQuestItemEntity.Add(item);
                    }
                }

                // 解放フラグをセットする
                for (int i = 0; i < param.OpenFlagId.Length; i++)
                {
                    // Only flags still at 0 are raised to 1, so a flag already holding a higher
                    // value is left unchanged.
                    if (FlagManager.GetIntegerFlag(param.OpenFlagId[i]) == 0)
                    {
                        FlagManager.SetFlag(param.OpenFlagId[i], 1);
                    }
                }

                // オープンクエストIDを開放する
                foreach (var entry in listQuest)
                {
                    // A quest's SF_ flag is raised from 0 to 1 once every quest in its
                    // OpenQuestsId holds the cleared value 3. A quest with an empty OpenQuestsId
                    // keeps isAllClear true, so it is opened on any goal if its flag is still 0.
                    bool isAllClear = true;
                    foreach (var openQuest in entry.OpenQuestsId)
                    {
                        if (FlagManager.GetIntegerFlag("SF_" + openQuest) != 3)
                        {
                            isAllClear = false;
                        }
                    }
                    if (isAllClear && FlagManager.GetIntegerFlag("SF_" + entry.QuestId) == 0)
                    {
                        FlagManager.SetFlag("SF_" + entry.QuestId, 1);
                    }
                }

                // ドッグビュー装飾の開放
                {
                    if (!string.IsNullOrEmpty(param.OpenDogViewDataId))
                    {
                        // Enum.Parse needs the master id to match a DogViewDecoration member name
                        // exactly, including case, and throws otherwise.
                        MenuManager.DogViewDecoration decorationId =
                            (MenuManager.DogViewDecoration)Enum.Parse(
                                typeof(MenuManager.DogViewDecoration), param.OpenDogViewDataId
                            );

                        // 解放されていなかったら解放
                        if (!Singleton<MenuManager>.Instance.IsDogViewDecoration(decorationId))
                        {
                            Singleton<MenuManager>.Instance.SetDogViewDecorationNew(decorationId, true);
                        }

                        // 毎回、解放されている有無を更新することで、
                        // ネクストゲートで解放したときに追加で更新されるのを防ぐ
                        Singleton<MenuManager>.Instance.SetDogViewDecoration(decorationId, true);
                    }
                }

                // プレイステーショントロフィーの解放
                if (GameManager.IsPlayStation4Platform())
                {
                    // When SF_EXTEND_FLAG_001 is 0, TrophyIdNormal is used; any other value picks
                    // TrophyIdHardCore. An empty id unlocks nothing.
                    string trophyId = "";
                    if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") == 0)
                    {
                        trophyId = param.TrophyIdNormal;
                    }
                    else
                    {
                        trophyId = param.TrophyIdHardCore;
                    }

                    if (!string.IsNullOrEmpty(trophyId))
                    {
                        GameManager.UnlockTrophy(trophyId);
                    }
                }
            }

            // チャレンジ達成状況を反映
            var isSuccessChallenge = DungeonManager.GetChallengeQuestClear();
            // Entries of the clear list line up by index with param.ChallengesInfo, which must
            // have at least as many entries. Each challenge adds one line: its message, "：", then
            // the success or failure text, with the placeholder filled in.
            List<string> challengesAchivements = new List<string>();
            for (int i = 0; i < isSuccessChallenge.Count; i++)
            {
                if (isSuccessChallenge[i])
                {
                    var achivement = UiUtils.GetChallengeQuestMessage(param.ChallengesInfo[i].TypeId, true) + "：" + UiUtils.GetTextMessageMaster("RESULT_SUCCESS");

                    if (param.ChallengesInfo[i].TypeId == "KILL_WANTED")
                    {
                        List<string> replacer = new List<string>();
                        var enemyId = param.ChallengesInfo[i].SelectString;
                        // For KILL_WANTED, SelectString holds the enemy id, and that enemy's
                        // master name replaces the placeholder; other types get ThresHold as a
                        // number.
                        replacer.Add(MasterManager.Enemies.Find(enemyId).Name);
                        achivement = UiUtils.GetTextSwapStrings(achivement, replacer);
                    }
                    else
                    {
                        List<int> replacer = new List<int>();
                        replacer.Add(param.ChallengesInfo[i].ThresHold);
                        achivement = UiUtils.GetTextSwapValues(achivement, replacer);
                    }

                    // お金追加
                    GameManager.AddGold(param.ChallengesInfo[i].RewardGold);

                    // アイテム追加
                    for (int j = 0; j < param.ChallengesInfo[i].RewardItemNum; j++)
                    {
                        // Each pass builds a new entity, so RewardItemNum 3 with a lottery id
                        // gives three separate rolls. An empty RewardItem adds nothing, whatever
                        // the count.
                        if (!string.IsNullOrEmpty(param.ChallengesInfo[i].RewardItem))
                        {
                            var item = MakeRewardItem(param.ChallengesInfo[i].RewardItem);
                            if (item != null)
                            {
                                _listItemEntity.Add(item);
                                _listChallangeItemEntity.Add(item);
                            }
                        }
                    }

                    challengesAchivements.Add(achivement);
                }
                else
                {
                    // The failure line is built the same way, but with the failure text and no
                    // reward.
                    var achivement = UiUtils.GetChallengeQuestMessage(param.ChallengesInfo[i].TypeId, true) + "：" + UiUtils.GetTextMessageMaster("RESULT_FAILED");

                    if (param.ChallengesInfo[i].TypeId == "KILL_WANTED")
                    {
                        List<string> replacer = new List<string>();
                        var enemyId = param.ChallengesInfo[i].SelectString;
                        replacer.Add(MasterManager.Enemies.Find(enemyId).Name);
                        achivement = UiUtils.GetTextSwapStrings(achivement, replacer);
                    }
                    else
                    {
                        List<int> replacer = new List<int>();
                        replacer.Add(param.ChallengesInfo[i].ThresHold);
                        achivement = UiUtils.GetTextSwapValues(achivement, replacer);
                    }

                    challengesAchivements.Add(achivement);
                }
            }

            // Every panel starts hidden; the DOG_HOWL step turns the quest panel and the
            // background on.
            _questPanel.gameObject.SetActive(false);
            _rewardPanel.gameObject.SetActive(false);
            _backGroundPanel.SetActive(false);

            // Both panels are filled now, so the reward panel already holds its text when
            // QuestOutCoroutine activates it.
            _questPanel.Initialize(isGoal, param.QuestName, param.Difficulty, challengesAchivements);
            _rewardPanel.Initialize(param.QuestName, param.Difficulty, _listQuestItemEntity, _listChallangeItemEntity, param.RewardGold);

            // WANTEDモンスターを倒した場合、WANTED報酬を表示
            var listFloorBossId = DungeonManager.GetFloorBossList();
            if (listFloorBossId != null)
            {
                // The wanted step is chosen only if the boss list is non-empty and a boss was
                // killed. The first boss id with a Wanteds entry is used.
                if (listFloorBossId.Count > 0 && DungeonManager.IsKilledBoss())
                {
                    string wantedId = null;
                    foreach (var bossId in listFloorBossId)
                    {
                        if (MasterManager.Wanteds.Dict.ContainsKey(bossId))
                        {
                            wantedId = bossId;
                            break;
                        }
                    }

                    // ワンテッドの設定が無い場合
                    if (string.IsNullOrEmpty(wantedId))
                    {
                        // A killed boss without a wanted entry falls back to the howl step, with
                        // the wanted panel initialized with null.
                        _resultStep = RESULT_STEP.DOG_HOWL;
                        _wantedReward.Initialize(null);
                        _blackPanel.SetActive(false);
                    }
                    // ワンテッドモンスターなら
                    else
                    {
                        _resultStep = RESULT_STEP.WANTED_REWARD;
                        // The panel gets the wantedId that matched the master.
                        _wantedReward.Initialize(wantedId);
                        if (wantedId == "EC02650")
                        {
                            FlagManager.SetFlag("SF_DESTROYED_ROMMEL_GHOST", 1);
                        }
                    }
                }
                // Bossモンスターではない
                else
                {
                    _resultStep = RESULT_STEP.DOG_HOWL;
                    _wantedReward.Initialize(null);
                    _blackPanel.SetActive(false);
                }
            }

            // The wanted panel stays hidden until the WANTED_REWARD step in MenuUpdate activates
            // and opens it.
            _wantedReward.gameObject.SetActive(false);
            // Advances the manager's phase sequence. The later phase handlers do the same, except
            // MenuStart, which leaves it to WaitWantedRewardLoading.
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// ドロップアイテムを作ります
        /// </summary>
        public ItemEntity MakeRewardItem(string rewardItemId)
        {
            // リザルトで渡す報酬アイテムを作る
            ItemEntity getItemEntity = null;

            // マスターデータを参照して何のアイテムIDを持っているか調べる
            if (MasterManager.Items.Dict.ContainsKey(rewardItemId))
            {
                // The tables are checked in this order: items, item lotteries, then fixed
                // lotteries. An id found in more than one table is made from the first match, and
                // an id found in none leaves the result null.
                getItemEntity = new ItemEntity(rewardItemId);
            }
            else if (MasterManager.ItemLotteries.Dict.ContainsKey(rewardItemId))
            {
                getItemEntity = ItemLotUtils.CreateLotItem(rewardItemId);
            }
            else if (MasterManager.FixLotteries.Dict.ContainsKey(rewardItemId))
            {
                getItemEntity = ItemLotUtils.CreateFixItem(rewardItemId);
            }

            return getItemEntity;
        }

        /// <summary>
        /// メニューの開始待ち
        /// </summary>
        public override void MenuStartWait()
        {
        }

        /// <summary>
        /// メニューの開始
        /// </summary>
        public override void MenuStart()
        {
            // This phase ends only when WaitWantedRewardLoading sees the wanted panel loaded and
            // calls MenuSequenceNext.
            StartCoroutine(WaitWantedRewardLoading());
        }

        /// <summary>
        /// メニューのin動作
        /// </summary>
        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニューの各更新
        /// </summary>
        public override void MenuUpdate()
        {
            // ワンテッドリザルト
            if (_resultStep == RESULT_STEP.WANTED_REWARD)
            {
                // Open is called on every frame where IsStarted is still false, so it repeats
                // until the panel reports that it has started.
                if (_wantedReward.IsStarted == false)
                {
                    _wantedReward.gameObject.SetActive(true);
                    _wantedReward.Open();
                }

                // 入力でワンテッドリザルトスキップ
                if (Input.GetButtonDown("Cancel") ||
                    Input.GetButtonDown("Decide") ||
                    Input.GetButtonDown("Decide KeyBoard") ||
                    Input.GetButtonDown("Cancel KeyBoard"))
                {
                    // A press skips the animation only once it has started. The mouse button is
                    // not checked here, unlike in IsNextButtonDown.
                    if (_wantedReward.IsStarted)
                    {
                        Singleton<SoundManager>.Instance.PlaySe("CURSOR_DECIDE");
                        _wantedReward.Skip();
                    }
                }

                // 終了したらクエスト結果へ
                if (_wantedReward.IsFinished)
                {
                    // Switching to DOG_HOWL makes the next frame play the howl and start the
                    // result jingle.
                    _resultStep = RESULT_STEP.DOG_HOWL;

                    _wantedReward.gameObject.SetActive(false);
                    _questPanel.gameObject.SetActive(true);
                    _backGroundPanel.SetActive(true);
                }
            }
            // 犬鳴き
            else if (_resultStep == RESULT_STEP.DOG_HOWL)
            {
                // This step runs for a single frame: it shows the quest panel, plays the voice,
                // starts the jingle coroutine and moves straight on to QUEST, so none of these
                // repeat.
                _wantedReward.gameObject.SetActive(false);
                _questPanel.gameObject.SetActive(true);
                _backGroundPanel.SetActive(true);

                Singleton<SoundManager>.Instance.PlayVoice("VOICE_SMALL_ROAR");

                // リザルトBGM再生完了後に
                // キャンプBGMをクロスフェードでスタートさせる
                StartCoroutine(ResultSoundPlay());

                // 黒背景非表示
                _blackPanel.SetActive(false);

                // 次の状態へ移る
                _resultStep = RESULT_STEP.QUEST;
            }
            // クエスト結果表示開始
            else if (_resultStep == RESULT_STEP.QUEST)
            {
                // The slide coroutine starts and the step becomes QUEST_OUT in the same frame, so
                // further presses are ignored until the coroutine sets REWARD.
                if (IsNextButtonDown())
                {
                    Singleton<SoundManager>.Instance.PlaySe("CURSOR_DECIDE");
                    StartCoroutine(QuestOutCoroutine());
                    _resultStep = RESULT_STEP.QUEST_OUT;
                }
            }
            // クエスト結果から次へ移る演出待機
            else if (_resultStep == RESULT_STEP.QUEST_OUT)
            {
            }
            // リザルト報酬表示開始
            else if (_resultStep == RESULT_STEP.REWARD)
            {
                // All panels are hidden here, so SEND_ITEM delivers items with nothing on screen.
                if (IsNextButtonDown())
                {
                    Singleton<SoundManager>.Instance.PlaySe("CURSOR_DECIDE");
                    _resultStep = RESULT_STEP.SEND_ITEM;

                    // パネルを閉じる
                    _questPanel.gameObject.SetActive(false);
                    _rewardPanel.gameObject.SetActive(false);
                    _backGroundPanel.SetActive(false);
                }
            }
            // リザルト報酬アイテムを渡す
            else if (_resultStep == RESULT_STEP.SEND_ITEM)
            {
                // 報酬アイテムを渡す
                SendRewardItem();
            }
        }

        /// <summary>
        /// クエストアウトのコルーチン演出
        /// </summary>
        private IEnumerator QuestOutCoroutine()
        {
            float slideTime = 0.0f;
            RectTransform rtBackGround = _backGroundPanel.GetComponent<RectTransform>();
            RectTransform rtQuestPanel = _questPanel.GetComponent<RectTransform>();

            float startPosBackGround = rtBackGround.localPosition.x;
            float startPosQuestPanel = rtQuestPanel.localPosition.x;

            while (slideTime < 1.0f)
            {
                // slideTime grows by eight times the unscaled frame time, so the slide lasts about
                // 1/8 second and is not affected by Time.timeScale.
                slideTime += Time.unscaledDeltaTime * 8;
                // Both panels move right by 2500 × slideTime, for example 1250 units at slideTime
                // 0.5. The last frame can push slideTime past 1, so the offset may go slightly
                // beyond 2500.
                rtBackGround.localPosition = new Vector3(startPosBackGround + (2500 * slideTime), rtBackGround.localPosition.y, rtBackGround.localPosition.z);
                rtQuestPanel.localPosition = new Vector3(startPosQuestPanel + (2500 * slideTime), rtQuestPanel.localPosition.y, rtQuestPanel.localPosition.z);

                yield return null;
            }

            _questPanel.gameObject.SetActive(false);
            _rewardPanel.gameObject.SetActive(true);
            _backGroundPanel.SetActive(true);
            // Only the background is moved back, because it shows again behind the reward panel;
            // the quest panel stays off to the side while hidden.
            rtBackGround.localPosition = new Vector3(startPosBackGround, rtBackGround.localPosition.y, rtBackGround.localPosition.z);
            // Setting REWARD here ends the idle QUEST_OUT wait in MenuUpdate.
            _resultStep = RESULT_STEP.REWARD;
        }

        /// <summary>
        /// ボタンの入力取得
        /// </summary>
        private bool IsNextButtonDown()
        {
            var isNext = false;
            // Any of the four named buttons counts as next; the left mouse button counts only when
            // not in gamepad mode.
            if (Input.GetButtonDown("Cancel") ||
                Input.GetButtonDown("Decide") ||
                Input.GetButtonDown("Decide KeyBoard") ||
                Input.GetButtonDown("Cancel KeyBoard")
                )
            {
                isNext = true;
            }
            else if (
                !GameManager.IsGamePadMode() && Input.GetMouseButtonDown(0)
            )
            {
                isNext = true;
            }
            return isNext;
        }

        /// <summary>
        /// メニューの終了動作
        /// </summary>
        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニューのout動作
        /// </summary>
        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニューの終了後待ち
        /// </summary>
        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニューの破棄待ち
        /// </summary>
        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// 報酬アイテムを渡す
        /// </summary>
        private void SendRewardItem()
        {
            // 渡すアイテムが0の時はゲートへ
            if (_listItemEntity.Count == 0)
            {
                // MenuUpdate reaches here on every frame of SEND_ITEM. Once every item has been
                // delivered, the scene callback runs, the guide is closed and the menu closes.
                Singleton<MenuManager>.Instance.NextSceneCallBack();

                // ボタンガイドを閉じる
                Singleton<MenuManager>.Instance.CloseButtonGuide();

                MenuClose();
                return;
            }

            // アイテムが残っているときは1つずつ渡す
            SendToRewardItems();
        }

        /// <summary>
        /// リザルトBGMの再生
        /// </summary>
        private IEnumerator ResultSoundPlay()
        {
            // Plays the result jingle and waits for it to end before cross-fading to the camp BGM.
            // If a scene fade begins while the jingle plays, the coroutine exits and the camp BGM
            // is not started.
            Singleton<SoundManager>.Instance.PlayJingle(SoundManager.JingleType.JINGLE_RESULT);
            while (Singleton<SoundManager>.Instance.IsJinglePlaying())
            {
                if (SceneFadeManager.IsFading())
                {
                    yield break;
                }

                yield return null;
            }

            Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.M16_CAMP01);
        }

        /// <summary>
        /// 渡すアイテムの受渡
        /// </summary>
        private void SendToRewardItems()
        {
            // Taking the last element lets RemoveAt drop it without shifting the list, so items go
            // out one per frame in reverse order of addition.
            var index = _listItemEntity.Count - 1; // アイテムリストを逆から参照するために
            if (_listItemEntity[index].ItemType == ItemType.DISPOSABLE ||
                _listItemEntity[index].ItemType == ItemType.OTHER
               )
            {
                // DISPOSABLE and OTHER items go to the stack inventory unless it is at its maximum
                // for that item id. In that case the item is still removed below without being
                // sent.
                if (!Singleton<InventoryManager>.Instance.IsStackInventoryDisposableItemMax(_listItemEntity[index].ItemId))
                {
                    Singleton<InventoryManager>.Instance.SendToStackInventory(_listItemEntity[index]);
                }
            }
            else
            {
                Singleton<InventoryManager>.Instance.SendToInventory(_listItemEntity[index]);
            }

            _listItemEntity.RemoveAt(index);
        }
    }
}
