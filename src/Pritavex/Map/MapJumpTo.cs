/*
 * Inspector-set data for a named map point and its human and vehicle transform arrays; the getters
 * return the stored arrays themselves.
 */
using UnityEngine;

namespace Pritavex.Map
{
	[SelectionBase]
	public class MapJumpTo : MonoBehaviour
	{
		public static readonly string TAG_NAME = "MapPoint";

		[SerializeField]
		private string _pointName;

		[SerializeField]
		private Transform[] _humanPoints;

		[SerializeField]
		private Transform[] _vehiclePoints;

		public string PointName
		{
			get
			{
				return _pointName;
			}
		}

		public Transform[] HumanPoints
		{
			get
			{
				return _humanPoints;
			}
		}

		public Transform[] VehiclePoints
		{
			get
			{
				return _vehiclePoints;
			}
		}
	}
}
