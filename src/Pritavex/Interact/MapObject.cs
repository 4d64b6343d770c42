/*
 * Drives a map object, such as a treasure box or supply point, from master data. After field
 * initialization it finds its record and type by id and decides whether the object is present,
 * using flags, a random spawn rate and the time it was last opened. It then hides the object,
 * shows it already opened, or fires OnInit and adds a minimap marker. GetAction opens it once,
 * saves the time, supplies the drop and updates counters. Update culls physics and audio by
 * distance.
 */
using Pritavex.Core;
using Pritavex.Map;
using Pritavex.Master;
using Pritavex.UI.Hud;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

namespace Pritavex.Interact
{
    [RequireComponent(typeof(ActionTarget))]
    public class MapObject : MonoBehaviour
    {
        [SerializeField]
        string m_obj_id;
        [SerializeField]
        int m_obj_layer;
        [SerializeField]
        bool m_enable = true;
        [SerializeField]
        ActionEvent _onInit;
        [SerializeField]
        ActionEvent _onAcquired;
        [SerializeField]
        ActionEvent _onGet;

        bool m_opened;
        double m_opentime;

        [System.NonSerialized]
        private MmMapObj.Param m_MapObj;
        [System.NonSerialized]
        private MmMapObjType.Param m_MapObjType;

        public ActionEvent OnInit
        {
            get { return _onInit; }
        }
        public ActionEvent OnAcquired
        {
            get { return _onAcquired; }
        }
        public ActionEvent OnGet
        {
            get { return _onGet; }
        }
        [System.NonSerialized]
        ActionTarget m_actionTarget;
        [System.NonSerialized]
        AkGameObj m_akGameObj;
        [System.NonSerialized]
        Rigidbody m_rigidbody;
        [System.NonSerialized]
        NavMeshObstacle m_obstacle;
        [System.NonSerialized]
        Collider[] m_colliders;

        [System.Serializable]
        public class ActionEvent : UnityEvent<GameObject> { }
        IEnumerator Start()
        {
            m_actionTarget = GetComponent<ActionTarget>();
            m_akGameObj = GetComponent<AkGameObj>();
            m_rigidbody = GetComponent<Rigidbody>();
            m_obstacle = GetComponent<NavMeshObstacle>();
            // Includes colliders on child objects, so distance culling switches them all together.
            m_colliders = GetComponentsInChildren<Collider>();

            yield return new WaitUntil(() => { return FieldController.IsInitialized; });
            FieldController.Instance.AddInitializedListener(OnFieldInitialized);
        }

