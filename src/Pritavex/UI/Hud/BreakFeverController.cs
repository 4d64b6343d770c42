/*
 * Keeps a break-fever gauge value clamped to 0–300. CalcAttackRange turns attack distance into a
 * row of ADD_VAL_TBL, the attack type picks the column, and the Const value under that key is
 * added to the gauge. Only weakness hits can raise an empty gauge.
 */
using UnityEngine;
using UnityEngine.UI;

using Pritavex.Core;

namespace Pritavex.UI.Hud
{
	public class BreakFeverController : Singleton<BreakFeverController>
	{
		public static readonly int MAX_BREAK_FEVER_VALUE = 300;
		/// <summary>
		/// Rows follow AtkRange and columns follow AtkType.
		/// </summary>
		public static readonly string[,] ADD_VAL_TBL = 
		{
			{ "BREAKFEVER_NORMAL_S",	"BREAKFEVER_WEAKNESS_S",	"BREAKFEVER_STEALTH_S" },
			{ "BREAKFEVER_NORMAL_M",	"BREAKFEVER_WEAKNESS_M",	"BREAKFEVER_STEALTH_M" },
			{ "BREAKFEVER_NORMAL_L",	"BREAKFEVER_WEAKNESS_L",	"BREAKFEVER_STEALTH_L" },
		};

		private enum AtkRange
		{
			Short = 0,
			Medium = 1,
			Long = 2,
		}
		   
		private enum AtkType
		{
			Normal = 0,
			Weakness = 1,
			Stealth = 2,
		}
		
		[SerializeField] private Animator _animator = null;
		[SerializeField] private Image[] _bars = null;

		private int _gauge_value;
		private float _gauge_effect;

		private bool _visible;

		private float _timeElapsed;

		public float GetDamageScale()
		{
			return 1;
		}

		/// <summary>
		/// Bounds are inclusive, so a distance equal to BREAKFEVER_RANGE_S counts as Short.
		/// </summary>
		public int CalcAttackRange(float distance)
		{
			if (distance <= Const.Get("BREAKFEVER_RANGE_S"))
			{
				return (int)AtkRange.Short;
			}
			else if (distance <= Const.Get("BREAKFEVER_RANGE_M"))
			{
				return (int)AtkRange.Medium;
			}

			return (int)AtkRange.Long;
		}

		public void AddGaugeValue(int atk_range, int atk_type)
		{
			AddGaugeValue((int) Const.Get(ADD_VAL_TBL[atk_range, atk_type]), atk_type == (int)AtkType.Weakness);
		}

		private void AddGaugeValue(int value, bool weakness = false)
		{
			if (!weakness && (_gauge_value == 0))
			{
				return;
			}
			
			_gauge_value += value;

			if (_gauge_value > MAX_BREAK_FEVER_VALUE)
			{
				_gauge_value = MAX_BREAK_FEVER_VALUE;
			}
			// Negative table values lower the gauge, but never below zero.
			if (_gauge_value < 0)
			{
				_gauge_value = 0;
			}

			// Each addition restarts the elapsed timer.
			_timeElapsed = 0f;
		}	

		public void SetVisible(bool visible)
		{
		}
		
		private void Update()
		{
		}
	}
}
