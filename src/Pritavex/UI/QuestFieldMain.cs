/*
 * Shows the main-quest progress panel. Open loads the prefab asynchronously, sets the quest's
 * bit-0 release flag, hands over the newly cleared and newly released checkpoint bits, and calls
 * Init. Init fills list rows from the current flags, keeps only the bits that still need
 * animating, picks the situation message, changes the quest's active state and starts Exec. Exec
 * plays the in animation, the clear effects, the new rows and the completion stamp, writing flags
 * as each one plays. It then waits, plays the out animation, grants rewards and destroys the
 * panel, while callers poll IsEnd on the static _state until OnDestroy sets it to Done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using TMPro;
using Pritavex.Library;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.UI
{
	public class QuestFieldMain : MonoBehaviour
	{
		/// <summary>
		/// Set in Open's load callback and cleared in OnDestroy; a single static field, so it
		/// tracks only the latest panel.
		/// </summary>
		static QuestFieldMain _instance;

		[SerializeField]
		private Animator _main_anim;

		[SerializeField]
		private Animator _clear_anim;

		[SerializeField]
		private TextMeshProUGUI _title_text;

		[SerializeField]
		private TextMeshProUGUI _situation_text;

		[SerializeField]
		private GameObject[] _list_obj;

		private Animator[] _list_anim;

		private TextMeshProUGUI[] _list_text;

		MmQuestGuide.Param _quest;
		/// <summary>
		/// These start as the lists passed to Open, and Init then replaces both with only the bits
		/// that Exec must animate.
		/// </summary>
		List<int> _release_bits;
		List<int> _clear_bits;
		/// <summary>
		/// List row index for each entry of _clear_bits, in the same order, so Exec pairs them by
		/// position i.
		/// </summary>
		List<int> _clear_no;
		bool _complete;

		/// <summary>
		/// Count of rows filled by Init; Exec appends the newly released rows starting at this
		/// index.
		/// </summary>
		int _use_list_num;

		void Start()
		{
		}

		void Update()
		{
		}

		void OnDestroy()
		{
			_state = State.Done;
			if (_instance)
			{
				_instance = null;
			}
			Addressables.Release(_prefab);
			_prefab = null;
		}

		/// <summary>
		/// First waits for layer 0 to enter the named state, then for its normalized time to reach
		/// 1, so the wait does not end on the state that was playing before the trigger.
		/// </summary>
		private IEnumerator WaitEndAnim(Animator anim, string state_name)
		{
			while (anim.GetCurrentAnimatorStateInfo(0).IsName(state_name) == false)
				yield return null;

			while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
				yield return null;
		}


		private IEnumerator Exec()
		{
			_main_anim.SetTrigger("In");

			yield return StartCoroutine(WaitEndAnim(_main_anim, "MenuIn"));

			// All clear effects start in the same frame, and only the first row's animation is
			// awaited.
			if (_clear_no.Count > 0)
			{
				for (int i = 0; i < _clear_no.Count; i++)
				{
					_list_anim[_clear_no[i]].SetTrigger("ClearEffect");
					QuestFlagManager.Instance.SetQuestClearFlag(_quest.QuestId, _clear_bits[i], true);

				}

				yield return StartCoroutine(WaitEndAnim(_list_anim[_clear_no[0]], "QuestFieldContents_Clear"));
			}

			if (_release_bits.Count > 0)
			{
				// Example: with 5 rows, 3 in use and 4 new bits, rows 3 and 4 are shown, and the
				// last two bits get no row and no release flag.
				int row = _use_list_num;

				for (int i = 0; i < _release_bits.Count; i++)
				{
					if (row == _list_obj.Length)
					{
						break;
					}
					_list_obj[row].SetActive(true);
					QuestFlagManager.Instance.SetQuestReleaseFlag(_quest.QuestId, _release_bits[i], true);

					// The bit value is used directly as an index into CheckPoints.
					ICheckPointMaster cp_mst = _quest.CheckPoints[_release_bits[i]];
					_list_text[row].text = cp_mst.QuestName;

					_list_anim[row].SetTrigger("In");

					row++;
				}

				// Waits only on the first new row, and only when at least one row was added.
				int now_num = _use_list_num;
				_use_list_num = row;
				if (now_num < row)
				{
					yield return StartCoroutine(WaitEndAnim(_list_anim[now_num], "QuestFieldContents_On"));
				}
			}
			if (_complete)
			{
				// Bit 0 stands for the quest as a whole, as in QuestListElement.IsCleared.
				QuestFlagManager.Instance.SetQuestClearFlag(_quest.QuestId, 0, true);

				_clear_anim.SetTrigger("ClearEffect");
				yield return StartCoroutine(WaitEndAnim(_clear_anim, "QFMainStamp_On"));
			}

			yield return new WaitForSeconds(2.0f);

			_main_anim.SetTrigger("Out");

			yield return StartCoroutine(WaitEndAnim(_main_anim, "MenuOut"));

			// Rewards are granted only after the out animation, with checkpoint rewards first and
			// the quest reward last.
			if (_clear_no.Count > 0)
			{
				for (int i = 0; i < _clear_no.Count; i++)
				{
					QuestField.GetRewardList(_quest.GetCheckPoint(_clear_bits[i]).Rewards);
				}
			}

			if (_complete)
			{
				QuestField.GetReward(_quest);
			}


			GameObject.Destroy(gameObject);
		}

		void Init()
		{
			_list_anim = new Animator[_list_obj.Length];
			_list_text = new TextMeshProUGUI[_list_obj.Length];

			for (int i = 0; i < _list_obj.Length; i++)
			{
				_list_anim[i] = _list_obj[i].GetComponent<Animator>();
				// Each row needs a child named Text_Contents01 that has a TextMeshProUGUI;
				// otherwise Find returns null and this line throws.
				_list_text[i] = _list_obj[i].transform.Find("Text_Contents01").gameObject.GetComponent<TextMeshProUGUI>();
			}

			_title_text.text = _quest.QuestName;

			int index = 0;
			List<int> release_bits = new List<int>();
			List<int> clear_bits = new List<int>();
			_clear_no = new List<int>();
			bool not_clear = false;

			// Skips bit 0. A bit in the passed release list but not in the clear list is queued
			// for Exec and gets no row yet. Otherwise, a checkpoint whose release flag is already
			// set takes the next row: a passed clear bit shows On and is queued for ClearEffect,
			// an already cleared one shows Cleared, and the rest show On and set not_clear. The
			// walk stops when the rows run out.
			foreach (var cp_mst in _quest.CheckPoints)
			{
				if (cp_mst.Bit == 0)
				{
					continue;
				}
				bool current_bit_release = false;
				foreach (int rel_bit in _release_bits)
				{
					if (rel_bit == cp_mst.Bit)
					{
						current_bit_release = true;
						break;
					}
				}
				bool current_bit_clear = false;
				foreach (int clear_bit in _clear_bits)
				{
					if (clear_bit == cp_mst.Bit)
					{
						current_bit_clear = true;
						break;
					}
				}
				if (current_bit_release && (current_bit_clear == false))
				{
					release_bits.Add(cp_mst.Bit);
				}
				else if (QuestFlagManager.Instance.GetQuestReleaseFlag(_quest.QuestId, cp_mst.Bit))
				{
					_list_text[index].text = cp_mst.QuestName;
					if (current_bit_clear)
					{
						clear_bits.Add(cp_mst.Bit);
						_clear_no.Add(index);
						_list_anim[index].SetTrigger("On");
					}
					else if (QuestFlagManager.Instance.GetQuestClearFlag(_quest.QuestId, cp_mst.Bit))
					{
						_list_anim[index].SetTrigger("Cleared");
					}
					else
					{
						not_clear = true;
						_list_anim[index].SetTrigger("On");
					}
					index++;
					if (index == _list_obj.Length)
					{
						break;
					}
				}
			}

			_use_list_num = index;

			// A passed clear bit whose release flag is unset, or that falls past the last row, is
			// dropped here and never gets its clear flag or reward.
			_clear_bits = clear_bits;

			_release_bits = release_bits;

			while (index < _list_obj.Length)
			{
				_list_obj[index].SetActive(false);
				index++;
			}

			// Example: if the quest is not complete and one bit is cleared, the result is _020, or
			// _030 if there is also a new release. New releases alone give _030 only when a shown
			// row is still uncleared; otherwise _010 stays.
			string msg_id = "quest_Main_Situation_UI_010_010";
			if (_complete)
			{
				msg_id = "quest_Main_Situation_UI_010_040";
			}
			else if (_clear_bits.Count > 0)
			{
				if (_release_bits.Count > 0)
				{
					msg_id = "quest_Main_Situation_UI_010_030";
				}
				else
				{
					msg_id = "quest_Main_Situation_UI_010_020";
				}
			}
			else if (_release_bits.Count > 0)
			{
				if (not_clear)
				{
					msg_id = "quest_Main_Situation_UI_010_030";
				}
			}

			var message = MasterManager.Instance.MessageTexts.Find(msg_id);
			_situation_text.text = message.TextSelectLanguage;

			// Only _010 and _040 touch the quest's active state: _010 activates it and _040
			// deactivates it.
			if (msg_id == "quest_Main_Situation_UI_010_010")
			{
				GameManager.Instance.ActivateQuest(_quest.QuestId, true);
			}
			else if (msg_id == "quest_Main_Situation_UI_010_040")
			{
				GameManager.Instance.ActivateQuest(_quest.QuestId, false);
			}

			StartCoroutine(Exec());

		}

		enum State
		{
			None,
			Preparation,
			Run,
			Done,
		}
		static State _state = State.None;

		static GameObject _prefab;

		public static void Open(MmQuestGuide.Param quest,
								List<int> clear_bits,
								List<int> release_bits,
								bool complete = false)
		{
			// Preparation covers the asynchronous load, so IsEnd returns false from this call
			// onward.
			_state = State.Preparation;

			AssetUtils.LoadAsset<GameObject>("QuestField_Main",
				(prefab) =>
				{
					_prefab = prefab;

					var anchor = GameObject.Find("Canvas - ScreenOverlay");
					GameObject obj = GameObject.Instantiate(prefab, anchor.transform);

					// NOTE: メインクエスト進行度上げ(開始時)
					QuestFlagManager.Instance.SetQuestReleaseFlag(quest.QuestId, 0, true);
					_instance = obj.GetComponent<QuestFieldMain>();

					_instance._quest = quest;
					_instance._clear_bits = clear_bits;
					_instance._release_bits = release_bits;
					_instance._complete = complete;

					// The fields must be assigned first, because Init reads them and starts Exec.
					_instance.Init();

					_state = State.Run;
				},
				// ゲーム終了時まで解放しない
				selfManagement: true);
		}

		public static void Open(string questId,
								List<int> clear_bits,
								List<int> release_bits,
								bool complete = false)
		{
			var MasterManager = Pritavex.Core.Singleton<Pritavex.Core.MasterManager>.Instance;
			MmQuestGuide.Param quest = MasterManager.QuestGuides.Find(questId);
			Open(quest,
				 clear_bits,
				 release_bits,
				 complete);
		}


		/// <summary>
		/// True before any Open and after the panel is destroyed; false while the prefab loads or
		/// Exec runs.
		/// </summary>
		public static bool IsEnd()
		{
			switch (_state)
			{
				case State.None: return true;
				case State.Preparation: return false;
				case State.Run: return false;
				case State.Done: return true;
			}
			return true;
		}

	}

}
