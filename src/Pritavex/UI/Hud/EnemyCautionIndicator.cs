/*
 * Drives the caution HUD each frame from the highest caution level among living enemies, or from
 * the maximum during war, setting the bar fill and the In, Max and Out animator triggers. It
 * raises the target-line tutorial flag when that level rises across a tenth of the maximum. It
 * also keeps three encounter sound loops running, one each for IsSonz enemies, wanted enemies and
 * all others, each with an RTPC set to its highest caution level. A counter lets callers hide the
 * indicator.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI.Hud
{
	public class EnemyCautionIndicator : Singleton<EnemyCautionIndicator>
	{
		private const string TRIGGER_IN = "In";
		private const string TRIGGER_OUT = "Out";
		private const string TRIGGER_MAX = "Max";
		private const string BOOL_IN_BATTLE = "InBattle";
		private const string STATE_ON = "On";
		private const string STATE_OFF = "Off";
		/// <summary>
		/// Fraction of the maximum caution level at which the tutorial flag is raised.
		/// </summary>
		private const float TUTORIAL_THRESHOLD = 0.1f;
		
		[SerializeField] private CanvasGroup _canvasGroup = null;
		[SerializeField] private Animator _animator = null;
		[SerializeField] private Image[] _bars = null;

		/// <summary>
		/// Scratch lists that UpdateSound clears and refills each frame. The InC lists hold living
		/// enemies in the CAUTION state, and the InW lists hold enemies from
		/// BattleManager.GetEnemies.
		/// </summary>
		private List<EnemyBattleBrain> enemiesInC = new List<EnemyBattleBrain>(Const.ENEMY_CAPACITY);
		private List<EnemyBattleBrain> enemiesInW = new List<EnemyBattleBrain>(Const.ENEMY_CAPACITY);
		private List<EnemyBattleBrain> sonzInC = new List<EnemyBattleBrain>(Const.ENEMY_CAPACITY);
		private List<EnemyBattleBrain> sonzInW = new List<EnemyBattleBrain>(Const.ENEMY_CAPACITY);
		private List<EnemyBattleBrain> wantedInC = new List<EnemyBattleBrain>(Const.ENEMY_CAPACITY);
		private List<EnemyBattleBrain> wantedInW = new List<EnemyBattleBrain>(Const.ENEMY_CAPACITY);
		private List<EnemyBattleBrain> normalInC = new List<EnemyBattleBrain>(Const.ENEMY_CAPACITY);
		private List<EnemyBattleBrain> normalInW = new List<EnemyBattleBrain>(Const.ENEMY_CAPACITY);
		
		private int _forceHide;
		/// <summary>
		/// Last frame's caution rate, kept so the tutorial check fires only on an upward crossing.
		/// </summary>
		private float _lastCautionLevelRate;

		private bool _playingNormal;
		private bool _playingWanted;
		private bool _playingSoNs;
		
		private void Update()
		{
			// Any unreleased RequestHide keeps the indicator invisible.
			_canvasGroup.alpha = _forceHide > 0 ? 0 : 1;

			_animator.SetBool(BOOL_IN_BATTLE, BattleManager.IsInWar);
			
			float cautionLevel;
			// During war the gauge is full whatever the individual AI levels are.
			if (BattleManager.IsInWar)
			{
				cautionLevel = EnemyAiController.MAX_CAUTION_LEVEL;
			}
			else
			{
				IReadOnlyList<EnemyBattleBrain> enemies = BattleBrainBase.Enemies;
				cautionLevel = 0;
				for (int i = 0; i < enemies.Count; ++i)
				{
					EnemyBattleBrain enemy = enemies[i];
					if (enemy.IsDead)
					{
						continue;
					}

					if (enemy.GetBrain().GetAi().CautionLevel > cautionLevel)
					{
						cautionLevel = enemy.GetBrain().GetAi().CautionLevel;
					}
				}
			}
			
			foreach (Image bar in _bars)
			{
				bar.fillAmount = cautionLevel / EnemyAiController.MAX_CAUTION_LEVEL;
			}

			// Off moves to In once caution appears; On moves to Max in war, or to Out when caution
			// falls to zero.
			if (_animator.GetCurrentAnimatorStateInfo(0).IsName(STATE_OFF) && cautionLevel > 0)
			{
				_animator.SetTrigger(TRIGGER_IN);
			}

			if (_animator.GetCurrentAnimatorStateInfo(0).IsName(STATE_ON))
			{
				if (BattleManager.IsInWar)
				{
					_animator.SetTrigger(TRIGGER_MAX);
				}
				else if (cautionLevel <= 0)
				{
					_animator.SetTrigger(TRIGGER_OUT);
				}
			}
			
			UpdateSound();
			
			// notify about caution to AIM/TARGET LINE
			float cautionLevelRate = cautionLevel / EnemyAiController.MAX_CAUTION_LEVEL;
			// A rate of 0.08 last frame and 0.12 now sets the flag, but 0.12 again next frame does
			// not, and neither does a jump straight to full caution. The flag is set only while it
			// still reads NotUsed.
			if (_lastCautionLevelRate < TUTORIAL_THRESHOLD && TUTORIAL_THRESHOLD <= cautionLevelRate &&
			    cautionLevel < EnemyAiController.MAX_CAUTION_LEVEL && !BattleManager.IsAnyoneActioning() &&
			    AimView.IsOpenable && GameManager.Instance.GetIntegerFlag("SF_TUTORIAL_TARGETLINE") == (int)BattleManager.TutorialTargetLine.NotUsed)
			{
				GameManager.Instance.SetFlag("SF_TUTORIAL_TARGETLINE", (int)BattleManager.TutorialTargetLine.NeedToShow);
			}
			_lastCautionLevelRate = cautionLevelRate;
		}

		private void UpdateSound()
		{
			MmWanted wanteds = MasterManager.Instance.Wanteds;

			enemiesInC.Clear();
			enemiesInW.Clear();
			sonzInC.Clear();
			sonzInW.Clear();
			wantedInC.Clear();
			wantedInW.Clear();
			normalInC.Clear();
			normalInW.Clear();

			IReadOnlyList<EnemyBattleBrain> enemies = BattleBrainBase.Enemies;
			IReadOnlyList<IBattleManagement> enemiesInWar = BattleManager.GetEnemies();
			for (int i = 0; i < enemies.Count; ++i)
			{
				EnemyBattleBrain enemy = enemies[i];
				if (enemy != null && !enemy.IsDead && enemy.GetBrain().GetAi().AiState == EnemyAiController.State.CAUTION)
				{
					enemiesInC.Add(enemy);
				}
			}
			for (int i = 0; i < enemiesInWar.Count; ++i)
			{
				// Every war entry must be an EnemyBattleBrain, or the cast throws.
				enemiesInW.Add((EnemyBattleBrain)enemiesInWar[i]);
			}

			// Each enemy lands in exactly one group: IsSonz first, then wanted by its master
			// OnenessId in the Wanteds table, then normal.
			for (int i = 0; i < enemiesInC.Count; ++i)
			{
				EnemyBattleBrain enemy = enemiesInC[i];
				if (enemy.IsSonz())
				{
					sonzInC.Add(enemy);
				}
			}
			for (int i = 0; i < enemiesInW.Count; ++i)
			{
				EnemyBattleBrain enemy = enemiesInW[i];
				if (enemy.IsSonz())
				{
					sonzInW.Add(enemy);
				}
			}

			UpdatePlayingSound(sonzInC, sonzInW,
				ref _playingSoNs, "Play_EncountSoNs", "Stop_EncountSoNs", "Encount_SoNs");
			
			for (int i = 0; i < enemiesInC.Count; ++i)
			{
				EnemyBattleBrain enemy = enemiesInC[i];
				if (!enemy.IsSonz())
				{
					if (wanteds.Dict.ContainsKey(enemy.GetEntity().MasterData.OnenessId))
					{
						wantedInC.Add(enemy);
					}
				}
			}
			for (int i = 0; i < enemiesInW.Count; ++i)
			{
				EnemyBattleBrain enemy = enemiesInW[i];
				if (!enemy.IsSonz())
				{
					if (wanteds.Dict.ContainsKey(enemy.GetEntity().MasterData.OnenessId))
					{
						wantedInW.Add(enemy);
					}
				}
			}

			UpdatePlayingSound(wantedInC, wantedInW,
				ref _playingWanted, "Play_EncountWanted", "Stop_EncountWanted", "Encount_Wanted");

			for (int i = 0; i < enemiesInC.Count; ++i)
			{
				EnemyBattleBrain enemy = enemiesInC[i];
				if (!sonzInC.Contains(enemy) && !wantedInC.Contains(enemy))
				{
					normalInC.Add(enemy);
				}
			}
			for (int i = 0; i < enemiesInW.Count; ++i)
			{
				EnemyBattleBrain enemy = enemiesInW[i];
				if (!sonzInW.Contains(enemy) && !wantedInW.Contains(enemy))
				{
					normalInW.Add(enemy);
				}
			}
			
			UpdatePlayingSound(normalInC, normalInW,
				ref _playingNormal, "EncountStart", "EncountStop", "Encount");
		}

		/// <summary>
		/// Starts a group's loop when any member is in caution, and stops it only when no member is
		/// in caution or in war, so the loop keeps playing through a battle. The RTPC is the
		/// highest caution level among members in caution, or zero when there are none; levels of
		/// 30 and 70 give 70.
		/// </summary>
		private void UpdatePlayingSound(List<EnemyBattleBrain> inCausion, List<EnemyBattleBrain> inWar,
			ref bool playing, string playEvent, string stopEvent, string rtpc)
		{
			if (inCausion.Count > 0)
			{
				if (!playing)
				{
					playing = true;
					AkSoundEngine.PostEvent(playEvent, Singleton<CamController>.Instance.Camera.gameObject);
				}
			}
			else if (playing && inWar.Count == 0)
			{
				playing = false;
				AkSoundEngine.PostEvent(stopEvent, Singleton<CamController>.Instance.Camera.gameObject);
			}

			float rtpcValue = 0;
			for (int i = 0; i < inCausion.Count; ++i)
			{
				if (inCausion[i].GetBrain().GetAi().CautionLevel > rtpcValue)
				{
					rtpcValue = inCausion[i].GetBrain().GetAi().CautionLevel;
				}
			}
			AkSoundEngine.SetRTPCValue(rtpc, rtpcValue);
		}
		
		/// <summary>
		/// Counted so that nested hides pair with releases; the canvas object is deactivated at
		/// once.
		/// </summary>
		public void RequestHide([CallerFilePath]string filePath = "")
		{
			_forceHide++;
			_canvasGroup.gameObject.SetActive(false);
		}

		public void ReleaseHide([CallerFilePath]string filePath = "")
		{
			_forceHide--;
			// Shown again only once every request has been released.
			_canvasGroup.gameObject.SetActive(_forceHide <= 0);
		}
	}
}
