/*
 * Defines skill tree rows, each keyed by a tree id and holding TreeNode entries. A node names a
 * skill and can restrict it by job, character or sex. It also holds a mastering step, five
 * required points and five required levels, up to five preconditions on other skills' steps, and a
 * show condition. A node finds its skill row on first use through the skill table in MasterManager
 * and keeps it in a field that is not serialized.
 */
using System.Collections.Generic;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Master
{
  public class MmSkillTree : MasterData<MmSkillTree.Param>
  {
    [System.Serializable]
    public enum ShowCondition
    {
      SOME = 0,
      COMPLETE = 1
    }

    [System.Serializable]
    public enum SkillTreeRestrictType
    {
      NOT_RESTRICTED = 0,
      /// <summary>
      /// NONE shares the value 0 with NOT_RESTRICTED, so a parsed "0" compares equal to both.
      /// </summary>
      NONE = NOT_RESTRICTED,
      JOB,
      CHARACTER,
      SEX,
    }

    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _skillTreeId;

      [SerializeField]
      List<TreeNode> _nodes;

      public string Id => _skillTreeId;
      public string SkillTreeId => _skillTreeId;
      public IReadOnlyList<TreeNode> Nodes => _nodes;

      public Param(string skillTreeId, List<TreeNode> nodes)
      {
        _skillTreeId = skillTreeId;
        _nodes = nodes;
      }
    }

    [System.Serializable]
    public class TreeNode
    {
      [SerializeField]
      string _skillId;

      [SerializeField]
      SkillTreeRestrictType _restrictType;

      [SerializeField]
      string _restrictedTo;

      [SerializeField] 
      int _masteringStep;

      [SerializeField] 
      int[] _requiredPoints;

      [SerializeField] 
      int[] _requiredLevels;

      [SerializeField]
      List<Precondition> _preconditions;

      /// <summary>
      /// The constructor always overwrites this default with the parsed showCondition.
      /// </summary>
      [SerializeField] 
      ShowCondition _showCondition = ShowCondition.SOME;

      /// <summary>
      /// Not serialized, so the cached row is not saved with the node and is looked up again on
      /// first access.
      /// </summary>
      [System.NonSerialized]
      MmSkill.Param _cache = null;

      public string SkillId => _skillId;

      public SkillTreeRestrictType RestrictType => _restrictType;
      public string RestrictedTo => _restrictedTo;
      public int MasteringStep => _masteringStep;
      public IReadOnlyList<int> RequiredPoints => _requiredPoints;
      public IReadOnlyList<int> RequiredLevels => _requiredLevels;
      public IReadOnlyList<Precondition> Preconditions => _preconditions;
      public ShowCondition ShowCondition => _showCondition;

      public MmSkill.Param SkillMasterData
      {
        get
        {
          // A null result from Find is not kept, so a missing skill is looked up again on every
          // access.
          if (_cache != null)
            return _cache;

          _cache = Singleton<MasterManager>.Instance.Skills.Find(_skillId);
          
          return _cache;
        }
      }

      public TreeNode(string skillId, string restrictType, string restrictedTo, int masteringStep, int requiredPoint1, int requiredPoint2, int requiredPoint3, int requiredPoint4, int requiredPoint5, int requiredLevel1, int requiredLevel2, int requiredLevel3, int requiredLevel4, int requiredLevel5, string preSkillId1, int preStep1, string preSkillId2, int preStep2, string preSkillId3, int preStep3, string preSkillId4, int preStep4, string preSkillId5, int preStep5, string showCondition)
      {
        _skillId = skillId;
        // Only the first character is parsed: "1" gives JOB, "2" CHARACTER and "3" SEX, and an
        // empty value throws. showCondition below is parsed the same way, with "0" for SOME and
        // "1" for COMPLETE.
        _restrictType = (SkillTreeRestrictType)int.Parse(restrictType.Substring(0, 1));
        _restrictedTo = restrictedTo;
        _masteringStep = masteringStep;
        // The point and level arrays always have five entries, with index 0 holding the first
        // column.
        _requiredPoints = new[]
        {
          requiredPoint1,
          requiredPoint2,
          requiredPoint3,
          requiredPoint4, 
          requiredPoint5
        };
        _requiredLevels = new[]
        {
          requiredLevel1,
          requiredLevel2,
          requiredLevel3,
          requiredLevel4, 
          requiredLevel5
        };
        _showCondition = (ShowCondition)int.Parse(showCondition.Substring(0, 1));
        // Preconditions stop at the first empty skill id: with ids "X", "" and "Y", only X is
        // added and the third slot is ignored. These returns end the constructor, so any new field
        // assignment must go before this chain.
        _preconditions = new List<Precondition>();
        if (string.IsNullOrEmpty(preSkillId1)) return;
        _preconditions.Add(new Precondition(preSkillId1, preStep1));
        if (string.IsNullOrEmpty(preSkillId2)) return;
        _preconditions.Add(new Precondition(preSkillId2, preStep2));
        if (string.IsNullOrEmpty(preSkillId3)) return;
        _preconditions.Add(new Precondition(preSkillId3, preStep3));
        if (string.IsNullOrEmpty(preSkillId4)) return;
        _preconditions.Add(new Precondition(preSkillId4, preStep4));
        if (string.IsNullOrEmpty(preSkillId5)) return;
        _preconditions.Add(new Precondition(preSkillId5, preStep5));
      }
    }

    [System.Serializable]
    public class Precondition
    {
      [SerializeField]
      string _skillId;

      [SerializeField]
      int _step;

      public string SkillId => _skillId;
      public int Step => _step;

      public Precondition(string skillId, int step)
      {
        _skillId = skillId;
        _step = step;
      }
    }
  }
}