        [System.NonSerialized]
        bool m_active = true;
         /// <summary>
         /// Starting at -1 means the first Update increments it to 0 and checks at once, then again
         /// every 15th frame.
         /// </summary>
         int m_checkInterval = -1;
        /// <summary>
        /// This is assigned as the ActionTarget's cursor-hide override. Metal-type objects stay
        /// hidden from the cursor, and get no minimap marker, while the player lacks the metal
        /// detector item.
        /// </summary>
        private bool CheckActionTargetCursorHide()
        {
            if (m_MapObjType.Metal && !GameManager.Instance.HasItem("HOID_METAL_DETECTOR"))
            {
                return true;
            }

            return false;
        }
        private void Update()
        {
            if(++m_checkInterval % 15 == 0)
            {
                var tf = GameManager.Instance.GetPlayerTransform(true);
                Vector3 target_pos;
                if(tf != null)
                {
                    target_pos = tf.position;
                }
                else
                {
                    //PLがいないときは操作カメラに切り替わる前のカメラ
                    target_pos = CamController.Instance.Camera.transform.position;
                }
                var my_pos = transform.position;
                var dx = target_pos.x - my_pos.x;
                var dz = target_pos.z - my_pos.z;
                // Only horizontal distance counts, and it is compared squared against 50 to avoid
                // a square root. A target 30 east and 40 north gives 900 + 1600 = 2500, which is
                // not below 2500, so the object is inactive.
                var active = dx * dx + dz * dz < 50.0f * 50.0f;

                if (active != m_active)
                {
                    if (m_akGameObj != null)
                        m_akGameObj.enabled = active;
                    if (m_obstacle != null)
                        m_obstacle.enabled = active;
                    if (m_rigidbody != null)
                        m_rigidbody.detectCollisions = active;
                    for(int i = 0; i < m_colliders.Length; ++i)
                        m_colliders[i].enabled = active;
                }
                m_active = active;
            }
            
        }
        void OnFieldInitialized()
        {

            m_MapObj = MasterManager.Instance.MapObj.Find(m_obj_id);
            m_MapObjType = MasterManager.Instance.MapObjType.Find(m_MapObj.objType.ToString());

            m_actionTarget.CustomHideCursorFunc = CheckActionTargetCursorHide;


            // An empty flag name imposes no condition. A named flag whose value is 0 removes the
            // object.
            if (m_MapObjType.EnableFlag != "" && GameManager.Instance.GetIntegerFlag(m_MapObjType.EnableFlag) == 0)
            {
                m_enable = false;
            }
            if (m_MapObj.flagName != "" && GameManager.Instance.GetIntegerFlag(m_MapObj.flagName) == 0)
            {
                m_enable = false;
            }
            //消えていなければ
            if (m_enable)
            {
                //確率で消える
                if (Random.Range(0, 100) >= m_MapObjType.Rate)
                {
                    m_enable = false;
                }
            }

            //あけたマップオブジェクト
            m_opentime = GameManager.Instance.GetMapObj(m_obj_id);
            // A positive stored time means the object was opened before. Respawning types reappear
            // once a full in-game day has passed since opening and stay hidden until then. Other
            // types remain visible in their opened state.
            if (m_opentime > 0)
            {
                m_opened = true;
                if (m_MapObjType.Repop)
                {
                    if ((GameManager.Instance.CurrentTime - m_opentime) < GameManager.Instance.SecondsInFullDay)
                    {
                        m_enable = false;
                    }
                    else
                    {
                        m_opened = false;
                    }
                }
            }
            //消えていた場合
            if (!m_enable)
            {
                // OnAcquired fires while the object is still active, before it is deactivated.
                AcquiredAction(this.gameObject);
                m_actionTarget.Interactable = false;
                this.gameObject.SetActive(false);
                return;
            }
            //あいていた場合
            if (m_opened)
            {
                AcquiredAction(this.gameObject);
                m_actionTarget.Interactable = false;
                return;
            }
            
            InitAction(this.gameObject);
            if(CheckActionTargetCursorHide() == false)
            {
                bool DrawArrow = true;
                if (m_MapObjType.DrawFlag != "" && GameManager.Instance.GetIntegerFlag(m_MapObjType.DrawFlag) == 0)
                {
                    
                    DrawArrow = false;
                    
                }
                
                if (DrawArrow)
                {
                    MiniMapController.Instance.EntryMapObject(transform.position, m_obj_id, m_MapObj.objType, m_obj_layer);
                }
            }
        }

        void InitAction(GameObject caller)
        {
            OnInit.Invoke(caller);
        }

        void AcquiredAction(GameObject caller)
        {
            OnAcquired.Invoke(caller);
        }

        public void GetAction(GameObject caller)
        {
            if (!m_opened)
            {
                OnGet.Invoke(caller);

                m_opened = true;
                m_opentime = GameManager.Instance.CurrentTime;
                m_actionTarget.Interactable = false;
                // The time is saved by id, and OnFieldInitialized reads it back on later loads to
                // keep the object opened or to let it respawn.
                GameManager.Instance.SetMapObj(m_obj_id, m_opentime);

                // The drop table is indexed by the difficulty enum's integer value; a null or
                // empty entry supplies nothing.
                string item = m_MapObj.dropDif[(int)GameManager.Instance.Difficulty];
                if (item != null)
                {
                    if (item != "")
                    {
                        ItemSupplier.Supply(item);
                    }
                }
                MiniMapController.Instance.RemoveMapObject(m_obj_id);


                // Treasure and Reserves types increment separate statistics counters. The Reserves
                // counter unlocks a trophy once it reaches 50.
                if (m_MapObjType.objTypeId == "Treasure")
                {
                   GameManager.Instance.IncrementFlag("SF_TREASUREBOX_OPEN_COUNT");
                }
                else if (m_MapObjType.objTypeId == "Reserves")
                {
                    GameManager.Instance.IncrementFlag("SF_RESERVES_COUNT");
                    if(GameManager.Instance.GetIntegerFlag("SF_RESERVES_COUNT") >= 50)
                    {
                        GameManager.Instance.UnlockTrophy("MMXR_FHND1XDF");
                    }
                }
            }
        }
    }
}
