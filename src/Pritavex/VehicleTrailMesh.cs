/*
 * Builds a fading ribbon mesh from the points given to AddPoint. Create makes the GameObject and
 * the only point buffer, so the component needs it; Start adds the filter and renderer. Each
 * Update drops points older than lifeTime from the head and destroys the object once emission has
 * stopped and no points remain. Otherwise it rebuilds the whole mesh whenever at least two points
 * exist.
 */
using System;
using UnityEngine;

namespace Pritavex
{
	public class VehicleTrailMesh : MonoBehaviour
	{
		/// <summary>
		/// Fixed-capacity ring buffer; logical index idx maps to slot (m_start + idx) % m_size, so
		/// with size 4 and start 3, index 2 is slot 1.
		/// </summary>
		class PointQue
		{
			public int m_start, m_count, m_size;
			Point[] m_array;

			public PointQue( int max ) {
				m_size = max;
				m_array = new Point[max];
			}

			public int Count(){
				return m_count;
			}

			public Point GetAt( int idx ){
				return m_array[ ( m_start + idx ) % m_size ];
			}

			public Point First( ){
				return m_array[ m_start ];
			}

			public Point Last( ){
				return GetAt( m_count-1 );
			}

			public void Add( Point obj )
			{
				// A full buffer drops its oldest point to make room.
				if(Count()==m_size){
					RemoveHead();	
				}
				int idx = (m_start+m_count)%m_size;
				m_array[ idx ] = obj; 
				m_count ++;
			}

			public void RemoveHead( )
			{
				// Clearing the slot lets First() yield null once the queue empties, which ends
				// Update's expiry loop.
				m_array[m_start]=null;
				m_start = (m_start+1)%m_size;
				m_count --;
			}

			public void RemoveTail( )
			{
				if(m_count>0){
					m_count --;
				}
			}

		}

		class Point
		{
			public float timeCreated;
			public Vector3 m_pos;
			public Vector3 m_up;
			public Vector2 m_uv1;
			public Vector2 m_uv2;
			public Color m_color;

			public Point( Vector3 pos, Vector3 up ) {
				m_pos = pos;
				m_up = up;
				m_color = Color.white;
				timeCreated = Time.time;
				m_uv1.x = 0.0f;
				m_uv1.y = 0.0f;
				m_uv2.x = 0.0f;
				m_uv2.y = 1.0f;
			}

			public Point( Vector3 pos, Vector3 up, Point prev, float width ) {
				m_pos = pos;
				m_up = up;
				m_color = Color.white;
				timeCreated = Time.time;
				// U advances by distance measured in widths: previous U 1.0, a point 0.25 away and
				// width 0.5 give U 1.5.
				float d = Vector3.Distance( pos, prev.m_pos ) / width;
				m_uv1.x = prev.m_uv1.x + d;
				m_uv1.y = 0.0f;
				m_uv2.x = prev.m_uv2.x + d;
				m_uv2.y = 1.0f;
			}
		}
		public bool emit = true;
		public float lifeTime = 2.0f;
		public float maxAngle = 2.0f;
		public float minVertexDistance = 0.010f;
		public float maxVertexDistance = 0.10f;
		public float m_width = 0.5f;

		public Material material;
		public Vector3 m_last_pos;
		Mesh m_mesh;
		MeshRenderer m_render;
		PointQue m_que;

		public static VehicleTrailMesh Create( string name, Material mtl, float width, float life, int que_size )
		{
			GameObject target = new GameObject( name );
			VehicleTrailMesh mesh = target.AddComponent<VehicleTrailMesh>();
			mesh.material = mtl;
			mesh.m_que = new PointQue( que_size );
			mesh.lifeTime = life;
			mesh.m_width = width;

			return mesh;
		}

		public void FadeOut()
		{
			emit = false;
		}

		void Start()
		{
			MeshFilter mf = (MeshFilter)this.gameObject.AddComponent( typeof( MeshFilter ) );
			m_mesh = mf.mesh;
			m_mesh.MarkDynamic();
			m_render = (MeshRenderer)this.gameObject.AddComponent( typeof( MeshRenderer ) );
			m_render.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			m_render.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
			m_render.allowOcclusionWhenDynamic = false;
			m_render.material = this.material;
		}

