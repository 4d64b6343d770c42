/*
 * Quest master rows. Each quest id carries a localized name and description, dungeon, difficulty,
 * player count, enemies to spawn, an event item, rewards, open-quest, open-flag, tutorial,
 * return-script, character and view-data ids, trophy ids, and an array of challenge missions.
 * ChallengeMissionInfo is the per-mission record held in that array. The constructor copies its
 * columns into fields. Its only processing is building the two LocalizableStrings and casting the
 * difficulty.
 */
using System;
using Garvaren.Core;
using Garvaren.Master;
using UnityEngine;
using Random = System.Random;

namespace Dogs.Master {
	/// <summary>
	/// One challenge mission: a type id, an integer threshold, a selection string, and a reward of
	/// gold plus an item id and count, all fixed at construction.
	/// </summary>
	[Serializable]
	public class ChallengeMissionInfo
	{
		[SerializeField]	string _typeId;
		[SerializeField]	int _thresHold;
		[SerializeField]	string _selectString;
		[SerializeField]	int _rewardGold;
		[SerializeField]	string _rewardItem;
		[SerializeField]	int _rewardItemNum;

		public ChallengeMissionInfo(string typeId, int thresHold, string selectString, int rewardGold, string rewardItem, int rewardItemNum)
		{
			_typeId = typeId;
			_thresHold = thresHold;
			_selectString = selectString;
			_rewardGold = rewardGold;
			_rewardItem = rewardItem;
			_rewardItemNum = rewardItemNum;
		}

		public string TypeId
		{
			get { return _typeId; }
		}
		
		public int ThresHold
		{
			get { return _thresHold; }
		}
		
		public string SelectString
		{
			get { return _selectString; }
		}
		
		public int RewardGold
		{
			get { return _rewardGold; }
		}
		
		public string RewardItem
		{
			get { return _rewardItem; }
		}
		
		public int RewardItemNum
		{
			get { return _rewardItemNum; }
		}
	}

	public class MmQuest : MasterData<MmQuest.Param>
	{
		[Serializable]
		public class Param : IMasterDataParam {
			public string Id
			{
				get
				{
					return m_questId;
				}
			}

			/// <summary>
			/// Returned as Id, the key this row exposes through IMasterDataParam.
			/// </summary>
			[SerializeField]	string m_questId;
			[SerializeField]	LocalizableString m_questName;
			[SerializeField]	LocalizableString m_questDescription;
			[SerializeField]	string m_dungeonId;
			[SerializeField]	QuestDifficulty m_difficulty;
			[SerializeField]	int m_playerCount;
			/// <summary>
			/// This array and the reward, open-quest, open-flag and challenge arrays are stored by
			/// reference. Their getters hand out the same instances, so writing into a returned
			/// array changes the master row.
			/// </summary>
			[SerializeField]	string[] m_spawnEnemies;
			[SerializeField]	string m_eventItemId;
			[SerializeField]	bool m_isChallengeMissionMustCompleted;
			[SerializeField]	bool m_equipmentRestruction;
			[SerializeField]	float m_dogTagDrop;
			[SerializeField]	int m_rewardGold;
			/// <summary>
			/// RewardGold and RewardItems are the quest's own reward. Each challenge mission
			/// carries its own separate gold and item reward.
			/// </summary>
			[SerializeField]	string[] m_rewardItems;
			[SerializeField]	string[] m_openQuestsId;
			[SerializeField]	string[] m_openFlagId;
			[SerializeField]	string m_needDlcFlagId;
			[SerializeField]	string m_openTutorialId;
			[SerializeField]	string m_openReturnScript;
			[SerializeField]	string m_openPlayerCharaId;
			[SerializeField]	string m_openDogViewDataId;
			[SerializeField]	string m_trophyIdNormal;
			[SerializeField]	string m_trophyIdHardCore;
			[SerializeField]	ChallengeMissionInfo[] m_challengesInfo;

