/*
 * Spawns area-of-effect objects from prefabs described by master data, applies their hits to
 * characters inside, and retires them. Create looks up the entry, loads and caches the prefab,
 * parents the instance under a shared root and adds it to a static list. The first call to GetRoot
 * also adds a manager that caps how many live areas exist at once. Each instance ages by in-game
 * time until its lifetime ends, then disables its colliders, lets its particles run out and
 * destroys itself. While a collider stays inside, BulletSource fires at it at most once per
 * configured interval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Garvaren.Core;
using Garvaren.Library;
using Dogs.Core;
using Dogs.Master;
using Dogs.Character;
namespace Dogs.Map
{
    [Serializable]
    public class AoE : MonoBehaviour
    {
        /// <summary>
        /// Shared parent for every spawned area, created on first use by GetRoot.
        /// </summary>
        private static Transform s_root;
        /// <summary>
        /// Prefab cache keyed by AoE id, filled by Create and emptied by UnloadPrefabs.
        /// </summary>
        private static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

        [SerializeField]
        private Collider[] m_colliders;
        [SerializeField]
        private ParticleSystem[] m_particleSystems;


        private string m_aoeId;
        private MmAoe.Param m_mmAoe;
        /// <summary>
        /// Remaining hit cooldown per overlapping collider; the entry stays while the collider is
        /// outside, so its countdown resumes only when it enters again.
        /// </summary>
        private Dictionary<Collider, float> m_invincibleTime = new Dictionary<Collider, float>();
        private float m_lifetime;

        protected string AoeId
        {
            get { return m_aoeId; }
        }
        protected MmAoe.Param MasterData
        {
            get { return m_mmAoe; }
        }


        private static List<AoE> s_instances = new List<AoE>();
        private const int MAX_AOE_COUNT = 10;
        /// <summary>
        /// Lives on the root object and trims the live count each frame.
        /// </summary>
        private class AoE_Manager : MonoBehaviour
        {
            void Update()
            {
                int validCount = 0;
                // Walking backwards keeps indices valid while destroyed entries are removed.
                for (int i = s_instances.Count - 1; i >= 0; i--)
                {
                    if (s_instances[i] == null)
                    {
                        s_instances.RemoveAt(i);
                        continue;
                    }

                    if (s_instances[i].IsAlive())
                        validCount++;
                }

                // With 12 live areas this is 2, so entries 0 and 1, the earliest still listed,
                // start destroying; zero or less skips the loop.
                int deleteCount = validCount - MAX_AOE_COUNT;
                for (int i = 0; i < deleteCount; i++)
                {
                    s_instances[i].GoToDestroy();
                }
            }
        }

        public static AoE Create(string aoeId, Vector3 position)
        {
            MmAoe.Param param = MasterManager.AoEs.Find(aoeId);

            GameObject template;
            if (s_prefabs.ContainsKey(aoeId))
            {
                template = s_prefabs[aoeId];
            }
            else
            {
                template = Resources.Load<GameObject>("AoE/" + param.AssetName);
                s_prefabs.Add(aoeId, template);
            }

            GameObject instance = Instantiate(template, position, Quaternion.identity, GetRoot());

            AoE aoe = instance.GetComponent<AoE>();
            aoe.m_aoeId = aoeId;
            aoe.m_mmAoe = param;

            // Runs after the id and master data are set, so overrides can read AoeId and
            // MasterData.
            aoe.OnCreated();

            s_instances.Add(aoe);

            return aoe;
        }

        private bool m_goingToDestroy;
        /// <summary>
        /// Turns false as soon as destruction starts, while the object may still be fading out.
        /// </summary>
        public bool IsAlive()
        {
            return (m_goingToDestroy == false);
        }

        private void Update()
        {
            if (m_goingToDestroy)
                return;

            // Uses in-game delta time, so a paused game clock also pauses aging.
            m_lifetime += TimeManager.InGameTime.DeltaTime;
            if (m_lifetime >= m_mmAoe.Lifetime)
            {
                GoToDestroy();
            }
        }

        private void GoToDestroy()
        {
            m_goingToDestroy = true;

            StartCoroutine(DestroyCoroutine());
        }

        private IEnumerator DestroyCoroutine()
        {
            // Colliders go off first so no further hits land while particles fade.
            foreach (var collider in m_colliders)
            {
                collider.enabled = false;
            }
            foreach (var ps in m_particleSystems)
            {
                var main = ps.main;
                // Turning off looping lets each system finish its current cycle and stop by
                // itself.
                main.loop = false;
            }

            foreach (ParticleSystem ps in m_particleSystems)
            {
                // Waits on the systems one after another; the object is destroyed only once every
                // one has stopped.
                yield return new WaitWhile(() => !ps.isStopped);
            }

            Destroy(gameObject);
        }

        static Transform GetRoot()
        {
            if (s_root == null)
            {
                s_root = new GameObject("---- AoEs").transform;
                s_root.transform.position = Vector3.zero;
                s_root.transform.rotation = Quaternion.identity;
                s_root.transform.localScale = Vector3.one;

                s_root.gameObject.AddComponent<AoE_Manager>();
            }

            return s_root;
        }

        public static void UnloadPrefabs()
        {
            foreach (GameObject prefab in s_prefabs.Values)
            {
                Destroy(prefab);

                Resources.UnloadAsset(prefab);
            }
            // Clearing the cache makes the next Create load the prefab again.
            s_prefabs.Clear();
        }

        protected virtual void OnCreated()
        {
        }


        private void OnTriggerStay(Collider other)
        {
            // No hits and no cooldown ticks while either clock is stopped.
            if (TimeManager.InGameTime.IsStopped || TimeManager.SystemTime.IsStopped)
                return;

            bool savedByInvincibleTime = false;
            if (m_invincibleTime.ContainsKey(other))
            {
                // Each physics step inside subtracts the scaled fixed step; with FireInterval 0.5,
                // fixedDeltaTime 0.02 and scale 1 the entry runs out about 25 steps after a hit,
                // and the next hit fires in that same step.
                float leftTime = m_invincibleTime[other] - Time.fixedDeltaTime * TimeManager.InGameTime.TimeScale;
                if (leftTime > 0f)
                {
                    savedByInvincibleTime = true;
                    m_invincibleTime[other] = leftTime;
                }
                else
                {
                    m_invincibleTime.Remove(other);
                }
            }

            if (savedByInvincibleTime)
                return;

            CharacterBrain characterBrain = other.GetComponent<CharacterBrain>();
            if (characterBrain != null)
            {
                // Enemies and traps are hit only with HitOpponents, dogs only with HitFriends; any
                // other brain type is ignored.
                if (!((characterBrain is EnemyBrain) && m_mmAoe.HitOpponents)
                    && !((characterBrain is TrapBrain) && m_mmAoe.HitOpponents)
                    && !((characterBrain is DogBrain) && m_mmAoe.HitFriends))
                    characterBrain = null;
            }

            if (characterBrain == null || !characterBrain.enabled)
                return;

            BulletSource.Fire(m_mmAoe, null, transform, characterBrain.transform, this.transform, 0, false);

            // Starts the cooldown after firing so the same collider is not hit again next step.
            m_invincibleTime[other] = m_mmAoe.FireInterval;
        }

    }
}
