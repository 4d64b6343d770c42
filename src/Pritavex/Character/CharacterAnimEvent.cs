/**
 * @file				CharacterAnimEvent.cs
 * @brief			キャラクターアニメーションイベント
 * @date		2013-5-10
 */
using UnityEngine;
using Pritavex.Map;

namespace Pritavex.Character {

/// <summary>
/// Stamps footprint quads into one dynamic mesh, used as a 64-slot ring buffer, when a foot bone or
/// leg locator touches the field, and plays a footstep sound. Each slot's alpha then fades along a
/// curve, and Update draws the mesh every frame until the buffer is empty.
/// </summary>
public class CharacterAnimEvent : MonoBehaviour
{
	//----------------------------------------------------------------------------
	// フットプリント用メッシュ.
	//----------------------------------------------------------------------------
	Animator	m_animator			= null;					//!< Animator インスタンス

    Material	m_footprint_mtl		= null;					//!< フットプリントマテリアル
	Mesh		m_mesh				= null;					//!< フットプリントメッシュ インスタンス
	const int	MAX_FOOTPRINT		= 64;					//!< 最大フットプリント数
	const int	MAX_LOCATOR			= 8;					//!< 最大ロケーター数
	/// <summary>
	/// Time each ring slot was stamped, indexed by slot rather than by vertex; Update uses it to
	/// compute the fade.
	/// </summary>
	float[]		m_hit_time			= new float[64];		//!< ヒット時間
	/// <summary>
	/// Grounded flag per foot or locator. A print is stamped only when the flag goes from false to
	/// true, so a foot resting on the ground stamps once.
	/// </summary>
	bool[]		m_hit_state			= new bool[8];			//!< ヒット状態.
	Transform[] m_locator			= new Transform[8];		//!< 接地ロケーター.
	Vector3[]	m_vtx				= null;					//!< 頂点 配列
	Vector2[]	m_uv				= null;					//!< UV 配列
	int[]		m_tri				= null;					//!< 三角形 配列
	Color[]		m_col				= null;					//!< カラー 配列
	/// <summary>
	/// Oldest slot that is still visible. Update advances it as slots fade out; when it equals
	/// m_cur the buffer is treated as empty.
	/// </summary>
	int			m_top				= 0;					//!< 先頭インデックス
	/// <summary>
	/// Next slot to write; AddFootStep advances it modulo MAX_FOOTPRINT.
	/// </summary>
	int			m_cur				= 0;					//!< 現在インデックス
	Vector3		m_footprint_size	= new Vector3(0.4f,1.0f,0.4f);	//!< フットプリント サイズ.
	float		m_fade_time			= 1.0f;					//!< フェード時間
	AnimationClip m_clip			= null;					//!< アニメーションクリップ
	bool		m_is_enemy			= false;				//!< 敵

	Vector3 vtx_lt = new Vector3(-0.5f,0.0f, 0.5f);				//!< 左上
	Vector3 vtx_lb = new Vector3(-0.5f,0.0f,-0.5f);				//!< 左下
	Vector3 vtx_rt = new Vector3( 0.5f,0.0f, 0.5f);				//!< 右上
	Vector3 vtx_rb = new Vector3( 0.5f,0.0f,-0.5f);				//!< 右下

    int		m_layer_mask = 0;									//!< レイヤーマスク

	GameObject	m_foot_prefab = null;							//!< 足跡プレハブ

	Matrix4x4	m_mtx;											//!< フットプリント変換行列

	/**
	 * @brief 子供のバインドを再帰的に検索する
	 * @param t
	 * @param childName
	 * @return
	 */
	public static Transform RecursiveFindChild(Transform parent, string childName)
    {
        // Depth-first search that returns the first match in pre-order, checking a child before
        // that child's own descendants; returns null if no descendant has the name.
        for (int ii = 0; ii < parent.childCount; ii++)
        {
            var child = parent.GetChild(ii);
            if (child.name == childName)
            {
                return child;
            }
            else
            {
                var found = RecursiveFindChild(child, childName);
                if (found != null)
                {
                    return found;
                }
            }
        }

        return null;
    }

  /**
	 * @brief 敵キャラかどうか
	 */
	public void SetEnemyType()
	{
	}

