/*
 * Makes the glow of this object's materials follow the enemy AI's caution. Start collects every
 * child renderer material that has the emission power property. A coroutine then repeatedly maps
 * CautionLevel over MAX_CAUTION_LEVEL to a power value and writes it to all of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pritavex.Core;

namespace Pritavex.Character
{
    /// <summary>
    /// アタッチすると発光用シェーダーを使用しているマテリアルのEmissionPowerの値を、
    /// EnemyAiControllerの警戒度に連動するようにします。
    /// また、アタッチするゲームオブジェクトにEnemyAiControllerが必須です。
    /// </summary>
    [RequireComponent(typeof(EnemyAiController))]
    public class EmissionPowerByCautionRate : MonoBehaviour
    {
        EnemyAiController _ai    = null;

        List<Material>    _materials = null;

        // ## Unityイベント

        void Start()
        {
            _ai        = GetComponent<EnemyAiController>();
            _materials = new List<Material>();

            // 操作対象のマテリアルを取得する
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
            {
                // Renderer.materials returns per-renderer material instances, so these changes
                // affect only this object and not other users of the shared material.
                foreach (Material material in renderer.materials)
                {
                    if (material.HasProperty(Const.EMISSION_POWER_PROPERTY_NAME))
                    {
                        _materials.Add(material);
                    }
                }
            }

            StartCoroutine(UpdateMaterial());
        }

        IEnumerator UpdateMaterial()
        {
            while (true)
            {
                // 警戒度(0~1)を求める
                var cautionRate = _ai.CautionLevel / EnemyAiController.MAX_CAUTION_LEVEL;

                // Eases the glow in. A rate of 0 gives 0, 1 gives 1, and 0.5 gives 1 − cos(π/4) ≈
                // 0.29, so the glow stays faint until caution is high.
                float power = 1 - Mathf.Cos(cautionRate * Mathf.PI / 2);
                foreach (var material in _materials)
                {
                    material.SetFloat(Const.EMISSION_POWER_PROPERTY_NAME, power);
                }

                // 3フレームに一回処理する
                for (int i = 0; i < 3; i++)
                {
                    yield return null;
                }
            }
        }
    }
}
