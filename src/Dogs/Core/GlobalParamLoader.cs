/*
 * Component on the GlobalParam prefab whose inspector-assigned assets and tuning values are read
 * by the static getters of GlobalParam.
 */
using UnityEngine;

namespace Dogs.Core
{
	public class GlobalParamLoader : MonoBehaviour
	{
		//human footprint
		[ SerializeField ]	public Material				_HumanFootPrintMaterial;
		[ SerializeField ]	public AnimationCurve		_HumanFootPrintCurve;
		[ SerializeField ]	public float				_HumanFootPrintSize;
		[ SerializeField ]	public float				_HumanFootPrintFadeTime;

		[ SerializeField ]	public GameObject			_TankMoveEffect;

		/// <summary>
		/// Curve evaluated by GlobalParam.GetAdjustedTime; the input time is the horizontal axis.
		/// </summary>
		[ SerializeField ]	public AnimationCurve		_TimeAdjustCurve;

		[ SerializeField ]	public GameObject			_dodgeFx;


		// ミニマップ.
		[ SerializeField ]	public GameObject			_minimapPlayer;
		[ SerializeField ]	public GameObject			_minimapEnemy;
		[ SerializeField ]	public GameObject			_minimapBoss;
		[ SerializeField ]	public GameObject			_minimapTrap;
		[ SerializeField ]	public GameObject			_minimapGoal;
		[ SerializeField ]	public GameObject			_minimapStairs;
		[ SerializeField ]	public GameObject			_minimapTreasure;
		[ SerializeField ]	public GameObject			_minimapDropItem;



	}

}