	/**
	 * @brief フットステップ エフェクト設定
	 * @param mtl マテリアル
	 * @param size サイズ
	 */
	public void SetFootStepEffect(GameObject obj, Material mtl, float size)
	{
		m_foot_prefab = obj;
		m_footprint_mtl = mtl;
		m_footprint_size.Set(size,1.0f,size);

		// Looks up children named __LEG_00 through __LEG_07. Finding any of them switches Update
		// to the locator-based enemy path.
		for( int ii = 0; ii < MAX_LOCATOR; ++ii ) {
			string name = "__LEG_" + ii.ToString("00");
			m_locator[ii] = RecursiveFindChild(gameObject.transform, name);
			if( m_locator[ii] != null ) {
				m_is_enemy = true;
			}
		}
	}

  void Start()
	{
		m_grand_mtl = GrandMaterial.NONE;
		// Starting from MaxValue makes the first distance check in UpdateGrandMaterial exceed 2.0,
		// which forces a material lookup on the first frame.
		m_prev_pos  = new Vector3(float.MaxValue,float.MaxValue,float.MaxValue);

		//------------------------------------------------------------------------
		// フットプリント エフェクト関連の初期化.
		//------------------------------------------------------------------------
		m_fade_time = GlobalParam.GetHumanFootPrintFadeTime();
		m_animator = GetComponent<Animator>();
        m_layer_mask = FieldController.Instance.GetFiledCollisionLayerMask();

		m_mesh = new Mesh();
		m_mesh.MarkDynamic();

		m_vtx = new Vector3[MAX_FOOTPRINT * 4];
		m_uv  = new Vector2[MAX_FOOTPRINT * 4];
		// Identity index list: with quad topology, every four consecutive vertices form one quad,
		// one per ring slot.
		m_tri = new int[MAX_FOOTPRINT * 4];
		m_col = new Color[MAX_FOOTPRINT * 4];

		for( int ii = 0; ii < (MAX_FOOTPRINT * 4); ++ii ) {
			m_tri[ii] = ii;
			// All slots start fully transparent, so quads that have not been written yet stay
			// invisible.
			m_col[ii] = new Color(1.0f,1.0f,1.0f,0.0f);
		}

		for( int ii = 0; ii < (MAX_FOOTPRINT * 4); ii += 4 ) {
			m_uv[ii + 3] = new Vector2(0.0f,0.0f);
			m_uv[ii	+ 0] = new Vector2(0.0f,1.0f);
			m_uv[ii	+ 1] = new Vector2(1.0f,1.0f);
			m_uv[ii	+ 2] = new Vector2(1.0f,0.0f);

			// The corner order here matches the one AddFootStep writes, so the UVs set above stay
			// attached to the same corners.
			m_vtx[ii]	   = vtx_lt;
			m_vtx[ii + 1]  = vtx_lb;
			m_vtx[ii + 2]  = vtx_rb;
			m_vtx[ii + 3]  = vtx_rt;
		}

		m_mesh.vertices	= m_vtx;
		m_mesh.uv		= m_uv;
		m_mesh.colors   = m_col;
		m_mesh.SetIndices(m_tri, MeshTopology.Quads, 0);

		// Very large bounds keep the mesh from being culled, because its vertices are written
		// directly in world space.
		m_mesh.bounds = new Bounds( Vector3.zero , new Vector3(float.MaxValue,float.MaxValue,float.MaxValue) );

		// Starting as grounded stops a foot that is already on the ground from stamping on the
		// first frame.
		for( int ii = 0; ii < 8; ++ii ) {
			m_hit_state[ii] = true;
		}
	}

