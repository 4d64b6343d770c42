/*
 * Gives each target Transform one shared helper that remembers its last position, rotation and hit
 * point, so callers can still read them after the object is destroyed. Get creates the helper on
 * first request, attaches a hidden updater component to the target, and starts a coroutine there
 * that samples the target every frame while it lives. Later calls return the cached helper by
 * instance ID and sample once more.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Garvaren.Character;

namespace Garvaren.Core
{
	public class ReferenceHelper
	{
		class ReferenceHelperUpdater : MonoBehaviour
		{
			public ReferenceHelper m_helper;
		}

		GameObject m_target;
		Vector3 m_lastPosition;
		Quaternion m_lastRotation;

		Transform m_hitLocator;
		/// <summary>
		/// Falls back to the target's own position when no hit locator is set.
		/// </summary>
		Vector3 m_lastHitPosition;

		//
		// cache
		//
		static Dictionary<int, ReferenceHelperUpdater> s_cache = new Dictionary<int, ReferenceHelperUpdater>();

		//
		// properties
		//

		public bool IsAlive => m_target != null;
		public GameObject Object => m_target;

		/// <summary>
		/// Unity's == null reports destroyed objects as null, so after the target is destroyed
		/// these properties return the last sampled values.
		/// </summary>
		public Vector3 Position =>
			(m_target != null)
			? m_target.transform.position
			: m_lastPosition;

		public Quaternion Rotation =>
			(m_target != null)
			? m_target.transform.rotation
			: m_lastRotation;

		public Vector3 HitLocatorPosition =>
			(m_hitLocator != null)
			? m_hitLocator.position
			: m_lastHitPosition;


		public static ReferenceHelper Get(Transform target)
		{
			if (target == null) return null;

			ReferenceHelper helper;
			ReferenceHelperUpdater updater;

			// [for alloc]
			if (s_cache.ContainsKey(target.GetInstanceID()))
			{
				updater = s_cache[target.GetInstanceID()];
				helper = updater.m_helper;
			}
			else
			{
				helper = new ReferenceHelper();

				helper.m_target = target.gameObject;
				helper.m_lastPosition = target.position;
				helper.m_lastRotation = target.rotation;
				try
				{
					// Looks for a child locator named "__HIT". If the lookup throws, the target
					// transform itself serves as the hit point.
					helper.m_hitLocator = LocatorFinder.Find(target.gameObject, "__HIT", true, 0);
				} catch( System.Exception e)
				{
					helper.m_hitLocator = target;
				}

				// The coroutine runs on a component of the target, so it stops when the target is
				// destroyed or its object is deactivated.
				updater = target.gameObject.AddComponent<ReferenceHelperUpdater>();
				updater.m_helper = helper;
				updater.StartCoroutine(helper.Update());

				// Entries are not removed when a target is destroyed; only Clear empties the
				// cache.
				s_cache.Add(target.GetInstanceID(), updater);
			}

			// 更新情報が必要、
			// 自動更新されない状況がありうるのでその場合備える
			helper.UpdateInfo();

			return helper;
		}

		/// <summary>
		/// Empties the static cache for every target, not just this helper's; the updater
		/// components stay on their objects.
		/// </summary>
		public void Clear()
        {
			s_cache.Clear();
        }

		/// ターゲットから情報をサンプリングする。
		public System.Collections.IEnumerator Update()
		{
			// Ends once the target is gone, freezing the last sampled values.
			while(IsAlive)
			{
				UpdateInfo();
				yield return null;
			}
		}

		/// 情報更新
		public void UpdateInfo()
        {
			if (IsAlive)
			{
				m_lastPosition = m_target.transform.position;
				m_lastRotation = m_target.transform.rotation;
				if (m_hitLocator != null)
				{
					m_lastHitPosition = m_hitLocator.position;
				}
				else
				{
					m_lastHitPosition = m_lastPosition;
				}
			}
		}
	}
}
