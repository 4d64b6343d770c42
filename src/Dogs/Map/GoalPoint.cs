/*
 * Handles the dungeon goal. Once master data and GameManager are ready, Start shows one of two
 * object sets depending on whether this is the last floor, and it enables the collider and the
 * minimap marker only on the last floor. OnInteract may first show a normal or hard tutorial, then
 * runs IntaractAction. On the last floor, IntaractAction opens either a confirm dialog or an OK
 * dialog, depending on the goal terms. Confirming ends the quest and hands GoalCallBack to the
 * clear HUD. Update redraws the active effect every frame.
 */
using System.Collections;
using UnityEngine;
using Garvaren.Core;
using Garvaren.UI;
using Dogs.Core;
using Dogs.UI;
using Dogs.Character;

namespace Dogs.Map
{
	public class GoalPoint : MonoBehaviour
	{
		[SerializeField]
		private Collider m_collider;

		[SerializeField]
		private GameObject[] m_onlyLastFloor;

		[SerializeField]
		private GameObject[] m_onlyNotLastFloor;

		[SerializeField]
		private GameObject m_ActiveEffect;

		/// <summary>
		/// A multicast delegate passed to the clear HUD; GoalDialogCallBackYES appends GoalCallBack
		/// to it.
		/// </summary>
		private UnityEngine.Events.UnityAction _goalCallBack;

		/// <summary>
		/// Makes GoalCallBack do its work only once, even if it is invoked again.
		/// </summary>
		private bool _hasGoaled = false;

		private IEnumerator Start()
		{
			yield return new WaitUntil(()=> { return MasterManagerBase.IsLoaded(); });
			yield return new WaitUntil(()=> { return GameManager.IsReady(); });

			var lastFloor = DungeonManager.IsLastFloor();
			foreach (GameObject go in m_onlyLastFloor)
			{
				go.SetActive(lastFloor);
			}
			foreach (GameObject go in m_onlyNotLastFloor)
			{
				go.SetActive(!lastFloor);
			}

			if (m_collider != null)
			{
				// The collider is enabled only on the last floor, and only then is the goal marker
				// added.
				m_collider.enabled = lastFloor;
			}

			if (m_collider.enabled)
			{
				MiniMapController.AddGoalMarker(this.gameObject);
			}

			// The effect starts hidden; on later frames Update sets it again from the goal terms.
			m_ActiveEffect.SetActive(false);
		}