	/**
	 * @brief フットプリント・サブ
	 * @param t		トランスフォーム
	 * @param idx	インデックス
	 */
	void HumanFootPrintSub( Transform t , int idx )
	{
		if( t == null ) {
			return;
	}
		//なんか浮いてたらだめだよ.
		if( (t.position.y - gameObject.transform.position.y ) > 0.2f ) {
			m_hit_state[idx] = false;
			return;
		}

		RaycastHit hit;
		if( Physics.Raycast( t.position ,Vector3.down, out hit, 0.2f, m_layer_mask ) ) {
			// Acts only on the landing transition; the sound needs a known ground material.
			if( m_hit_state[idx] == false ) {
				if( m_grand_mtl != GrandMaterial.NONE )
				{
					// The name table is indexed by the enum value minus one, so NONE has no entry.
					AkSoundEngine.SetSwitch("Material", s_grand_material_names[(int)m_grand_mtl-1], this.gameObject );
					AkSoundEngine.PostEvent( "Footstep" , this.transform.gameObject );
				}
				m_hit_state[idx] = true;
				// Tilts the print so its up axis follows the surface normal, then turns it by the
				// bone's yaw.
				Quaternion rot = Quaternion.LookRotation(Vector3.forward,hit.normal);
				Vector3 eular_angle =t.rotation.eulerAngles;
				Quaternion yawRot = Quaternion.Euler(0.0f, eular_angle.y, 0.0f );
				Vector3 scale = m_footprint_size;

				//敵用.
				if( m_is_enemy ) {
					// Enemy prints take the locator's world-scale magnitudes, with x and z swapped
					// and a 90-degree yaw offset.
					scale.z *= Mathf.Abs(t.localToWorldMatrix.m00);
					scale.x *= Mathf.Abs(t.localToWorldMatrix.m22);
					yawRot = Quaternion.Euler(0.0f, eular_angle.y + 90.0f , 0.0f );
				}
				else {
					if( idx == 0 ) {
						// Index 0 is the left toe; negating z mirrors the quad so the left and
						// right prints face each other.
						scale.z = -scale.z;
					}
				}
				// The print is raised 0.05 above the hit point so it sits above the surface.
				m_mtx = Matrix4x4.TRS( hit.point + Vector3.up * 0.05f , rot * yawRot , scale );
				// Only sand leaves visible prints and spawns the prefab; other materials produce
				// the sound alone.
				if( m_grand_mtl == GrandMaterial.SAND ) {
					AddFootStep(m_mtx);
					if( m_foot_prefab != null ) {
						GameObject obj = GameObject.Instantiate(m_foot_prefab);
						obj.transform.position = hit.point;
						obj.transform.rotation = yawRot;
					}
				}
			}
		}
		else {
			m_hit_state[idx] = false;
		}
	}

	/**
	 * @brief フットプリント
	 */
	void HumanFootPrint()
	{
		HumanFootPrintSub( m_animator.GetBoneTransform(HumanBodyBones.LeftToes) , 0 );
		HumanFootPrintSub( m_animator.GetBoneTransform(HumanBodyBones.RightToes) , 1 );
	}

	/**
	 * @breif アニメーションの切り替わりを検出する
	 */
	void AnimChangeCheck()
	{
		// When the playing clip changes, every flag is cleared, so the next contact in the new
		// clip stamps a print.
		AnimationClip clip = m_animator.GetCurrentAnimatorClipInfo(0)[0].clip;
		if( m_clip != clip ) {
			m_clip = clip;
			for( int ii = 0; ii < m_hit_state.Length; ++ii ) {
				m_hit_state[ii] = false;
			}
		}
	}

	/**
	 * @brief 足跡をつける
	 */
	void EnemyFootPrint()
	{
		for( int ii = 0; ii < MAX_LOCATOR; ++ii )
		{
			if( m_locator[ii] != null ) {
					HumanFootPrintSub( m_locator[ii] , ii );
			}
		}
	}


	//------------------------------------------------------------------------
	// 接地マテリアル検出
	//------------------------------------------------------------------------
	Vector3			m_prev_pos				= new Vector3();
	GrandMaterial	m_grand_mtl				= GrandMaterial.NONE;
	private static string[] s_grand_material_names = {
		"debris",
		"metal",
		"sand",
		"soil",
		"stone",
		"water",
		"carpet",
	};

	/**
	 * @brief 接地マテリアル検出
	*/
	void UpdateGrandMaterial()
	{
		Vector3 pos = this.transform.position;
		// The ground material is queried again only after the object moves more than 2 units, to
		// limit lookups.
		if( Vector3.Distance(pos,m_prev_pos) > 2.0f ) {
			m_grand_mtl = FieldController.Instance.GetGrandMaterail(transform,2.0f);
			m_prev_pos = pos;
		}
	}

