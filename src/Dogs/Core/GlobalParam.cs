/*
 * Loads the "GlobalParam" prefab from Resources, keeps its instance alive across scene loads, and
 * exposes the GlobalParamLoader fields through static getters. Init must run first: every getter
 * except GetAdjustedTime dereferences the loader without a null check.
 */
using UnityEngine;


namespace Dogs.Core
{
	public class GlobalParam
	{
		static GlobalParamLoader	m_loader	= null;

		public static void Init()
		{
			//インスタンス.
			GameObject prefab	= Resources.Load< GameObject >( "GlobalParam" );

			//ゲームオブジェクト.
			GameObject obj		= MonoBehaviour.Instantiate( prefab );
			MonoBehaviour.DontDestroyOnLoad( obj );
			// Renames the clone to the prefab name in brackets, which replaces Unity's "(Clone)"
			// suffix.
			obj.name = "[" + prefab.name + "]";

			//スクリプト.
			m_loader = obj.GetComponent< GlobalParamLoader >();
		}

		public static Material GetHumanFootPrintMaterial(){ return m_loader._HumanFootPrintMaterial; }
		public static float GetHumanFootPrintSize(){ return m_loader._HumanFootPrintSize; }
		public static AnimationCurve GetHumanFootPrintCurve(){ return m_loader._HumanFootPrintCurve; }
		public static float GetHumanFootPrintFadeTime(){ return m_loader._HumanFootPrintFadeTime; }

		public static GameObject GetTankMoveEffect(){ return m_loader._TankMoveEffect; }

		//ミニマップ.
		public static GameObject GetMinimapPlayer(){ return m_loader._minimapPlayer; }
		public static GameObject GetMinimapEnemy(){ return m_loader._minimapEnemy; }
		public static GameObject GetMinimapBoss(){ return m_loader._minimapBoss; }
		public static GameObject GetMinimapTrap(){ return m_loader._minimapTrap; }
		public static GameObject GetMinimapGoal(){ return m_loader._minimapGoal; }
		public static GameObject GetMinimapStairs(){ return m_loader._minimapStairs; }
		public static GameObject GetMinimapTreasure(){ return m_loader._minimapTreasure; }
		public static GameObject GetMinimapDropItem(){ return m_loader._minimapDropItem; }

		/// <summary>
		/// Maps a time value through the loader's curve. Before Init it returns t unchanged.
		/// </summary>
		public static float GetAdjustedTime( float t )
		{
			float r = t;

			if( m_loader != null )
			{
				AnimationCurve	curve	= m_loader._TimeAdjustCurve;
				r			= curve.Evaluate( t );
			}
			return r;
		}


		public static GameObject GetDodgeFx()	{ return m_loader._dodgeFx; }

	}
}
