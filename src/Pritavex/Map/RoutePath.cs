/*
 * Holds a route whose waypoints are this object's children in order, and maps indices to
 * positions. With no children, Clamp throws; otherwise it wraps any index into 0..count-1. For
 * example, with 4 waypoints, -1 becomes 3 and 5 becomes 1. GetNextIndex holds at the last waypoint
 * for ONEWAY and wraps to 0 for AROUND, and GetReturnIndex steps back with wrap-around, so 0 goes
 * back to count-1.
 */
using UnityEngine;

namespace Pritavex.Map {
	public class RoutePath : MonoBehaviour {
		public enum RoutePathType { ONEWAY, AROUND }

		[SerializeField] RoutePathType _pathType; //循環するか戻るか

		float _wayPointRadius = 0.3f;

		/// <summary>_pathTypeを書き換える</summary>
		public RoutePathType SetRoutePathType( RoutePathType pathType ) {
			return _pathType = pathType;
		} //SetRoutePathType

		public RoutePathType GetRoutePathType => _pathType;

		/// <summary>
		/// iをauto adjustしてWayPointの数以下にする
		/// </summary>
		int Clamp( int i ) {
			if( transform.childCount == 0 ) {
				throw new System.InvalidOperationException( "this RoutePath has no WayPoint." );
			}

			int r = i;
			while( r < 0 ) {
				r += transform.childCount;
			}
			r %= transform.childCount;

			return r;
		} //Clamp()

		/// <summary>インデックス指定で次のwaypointを返す</summary>
		public int GetNextIndex( int i ) {
			//不正値だけど、コレクションのそとになることが前提のつくりなので
			//オーバーフロー、アンダーフロー的に読んではいけないのは呼び出し元の責任ってかんじで運用してる
			//オーバーフローしたら0番を、アンダーフローしたらcount-1を返すようにする

			var r = Clamp( i );

			// With 4 waypoints, index 3 gives 3 for ONEWAY and 0 for AROUND.
			if( r + 1 == GetWayPointCount() ) {
				if( _pathType == RoutePathType.ONEWAY ) {
					//終点なのでループしない
					return r;
				} else {
					//終点なので終端であることこと含めてループ
					return 0;
				}
			}

			return i + 1; //範囲内
		} //GetNextIndex()

		/// <summary>インデックスを指定して前のwaypointを返す</summary>
		public int GetReturnIndex( int i ) {
			return Clamp( i - 1 );
		} //GetReturnIndex()

		/// <summary>インデックスからポジションを返す</summary>
		public Vector3 GetWayPoint( int i ) {
			var r = Clamp( i );
			return transform.GetChild( r ).position;
		} //GetWayPoint()

		/// <summary>ウェイポイントの数</summary>
		public int GetWayPointCount() {
			return transform.childCount;
		}
	} //class RoutePath
} //Pritavex.Map
