/*
 * Shows this object's children while the PcDistance squared distance is within m_threshold squared
 * and hides them beyond it, toggling only on a change.
 */
using UnityEngine;
using UnityEngine.AI;
using DunGen;
using Dogs.Character;

namespace Dogs.Map
{
	[RequireComponent (typeof (PcDistance))]
	public class HideIfFar : MonoBehaviour
	{
		[SerializeField]
		private float m_threshold = 50.0f;

		//--------------------

		private PcDistance m_pcDistance;
		private bool m_isFar;
		private float m_sqrtThreshold;

		//--------------------

		System.Collections.IEnumerator Start ()
		{
			m_pcDistance = GetComponent<PcDistance>();
			yield return new UnityEngine.WaitUntil (() =>
			{
				return RuntimeDungeon.IsDungeonStarted();
			});
		}

		void Update ()
		{
			// Compares squared values, so a threshold of 50 means a squared distance of 2500.
			var tmp = m_pcDistance.SqrDistance > (m_threshold*m_threshold);
			// m_isFar starts false, so being near on the first frame leaves the children as they
			// are.
			if (tmp != m_isFar)
			{
				var act = !tmp;
				foreach (Transform child in transform)
				{
					child.gameObject.SetActive (act);
				}
			}
			m_isFar = tmp;
		}
	}
}
