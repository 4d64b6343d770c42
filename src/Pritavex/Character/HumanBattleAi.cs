/*
 * Decides the auto-attack for a human character. While this component is enabled, AiSelect is
 * installed as the HumanBrain's BattleAi callback, and it is removed on disable. AiSelect repeats
 * the last attack with the same weapon. It keeps the previous target if that target is still alive
 * and in battle, and otherwise switches to the nearest enemy. It then builds a new attack
 * selection holding the targets inside the weapon's range, and returns null when there is no
 * automatic choice.
 */
using System;
using System.Collections.Generic;
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using Pritavex.UI;
using UnityEngine;

namespace Pritavex.Character
{
	public class HumanBattleAi : MonoBehaviour
	{
		private void OnEnable()
		{
			base.GetComponent<HumanBrain>().BattleAi = new Func<CharacterBrainBase, BattleBrainBase, SelectionInfo, SelectionInfo>(this.AiSelect);
		}

		private void OnDisable()
		{
			base.GetComponent<HumanBrain>().BattleAi = null;
		}

		private SelectionInfo AiSelect(CharacterBrainBase brain, BattleBrainBase battleBrain, SelectionInfo lastSelection)
		{
			SelectionInfo result;
			try
			{
				// Only an ATTACK made while auto-attacking is repeated; any other last action, or
				// no last selection, gives null.
				if (!Singleton<GameManager>.Instance.IsAutoAttacking() || lastSelection == null || lastSelection.actionType != ActionType.ATTACK)
				{
					result = null;
				}
				else
				{
					HumanEntity entity = ((HumanBrain)brain).GetEntity();
					ItemHumanWeaponEntity itemHumanWeaponEntity = (ItemHumanWeaponEntity)lastSelection.data1;
					// This weapon id is reused only while weapon slots 0 and 1 are both empty; any
					// other weapon must still be equipped, and a negative index gives null.
					if (itemHumanWeaponEntity.ItemId == "HUMAN_WEAPON_SUDE")
					{
						if (entity.GetWeapon(0) != null || entity.GetWeapon(1) != null)
						{
							return null;
						}
					}
					else if (entity.GetWeaponIndex(itemHumanWeaponEntity) < 0)
					{
						return null;
					}
					ReferenceHelper referenceHelper = null;
					if (lastSelection.selectTarget.IsAlive && lastSelection.selectTarget.BattleBrain != null && lastSelection.selectTarget.BattleBrain.IsInBattle() && !lastSelection.selectTarget.BattleBrain.IsDead)
					{
						referenceHelper = lastSelection.selectTarget;
					}
					else
					{
						// A linear scan keeps the closest enemy by character distance; with no
						// enemies nearestEnemy stays null and no selection is made.
						IReadOnlyList<EnemyBattleBrain> enemies = BattleManager.GetEnemies();
						float nearestDistance = float.MaxValue;
						EnemyBattleBrain nearestEnemy = null;
						for (int i = 0; i < enemies.Count; i++)
						{
							EnemyBattleBrain enemyBattleBrain = enemies[i];
							float distance = Utils.GetCharaToCharaDistance(brain, enemyBattleBrain.GetBrain());
							if (distance < nearestDistance)
							{
								nearestDistance = distance;
								nearestEnemy = enemyBattleBrain;
							}
						}
						if (nearestEnemy == null)
						{
							return null;
						}
						referenceHelper = ReferenceHelper.Get(nearestEnemy.gameObject, true, true);
					}
					MmItemHumanWeapon.Param masterData = itemHumanWeaponEntity.MasterData;
					List<ReferenceHelper> decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(battleBrain, referenceHelper, masterData.RangeShapeType, masterData.RangeSize, masterData.RangeDistance);
					result = new SelectionInfo
					{
						actionType = ActionType.ATTACK,
						data1 = itemHumanWeaponEntity,
						selectTarget = referenceHelper,
						decidedTargets = decidedTargets
					};
				}
			}
			catch (Exception)
			{
				// Any exception, for example from casting data1 to a weapon, ends in null instead
				// of propagating to the caller.
				result = null;
			}
			return result;
		}
	}
}
