/*
 * Spawns a Cinemachine impulse source each time the attached battle brain reports a landed,
 * damaging hit, pushing the impulse along the line from this object toward the camera, scaled to
 * length 100.
 */
using Cinemachine;
using Pritavex.Battle;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Character
{
	[RequireComponent(typeof(BattleBrainBase))]
	public class HitImpulse : MonoBehaviour
	{
		[SerializeField]
		private GameObject _impulseSourcePrefab;

		[SerializeField]
		private float _velocity = 100f;

		private void Start()
		{
			GetComponent<BattleBrainBase>().AddBeHitListener(OnBeHit);
		}

		private void OnBeHit(DamageStatement statement)
		{
			// Misses and zero or negative damage produce no impulse.
			if (!statement.isMiss && statement.damage > 0)
			{
				GameObject obj = Object.Instantiate(_impulseSourcePrefab, base.transform.position, base.transform.rotation);
				Vector3 direction = (Singleton<CamController>.Instance.transform.position - base.transform.position).normalized * 100f;
				obj.GetComponent<CinemachineImpulseSource>().GenerateImpulse(direction);
			}
		}
	}
}
