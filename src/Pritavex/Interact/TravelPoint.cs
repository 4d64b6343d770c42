/*
 * A travel point that the player unlocks by walking near it. After field initialization it loads
 * its master record and saved bit flags, hides itself when both bits are set and the relation flag
 * is positive, and adds a minimap marker while the HUD bit is clear. Update then runs a state
 * machine. RUN waits for the player within m_Radius and may play the INTERACT script once. FINISH
 * calls RegistHud, which shows the unlock HUD, saves the flags, checks trophies and deactivates
 * the object.
 */
using Pritavex.Core;
using Pritavex.Map;
using Pritavex.Master;
using Pritavex.ScriptEngine;
using Pritavex.UI.Hud;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Pritavex.Interact
{
    //トラベルポイント

    public class TravelPoint : MonoBehaviour
    {
        /// <summary>
        /// トラベルポイントに到達する最長距離
        /// </summary>
        [SerializeField] float m_Radius = 10f;
        [SerializeField] bool m_AutoHUDRegist = true;
        [SerializeField] bool m_EnableEvent = true;
        [SerializeField] string m_TravelPointId;
        [SerializeField] int m_Layer;

        [System.NonSerialized]
        private PlayMakerFSM _fsm;

        private MmTravelPoint.Param m_TravelPoint;
        private PROC m_proc;
        /// <summary>
        /// The saved bits are HUD = 1 and EVENT = 2, so 3 means both are done. The value is read
        /// from and written to the flag named in the master record.
        /// </summary>
        private int m_flag;
        enum FLAG
        {
            NOTUSE = 0,
            HUD = 1 << 0,
            EVENT = 1 << 1,
            END = 3, //HUD | EVENT
        }
        enum PROC
        {
            UNINIT = 0,
            RUN,
            EVENT,
            FINISH,
            END,
        }

        static Mesh _cylinder;
        IEnumerator Start()
        {
            yield return new WaitUntil(() => { return FieldController.IsInitialized; });
            FieldController.Instance.AddInitializedListener(OnFieldInitialized);

            // This runs only after the field wait, so any PlayMakerFSM stays enabled until then.
            _fsm = GetComponent<PlayMakerFSM>();
            if (_fsm != null)
            {
                _fsm.enabled = false;
            }
        }

        void OnFieldInitialized()
        {
            m_TravelPoint = MasterManager.Instance.TravelPoint.Find(m_TravelPointId);
            m_flag = GameManager.Instance.GetIntegerFlag(m_TravelPoint.FlagName);

            // A completed point, whose flag is 3, deactivates itself only while this relation flag
            // is positive. Otherwise it continues into RUN.
            if (GameManager.Instance.GetIntegerFlag(Const.IRONBASE_RELATION) > 0)
            {
                if (m_flag == (int)FLAG.END)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }

            if ((m_flag & (int)FLAG.HUD) == (int)FLAG.NOTUSE)
            {
                MiniMapController.Instance.EntryTravelPoint(transform.position, m_TravelPointId, m_Layer);
            }

            // Until this point the state is UNINIT, and Update does nothing.
            m_proc = PROC.RUN;

        }

        void Update()
        {
            switch (m_proc)
            {
                default:
                case PROC.UNINIT:
                    break;

                case PROC.RUN:
                    {
                        Transform player_tr = GameManager.Instance.GetPlayerTransform(true);

                        if (player_tr != null)
                        {
                            Vector3 plPos = player_tr.position;
                            // Heights are zeroed so only horizontal distance counts. With a radius
                            // of 10, a player 6 east and 8 north is exactly 10 away and qualifies
                            // at any height.
                            plPos.y = 0.0f;

                            Vector3 pos = transform.position;
                            pos.y = 0.0f;

                            if (Vector3.Distance(plPos, pos) <= m_Radius)
                            {
                                if (m_EnableEvent)
                                {
                                    // The script plays only when F_IB_OPEN_0010 is set and the
                                    // EVENT bit is still clear (flag 0 or 1). If this check fails,
                                    // the state stays RUN and is checked again next frame.
                                    if (
                                        GameManager.Instance.GetIntegerFlag("F_IB_OPEN_0010") > 0 &&
                                        m_flag < (int)FLAG.EVENT)
                                    {
                                        EventScriptEngine.Instance.Call(gameObject, "INTERACT", (returnValue) =>
                                        {
                                            m_flag |= (int)FLAG.EVENT;

                                            m_proc = PROC.FINISH;
                                        });
                                        // EVENT does nothing in Update; the script's completion
                                        // callback adds the EVENT bit and sets FINISH.
                                        m_proc = PROC.EVENT;
                                    }
                                }
                                else
                                {
                                    m_proc = PROC.FINISH;
                                }
                            }
                        }
                    }
                    break;

                case PROC.FINISH:
                    // With automatic registration off, the point stays in FINISH until the public
                    // RegistHud is called.
                    if (m_AutoHUDRegist)
                        RegistHud();
                    break;

                case PROC.EVENT:
                    break;

                case PROC.END:
                    break;
            }
        }

        public void RegistHud()
        {
            // トラベルポイントのマーカーをマップから除去する
            MiniMapController.Instance.RemoveTravelPoint(m_TravelPointId);

            // ポイント表示HUD演出を試みる(HUDとEVENTを同時に実行するためにチェックも分ける)
            if ((m_flag & (int)FLAG.HUD) == (int)FLAG.NOTUSE)
            {
                // ポイント表示HUD演出を試みる(別の演出が再生中の場合、完了まで待つ)
                TravelPointHudController.Instance.ReserveShowHud(m_TravelPointId);

                // フラグ更新
                m_flag |= (int)FLAG.HUD;

                // 統計情報更新
                GameManager.Instance.IncrementFlag("SF_TRAVELPOINT_OPEN_COUNT");
            }

            // フラグ更新
            GameManager.Instance.SetFlag(m_TravelPoint.FlagName, m_flag);

            // 統計情報更新
            if (GameManager.Instance.GetIntegerFlag("SF_TRAVELPOINT_OPEN_COUNT") >= 10)
            {
                GameManager.Instance.UnlockTrophy("MMXR_CL7HC882");
            }

            // The final trophy needs every travel point in the master list to have a nonzero flag.
            // Entries with no flag name count as done.
            if (MasterManager.Instance.TravelPoint.List.All(x => string.IsNullOrEmpty(x.FlagName) || GameManager.Instance.GetIntegerFlag(x.FlagName) != 0))
            {
                GameManager.Instance.UnlockTrophy("MMXR_SFQ0SOTS");
            }

            // Deactivating stops Update, so END only records completion.
            this.gameObject.SetActive(false);
            m_proc = PROC.END;
        }

        void OnDrawGizmos()
        {
        }
    }
}