		public void AddPoint( Vector3 pos, Vector3 up )
		{
			if( m_que.Count( )==0 )
			{
				m_que.Add( new Point( pos, up ) );
				m_last_pos = pos;
				return;
			}
			else
			{
				// Positions within minVertexDistance of the last accepted point are ignored;
				// squares are compared, so 0.01 becomes 0.0001.
				if( (m_last_pos - pos).sqrMagnitude <= minVertexDistance * minVertexDistance ){
					return;
				}

				if(m_que.Count( )==1)
				{
					m_que.Add( new Point( pos, up, m_que.Last( ), m_width ) );
					m_last_pos = pos;
					return;
				}

				// Both vectors point backward along the trail, so their angle is the turn at the
				// last point; turns of 30 degrees or more are dropped without moving m_last_pos.
				Vector3 dir0 = m_que.GetAt( m_que.Count( ) - 2 ).m_pos - m_que.Last().m_pos;
				Vector3 dir1 = m_que.GetAt( m_que.Count( ) - 1 ).m_pos - pos;

				float angle = Vector3.Angle( dir0, dir1 );
				if(Mathf.Abs(angle) < 30.0f){
					m_que.Add( new Point( pos, up, m_que.Last( ), m_width ) );
					m_last_pos = pos;
				}
			}
		}
			
		void build_mesh( PointQue que )
		{
			float time = Time.time;
			int size = que.Count( );
			// Each point gives two vertices and each segment two triangles, so 5 points give 10
			// vertices and 24 indices; Update calls this only when there are at least two points.
			Vector3[] vertices = new Vector3[size * 2];
			Vector2[] uv = new Vector2[size * 2];
			int[] triangles = new int[( size - 1 ) * 3 * 2];
			Color[] colors = new Color[size * 2];

			float half_width = m_width * 0.5f;

			for ( int i = 0; i < size; i++ )
			{
				Point point = que.GetAt( i );
				// Alpha falls linearly with age, and Lerp clamps it: a point 1 second old with
				// lifeTime 2 gets 0.5.
				float a = ( time - point.timeCreated ) / lifeTime;
				int off = i * 2;
				point.m_color.a = Mathf.Lerp( 1.0f, 0, a );
				colors[off] = point.m_color;
				colors[off + 1] = point.m_color;
				vertices[off] = point.m_pos - point.m_up * half_width;
				vertices[off + 1] = point.m_pos + point.m_up * half_width;
				uv[off] = point.m_uv1;
				uv[off + 1] = point.m_uv2;
				if ( i > 0 ) {
					int t = ( i - 1 ) * 6;
					triangles[t] = off - 2;
					triangles[t + 1] = off - 1;
					triangles[t + 2] = off;

					triangles[t + 3] = off + 1;
					triangles[t + 4] = off;
					triangles[t + 5] = off - 1;
				}
			}

			m_mesh.Clear();
			m_mesh.vertices = vertices;
			m_mesh.colors = colors;
			m_mesh.uv = uv;
			m_mesh.triangles = triangles;
			m_mesh.RecalculateNormals();
			m_mesh.RecalculateTangents();
		}

		void Update()
		{
			float time = Time.time;

			while ( true ) {
				Point point = m_que.First();
				if ( point != null && ( time - point.timeCreated ) > lifeTime ) {
					m_que.RemoveHead();
				}
				else {
					break;
				}
			}

			if ( !emit && m_que.Count( ) == 0 ) {
				GameObject.Destroy( gameObject );
				return;
			}

			// Fewer than two points form no segment, so the renderer is hidden instead.
			if ( m_que.Count( ) < 2 ) {
				m_render.enabled = false;
				return;
			}

			m_render.enabled = true;

			build_mesh( m_que );
		}

		void OnDestroy()
		{
			// Destoy mesh data
			if ( m_mesh != null ) {
				// The mesh from MeshFilter.mesh is an instance that is not freed with the
				// GameObject, so it is destroyed here.
				Destroy( m_mesh );
				m_mesh = null;
			}
		}
	}
}
