/*
 * Holds the rows of a MasterData table. Each Param row is keyed by a spawn set id and carries an
 * ordered list of Candidate entries, and each Candidate has a monster id and start, length and
 * weight integers. Values are set by the constructors or by Unity serialization and are only read
 * afterwards.
 */
using System.Collections.Generic;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Master
{
public class MmMonsterSpawner : MasterData<MmMonsterSpawner.Param>
{
  [System.Serializable]
  public class Candidate
  {
    [SerializeField]
    string _monsterId;

    [SerializeField]
    int _start;

    [SerializeField]
    int _length;

    [SerializeField]
    int _weight;

    public string MonsterId => _monsterId;
    public int Start => _start;
    public int Length => _length;
    public int Weight => _weight;

    public Candidate(string monsterId, int start, int length, int weight)
    {
      _monsterId = monsterId;
      _start = start;
      _length = length;
      _weight = weight;
    }
  }

  [System.Serializable]
  public class Param : IMasterDataParam
  {
    [SerializeField]
    string _spawnSetId;

    [SerializeField]
    List<Candidate> _candidates;

    /// <summary>
    /// Id and SpawnSetId return the same field, so the spawn set id is the row's key.
    /// </summary>
    public string Id => _spawnSetId;
    public string SpawnSetId => _spawnSetId;
    public IReadOnlyList<Candidate> Candidates => _candidates;

    public Param(string spawnSetId, List<Candidate> candidates)
    {
      _spawnSetId = spawnSetId;
      _candidates = candidates;
    }
  }
}
}
