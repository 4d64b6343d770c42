/*
 * Drives a day cycle. Each frame it advances the hour, blends sky materials and colors across
 * morning, day, evening and night, places this transform and a directional light as the sun, and
 * writes the results to RenderSettings. Start saves the scene's skybox, and setup_material
 * installs a copy of the day material as the live skybox. compose_sky retries that setup each
 * frame until a directional light has been found. Update takes the next hour from m_timeAction,
 * wraps it into 0–24 and passes it through GlobalParam.GetAdjustedTime to compose_sky. OnDestroy
 * restores the saved skybox and destroys the copy.
 */
using UnityEngine;

namespace Pritavex.Map {
	/// <summary>
	/// スカイボックス用のクラス
	/// </summary>
	public class SkyBox : MonoBehaviour {
		/// <summary>
		/// Time関連の仕組みは、四季と天候も含めて作り直すので補正はすべてSkyBoxに移譲する
		/// </summary>
		public delegate float TimeDelegate();

		// 以下、指定しておく素材。
		[HeaderAttribute( "Morning Settings" )]
		[SerializeField] Material m_MaterialMorning; // 朝
		[SerializeField] Color m_LightColorMorning;
		[SerializeField] Color m_AmbientMorning;
		[SerializeField] Color m_FogMorning;

		[HeaderAttribute( "Day Settings" )]
		[SerializeField] Material m_MaterialDay; // 昼
		[SerializeField] Color m_LightColorDay;
		[SerializeField] Color m_AmbientDay;
		[SerializeField] Color m_FogDay;

		[HeaderAttribute( "Evening Settings" )]
		[SerializeField] Material m_MaterialEvening; // 夕
		[SerializeField] Color m_LightColorEvening;
		[SerializeField] Color m_AmbientEvening;
		[SerializeField] Color m_FogEvening;

		[HeaderAttribute( "Night Settings" )]
		[SerializeField] Material m_MaterialNight; // 夜
		[SerializeField] Color m_LightColorNight;
		[SerializeField] Color m_AmbientNight;
		[SerializeField] Color m_FogNight;

		// 以下、各素材を使う比率を決める曲線。   内部で生成した素材に描画モードを与え、適応させる。
		[SerializeField] AnimationCurve m_SkyCurve; // 合成比率曲線

		[SerializeField] AnimationCurve m_LightAngle; // 太陽光の角度を決定
		[SerializeField] AnimationCurve m_LightIntensity; // 太陽の強さを決定
		[SerializeField] AnimationCurve m_RefrectionIntensity; // リフレクションの強度を決定
		[SerializeField] AnimationCurve m_FogDensity; // フォグの強度を決定

		[SerializeField] float m_cloud_speed; // 雲の回転速度
		float m_sun_rot; // 内部的な差分用
		[SerializeField] Vector3 m_sun_rot_axis; // 地軸の軸と角度。（X=>90,Y=>0,Z=>0の場合は南回帰線上での一月の太陽の動きになる）

		[SerializeField] public float m_time_speed; // 時間の進む速度
		[SerializeField, Range( 0, 24 )] float m_time; // 時刻

		private Material m_mtl;
		private Material m_org_mtl;
		private Vector3 m_sun_axis; // 太陽の軸
		private float m_cloud_rot; // 雲の回転角度
		private Vector3 m_sun_pos; // 太陽の位置

		private Color m_light_color;
		private Color m_ambiend_color;
		private Color m_fog_color;

		Light m_light;
		/// <summary>
		/// Awake points this at defaultTimeAction, which adds m_time_speed once per frame
		/// regardless of frame time; it can be replaced, but Update calls it only while
		/// m_time_speed is nonzero.
		/// </summary>
		public TimeDelegate m_timeAction;

		/// <summary>
		/// Set only when a directional light is found, so with no such light setup_material runs,
		/// and recreates the material, on every frame.
		/// </summary>
		private bool m_init;

		private void Start() {
			m_org_mtl = RenderSettings.skybox;
			setup_material();
		}

		// 指定オブジェクト以下の検索と返却。
		T[] GetComponentsInActiveScene<T>( bool includeInactive = true ) {
			var obj = this.gameObject.scene;
			var rootGameObjects = obj.GetRootGameObjects();

			var result = new System.Collections.Generic.List<T>();
			foreach( var gameObject in rootGameObjects ) {
				var inGameObjectComponent = gameObject.GetComponentsInChildren<T>( includeInactive );
				foreach( var r in inGameObjectComponent ) result.Add( r );
			}

			return result.ToArray();
		}

