/*
 * Defines the skill table and a lookup of AI pattern values per skill. The table keeps an ordered
 * list of AI pattern names, and each skill row keeps an array of values in the same order.
 * GetValue turns a pattern name into a position and reads that position from the row found by
 * skill id. Rows also store names and descriptions per language; timing, condition, item selection
 * and target type parsed from string codes; buff ids; five params and five counts; and voice,
 * motion and effect ids with an effect scale.
 */
using System.Collections.Generic;
using UnityEngine;
using Pritavex.Core;
using System;

namespace Pritavex.Master
{

  public class MmSkill : MasterData<MmSkill.Param>
  {

    [SerializeField]
    List<string> _useSkillAiPatterns = new List<string>();

    /// <summary>
    /// Returns the empty string when the pattern name is not in _useSkillAiPatterns, or when
    /// finding the skill or indexing its array throws. Example: with patterns ["A","B"] and
    /// aiPattern "B", the index is 1 and the result is AiPatterns[1] of the skill.
    /// </summary>
    public string GetValue(string skillId, string aiPattern)
    {
      string ret = "";
      var _index = _useSkillAiPatterns.IndexOf(aiPattern);

      if (_index >= 0)
      {
        // Any exception from Find, or from an index past the row's array, is caught and leaves ret
        // empty.
        try
        {
          ret = Find(skillId).AiPatterns[_index];
        }
        catch (Exception)
        {
        }   
      }
      return ret;
    }

    /// <summary>
    /// Parsed from the first character of a code: 0 is NONE, 1 HUMAN, 2 VEHICLE, 3 HUMAN_VEHICLE, 4
    /// WALKING, 5 RECOVERY and 6 REPAIR.
    /// </summary>
    public enum Condition
    { 
      NONE,
      HUMAN,
      VEHICLE,
      HUMAN_VEHICLE,
      WALKING,
      RECOVERY,
      REPAIR,
    }

    /// <summary>
    /// Parsed from the first character of a code: 0 is NONE, 1 WEAPON and 2 OTHER.
    /// </summary>
    public enum SelectItem
    {
      NONE,
      WEAPON,
      OTHER,
    }

    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string    _skillId;

      [SerializeField]
      string[]  _publicNames;

      [SerializeField]
      UseTiming _skillType;

      [SerializeField]
      Condition _condition;

      [SerializeField]
      SelectItem _selectItem;

      [SerializeField]
      TargetType _targetType;

      [SerializeField]
      string _selfBuff;

      [SerializeField]
      string _targetsBuff;

      [SerializeField]
      int[] _params;

      [SerializeField]
      int[] _counts;

      [SerializeField]
      string _voiceId;

      [SerializeField]
      string _motionId;

      [SerializeField]
      string _effectId;

      [SerializeField]
      float _effectScale;

      [SerializeField]
      string[] _descriptions;

      [SerializeField]
      string[] _aiPatterns;

      public string Id            => _skillId;
      public string SkillId       => _skillId;
      /// <summary>
      /// The current language, cast to int, picks the entry, so _publicNames and _descriptions need
      /// an entry at that index.
      /// </summary>
      public string PublicName    => _publicNames[(int)Singleton<GameManager>.Instance.Language];
      public UseTiming  SkillType => _skillType;
      public Condition Condition  => _condition;
      public SelectItem SelectItem => _selectItem;
      public TargetType TargetType=> _targetType;
      public string SelfBuff      => _selfBuff;
      public string TargetsBuff   => _targetsBuff;
      public System.Collections.Generic.IReadOnlyList<Int32> Params => _params;
      public System.Collections.Generic.IReadOnlyList<Int32> Counts => _counts;
      public string VoiceId       => _voiceId;
      public string MotionId      => _motionId;
      public string EffectId      => _effectId;
      public float EffectScale      => _effectScale;
      public string Description   => _descriptions[(int)Singleton<GameManager>.Instance.Language];

      public System.Collections.Generic.IReadOnlyList<string> AiPatterns => _aiPatterns;

      public Param(string skillId, string[] publicNames, string skillType, string condition, string selectItem,
                   string targetType, string selfBuff, string targetsBuff,
                   int param1, int param2, int param3, int param4, int param5,
                   int count1, int count2, int count3, int count4, int count5,
                   string voiceId, string motionId, string effectId, float effectScale,
                   string[] descriptions,
                   string[] aiPatterns)
      {
        _skillId     = skillId;
        _publicNames = publicNames;
        // skillType is not checked for empty the way the next fields are: only its first character
        // is parsed, and an empty or null value throws.
        _skillType   = (UseTiming)int.Parse(skillType.Substring(0, 1));
        // An empty or null condition or selectItem maps to NONE. Otherwise the first digit is the
        // enum value, so "3" gives HUMAN_VEHICLE.
        _condition    = string.IsNullOrEmpty(condition) ? Condition.NONE : (Condition)int.Parse(condition.Substring(0, 1));
        _selectItem    = string.IsNullOrEmpty(selectItem) ? SelectItem.NONE : (SelectItem)int.Parse(selectItem.Substring(0, 1));
        // TargetType reads two characters, for example "03" becomes 3. A value shorter than two
        // characters throws. An empty value maps to NONE.
        _targetType   = string.IsNullOrEmpty(targetType) ? TargetType.NONE : (TargetType)int.Parse(targetType.Substring(0, 2));
        _selfBuff    = selfBuff;
        _targetsBuff = targetsBuff;
        // The five params and the five counts are packed into arrays of length five, with index 0
        // holding param1 and count1.
        _params      = new int[]{param1, param2, param3, param4, param5} ;
        _counts      = new int[]{count1, count2, count3, count4, count5};
        _voiceId     = voiceId;
        _motionId    = motionId;
        _effectId    = effectId;
        _effectScale = effectScale;
        _descriptions= descriptions;
        _aiPatterns = aiPatterns;
      }
    }

  }
}
