/*
 * Implicit values 0 to 2; NotSatisfied is 0, the default.
 */
using UnityEngine;
using LevelGenerator.Scripts.Structure;

namespace LevelGenerator.Scripts.Structure
{
	public enum RuleStatus
	{
		NotSatisfied,
		Satisfied,
		Completed
	}
}
