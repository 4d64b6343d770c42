/*
 * Defines strategy rows keyed by a strategy id, each with a name per language. JobId returns the
 * same id, and PublicName picks the entry for the current GameManager language.
 */
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Master
{
  public class MmStrategy : MasterData<MmStrategy.Param>
  {
    [System.Serializable]
    public class Param : IMasterDataParam
    {
      [SerializeField]
      string _strategyId;

      [SerializeField]
      string[] _publicNames;

      public string Id => _strategyId;
      public string JobId => _strategyId;
      public string PublicName => _publicNames[(int)Singleton<GameManager>.Instance.Language];

      public Param(string jobId, string[] publicNames)
      {
        _strategyId = jobId;
        _publicNames = publicNames;
      }
    }
  }
}
