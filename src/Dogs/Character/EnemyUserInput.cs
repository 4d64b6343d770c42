/*
 * Lets a human drive an enemy character. On enable it points the camera at this object and sends
 * "AI_READY" to the PlayMaker FSM; on disable it hands the camera back to player 0. Each frame,
 * once the app and game are ready and system time is running, Update turns the movement axes into
 * a direction relative to the camera. It feeds that direction to the behavior animation and the
 * NavMeshAgent, and turns toward it. Button presses become FSM events, always a generic "ACTION"
 * followed by a numbered one.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using Dogs.Core;
using Garvaren.Library;
using Garvaren.UI;
using Dogs.Map;
using Dogs.Item;
using Garvaren.Core;
using Dogs.UI;

namespace Dogs.Character
{
    /// <summary>
    /// ユーザー入力から 「Character」 を操作するクラス
    /// </summary>
    /// <see cref="CharacterBrain"/>
    /// <see cref="CharacterBehavior"/>
    [RequireComponent(typeof(NavMeshAgent))]
    public class EnemyUserInput : MonoBehaviour
    {
        /// <summary>
        /// Axis names are read through Unity's legacy Input manager, so they must match entries in
        /// the project's input settings.
        /// </summary>
        private const string INPUT_HUMAN_MOVE_HORIZONTAL = "Move Horizontal";
        private const string INPUT_HUMAN_MOVE_VERTICAL = "Move Vertical";
        private const string INPUT_CAMERA_HORIZONTAL = "Camera Horizontal";
        private const string INPUT_CAMERA_VERTICAL = "Camera Vertical";

        // FSM
        private PlayMakerFSM m_fsm;
        private CharacterBrain m_brain;
        // キャラ制御
        private CharacterBehavior m_behavior;
        // ナビゲーター
        private NavMeshAgent m_agent;

        /// <summary>
        /// Waits until GameManager reports ready, and does nothing after the wait.
        /// </summary>
        private IEnumerator Start()
        {
            // Initialize処理待ち
            yield return new WaitUntil(() =>
            {
                return GameManager.IsReady();
            });
        }

        /// <summary>
        /// 生成通知
        /// </summary>
        private void OnEnable()
        {
            // Components are looked up again on every enable. A PlayMakerFSM must be on this
            // object, because SendEvent is called on it right away.
            m_fsm = GetComponent<PlayMakerFSM>();
            m_brain = GetComponent<CharacterBrain>();
            m_behavior = GetComponent<CharacterBehavior>();
            m_agent = GetComponent<NavMeshAgent>();

            CamCon.SetTarget(this.transform);
            m_fsm.SendEvent("AI_READY");
        }

        /// <summary>
        /// 非表示通知
        /// </summary>
        private void OnDisable()
        {
            // Hands the camera back to the first registered player when this object is turned off.
            CamCon.SetTarget(GameManager.GetPlayerGameObject(0).transform);
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            // アプリ準備完了チェック
            if (!AppInitializer.IsReady)
            {
                return;
            }

            // ゲーム準備完了チェック
            if (!GameManager.IsReady())
            {
                return;
            }

            // ゲーム時間が止まっているならスキップ
            if (TimeManager.SystemTime.IsStopped)
            {
                return;
            }

            var horizon = Input.GetAxis(INPUT_HUMAN_MOVE_HORIZONTAL);
            var vertical = Input.GetAxis(INPUT_HUMAN_MOVE_VERTICAL);

            var camera = Camera.main.transform;
            // The camera forward is flattened onto the ground plane and normalized, so tilting the
            // camera up or down does not change walking speed or push the character into the
            // ground.
            var forward = Vector3.ProjectOnPlane(camera.forward, new Vector3(0, 1, 0)).normalized;
            // The sum is not renormalized, so its length follows how far the stick is pushed.
            var dir = vertical * forward + horizon * camera.right;

            // 方向転換アニメーション準備
            m_behavior.Move(dir);

            // 方向転換
            m_agent.Move(dir * m_agent.speed * TimeManager.InGameTime.DeltaTime);
            // Turning happens only with input, because LookRotation has no valid result for a zero
            // vector. Each frame the turn is capped at angularSpeed degrees per second, scaled by
            // in-game delta time.
            if (dir.sqrMagnitude > 0)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), m_agent.angularSpeed * TimeManager.InGameTime.DeltaTime);
            }

            // The else-if chain sends at most one action per frame, with the cancel button first.
            // For example, pressing Dodge and Interact together sends only ACTION and then
            // ACTION_3.
            if (Input.GetButtonDown(GameManager.GetControllerButtonCancel()))
            {
                m_fsm.SendEvent("ACTION");
                m_fsm.SendEvent("ACTION_0");
            }
            else if (Input.GetButtonDown("Fire Left"))
            {
                m_fsm.SendEvent("ACTION");
                m_fsm.SendEvent("ACTION_1");
            }
            else if (Input.GetButtonDown("Fire Right"))
            {
                m_fsm.SendEvent("ACTION");
                m_fsm.SendEvent("ACTION_2");
            }
            else if (Input.GetButtonDown("Interact"))
            {
                m_fsm.SendEvent("ACTION");
                m_fsm.SendEvent("ACTION_3");
            }
            else if (Input.GetButtonDown("Collar Action"))
            {
                m_fsm.SendEvent("ACTION");
                m_fsm.SendEvent("ACTION_4");
            }
            else if (Input.GetButtonDown("LockOn"))
            {
                m_fsm.SendEvent("ACTION");
                m_fsm.SendEvent("ACTION_5");
            }
            else if (Input.GetButtonDown("Dodge"))
            {
                m_fsm.SendEvent("ACTION");
                m_fsm.SendEvent("ACTION_6");
            }
        }
    }
}
