/*
 * Runs the camp scene. While the SF_QUEST_000 flag is 0, Start skips the camp and forces the first
 * quest: it sets that flag to 3 and invokes the next-scene callback, which goes to the dungeon at
 * most once. Otherwise, a background chosen by progress flags loads asynchronously, and its
 * callback opens a pending return script and fades in.
 */
using Dogs.Map;
using Garvaren.Core;
using Garvaren.Library;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Dogs.UI
{
    // Townの管理用クラス。
    public class Town : MonoBehaviour
    {
        [SerializeField, Header("背景入れ替え用")]
        private Image _imageBackGround;

        private bool m_starting;
        void Start()
        {
            MenuManager.Instance.InitializeSceneMenu(MenuManager.SceneID.CAMP);
            MenuManager.Instance.SetNextSceneCallBack(GotoNextScene);
            Garvaren.Fx.FxManager.Instance.CleanUp();
            if (FlagManager.GetIntegerFlag("SF_QUEST_000") == 0)
            {
                JumpToDungeon();
            }
            else
            {
                ChangeBackGround();
            }

        }

        private void ChangeBackGround()
        {
            if (_imageBackGround != null)
            {
                var path = "MDtown1F";
                //進行度によって背景を切り替える処理
                if (FlagManager.GetIntegerFlag("SF_QUEST_260") > 2)
                {
                    path = "MDtown3F";
                }
                else if (FlagManager.GetIntegerFlag("SF_QUEST_140") > 2)
                {
                    path = "MDtown2F";
                }

                AssetUtils.LoadAsset<Sprite>(path, sprite =>
                {
                    _imageBackGround.sprite = sprite;
                    //デモプレイ終了時にはリターンイベントを再生する
                    if (MenuManager.Instance.IsReturnScriptRequired())
                        MenuManager.Instance.OpenReturnScript();

                    SceneFadeManager.FadeIn(sec : 1.5f);
                });
            }
        }

        void Update()
        {
        }
        //クエストを受けずに冒険に出れてしまうとゲームオーバーで経験値が入ってしまうので演出をはさんで強制クエストを受けさせる
        private void JumpToDungeon()
        {
            var questId = "QUEST_000";
            Master.MmQuest.Param questparam = null;
            var param = Core.MasterManager.MmQuests.Dict[questId];
            if (param != null)
            {
                questparam = param;
            }
            var dungeonId = param.DungeonId;
            Master.MmDungeon.Param dungeonParam = Core.MasterManager.Dungeons.Dict[dungeonId];
            // Defaults to 1 floor when the dungeon row is null; the floor count is passed to
            // InitializeRandomSeed.
            var floorNum = 1;
            if(dungeonParam!=null)
            {
                floorNum = dungeonParam.FloorNum;
            }
            if (questparam != null)
            {
                MenuManager.Instance.CloseButtonGuide();
                DungeonManager.InitializeRandomSeed(floorNum);
                DungeonManager.InitializeQuest(questId);
                // Setting this quest's flag to 3 makes the next Start take the background branch
                // instead of jumping again.
                FlagManager.SetFlag("SF_" + questId, 3);
                FlagManager.SetFlag("SF_QUEST_010", 1);
                // No fade-in or background load is started on this path; the callback leads to
                // GotoNextScene and the dungeon.
                MenuManager.Instance.NextSceneCallBack();
            }
        }
        //次のシーンへ移行
        private void GotoNextScene()
        {
            if (!m_starting)
            {
                m_starting = true;
                MenuManager.Instance.GotoDungeon();
            }
        }
    }
}
