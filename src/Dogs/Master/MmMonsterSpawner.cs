/*
 * Spawn set master rows: each spawn set id owns a list of candidates. Each candidate holds a
 * monster id and three integers named start, length and weight, stored exactly as passed.
 */
using System;
using System.Collections.Generic;
using Garvaren.Master;
using UnityEngine;

namespace Dogs.Master {
	public class MmMonsterSpawner : MasterData<MmMonsterSpawner.Param>
	{
		[Serializable]
		public class Candidate {
			[SerializeField]	string _monsterId;
			[SerializeField]	int _start;
			[SerializeField]	int _length;
			[SerializeField]	int _weight;
			
			public string MonsterId
			{
				get { return _monsterId; }
			}
			public int Start
			{
				get { return _start; }
			}
			public int Length
			{
				get { return _length; }
			}
			public int Weight
			{
				get { return _weight; }
			}
			
			public Candidate(string monsterId, int start, int length, int weight) {
				_monsterId = monsterId;
				_start = start;
				_length = length;
				_weight = weight;
			}
		}

		[Serializable]
		public class Param : IMasterDataParam {
			public string Id
			{
				get
				{
					return _spawnSetId;
				}
			}

			[SerializeField]	string _spawnSetId;
			[SerializeField]	List<Candidate> _candidates;

			public string SpawnSetId
			{
				get { return _spawnSetId; }
			}

			public IReadOnlyList<Candidate> Candidates
			{
				get { return _candidates; }
			}
			
			public Param(string spawnSetId, List<Candidate> candidates) {
				_spawnSetId = spawnSetId;
				// The candidate list is kept by reference and exposed read-only through
				// Candidates. The same List instance stays shared with the caller.
				_candidates = candidates;
			}
		}
	}
}