		public void OnInteract()
		{
			// 初回のクエストではスキップ.
			if(DungeonManager.IsFirstQuest())
			{
				return ;
			}

			// The cleared-quest count is compared against 3 below to decide whether the tutorial
			// may appear.
			int clearQuest = FlagManager.GetIntegerFlag("SF_QUEST_010");

			// Any nonzero value of this flag counts as hard mode.
			bool isHardMode  = (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") != 0);

			// クエスト要件チュートリアルグループフラグ参照先.
			string flagName = "F_TUTORIAL_GOALPOINT_OPENED";
			// クリア要件チュートリアル文言儀キー.
			string tutorialKey = "TUTORIAL_GOALPOINT";

			// Hard mode switches both the flag name and the tutorial key to their HARD variants.
			if(!isHardMode)
			{// ノーマル
				// クエスト要件チュートリアルグループフラグ参照先.
				flagName = "F_TUTORIAL_GOALPOINT_OPENED";
				// クエスト要件チュートリアル文言儀キー.
				tutorialKey = "TUTORIAL_GOALPOINT";
			}
			else
			{// ハード
			 	// クエスト要件チュートリアルグループフラグ参照先.
				flagName = "F_TUTORIAL_GOALPOINT_HARD_OPENED";
				// クエスト要件チュートリアル文言儀キー.
				tutorialKey = "TUTORIAL_GOALPOINT_HARD";
			}

			int tutorialGroupFlag = FlagManager.GetIntegerFlag(flagName);

			// With clearQuest 2 and the tutorial flag at 0, the tutorial opens with IntaractAction
			// as its callback; with clearQuest 3, or a nonzero flag, IntaractAction runs at once.
			if(clearQuest < 3 && tutorialGroupFlag == 0)
			{
				MenuManager.Instance.OpenTutorialWindow(tutorialKey, IntaractAction);
			}
			else
			{
				IntaractAction();
			}
		}

		private void IntaractAction()
		{
			// On any other floor the interaction does nothing.
			if (DungeonManager.IsLastFloor())
			{
				if (UiUtils.IsClearGoalTerms())
				{
					MenuManager.Instance.DialogOpen(UiUtils.GetTextMessageMaster("GOAL_POINT_QUEST_TERMS_TRUE_DIALOG"), GoalDialogCallBackYES, GoalDialogCallBackNO, "MUTE", "CURSOR_CANCEL");
				}
				else
				{
					string discription = DungeonManager.GetQuestDiscription();
					// Adds two newlines and the quest description after the message; OK goes to
					// GoalDialogCallBackNO, which has an empty body.
					MenuManager.Instance.DialogOpenOK(UiUtils.GetTextMessageMaster("GOAL_POINT_QUEST_TERMS_FALSE_DIALOG") + "\n\n" + discription, GoalDialogCallBackNO, "CURSOR_DECIDE");
				}
			}
		}

		public void GoalDialogCallBackYES()
		{
			m_collider.enabled = false;
			_goalCallBack += GoalCallBack;
			DungeonManager.GoalDungeon();
			SoundManager.Instance.PlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE);
			// The success jingle plays only when SoundManager reports no crossfade in progress
			// after the mute request.
			if (!SoundManager.Instance.IsCorssFading())
			{
				SoundManager.Instance.PlayJingle(SoundManager.JingleType.JINGLE_QUESTSUCCESS);
			}
			// Only player 0's DogBrain is made invincible; the active PC has burning, freeze,
			// poison and slow cleared, along with its buffs.
			var dogbrain = GameManager.GetPlayerGameObject(0).GetComponent<DogBrain>();
			if (dogbrain)
			{
				dogbrain.SetInvincible(true);
			}
			CharacterEntity charaEntity = GameManager.GetActivePc();
			if (charaEntity != null)
			{
				charaEntity.HealBadCondition(CharacterEntity.ConditionType.BURNING);
				charaEntity.HealBadCondition(CharacterEntity.ConditionType.FREEZE);
				charaEntity.HealBadCondition(CharacterEntity.ConditionType.POISON);
				charaEntity.HealBadCondition(CharacterEntity.ConditionType.SLOW);
				charaEntity.ClearBuffs();
			}
			// Player control stays locked and in-game time stays paused until GoalCallBack
			// reverses both.
			MenuManager.Instance.OpenQuestClearHud(_goalCallBack);
			GameManager.LockPlayerControl();
			TimeManager.InGameTime.Pause();
		}

		public void GoalCallBack()
		{
			if(_hasGoaled){
				return;
			}
			GameManager.UnlockPlayerControl();
			TimeManager.InGameTime.Resume();
			DungeonManager.GoalDungeon();
			MenuManager.Instance.GotoResult();
			_hasGoaled = true;
		}

		public void GoalDialogCallBackNO()
		{
		
		}

		/// <summary>
		/// On the first quest the effect is left as it is.
		/// </summary>
		private void SetActiveEffect()
		{
			if(DungeonManager.IsFirstQuest())
			{
				return;
			}

			// クリア条件を満たしている.
			if(UiUtils.IsClearGoalTerms())
			{
				m_ActiveEffect.SetActive(true);
			}
			else
			{
				// クリア条件を満たしていない.
				m_ActiveEffect.SetActive(false);
			}
		}

		/// <summary>
		/// Checked every frame, so the effect follows the goal terms as soon as they change.
		/// </summary>
		private void Update()
		{
			SetActiveEffect();
		}
	}
}
