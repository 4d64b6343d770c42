/*
 * Tracks one skill for a human: its id, its mastery step from 0 to 4, and how many times it has
 * been used. Master data is looked up by id and is re-fetched on first access after
 * deserialization. The Params and Counts arrays are indexed by step, so they need an entry for
 * each step. A count of 0 means unlimited uses, in which case GetRemainningCount returns INFINITY
 * (-1) and uses are not counted.
 */
namespace Pritavex.Character
{
  using System;

  using UnityEngine;

  using Pritavex.Battle;
  using Pritavex.Core;
  using Pritavex.Master;


  /// <summary>
  /// 人間が持つ技データ。
  /// </summary>
  [Serializable]
  public class SkillEntity : BattleBrainBase.IBattleCalculateSource
  {
    [SerializeField]
    private string _skillId;

    [SerializeField]
    private int _step;

    [SerializeField]
    private int _used;

    /// <summary>
    /// Not serialized, so after loading it is null until MasterData fetches it again from _skillId.
    /// </summary>
    [NonSerialized]
    private MmSkill.Param _masterData;

    /// <summary>
    /// 技ID。
    /// </summary>
    public string SkillId { get { return _skillId; } }

    public int INFINITY = -1;

    public SkillEntity(string skillId)
    {
      _skillId = skillId;
      _step = 0;

      _masterData = Singleton<MasterManager>.Instance.Skills.Find(_skillId);
    }

    /// <summary>
    /// SkillMasterから、マスターデータを取得する。
    /// </summary>
    public MmSkill.Param MasterData
    {
      get
      {
        if(_masterData == null)
        {
          _masterData = Singleton<MasterManager>.Instance.Skills.Find(_skillId);
        }

        return _masterData;
      }
    }

    /// <summary>
    /// 現在の熟練度ステップに応じた技の威力。
    /// </summary>
    public int GetParameter()
    {
      return MasterData.Params[_step];
    }

    /// <summary>
    /// 熟練度ステップを取得する。
    /// </summary>
    public int GetMasteringStep()
    {
      return _step;
    }

    /// <summary>
    /// 熟練度ステップを1つインクリメントする。
    /// </summary>
    public int IncreaseMasteringStep()
    {
      // Steps run from 0 to 4, so the master Params and Counts arrays are read at indexes up to 4.
      if (_step >= 4)
      {
        throw new Exception(string.Format("cannot increment mastering step. skill '{0}' already mastered to limit.", _skillId));
      }

      // _used is not reset when the step rises. For example, 3 uses against a count of 5 leave 2,
      // and moving to a step with a count of 8 leaves 5.
      _step++;
      return GetMasteringStep();
    }

    /// <summary>
    /// 使用可能状態かどうか（回数が残っているかなど）。
    /// </summary>
    public bool IsRemains()
    {
      return IsInfinity() || GetRemainningCount() > 0;
    }

    /// <summary>
    /// 使用回数無制限かどうか。
    /// </summary>
    public bool IsInfinity()
    {
      return (MasterData.Counts[_step] == 0);
    }

    /// <summary>
    /// 使用回数をインクリメントする。
    /// </summary>
    public int IncreaseUsedCount()
    {
      if(!IsInfinity())
      {
        // For example, with a count of 3, the fourth call throws, and an unlimited skill never
        // increments _used.
        if(_used >= MasterData.Counts[_step])
        {
          throw new Exception(string.Format("cannot increment count of used. skill '{0}' is out.", _skillId));
        }

        _used++;
      }
      return GetRemainningCount();
    }

    /// <summary>
    /// 残り使用回数を取得する。
    /// </summary>
    public int GetRemainningCount()
    {
      if(IsInfinity())
      {
        return this.INFINITY;
      }
      // This can go negative if a later step has a lower count than the uses already made, and
      // IsRemains then returns false.
      return MasterData.Counts[_step] - _used;
    }

    /// <summary>
    /// 残り使用回数をリセットする。
    /// </summary>
    public void ResetRemainningCount()
    {
      _used = 0;
    }

    /// <summary>
    /// <see cref="BattleBrainBase.IBattleCalculateSource.GetWeaponParam()"/>を参照。
    /// </summary>
    public IAttackRangeParam GetWeaponParam()
    {
      return null;
    }
  }
}
