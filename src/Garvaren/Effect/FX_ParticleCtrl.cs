/*
 * Ends a particle effect gracefully. Stop turns off emission on this object and every descendant.
 * Update then polls the total live particle count each frame and destroys the object once it
 * reaches zero, so particles already emitted finish their lifetime. Play only starts the
 * ParticleSystem on this object.
 */
using UnityEngine;

namespace Garvaren.Effect{
    public class FX_ParticleCtrl : MonoBehaviour{

        // オブジェクトのステータス
        enum State {
            NONE,   // なし
            STOP,   // 再生停止
        }
        /// <summary>
        /// Starts as NONE, the enum's zero value, so nothing is polled until Stop is called.
        /// </summary>
        State m_state;

        // Use this for initialization
        void Start () {
            
        }
        
        // Update is called once per frame
        void Update () {
            // 状態の切り替え
            switch(m_state) {
            case State.NONE: // なにもしない
                break;
            case State.STOP: // エフェクト終了状態
                // パーティクルが消滅したらオブジェクト自体も破棄する
                if(RecursiveGetParticleNum(gameObject, 0) == 0) {
                    Destroy(gameObject);
                }
                break;
            }
        }

        /// <summary>
        /// エフェクトの強制再生
        /// </summary>
        public void Play() {
            // パーティクルの再生
            GetComponent<ParticleSystem>().Play();
        }

        /// <summary>
        /// エフェクトの停止
        /// </summary>
        public void Stop() {
            // パーティクルの停止
            RecursiveStopParticle(gameObject);
            
            m_state = State.STOP; // 状態をパーティクル終了待ちにする
        }

        /// <summary>
        /// 再帰的にパーティクルの放出を停止させる
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        void RecursiveStopParticle(GameObject obj) {
            ParticleSystem particle = obj.GetComponent<ParticleSystem>();
            if(particle != null) {
                ParticleSystem.EmissionModule emission = particle.emission;
                // Disabling emission instead of stopping the system leaves live particles in place
                // to die out naturally.
                emission.enabled = false;// パーティクルの形状で放出してる時のRateが止まる
            }
            
            // 子オブジェクトもチェックする
            for(int i = 0; i < obj.transform.childCount; ++i) {
                Transform child = obj.transform.GetChild(i);
                RecursiveStopParticle(child.gameObject);
            }
        }

        /// <summary>
        /// 再帰的にパーティクル数を取得
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <param name="num">パーティクル数</param>
        /// <returns>現在のパーティクル数</returns>
        int RecursiveGetParticleNum(GameObject obj, int num) {
            ParticleSystem particle = obj.GetComponent<ParticleSystem>();
            if(particle != null) {
                num += particle.particleCount;
            }
            
            // 子オブジェクトもチェックする
            for(int i = 0; i < obj.transform.childCount; ++i) {
                Transform child = obj.transform.GetChild(i);
                num = RecursiveGetParticleNum(child.gameObject, num);
            }
            return num;
        }

    }
}
