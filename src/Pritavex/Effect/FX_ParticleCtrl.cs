/*
 * Stops a particle effect gracefully. Stop turns off emission on this object and every descendant
 * and switches to the STOP state. After that, Update counts the live particles over the whole
 * hierarchy each frame and destroys the object once the count reaches zero.
 */
using UnityEngine;

namespace Pritavex.Effect
{
    public class FX_ParticleCtrl : MonoBehaviour
    {
        #region Private members
        private enum State
        {
            NONE,
            STOP,
        }
        private State m_state;
        #endregion
        void Start()
        {
        }
        void Update()
        {
            switch (m_state)
            {
                case State.NONE:
                    break;
                case State.STOP:
                    {
                        int num = RecursiveGetParticleNum(this.gameObject, 0);
                        if (num == 0) Destroy(this.gameObject);
                        break;
                    }
            }
        }
        public void Play()
        {
            // Starts the ParticleSystem on this object, which by default also plays its child
            // systems.
            this.GetComponent<ParticleSystem>().Play();
        }
        public void Stop()
        {
            RecursiveStopParticle(this.gameObject);
            m_state = State.STOP;
        }
        private void RecursiveStopParticle(GameObject obj)
        {
            var ps = obj.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                var em = ps.emission;
                // Turning emission off keeps the existing particles alive, so they fade out
                // instead of vanishing.
                em.enabled = false;
            }
            // 子供も対象
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                var child = obj.transform.GetChild(i);
                RecursiveStopParticle(child.gameObject);
            }
        }
        /// <summary>
        /// The running total is passed down and returned, e.g. 3 particles on the root and 2 on a
        /// child give 5.
        /// </summary>
        private int RecursiveGetParticleNum(GameObject obj, int num)
        {
            var ps = obj.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                num += ps.particleCount;
            }
            // 子供も対象
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                var child = obj.transform.GetChild(i);
                num = RecursiveGetParticleNum(child.gameObject, num);
            }
            return num;
        }
    }
}
