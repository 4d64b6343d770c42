/*
 * Animates one member's experience gauge. InitExpHud records the member's level and exp and how
 * much of the current level is already filled. UpdateExp turns the running exp total into laps,
 * one per full level. ExpGaugeAnimation fills those laps over laps × GAUGE_ANIM_DURATION seconds,
 * calls LevelUp at each whole lap, and sets the flags that ExpHudController polls. Level
 * thresholds come from MasterManager Levels by level and LevelType.
 */
using System.Collections;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI.Hud
{
	public class ExpHud : MonoBehaviour
	{
		private HumanEntity _humanEntity;
		private int _oldPcExp;
		private int _oldPcLv;
		
		private int _getExpSum;
		private float _keepShowTime;
		/// <summary>
		/// Gauge distance still to animate, in levels, where 1.0 is one full level.
		/// </summary>
		private float _gaugeLapCount;
		
		[SerializeField] private Animator _lvUpAnimator;
		
		[SerializeField] private TextMeshProUGUI _pcName;
		[SerializeField] private TextMeshProUGUI _level;
		[SerializeField] private TextMeshProUGUI _exp;

		[SerializeField] private Image _gauge;

		private int _lapLvUpCount;
		private float _startValue;
		
		private bool _isShow;
		private bool _isPlayAnimation;

		public HumanEntity HumanEntity
		{
			get { return _humanEntity; }
		}

		public bool IsShow
		{
			get { return _isShow; }
		}
		
		public bool IsPlayAnimation
		{
			get { return _isPlayAnimation; }
		}

		/// <summary>
		/// Starts true so a slot that is never shown doesn't hold up the controller.
		/// </summary>
		private bool _isCompleted = true;
		public bool IsCompleted
		{
			get { return _isCompleted; }
		}

		public StartExpParam SetUpExpParam(HumanEntity humanEntity)
		{
			return new StartExpParam
			{
				humanEntity = humanEntity,
				totalExp = humanEntity.Exp,
				oldLv = humanEntity.Level,
				isDead = humanEntity.Hp <= 0
			};
		}
		
		public void InitExpHud(StartExpParam param)
		{
			_humanEntity = param.humanEntity;
			_oldPcExp = param.totalExp;
			_oldPcLv = param.oldLv;

			_isShow = !param.isDead;
			_isPlayAnimation = !param.isDead;
			_isCompleted = param.isDead;
			_lapLvUpCount = 0;
			_keepShowTime = 0f;
			_getExpSum = 0;
			_gaugeLapCount = 0f;

			_pcName.text = _humanEntity.PublicName;
			_level.text = _oldPcLv.ToString();
			if (_oldPcLv >= _humanEntity.LevelMax)
			{
				_gauge.fillAmount = 1f;
				_startValue = 0;
				return;
			}

			// With thresholds of 1000 for this level and 1500 for the next, and exp of 1200, the
			// lap is 500 with 300 to go, giving a start fill of 0.4.
			int startGaugeVal =
				MasterManager.Instance.Levels.Find(_oldPcLv.ToString()).RequiredExp[(int) _humanEntity.MasterData.LevelType];
			int nextLvGaugeVal = MasterManager.Instance.Levels.Find((_oldPcLv + 1).ToString())
				.RequiredExp[(int) _humanEntity.MasterData.LevelType];
			int lapNextLvGaugeVal = nextLvGaugeVal - startGaugeVal;
			int restNextLvGaugeVal = nextLvGaugeVal - _oldPcExp;

			_gauge.fillAmount = Mathf.Clamp((lapNextLvGaugeVal - restNextLvGaugeVal) / (float) lapNextLvGaugeVal, 0f, 1f);
			_startValue = _gauge.fillAmount;
		}

		/// <summary>
		/// Recomputed from the running sum on each call, so merged awards add up. Continuing the
		/// example above with 2100 needed for the level after, 500 exp gives 300/500 = 0.6 to reach
		/// the next level, then 200/600 ≈ 0.33, about 0.93 laps in all. The animation then passes
		/// 1.0 once and ends at a fill of 0.33.
		/// </summary>
		public void UpdateExp(int exp)
		{
			if (!gameObject.activeSelf)
			{
				return;
			}
			
			_getExpSum += exp;
			_exp.text = _getExpSum.ToString();

			int rest = _getExpSum;
			int lvUpCount = 0;
			float getGaugeLapCount = 0f;

			while (rest > 0)
			{
				// At the maximum level, any surplus exp is dropped from the lap count.
				if (_oldPcLv + lvUpCount >= _humanEntity.LevelMax)
				{
					rest = 0;
					break;
				}

				int startGaugeVal =
					MasterManager.Instance.Levels.Find((_oldPcLv + lvUpCount).ToString()).RequiredExp[
						(int)_humanEntity.MasterData.LevelType];
				int nextLvGaugeVal = MasterManager.Instance.Levels.Find((_oldPcLv + 1 + lvUpCount).ToString())
					.RequiredExp[(int)_humanEntity.MasterData.LevelType];

				int lapNextLvGaugeVal = nextLvGaugeVal - startGaugeVal;

				int gaugeVal = lvUpCount == 0 ? nextLvGaugeVal - _oldPcExp : lapNextLvGaugeVal;

				if (rest >= gaugeVal)
				{
					if (lvUpCount == 0)
					{
						getGaugeLapCount +=
							Mathf.Clamp(gaugeVal / (float) lapNextLvGaugeVal, 0f, 1f);
					}
					else
					{
						getGaugeLapCount += 1f;
					}

					rest -= gaugeVal;
					lvUpCount++;
				}
				else
				{
					getGaugeLapCount += Mathf.Clamp(rest / (float) lapNextLvGaugeVal, 0f, 1f);
					rest = 0;
				}
			}

			_gaugeLapCount = getGaugeLapCount;
		}

		private void LevelUp()
		{
			_lapLvUpCount++;
			_level.text = (_oldPcLv + _lapLvUpCount).ToString();
			if (!ExpHudController.Instance.isSoundStop)
			{
				AkSoundEngine.PostEvent("Play_BGM30_LEVELUP", Singleton<CamController>.Instance.Camera.gameObject);
			}
			_lvUpAnimator.SetTrigger("LvUp");
		}

		public IEnumerator ExpGaugeAnimation()
		{
			if (!gameObject.activeSelf)
			{
				Hide();
				yield break;
			}
			
			float getGaugeValue = 0f;
			float time = 0f;
			do
			{
				// Read every frame, so exp merged mid-animation lengthens the run and resets the
				// finished flags below.
				var duration = _gaugeLapCount * ExpHudController.Instance.GAUGE_ANIM_DURATION;
				time = Mathf.Clamp(time + TimeManager.RealDeltaTime, 0, duration);

				if (time >= duration)
				{
					_isPlayAnimation = false;
					_keepShowTime += TimeManager.RealDeltaTime;
					if (_keepShowTime > ExpHudController.Instance.KEEP_SHOW_TIME)
					{
						_isCompleted = true;
					}
				}
				else
				{
					if (_isShow)
					{
						_isPlayAnimation = true;
						_keepShowTime = 0f;
						_isCompleted = false;
					}
				}

				// Pinning the lap count at zero makes duration zero, so the run finishes.
				if (_oldPcLv + _lapLvUpCount >= _humanEntity.LevelMax)
				{
					_gauge.fillAmount = 1;
					_gaugeLapCount = 0;
				}
				else
				{
					// A zero lap count would give 0/0, so the gauge value stays at zero and no
					// level-up fires in that case.
					getGaugeValue = duration > 0f ? Mathf.Clamp(time / duration * _gaugeLapCount, 0f, _gaugeLapCount) : 0f;

					// If two laps are crossed in one frame, LevelUp fires once per frame until the
					// count catches up.
					if (_startValue + getGaugeValue >= _lapLvUpCount + 1)
					{
						LevelUp();
					}

					// The fill shows progress within the current level.
					_gauge.fillAmount = (_startValue + getGaugeValue) % 1;
				}
				yield return null;
			} while (_isShow);
		}

		/// <summary>
		/// Ends the animation loop and lets the controller's completion check pass.
		/// </summary>
		public void Hide()
		{
			_isShow = false;
			_isPlayAnimation = false;
			_isCompleted = true;
		}
		
		public class StartExpParam
		{
			public HumanEntity humanEntity;
			public int totalExp;
			public int oldLv;
			public bool isDead;
		}
	}
}
