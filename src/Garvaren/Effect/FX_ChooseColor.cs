/*
 * Sets a particle system's start colour on Awake from the first configured colour; an empty colour
 * array throws when indexed.
 */
using UnityEngine;

// パーティクルの色を決める
namespace Garvaren.Effect {
    public class FX_ChooseColor : MonoBehaviour {
        // 色を参照するパーティクル
        [SerializeField]
        ParticleSystem _targetEmitter;


        // 反映する色
        [SerializeField]
        Color[] _startColors;

        void Awake() {
            var targetMain = _targetEmitter.GetComponent<ParticleSystem>().main;
            targetMain.startColor = _startColors[0];
        }
    }
}
