/*
 * Fades an object out by driving the "_DitherAlpha" material value on it and on all its
 * descendants. FadeOut adds the component with alpha 1. Each Update then lowers alpha linearly
 * with elapsed time until it reaches 0, after which the component stops writing but stays
 * attached.
 */
using UnityEngine;

namespace Pritavex.Map
{
    /// <summary>
    /// オブジェクトのディザフェード整理処理
    /// </summary>
    public class DitherFade : MonoBehaviour
    {
        /// <summary> フェード完了までの時間 </summary>
        public float m_fade_time = 0;
        /// <summary> フェード開始してからの経過時間 </summary>
        public float m_time = 0;
		/// <summary> 現在のアルファ値 </summary>
		public float m_alpha = 0f;

        /// <summary> 再帰的にすべてのMaterialに対して値を設定 </summary>
        private void SetAlpha( GameObject obj, float alpha )
        {
            MeshRenderer mesh_renderer = obj.GetComponent<MeshRenderer>();
            if( mesh_renderer != null )
            {
                // Reading materials gives this renderer its own material instances, so the value
                // is not written into shared materials.
                Material[] materials = mesh_renderer.materials;
                if( materials != null )
                {
                    for( int i = 0; i < materials.Length; ++i )
                    {
                        materials[i].SetFloat( "_DitherAlpha", alpha );
                    }
                }
            }

            // The recursion covers every descendant, including inactive children.
            for( int i = 0; i < obj.transform.childCount; ++i )
            {
                Transform ft = obj.transform.GetChild( i );
                SetAlpha( ft.gameObject, alpha );
            }
        }

        //< 更新処理 >---------------------------------------------------------//
        private void Update()
        {
            // アルファ値が残っている間、Update内でAlpha値を上書き
            if( m_alpha > 0 )
            {
                // フェード時間を更新
                m_time += Time.deltaTime;

                // With a fade_time of 2 and 0.5 s elapsed, alpha is 1 − 0.25 = 0.75. A fade_time
                // of 0 drives alpha to 0 on the first frame with a positive deltaTime.
                m_alpha = 1f - Mathf.Min( m_time / m_fade_time, 1.0f );
                SetAlpha( this.gameObject, m_alpha );
            }
        }


        //< ヘルパーメソッド >-------------------------------------------------//

        public static void FadeOut (GameObject obj, float fade_time )
        {
            // 受け取ったオブジェクトにスクリプト追加
            DitherFade DitherFade = obj.AddComponent<DitherFade>();
            // Each call adds a new component, and setting m_alpha to 1 is what starts its Update
            // loop.
            DitherFade.m_fade_time = fade_time;
            DitherFade.m_alpha = 1f;
        }

    }
}
