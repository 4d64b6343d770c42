/*
 * Defines the quest guide table. Each Param row is a quest keyed by its id, with a type and a list
 * of CheckPoint entries. A checkpoint holds names and descriptions per language, an indoor scene
 * and target, rewards, and an auto-clear flag name and value. After initialization, OnInitialized
 * copies every row into a dictionary of IQuestGuideMaster keyed by Id. A row's name, description
 * and rewards are read from its first checkpoint, and GetCheckPoint finds a checkpoint by its bit
 * value.
 */
using System.Collections.Generic;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Master
{
  public class MmQuestGuide : MasterData<MmQuestGuide.Param>
  {
    public Dictionary<string, IQuestGuideMaster> Interface{ get; private set; }
    /// <summary>
    /// Rebuilds the lookup from List each time it runs. Dictionary.Add throws when two rows share
    /// an Id, so quest ids must be unique.
    /// </summary>
    protected override void OnInitialized() {
      Interface = new Dictionary<string, IQuestGuideMaster>();
      foreach (var d in List) {
        Interface.Add(d.Id, d);
      }
    }

    [System.Serializable]
    public class CheckPoint : ICheckPointMaster
    {
      [SerializeField]
      int _bit;

      [SerializeField]
      string _indoorScene;

      [SerializeField] 
      string _indoorTarget;

      [SerializeField]
      string[] _questNames;

      [SerializeField]
      string[] _descriptions;

      [SerializeField]
      List<Reward> _rewards;

      [SerializeField]
      string _autoClearSystemFlagName;

      [SerializeField]
      int _autoClearSystemFlagValue;

      [SerializeField]
      string _menuIconPosID;

      public int Bit => _bit;
      public string IndoorScene => _indoorScene;
      public string IndoorTarget => _indoorTarget;
      /// <summary>
      /// The current language, cast to int, indexes the per-language arrays, so _questNames and
      /// _descriptions need an entry at that index.
      /// </summary>
      public string QuestName => _questNames[(int)Singleton<GameManager>.Instance.Language];
      public string Description =>_descriptions[(int)Singleton<GameManager>.Instance.Language];

      public IReadOnlyList<Reward> Rewards => _rewards;
      public string AutoClearSystemFlagName => _autoClearSystemFlagName;
      public int AutoClearSystemFlagValue => _autoClearSystemFlagValue;
      public string MenuIconPosID => _menuIconPosID;

      public CheckPoint(int bit, string indoorScene, string indoorTarget, string[] questNames, string[] descriptions, List<Reward> rewards, string autoClearSystemFlagName, int autoClearSystemFlagValue, string menuIconPosID)
      {
        _bit = bit;
        _indoorScene = indoorScene;
        _indoorTarget = indoorTarget;
        _questNames = questNames;
        _descriptions = descriptions;
        _rewards = rewards;
        _autoClearSystemFlagName = autoClearSystemFlagName;
        _autoClearSystemFlagValue = autoClearSystemFlagValue;
        _menuIconPosID = menuIconPosID;
      }
    }

    [System.Serializable]
    public enum QuestGuideType
    {
      ERROR = 0,
      MAIN = 1,
      SUB = 2,
      MINI = 3,
    }

    [System.Serializable]
    public class Reward
    {
      [SerializeField]
      int _money;

      [SerializeField] 
      int _exp;

      [SerializeField]
      string _item;

      public int Money => _money;
      public int Exp => _exp;
      public string Item => _item;

      public Reward(int money, int exp, string item)
      {
        _money = money;
        _exp = exp;
        _item = item;
      }
    }

    [System.Serializable]
    public class Param : IMasterDataParam, IQuestGuideMaster
    {
      [SerializeField]
      string _questId;

      [SerializeField]
      QuestGuideType _questType;

      [SerializeField]
      List<CheckPoint> _checkPoints;

      public string Id => _questId;
      public string QuestId => _questId;
      public QuestGuideType questType => _questType;
      public IReadOnlyList<ICheckPointMaster> CheckPoints => _checkPoints;
      /// <summary>
      /// These three properties read the first checkpoint, so a quest needs at least one checkpoint
      /// or they throw.
      /// </summary>
      public IReadOnlyList<Reward> rewards => CheckPoints[0].Rewards;
      public string QuestName => CheckPoints[0].QuestName;
      public string Description => CheckPoints[0].Description;

      public Param(string questId, string questType, List<CheckPoint> checkPoints)
      {
        _questId = questId;
        // Only the first character is parsed as a digit, so a value starting with "2" becomes SUB;
        // an empty string throws.
        _questType = (QuestGuideType)int.Parse(questType.Substring(0, 1));
        _checkPoints = checkPoints;
      }

      public ICheckPointMaster GetCheckPoint(int bit)
      {
        // Scans in list order and returns the first checkpoint whose Bit matches, so a later
        // checkpoint with the same bit is never returned.
        foreach (var checkPoint in _checkPoints) {
          if (checkPoint.Bit == bit)
            return checkPoint;
        }

        // When no checkpoint matches, an error is logged and null is returned, so callers must
        // check for null.
        Debug.LogErrorFormat("<ERROR> [MmQuestGuide] Invalid CheckPoint bit. _questId:{0} _bit:{1}", _questId, bit);
        return null;
      }
    }
  }
}