			public string QuestId
			{
				get { return m_questId; }
			}
			public LocalizableString QuestName
			{
				get { return m_questName; }
			}
			public LocalizableString QuestDescription
			{
				get { return m_questDescription; }
			}
			public string DungeonId
			{
				get { return m_dungeonId; }
			}
			public QuestDifficulty Difficulty
			{
				get { return m_difficulty; }
			}
			public int PlayerCount
			{
				get { return m_playerCount; }
			}
			public string[] SpawnEnemies
			{
				get { return m_spawnEnemies; }
			}
			public string EventItemId
			{
				get { return m_eventItemId; }
			}
			public bool IsChallengeMissionMustCompleted
			{
				get { return m_isChallengeMissionMustCompleted; }
			}
			public bool EquipmentRestruction
			{
				get { return m_equipmentRestruction; }
			}
			public float DogTagDrop
			{
				get { return m_dogTagDrop; }
			}
			public int RewardGold
			{
				get { return m_rewardGold; }
			}
			public string[] RewardItems
			{
				get { return m_rewardItems; }
			}
			public string[] OpenQuestsId
			{
				get { return m_openQuestsId; }
			}
			public string[] OpenFlagId
			{
				get { return m_openFlagId; }
			}
			public string NeedDLCFlagId
			{
				get { return m_needDlcFlagId; }
			}
			public string OpenTutorialId
			{
				get { return m_openTutorialId; }
			}
			public string OpenReturnScript
			{
				get { return m_openReturnScript; }
			}
			public string OpenPlayerCharaId
			{
				get { return m_openPlayerCharaId; }
			}
			public string OpenDogViewDataId
			{
				get { return m_openDogViewDataId; }
			}
			public string TrophyIdNormal
			{
				get { return m_trophyIdNormal; }
			}
			public string TrophyIdHardCore
			{
				get { return m_trophyIdHardCore; }
			}
			public ChallengeMissionInfo[] ChallengesInfo
			{
				get { return m_challengesInfo; }
			}
			
			/// <summary>
			/// Localized columns come in the order Jpn, Eng, Chn, Kor, Chn_s. Array and
			/// ChallengeMissionInfo arguments are kept as passed, so null arrays stay null.
			/// </summary>
			public Param(string questID, string questNameJpn, string questNameEng, string questNameChn, string questNameKor, string questNameChn_s,
				string questDescriptionJpn, string questDescriptionEng, string questDescriptionChn, string questDescriptionKor, string questDescriptionChn_s,
				string dungeonId, int difficulty, int playerCount, string[] spwanEnemies, string eventItemId,
				bool challengeMissionMustCompleted, bool equipmentRestruction, float dogTagDrop, int rewardGold, string[] rewardItems, 
				string[] openQuestsId, string[] openFlagId, string needDlcFlagId, 
				string openTutorialId, string openReturnScript, string openPlayerCharaId, string openDogViewDataId, string trophyIdNormal, string trophyIdHardCore,
				ChallengeMissionInfo[] challengesInfo)
			{
				m_questId = questID;
				m_questName = new LocalizableString(questNameJpn, questNameEng, questNameChn, questNameKor, questNameChn_s);
				m_questDescription = new LocalizableString(questDescriptionJpn, questDescriptionEng, questDescriptionChn, 
					questDescriptionKor, questDescriptionChn_s);
				m_dungeonId = dungeonId;
				// A plain cast does not check the value: an int with no matching QuestDifficulty
				// member is stored as that raw number.
				m_difficulty = (QuestDifficulty)difficulty;
				m_playerCount = playerCount;
				m_spawnEnemies = spwanEnemies;
				m_eventItemId = eventItemId;
				m_isChallengeMissionMustCompleted  = challengeMissionMustCompleted;
				m_equipmentRestruction = equipmentRestruction;
				m_dogTagDrop = dogTagDrop;
				m_rewardGold = rewardGold;
				m_rewardItems = rewardItems;
				m_openQuestsId = openQuestsId;
				m_openFlagId = openFlagId;
				m_needDlcFlagId = needDlcFlagId;
				m_openTutorialId = openTutorialId;
				m_openReturnScript = openReturnScript;
				m_openPlayerCharaId = openPlayerCharaId;
				m_openDogViewDataId = openDogViewDataId;
				m_trophyIdNormal = trophyIdNormal;
				m_trophyIdHardCore = trophyIdHardCore;
				m_challengesInfo = challengesInfo;
			}
		}
	}
}
