/*
 * Defines wanted rows keyed by enemy id, each with a flag name, prize money and a description per
 * language. Description picks the entry at the current GameManager language cast to int, so every
 * row's array needs an entry at that index.
 */
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Master
{
  public class MmWanted : MasterData<MmWanted.Param>
  {
    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _enemyId;

      [SerializeField]
      string _flagName;

      [SerializeField]
      int _prizeMoney;

      [SerializeField]
      string[] _descriptions;

      public string Id                => _enemyId;
      public string EnemyId           => _enemyId;
      public string FlagName          => _flagName;
      public int PrizeMoney           => _prizeMoney;
      public string Description       => _descriptions[(int)Singleton<GameManager>.Instance.Language];

      public Param(string enemyId, string flagName, int prizeMoney, string[] descriptions)
      {
        _enemyId = enemyId;
        _flagName = flagName;
        _prizeMoney = prizeMoney;
        _descriptions = descriptions;
      }
    }
  }
}
