/*
 * Works out, on Burst worker threads, the squared distance from player 0 to every enabled
 * PcDistance, and writes the results back into those components. Every third frame, Update
 * finishes the previous job and writes its results into the targets gathered last time. It then
 * gathers the current targets and schedules a new job. Results therefore reach the components one
 * cycle late. The two persistent native arrays are shared between the main thread and the job, so
 * the job must be completed before they are touched.
 */
using Garvaren.Core;
using System.Collections;
using Unity.Burst;
using Unity.Collections;
using DunGen;
using Unity.Jobs;
using UnityEngine;

namespace Dogs.Character
{
    /// <summary>
    /// ★ PC から対象迄の距離を計算
    /// </summary>
    public class PcDistanceJobSystem : MonoBehaviour
    {
        [BurstCompile]
        private struct PcDistanceJob : IJobParallelFor
        {
            [ReadOnly] public Vector3 pcPosition;

            [ReadOnly] public NativeArray<Vector3> position;

            [WriteOnly] public NativeArray<float> sqrtMagnitude;

            public void Execute(int index)
            {
                // Despite the field name, this stores the squared length, which saves a square
                // root for each target.
                sqrtMagnitude[index] = (position[index] - pcPosition).sqrMagnitude;
            }
        }

        private GameObject m_pc;

        private NativeArray<Vector3> m_positionArray;

        private NativeArray<float> m_magnitudeArray;

        private JobHandle m_jobHandle;

        private PcDistance[] m_targets;

        private bool m_ready;

        private void OnEnable()
        {
            // Both arrays have a fixed 1000 slots and are allocated with Persistent, so they live
            // across frames until OnDisable frees them.
            m_positionArray     = new NativeArray<Vector3>(1000, Allocator.Persistent);
            m_magnitudeArray    = new NativeArray<float>(1000, Allocator.Persistent);

            m_ready = true;
        }

        private void OnDisable()
        {
            // The running job may still be reading or writing these arrays, so it is completed
            // before they are disposed.
            m_jobHandle.Complete();
            m_positionArray.Dispose();
            m_magnitudeArray.Dispose();

            m_ready = false;
        }

        private IEnumerator Start()
        {
            yield return new WaitUntil(() =>
            {
                return RuntimeDungeon.IsDungeonStarted();
            });
            m_pc = Dogs.Core.GameManager.GetPlayerGameObject(0);
        }

        private void Update()
        {
            if (m_pc == null || !m_ready)
            {
                return;
            }

            // Runs only on frames that are multiples of three, such as 3, 6 and 9.
            if (Time.frameCount % 3 != 0)
            {
                return;
            }

            // The job is completed before m_magnitudeArray is read. Its values still line up with
            // the m_targets array from the last schedule, so index i belongs to the same
            // component. Components destroyed since then show up as null and are skipped.
            m_jobHandle.Complete();

            if (m_targets != null)
            {
                for (var i = 0; i < m_targets.Length; ++i)
                {
                    if (m_targets[i] != null)
                    {
                        m_targets[i].SetSqrtDistance(m_magnitudeArray[i]);
                    }
                }
            }

            m_targets = GetableAllEnabled<PcDistance>.GetAll();
            if (m_targets.Length > 0)
            {
                for (var i = 0; i < m_targets.Length; ++i)
                {
                    m_positionArray[i] = m_targets[i].transform.position;
                }

                var job = new PcDistanceJob
                {
                    position = m_positionArray,
                    sqrtMagnitude = m_magnitudeArray,
                    pcPosition = m_pc.transform.position,
                };
                // A batch size of 1 makes each index its own work item.
                m_jobHandle = job.Schedule(m_targets.Length, 1);
            }
        }
    }
}
