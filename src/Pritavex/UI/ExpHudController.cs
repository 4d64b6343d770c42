/*
 * Shows experience gains in four HUD slots, one award at a time. ReserveShowHud either merges an
 * award into the display on screen or queues a snapshot of each member. ShowHud sets the slots
 * from the head entry and slides in, the gauges start at the keepShow state, and KeepShow waits
 * for every slot. After SlideOut, HideCompleted removes the head and shows the next entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Character;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;
using ExpHud = Pritavex.UI.Hud.ExpHud;

namespace Pritavex.UI
{
	public class ExpHudController : Singleton<ExpHudController>
	{
		/// <summary>
		/// _queue[0] is the award on screen, and only HideCompleted removes it.
		/// </summary>
		private static List<Queue> _queue = new List<Queue>();
		
		[SerializeField] private float _keepShowTime = 1f;
		public float KEEP_SHOW_TIME
		{
			get { return _keepShowTime; }
		}

		[SerializeField] private float _GaugeAnimDuration = 1f;
		public float GAUGE_ANIM_DURATION
		{
			get { return _GaugeAnimDuration; }
		}

		[SerializeField] private UiCameraController _uiCamera;

		[SerializeField] private UnityEngine.Animator _hudAnim;
		/// <summary>
		/// Slot i shows party member i, and slot 3 shows the member from GetDogPartyMembers.
		/// </summary>
		[SerializeField] private ExpHud[] _expHud = new ExpHud[4];
		
		private int _reserveExp;
		private bool _isPlaySound;
		private bool _isShow;
		/// <summary>
		/// Set from SlideOut until HideCompleted, so awards arriving then are queued rather than
		/// merged into slots that are closing.
		/// </summary>
		private bool _playHideAnimation;

		private int _soundStopRequestCount;
		public bool isSoundStop
		{
			get { return _soundStopRequestCount > 0; }
		}

		/// <summary>
		/// Holds one award's exp plus each slot's state at the moment it was reserved; a null slot
		/// means no member.
		/// </summary>
		private class Queue
		{
			public int addExp;
			public ExpHud.StartExpParam[] startExpParam = new ExpHud.StartExpParam[4];
		}

		/// <summary>
		/// Merges only when nothing is closing, the shown entry is the only one, and the party
		/// still matches it. With 100 shown, a further 50 makes each living slot show 150; in any
		/// other case the award waits in the queue.
		/// </summary>
		public void ReserveShowHud(int exp)
		{
			if (!_isShow)
			{
				AddQueue(exp);
				ShowHud();
			}
			else
			{
				if (_playHideAnimation || _queue.Count() != 1 || PartyMemberMismatchingConfirmation())
				{
					AddQueue(exp);
				}
				else
				{
					UpdateExp(exp);
				}
			}
			
		}

		private void ShowHud()
		{
			if (_queue.Count == 0)
			{
				return;
			}
			
			_isShow = true;
			
			for (int i = 0; i < _expHud.Length; i++)
			{
				if (_queue[0].startExpParam[i] != null && !_queue[0].startExpParam[i].isDead)
				{
					// The slot must be active before UpdateExp, which ignores inactive slots.
					_expHud[i].gameObject.SetActive(true);
					_expHud[i].InitExpHud(_queue[0].startExpParam[i]);
					_expHud[i].UpdateExp(_queue[0].addExp);
				}
				else
				{
					_expHud[i].gameObject.SetActive(false);
				}
			}
			
			PlaySound();
			_hudAnim.SetTrigger("SlideIn");
			StartCoroutine(WaitAnimation(_hudAnim, "keepShow", StartExpGauge));
		}

		/// <summary>
		/// A dead member still gets an entry, flagged isDead. When there is nobody in the party and
		/// no companion, nothing is queued.
		/// </summary>
		private void AddQueue(int exp)
		{
			Queue queue = new Queue();
			bool isEmpty = true;

			IReadOnlyList<HumanEntity> partyMembers = GameManager.Instance.GetAllPartyMembers(false);
			for (int i = 0; i < partyMembers.Count; i++)
			{
				if (partyMembers[i] != null)
				{
					queue.startExpParam[i] = _expHud[i].SetUpExpParam(partyMembers[i]);
					isEmpty = false;
				}
			}
			
			HumanEntity dogParty = GameManager.Instance.GetDogPartyMembers();
			if (dogParty != null)
			{
				queue.startExpParam[3] = _expHud[3].SetUpExpParam(dogParty);
				isEmpty = false;
			}

			queue.addExp = exp;

			if (!isEmpty)
			{
				_queue.Add(queue);
			}
		}

		/// <summary>
		/// Members with no HP add zero, so their totals stay fixed.
		/// </summary>
		private void UpdateExp(int exp)
		{
			IReadOnlyList<HumanEntity> partyMembers = GameManager.Instance.GetAllPartyMembers(false);
			for (int i = 0; i < partyMembers.Count; i++)
			{
				if (partyMembers[i].Hp > 0)
				{
					_expHud[i].UpdateExp(exp);
				}
				else
				{
					_expHud[i].UpdateExp(0);
				}
			}
			HumanEntity dogParty = GameManager.Instance.GetDogPartyMembers();
			if (dogParty != null)
			{
				if (dogParty.Hp > 0)
				{
					_expHud[3].UpdateExp(exp);
				}
				else
				{
					_expHud[3].UpdateExp(0);
				}
			}
		}

		private void StartExpGauge()
		{
			for (int i = 0; i < _expHud.Length; i++)
			{
				if (_queue[0].startExpParam[i] != null && !_queue[0].startExpParam[i].isDead)
				{
					StartCoroutine(_expHud[i].ExpGaugeAnimation());	
				}
			}
			
			StartCoroutine(KeepShow());
		}

		/// <summary>
		/// Exits only when every slot is completed. Slots not started this round already count as
		/// completed, because the field starts true and Hide sets it.
		/// </summary>
		private IEnumerator KeepShow()
		{
			while (true)
			{
				if (_expHud.All(element => !element.IsPlayAnimation))
				{
					StopSound();
				}
				yield return null;
				if (_expHud.All(element => element.IsCompleted))
				{
					break;
				}
			}
			
			_playHideAnimation = true;
			
			foreach (var hud in _expHud)
			{
				hud.Hide();
			}
			
			StopSound();
			
			_hudAnim.SetTrigger("SlideOut");
			yield return WaitAnimation(_hudAnim, "keepHide", HideCompleted);
		}

		/// <summary>
		/// _isShow stays true while entries remain, so new awards keep queueing behind them.
		/// </summary>
		private void HideCompleted()
		{
			_playHideAnimation = false;
			_queue.Remove(_queue[0]);
			if (_queue.Count > 0)
			{
				ShowHud();
			}
			else
			{
				_isShow = false;
			}
		}

		/// <summary>
		/// The 0.1 s unscaled wait gives a just-set trigger time to move the animator off its
		/// current state before layer 0 is polled.
		/// </summary>
		private IEnumerator WaitAnimation(Animator animator, string finalState, UnityAction done = null)
		{
			yield return new WaitForSecondsRealtime(0.1f);
			
			yield return new WaitWhile(() => !animator.GetCurrentAnimatorStateInfo(0).IsName(finalState));
			
			done?.Invoke();
		}

		/// <summary>
		/// True when the number of slots showing differs from the living members plus a living
		/// companion, or when a slot's entity differs from the one now at its index. A member who
		/// has revived since reservation gives four living against three shown, so the award is
		/// queued.
		/// </summary>
		private bool PartyMemberMismatchingConfirmation()
		{
			bool result = false;
			
			IReadOnlyList<HumanEntity> partyMembers = GameManager.Instance.GetAllPartyMembers(false);
			HumanEntity dogParty = GameManager.Instance.GetDogPartyMembers();

			int bringExpHud = _expHud.Where(hud => hud.IsShow).Count();
			int partyMemberCount = partyMembers.Where(human => human.Hp > 0).Count();
			int dogPartyCount = (dogParty != null && dogParty.Hp > 0) ? 1 : 0;

			if ((partyMemberCount + dogPartyCount) == bringExpHud)
			{
				for (int i = 0; i < partyMembers.Count; i++)
				{
					if (_queue[0].startExpParam[i] != null && partyMembers[i] != _queue[0].startExpParam[i].humanEntity)
					{
						result = true;
						break;
					}
				}

				if (_queue[0].startExpParam[3] != null && dogParty != _queue[0].startExpParam[3].humanEntity)
				{
					result = true;
				}
			}
			else
			{
				result = true;
			}
			
			return result;
		}

		private void PlaySound()
		{
			if (!_isPlaySound && !isSoundStop)
			{
				AkSoundEngine.PostEvent("Play_ExpCount", Singleton<CamController>.Instance.Camera.gameObject);
				_isPlaySound = true;
			}
		}

		private void StopSound()
		{
			if (_isPlaySound)
			{
				AkSoundEngine.PostEvent("Stop_ExpCount", Singleton<CamController>.Instance.Camera.gameObject);
				_isPlaySound = false;
			}
		}
		
		/// <summary>
		/// Keeps only the head entry and hides all slots, so a running KeepShow ends and slides
		/// out.
		/// </summary>
		public void ForceHide()
		{
			if (_queue.Count > 1)
			{
				_queue.RemoveRange(1, _queue.Count - 1);
			}

			foreach (ExpHud hud in _expHud)
			{
				hud.Hide();
			}

			StopSound();
		}
		
		public void RequestSoundStop()
		{
			_soundStopRequestCount++;
			StopSound();
		}

		/// <summary>
		/// Clamped so the count never goes negative; releasing does not restart the sound.
		/// </summary>
		public void ReleaseSoundStop()
		{
			_soundStopRequestCount--;
			if (_soundStopRequestCount <= 0)
			{
				_soundStopRequestCount = 0;
			}
		}
	}
}
