/*
 * Saves and restores particle and trail settings on an object that is played again. Init records
 * every child ParticleSystem's loop flag and every TrailRenderer's time, including inactive ones.
 * Play clears and restarts them with those values, and OnDisable sets trail times to 0. Init has
 * to run before Play or OnDisable, which read the arrays it fills.
 */
using System;
using UnityEngine;

namespace Dogs.Fx
{
    public class RecycleParticles : MonoBehaviour
    {
        private ParticleSystem[] m_particles;
        private bool[] m_particleLoops;
        private TrailRenderer[] m_trails;
        private float[] m_trailTimes;

        public bool Enabled
        {
            get;
            set;
        }

        public void Init()
        {
            m_particles = GetComponentsInChildren<ParticleSystem>(true);
            m_trails = GetComponentsInChildren<TrailRenderer>(true);
            m_particleLoops = new bool[m_particles.Length];
            for (int i = 0; i < m_particles.Length; i++)
            {
                var particle = m_particles[i];
                m_particleLoops[i] = particle.main.loop;
            }
            m_trailTimes = new float[m_trails.Length];
            for (int i = 0; i < m_trails.Length; i++)
            {
                var trail = m_trails[i];
                m_trailTimes[i] = trail.time;
            }
        }

        /// <summary>
        /// Loop flags may have been turned off since Init, as Bullet.StopLoop does, so they are
        /// restored here. Each element has its own try block, so one failing element does not stop
        /// the rest.
        /// </summary>
        public void Play()
        {
            for (int i = 0; i < m_trails.Length; i++)
            {
                try
                {
                    m_trails[i].Clear();
                    m_trails[i].time = m_trailTimes[i];
                }
                catch (Exception)
                {
                }
            }
            for (int i = 0; i < m_particles.Length; i++)
            {
                try
                {
                    var particle = m_particles[i];
                    var main = particle.main;
                    main.loop = m_particleLoops[i];
                    particle.Clear();
                    particle.gameObject.SetActive(true);
                    particle.Play();
                }
                catch (Exception)
                {
                }
            }
        }

        private void OnDisable()
        {
            // Enabled is only cleared here; nothing in this class sets it to true.
            Enabled = false;
            for (int i = 0; i < m_trails.Length; i++)
            {
                try
                {
                    // A trail time of 0 leaves no trail visible; Play restores the saved time.
                    m_trails[i].time = 0;
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