  void Update()
	{
		// Contact detection runs only near the camera, but fading below runs every frame
		// regardless.
		if(Map.FieldController.Instance.IsNearCamera(this.transform.position) == true)
		{
			UpdateGrandMaterial();
			if( m_is_enemy ) {
				EnemyFootPrint();
			}
			else {
				HumanFootPrint();
			}
		}

		if( m_top != m_cur && m_footprint_mtl != null ) {

			m_mesh.vertices = m_vtx;
			m_mesh.colors = m_col;
			Graphics.DrawMesh(
				m_mesh , Matrix4x4.identity , 
				m_footprint_mtl ,
				0 ); // material_index

			// Walks the ring from oldest to newest, wrapping at 64. For example, with a fade time
			// of 1.0 and a slot stamped 0.25 s ago, alpha becomes curve.Evaluate(0.25). When it
			// reaches 0, m_top moves past that slot.
			for( int ii = m_top; ii != m_cur; ii = ( ii + 1 ) % MAX_FOOTPRINT ) {
				int block = ii * 4;
				float alpha = m_col[block].a;
				// Slots that are already transparent are skipped.
				if( alpha > 0.0 ) {
					float delta = Time.time - m_hit_time[ii];
					AnimationCurve curve =  GlobalParam.GetHumanFootPrintCurve();
					if( delta >= m_fade_time ) {
						alpha = 0.0f;
					}
					else {
						alpha = curve.Evaluate(delta / m_fade_time);
					}

					m_col[block    ].a = alpha;
					m_col[block + 1].a = alpha;
					m_col[block + 2].a = alpha;
					m_col[block + 3].a = alpha;
					if( alpha == 0.0f ) {
						m_top = ( m_top + 1 ) % MAX_FOOTPRINT;
					}
				}
			}
		}
	}

	/**
	 * @brief フットプリント 追加.
	 * @param mtx 座標・回転・スケール設定変換行列
	 */
	void AddFootStep( Matrix4x4 mtx )
	{
		// Writes the transformed corners into slot m_cur at full alpha and records the stamp time.
		// For example, m_cur 63 wraps to 0.
		int block = m_cur * 4;
		m_hit_time[m_cur] = Time.time;

		m_vtx[block	  ] = mtx.MultiplyPoint(vtx_lt);
		m_vtx[block + 1] = mtx.MultiplyPoint(vtx_lb);
		m_vtx[block + 2] = mtx.MultiplyPoint(vtx_rb);
		m_vtx[block + 3] = mtx.MultiplyPoint(vtx_rt);

		m_col[block	  ].a	= 1.0f;
		m_col[block + 1].a	= 1.0f;
		m_col[block + 2].a	= 1.0f;
		m_col[block + 3].a	= 1.0f;

		m_cur = ( m_cur + 1 ) % MAX_FOOTPRINT;
	}

	/**
	 * @brief フットプリント 追加.
	 * @param t	トランスフォーム
	 */
	void AddFootStep( Transform t )
	{
		// Uses position and yaw only, with no scale or surface tilt, sets full white, and does not
		// record a stamp time.
		float eularY = t.eulerAngles.y;
		Vector3 pos = t.position;

		Matrix4x4 mtx = Matrix4x4.Translate( t.position );
		mtx *= Matrix4x4.Rotate(Quaternion.Euler(0.0f,eularY,0.0f));

		int block = m_cur * 4;
		m_vtx[block	  ] = mtx.MultiplyPoint(vtx_lt);
		m_vtx[block + 1] = mtx.MultiplyPoint(vtx_lb);
		m_vtx[block + 2] = mtx.MultiplyPoint(vtx_rb);
		m_vtx[block + 3] = mtx.MultiplyPoint(vtx_rt);

		m_col[block	  ]	 = Color.white;
		m_col[block + 1] = Color.white;
		m_col[block + 2] = Color.white;
		m_col[block + 3] = Color.white;

		m_cur = ( m_cur + 1 ) % MAX_FOOTPRINT;
	}

	/**
	 * @brief フットステップ
	 * @param name 未使用
	 */
	void FootStep(string name)
	{
	}

	/**
	 * @biref サウンド
	 */
	void Sound(string name)
	{
		// Only logs the event name.
		Debug.Log("Sound(" + name + ")" );
	}

	void OnDestroy()
	{
		// A mesh created with new is not released along with its GameObject, so it is destroyed
		// here.
		if( m_mesh != null ) {
			Destroy(m_mesh);
		}
	}
}

}

/* EOF */