		private bool setup_material() {
			// Returning false makes compose_sky skip drawing for this frame.
			if( !this.gameObject.scene.isLoaded ) {
				return false;
			}

			var lights = GetComponentsInActiveScene<Light>( true );

			//先に作っておいた素材(遷移用スカイボックス)をセットする。
			if( ( null == m_MaterialMorning ) || ( null == m_MaterialDay ) || ( null == m_MaterialEvening ) ||
				( null == m_MaterialNight ) || ( lights.Length == 0 ) ) {
				return false;
			}

			//使われていた場合は開放する
			if( null != m_mtl ) { Destroy( m_mtl ); m_mtl = null; }

			// 遷移用スカイボックスを作成
			if( m_mtl == null ) {
				m_mtl = new Material( m_MaterialDay );
				m_mtl.SetVector( "_Axis1", new Vector4( 0, 1, 0, 0 ) );
				m_mtl.SetVector( "_Axis2", new Vector4( -1, 0, 0, 0 ) );
				m_mtl.SetVector( "_Axis3", new Vector4( 0, 1, 0, 0 ) );
				RenderSettings.skybox = m_mtl; // 遷移用スカイボックスをセットする

				// When several directional lights exist, the last one in the list becomes the sun.
				for( int i = 0; i < lights.Length; ++i ) {
					if( lights[i].type == UnityEngine.LightType.Directional ) {
						m_light = lights[i];
						RenderSettings.sun = m_light;
						RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
						m_init = true;
					}
				}
			}

			return true;
		}

		// テクスチャの複写
		private void copy_param1( Material dst, Material src, bool copyangle = true ) {
			dst.SetTexture( "_Tex1", src.GetTexture( "_Tex1" ) );
			dst.SetTexture( "_Tex2", src.GetTexture( "_Tex2" ) );
			dst.SetTexture( "_Tex3", src.GetTexture( "_Tex3" ) );
			dst.SetColor( "_Color1", src.GetColor( "_Color1" ) );
			dst.SetColor( "_Color2", src.GetColor( "_Color2" ) );
			dst.SetColor( "_Color3", src.GetColor( "_Color3" ) );
			if( copyangle ) {
				dst.SetFloat( "_Angle1", src.GetFloat( "_Angle1" ) );
				dst.SetVector( "_Axis1", src.GetVector( "_Axis1" ) );
			}
		}

		// テクスチャの複写
		private void copy_param2( Material dst, Material src, bool copyangle = true ) {
			dst.SetTexture( "_Tex1x", src.GetTexture( "_Tex1" ) );
			dst.SetTexture( "_Tex2x", src.GetTexture( "_Tex2" ) );
			dst.SetTexture( "_Tex3x", src.GetTexture( "_Tex3" ) );
			dst.SetColor( "_Color1x", src.GetColor( "_Color1" ) );
			dst.SetColor( "_Color2x", src.GetColor( "_Color2" ) );
			dst.SetColor( "_Color3x", src.GetColor( "_Color3" ) );
			if( copyangle ) {
				dst.SetFloat( "_Angle1x", src.GetFloat( "_Angle1" ) );
				dst.SetVector( "_Axis1x", src.GetVector( "_Axis1" ) );
			}
		}

		float deg2rad( float ang ) {
			return ang * Mathf.PI / 180.0f;
		}

		float defaultTimeAction() {
			return m_time + m_time_speed;
		}

		private void Awake() {
			m_timeAction = defaultTimeAction;
		}

		// 更新
		private void Update() {
			if( m_time_speed != 0 ) {
				// Mathf.Repeat wraps the hour, e.g. 23.5 plus 1 gives 0.5.
				m_time = Mathf.Repeat( m_timeAction(), 24 );
			}

			//時刻からスカイボックスを更新する
			var adjTime = GlobalParam.GetAdjustedTime( m_time );
			compose_sky( adjTime );
		}

