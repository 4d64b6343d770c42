/*
 * Exposes settings from the GlobalParamLoader component on the "GlobalParam" Addressables prefab
 * through static getters. Init only starts the asynchronous load, and the component is stored when
 * it completes, so the getters depend on that having happened.
 */
using Pritavex.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Pritavex
{
	public class GlobalParam
	{
		private static GlobalParamLoader m_loader;

		public static void Init()
		{
			var handle = Addressables.LoadAssetAsync<GameObject>( "GlobalParam" );
			handle.Completed += ( op ) => {
				m_loader = op.Result.GetComponent<GlobalParamLoader>();
			};

		}
		public static Material GetHumanFootPrintMaterial()
		{
			return m_loader._HumanFootPrintMaterial;
		}
		
		public static float GetHumanFootPrintSize()
		{
			return m_loader._HumanFootPrintSize;
		}

		public static AnimationCurve GetHumanFootPrintCurve()
		{
			return m_loader._HumanFootPrintCurve;
		}

		public static float GetHumanFootPrintFadeTime()
		{
			return m_loader._HumanFootPrintFadeTime;
		}

		public static GameObject GetTankMoveEffect()
		{
			return m_loader._TankMoveEffect;
		}

		public static float GetAdjustedTime( float t )
		{
			var time = t;
			// Before the load completes, time passes through unchanged; afterwards it is mapped
			// through the curve.
			if ( m_loader != null ) {
				time = m_loader._TimeAdjustCurve.Evaluate( t );
			}
			return time;
		}
	}

}
