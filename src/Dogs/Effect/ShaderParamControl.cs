/*
 * Feeds game time and ambient color each frame to the materials of a mesh or particle renderer on
 * the same object, after waiting for GameManager to be ready.
 */
using UnityEngine;
using System.Collections;
using Dogs.Core;

namespace Dogs.Effect
{
	/// <summary>
	/// シェーダーへゲームタイムなどを渡すためのコンポーネント
	/// </summary>
	public class ShaderParamControl : MonoBehaviour
	{
		[SerializeField]
		[Range(0f, 24f)]
		public float m_time;	//!< 時刻

		[SerializeField]
		public AnimationCurve m_TimeCurve = null;
				
		[SerializeField]
		public Color m_ambient = Color.gray;	//!< 環境色

		private Material[] m_mtls = null;
		private MeshRenderer m_render = null;
		private bool m_has_time;
		private bool m_has_ambient;
		private bool m_initialized;

		///
		/// @brief	初期化
		///
		IEnumerator Start()
		{
			yield return new WaitUntil(() => GameManager.IsReady());

			Init();
		}

		///
		/// @brief 初期化
		///
		private void Init()
		{
			m_has_time = false;
			m_has_ambient = false;
			m_mtls = null;

			// マテリアル（かパーティクルのマテリアル）を取得
			m_render = GetComponent<MeshRenderer>();
			// A MeshRenderer takes precedence over a ParticleSystemRenderer; sharedMaterials means
			// the writes reach every renderer that shares those materials.
			if (m_render != null){
				m_mtls = m_render.sharedMaterials;
			}else{
				var prenderer = GetComponent<ParticleSystemRenderer>();
				if (prenderer != null){
					m_mtls = prenderer.sharedMaterials;
				}
			}

			// マテリアルのグローバル変数を取得
			if (m_mtls != null){
				for (int i = 0; i < m_mtls.Length; ++i){
					Material mtl = m_mtls[i];
					if (mtl != null){
						// Each flag becomes true once any material has the property, and Update
						// then writes that property to all materials.
						if (!m_has_time){
							m_has_time = mtl.HasProperty("_GameTime");
						}
						if (!m_has_ambient){
							m_has_ambient = mtl.HasProperty("_AmbientColor");
						}
					}
				}
			}
			// Update does nothing until this is set.
			m_initialized = true;
		}

		///
		/// @brief	更新
		///
		void Update()
		{
			if (m_initialized && m_mtls != null)
			{
				// The m_time field is handed to GetAdjustedTime each frame.
				var time = m_time;

				time = GlobalParam.GetAdjustedTime(time);
				
				for (int i = 0; i < m_mtls.Length; ++i)
				{
					Material mtl = m_mtls[i];
					if (mtl != null)
					{
						if (m_has_time)
						{
							float eval_time = time;
							// A null or empty curve passes the adjusted time straight through;
							// otherwise the curve remaps it.
							if (m_TimeCurve != null && (m_TimeCurve.length > 0))
							{
								eval_time = m_TimeCurve.Evaluate(time);
							}
							mtl.SetFloat("_GameTime", eval_time);
						}
							
						if (m_has_ambient)
						{
							// Uses the scene's ambient sky color.
							mtl.SetColor("_AmbientColor", RenderSettings.ambientSkyColor);
						}
					}
				}
			}
		}
	}
}