		private void compose_sky( float time ) {
			// 今回は初期化をUpdetaで無限フレームの合成と描画サンプルになっているので、
			// 必要な処理だけUpdateで回します。
			if( !m_init ) {
				if( !setup_material() ) {
					return;
				}
			}

			// 太陽の位置の作成
			float ang = m_LightAngle.Evaluate( time );
			// Traces the curve's angle on a circle tilted by m_sun_rot_axis.x; with a tilt of 0
			// and an angle of 90 this gives (0, 1, 0), straight up.
			m_sun_pos.x = Mathf.Cos( deg2rad( m_sun_rot_axis.x ) ) * Mathf.Cos( deg2rad( ang ) );
			m_sun_pos.y = Mathf.Cos( deg2rad( m_sun_rot_axis.x ) ) * Mathf.Sin( deg2rad( ang ) );
			m_sun_pos.z = Mathf.Sin( deg2rad( m_sun_rot_axis.x ) );

			// 太陽の位置。南を基点として回転させている。
			m_sun_pos = Matrix4x4
				.Rotate(
					Quaternion.AngleAxis( m_sun_rot_axis.y - 90, Vector3.up ) ) // Y軸寄りだよ、という意図をもって定数を作成
				.MultiplyPoint( m_sun_pos );
			// The result is then turned about the up axis by m_sun_rot_axis.y minus 90 degrees, so
			// a y of 90 leaves it unrotated.
			transform.localPosition = m_sun_pos;
			transform.LookAt( Vector3.zero, // 中心を見る
				Vector3.up ); // 上方ベクトルが値を持つことにより太陽方向を軸とするようになる
			// LookAt aims this transform at the origin; the light later copies its rotation, so it
			// shines from the sun position toward the center.
			m_sun_axis = this.transform.up;

			// The integer part of the curve value picks the band and the fraction is the blend.
			// For example, m = 2.25 selects the day→evening branch with mix 0.25, so the colors
			// are 75% day and 25% evening. A value above 4 matches no branch, leaving the previous
			// frame's colors and materials and a mix of 0.
			float m = m_SkyCurve.Evaluate( time );
			float mix = 0;
			// Hour 6 gives 0 degrees and hour 0 gives -90.
			m_sun_rot = Mathf.Lerp( 0, 360, time / 24f ) - 90;
			// Stays 180 except in the day and evening bands, which set it to 0.
			float moon_alpha = 180.0f;

			// どの素材のキーフレームかの判断材料
			if( m <= 1 ) {
				// morning
				mix = m;
				copy_param1( m_mtl, m_MaterialMorning, true ); // 実質コードの都合で、朝素材は使わない。
				copy_param2( m_mtl, m_MaterialNight, true );
				m_light_color = Color.Lerp( m_LightColorNight, m_LightColorMorning, mix );
				m_ambiend_color = Color.Lerp( m_AmbientNight, m_AmbientMorning, mix );
				m_fog_color = Color.Lerp( m_FogNight, m_FogMorning, mix );
				// Here _Alpha is the reverse of the color blend: at m = 0.25 the colors are 25% of
				// the way toward morning while _Alpha is 0.75.
				mix = 1 - m;
			} else if( m <= 2 ) {
				// day
				mix = m - 1;
				copy_param1( m_mtl, m_MaterialMorning, true ); // 実質コードの都合で、朝素材は使わない。
				copy_param2( m_mtl, m_MaterialDay, true );
				m_light_color = Color.Lerp( m_LightColorMorning, m_LightColorDay, mix );
				m_ambiend_color = Color.Lerp( m_AmbientMorning, m_AmbientDay, mix );
				m_fog_color = Color.Lerp( m_FogMorning, m_FogDay, mix );
				moon_alpha = 0;
			} else if( m <= 3 ) {
				// evening
				mix = m - 2;
				copy_param1( m_mtl, m_MaterialDay, true );
				copy_param2( m_mtl, m_MaterialEvening, true );
				m_light_color = Color.Lerp( m_LightColorDay, m_LightColorEvening, mix );
				m_ambiend_color = Color.Lerp( m_AmbientDay, m_AmbientEvening, mix );
				m_fog_color = Color.Lerp( m_FogDay, m_FogEvening, mix );
				moon_alpha = 0;
			} else if( m <= 4 ) {
				// night
				mix = m - 3;
				copy_param1( m_mtl, m_MaterialEvening, true );
				copy_param2( m_mtl, m_MaterialNight, true );
				m_light_color = Color.Lerp( m_LightColorEvening, m_LightColorNight, mix );
				m_ambiend_color = Color.Lerp( m_AmbientEvening, m_AmbientNight, mix );
				m_fog_color = Color.Lerp( m_FogEvening, m_FogNight, mix );
			}

			RenderSettings.ambientSkyColor = m_ambiend_color;

			// Accumulates with frame time and is never wrapped.
			m_cloud_rot += m_cloud_speed * Time.deltaTime;

			// 素材のキーフレーム値
			m_mtl.SetFloat( "_Angle2", m_sun_rot );
			m_mtl.SetFloat( "_Angle3", m_cloud_rot );
			m_mtl.SetFloat( "_Alpha", mix );
			m_mtl.SetFloat( "_MoonAngle", moon_alpha );

			if( m_light != null ) {
				m_light.intensity = m_LightIntensity.Evaluate( time );
				m_light.color = m_light_color;
				m_light.transform.localRotation = this.transform.localRotation;
			}

			// 他の変数を制御し、それを結び付けている
			RenderSettings.reflectionIntensity = m_RefrectionIntensity.Evaluate( time );
			RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Skybox;
			RenderSettings.fogColor = m_fog_color;
			RenderSettings.fogDensity = m_FogDensity.Evaluate( time );
		}

		void OnDestroy() {
			// Restores the skybox saved in Start before the generated copy is destroyed.
			RenderSettings.skybox = m_org_mtl;

			if( null != m_mtl ) Destroy( m_mtl );
		}
	}
}
