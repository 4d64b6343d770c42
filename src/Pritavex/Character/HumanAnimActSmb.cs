/*
 * Fires the charge, muzzle and bullet effects of a character's HumanFxController from the animator
 * when a state is entered during a battle action sequence.
 */
using System;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Character
{
	public class HumanAnimActSmb : StateMachineBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
		{
			HumanFxController component = animator.GetComponent<HumanFxController>();
			if (component == null)
			{
				return;
			}
			if (!component.IsReadyForAnimEvent() || !component.BattleBrain.IsInBattleActionSequence())
			{
				return;
			}
			// The next clip on layer 0 decides it: only a clip name starting with an underscore
			// fires the three effects, in this order.
			if (animator.GetNextAnimatorClipInfo(0)[0].clip.name.StartsWith("_"))
			{
				if (component == null)
				{
					throw new Exception(string.Format("'{0}' doesn't have HumanFxController component.", animator.gameObject.name));
				}
				component.FX_Charge();
				component.FX_Muzzle();
				component.FX_Bullet();
			}
		}
	}
}
