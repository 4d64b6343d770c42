/*
 * Shows the sub- or mini-quest progress panel for one cleared bit and one released bit. Open reads
 * the quest's flags, picks a message index and whether to change the quest's active state, and
 * then loads the prefab and calls Init, unless a mini quest has nothing to report. Init sets the
 * texts and starts Exec. Exec plays the in animation, the optional stamp and the out animation,
 * then writes the flags, grants rewards, applies the activation change and destroys the panel.
 * CleanUp and SetVisible act on the static current instance, and IsEnd reads the static _state.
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
	public class QuestFieldSub : MonoBehaviour
	{
		static QuestFieldSub _instance;
		/// <summary>
		/// Set by CleanUp and cleared by Open; a load that completes after CleanUp destroys its new
		/// panel at once.
		/// </summary>
		static bool _force_exit;

		[SerializeField]
		private Animator _main_anim;

		[SerializeField]
		private Animator _clear_anim;

		[SerializeField]
		private TextMeshProUGUI _title_text;

		[SerializeField]
		private TextMeshProUGUI _situation_text;

		MmQuestGuide.Param _quest;
		bool _complete;
		/// <summary>
		/// A value of zero or below means no bit; Exec checks for greater than zero.
		/// </summary>
		int _release_bit;
		int _clear_bit;
		/// <summary>
		/// Whether Exec calls ActivateQuest, and the value it passes.
		/// </summary>
		bool _follow_request;
		bool _follow_value;

		string _msgId;

		/// <summary>
		/// Local Y saved by Init, so SetVisible can restore the position.
		/// </summary>
		float _defaultLocalPosY;
		bool _hide_request = false;

		void Start()
		{
		}

		/// <summary>
		/// While hidden, the panel is moved to local Y 480 every frame instead of being
		/// deactivated, so Exec's coroutines keep running.
		/// </summary>
		void Update()
		{
			if (_hide_request)
			{
				Vector3 pos = gameObject.transform.localPosition;
				pos.y = 480.0f;
				gameObject.transform.localPosition = pos;
			}
		}


		void OnDestroy()
		{
			StopAllCoroutines();
			_state = State.Done;
			if (_instance)
			{
				_instance = null;
			}
			Addressables.Release(_prefab);
			_prefab = null;
		}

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

			yield return new WaitForSeconds(1.0f);

			if (_complete)
			{
				_clear_anim.SetTrigger("ClearEffect");
				yield return StartCoroutine(WaitEndAnim(_clear_anim, "QFSubStamp_On"));

			}

			yield return new WaitForSeconds(1.0f);

			_main_anim.SetTrigger("Out");

			yield return StartCoroutine(WaitEndAnim(_main_anim, "MenuOut"));

			// Unlike the main panel, this one writes its flags only after the out animation; the
			// checkpoint reward comes before the quest reward.
			if (_clear_bit > 0)
			{
				QuestFlagManager.Instance.SetQuestClearFlag(_quest.QuestId, _clear_bit, true);
				QuestField.GetRewardList(_quest.GetCheckPoint(_clear_bit).Rewards);
			}
			if (_release_bit > 0)
			{
				QuestFlagManager.Instance.SetQuestReleaseFlag(_quest.QuestId, _release_bit, true);
			}

			// NOTE: サブクエスト進行度上げ(終了時)
			QuestFlagManager.Instance.SetQuestReleaseFlag(_quest.QuestId, 0, true);
			if (_complete)
			{
				QuestFlagManager.Instance.SetQuestClearFlag(_quest.QuestId, 0, true);
				QuestField.GetReward(_quest);
			}


			if (_follow_request)
			{
				GameManager.Instance.ActivateQuest(_quest.QuestId, _follow_value);
			}

			GameObject.Destroy(gameObject);
		}

		void Init()
		{
			_title_text.text = _quest.QuestName;

			var message = MasterManager.Instance.MessageTexts.Find(_msgId);
			_situation_text.text = message.TextSelectLanguage;

			_defaultLocalPosY = gameObject.transform.localPosition.y;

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

		/// <summary>
		/// Destroying the live panel runs OnDestroy, which sets Done; the flag makes a load still
		/// in flight destroy its panel on arrival.
		/// </summary>
		public static void CleanUp()
		{
			if (_instance != null)
			{
				Destroy(_instance.gameObject);
			}
			_force_exit = true;
		}

		/// <summary>
		/// Hiding sets a flag that Update applies each frame, and showing clears it and restores
		/// the saved Y at once.
		/// </summary>
		public static void SetVisible(bool visible)
		{
			if (_instance != null)
			{
				_instance._hide_request = !visible;
				if (visible)
				{
					Vector3 pos = _instance.gameObject.transform.localPosition;
					pos.y = _instance._defaultLocalPosY;
					_instance.gameObject.transform.localPosition = pos;
				}
			}
		}

		public static void Open(MmQuestGuide.Param quest,
								int clear_bit,
								int release_bit,
								bool complete)
		{
			_force_exit = false;
			_state = State.Preparation;

			// Row 0 holds the sub-quest messages and row 1 the mini-quest messages, with columns
			// taken from msgIdNo; the first mini entry is never read, because a mini quest with
			// index 0 returns before loading.
			string[,] msg = 
				{ { "quest_Sub_Situation_UI_010_010",
					"quest_Sub_Situation_UI_010_020",
					"quest_Sub_Situation_UI_010_030",
					"quest_Sub_Situation_UI_010_040" },
				  { "",
					"quest_Mini_Situation_UI_010_010",
					"quest_Mini_Situation_UI_010_020",
					"quest_Mini_Situation_UI_010_030" } };

			bool not_clear = false;

			// not_clear becomes true if any checkpoint other than bit 0 is released but not yet
			// cleared; the new release bit counts only if its flag is already set, since Exec
			// writes the flag later.
			foreach (var cp_mst in quest.CheckPoints)
			{
				if (cp_mst.Bit == 0)
				{
					continue;
				}

				if (QuestFlagManager.Instance.GetQuestReleaseFlag(quest.QuestId, cp_mst.Bit) &&
					QuestFlagManager.Instance.GetQuestClearFlag(quest.QuestId, cp_mst.Bit) == false)
				{
					not_clear = true;
					break;
				}
			}

			int msgIdNo = 0;

			bool follow_request = false;
			bool follow_value = false;

			// Example: clear_bit 2 and release_bit 3, not complete, give 2; release_bit alone
			// gives 2 only when not_clear holds, and otherwise 0.
			if (complete)
			{
				msgIdNo = 3;
			}
			else if (clear_bit > 0)
			{
				if (release_bit > 0)
				{
					msgIdNo = 2;
				}
				else 
				{
					msgIdNo = 1;
				}
			}
			else if (release_bit > 0)
			{
				if (not_clear)
				{
					msgIdNo = 2;
				}
			}

			// With index 0, a mini quest shows nothing and IsEnd is true again at once, while a
			// sub quest still shows and becomes active.
			if (msgIdNo == 0)
			{
				if (quest.questType == MmQuestGuide.QuestGuideType.MINI)
				{
					_state = State.None;
					return;
				}

				follow_request = true;
				follow_value = true;
			}

			if (msgIdNo == 3)
			{
				follow_request = true;
				follow_value = false;
			}

			AssetUtils.LoadAsset<GameObject>("QuestField_Sub",
				(prefab) =>
				{
					_prefab = prefab;

					var anchor = GameObject.Find("Canvas - ScreenOverlay");
					GameObject obj = GameObject.Instantiate(prefab, anchor.transform);
					_instance = obj.GetComponent<QuestFieldSub>();

					if (_force_exit)
					{
						GameObject.Destroy(_instance.gameObject);
						return;
					}

					// Mini quests read row 1 and all other quest types read row 0.
					_instance._msgId = msg[(quest.questType == MmQuestGuide.QuestGuideType.MINI) ? 1 : 0, msgIdNo];

					_instance._quest = quest;
					_instance._complete = complete;
					_instance._clear_bit = clear_bit;
					_instance._release_bit = release_bit;
					_instance._follow_request = follow_request;
					_instance._follow_value = follow_value;

					_instance.Init();

					_state = State.Run;
				},
				// ゲーム終了時まで解放しない
				selfManagement: true);
		}

		public static void Open(string questId,
								int clear_bit,
								int release_bit,
								bool complete = false)
		{
			var MasterManager = Pritavex.Core.Singleton<Pritavex.Core.MasterManager>.Instance;
			MmQuestGuide.Param quest = MasterManager.QuestGuides.Find(questId);
			Open(quest,
				 clear_bit,
				 release_bit,
				 complete);
		}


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
