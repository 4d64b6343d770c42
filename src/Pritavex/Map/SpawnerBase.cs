/*
 * Base for map objects that create characters when the player comes near and destroy them when the
 * player moves far away. Each instance joins a static list, waits in Start for save data and the
 * field controller, then activates once on either the field-initialized or the
 * map-in-event-finished callback. After activation a coroutine refreshes the squared player
 * distance, and Update reads the cached threshold flags to start a spawn coroutine or to despawn.
 * Spawns from all instances pass through the static s_spawning slot, one SpawnProcedure at a time.
 * Subclasses supply SpawnProcedure and CheckCustom and call Register for each character they
 * create.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Library;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Map {
	public abstract class SpawnerBase : MonoBehaviour {
		public enum Activation {
			ON_MAP_IN_EVENT_FINISHED,
			ON_FIELD_INITIALIZED
		}

		public enum MoveType {
			WAIT,
			ONEWAY,
			AROUND,
			RANDOM
		}

		private const float UPDATE_SPAWNER_INTERVAL = 3.0f;

		/// <summary>
		/// Registry of live spawners: Awake adds, OnDestroy removes and CleanUp empties it. The
		/// 1000 is only an initial capacity.
		/// </summary>
		private static List<SpawnerBase> s_spawners = new List<SpawnerBase>(1000);

		[SerializeField]
		private ConditionFlag.FlagType _flagType;

		[SerializeField]
		private ConditionFlag[] _flags;

		/// <summary>
		/// Holds NaN while no player exists, which makes all three threshold flags below false.
		/// </summary>
		[NonSerialized]
		private float _sqrDistanceFromPlayer;

		[NonSerialized]
		private bool _isPlayerInTerritory;

		/// <summary>
		/// The spawn flag uses _spawnRadius and the despawn flag uses _despawnRadius, so the gap
		/// between them acts as a dead band. With the defaults of 100 and 200, a player at 150
		/// neither spawns nor despawns.
		/// </summary>
		[NonSerialized]
		private bool _isPlayerInSpawnThreshold;

		[NonSerialized]
		private bool _isPlayerOutDespawnThreshold;

		[NonSerialized]
		private bool _initialized;

		[SerializeField]
		protected Activation _activation;

		[SerializeField]
		protected bool _excludeForOtoriyose;

		[SerializeField]
		protected float _homeRadius;

		[SerializeField]
		protected float _territoryRadius;

		[SerializeField]
		protected int _minNumberOfSpawn;

		[SerializeField]
		protected int _maxNumberOfSpawn;

		[SerializeField]
		protected SpawnerBase[] _supporters;

		[SerializeField]
		protected SpawnerBase[] _exclusiveDependencies;

		/// <summary>
		/// Frame number of the last handled EmergencyCall, so that each spawner reacts at most once
		/// per frame.
		/// </summary>
		private int _lastEmergencyCall;

		// スポーン処理修了フラグ
		private bool _spawned;

		// ON_FIELD_INITIALIZED 用：プレイヤーがスポーン許容範囲にいる場合はスポーンしない
		private bool _doneOnFieldInitialized;

		private IEnumerator _updateCoroutine;

		private IEnumerator _doSpawnCoroutine;

		/// <summary>
		/// Shared slot naming the spawner whose SpawnProcedure is running; others wait while it is
		/// set.
		/// </summary>
		protected static SpawnerBase s_spawning;

		private int _plannedCount;
		private int _progressCount;

		[NonSerialized]
		private UnityAction _forceCallback;

		private List<CharacterBrainBase> _spawnedObjects = new List<CharacterBrainBase>();

		[NonSerialized]
		private CharacterBrainBase _player;

		[SerializeField]
		protected bool _active = true;

		[SerializeField]
		protected float _spawnRadius = 100.0f;

		[SerializeField]
		protected float _despawnRadius = 200.0f;

		public abstract bool CheckCustom();
		protected abstract IEnumerator SpawnProcedure();

		// バイキングシステム対応で追加
		public virtual MoveType MonsterMoveType { get; set; }
		public virtual int RouteNo { get; set; }
		public virtual float HomeRadius => _homeRadius;
		public virtual float TerritoryRadius => _territoryRadius;
		public virtual bool IsRouteRandom { get; set; }

		public virtual GameObject GetRouteObject() {
			return null;
		}

		public IReadOnlyList<CharacterBrainBase> Children => _spawnedObjects;

		public float SqrDistanceFromPlayer => _sqrDistanceFromPlayer;

		public bool IsInitialized => _initialized;

		public bool ExcludeForOtoriyose => _excludeForOtoriyose;

		public bool IsSpawned => _spawned;

		/// <summary>
		/// True while no player can be found. Otherwise true only for an ON_FIELD_INITIALIZED
		/// spawner whose initial spawn is still pending and whose conditions would let it spawn
		/// now.
		/// </summary>
		public bool IsWaitingSpawnProcess() {
			if (_player == null) {
				UpdateDistanceFromPlayer();
				if (_player == null) {
					return true;
				}
			}

			// プレイヤーがスポーン許容範囲にいる場合はスポーンしない
			return _activation == Activation.ON_FIELD_INITIALIZED && !_doneOnFieldInitialized && IsPlayerInSpawnThreshold() && CheckFlag() && CheckCustom();
		}

		public static IReadOnlyList<SpawnerBase> Spawners => s_spawners;

		public static void CleanUp() {
			s_spawners.Clear();
		}

		// ---- ---- ---- Unity callback ---- ---- ----

		protected virtual void Awake() {
			s_spawners.Add(this);
		}

		protected virtual void OnDestroy() {
			if (s_spawners.Contains(this)) s_spawners.Remove(this);
		}

		/// <summary>
		/// Runs as a coroutine, so listeners are added only after both waits pass, and activation
		/// cannot happen earlier.
		/// </summary>
		protected virtual IEnumerator Start() {
			// Wait for SaveData loading
			yield return new WaitUntil(()=> GameManager.IsSaveDataInitialized);

			// Wait for FieldController.Awake
			yield return new WaitUntil(()=> FieldController.IsInitialized);

			FieldController.Instance.AddInitializedListener(OnFieldInitialized);
			FieldController.Instance.AddMapInEventFinishedListener(OnMapInEventFinished);
		}

		/// <summary>
		/// Unity stops coroutines on disable; restarting the kept enumerator resumes the distance
		/// loop where it left off.
		/// </summary>
		protected virtual void OnEnable() {
			if (_updateCoroutine != null) {
				StartCoroutine(_updateCoroutine);
			}
		}

		private void Update() {
			// Spawning and despawning pause until InitialActivate has run and while system time is
			// stopped.
			if (_initialized && _active && !TimeManager.SystemTime.IsStopped) {
				SpawnAndClearMonster();
			}
		}

		private void OnDisable() {
			// Unity stops this spawner's coroutines here, so the shared slot and spawn state are
			// released to let other spawners continue and this one spawn again when re-enabled.
			if (_doSpawnCoroutine != null) {
				_doSpawnCoroutine = null;
				_spawned = false;
			}
			if (s_spawning == this) {
				s_spawning = null;
			}
			_spawnedObjects.Clear();
		}

		// ---- ---- ---- ---- ---- ---- ---- ---- ---- ----

		private void SpawnAndClearMonster() {
			// A spawn starts only once per cycle, because _spawned stays set until a despawn
			// clears it.
			if (IsPlayerInSpawnThreshold()) {
				if (!_spawned && CheckFlag() && CheckCustom()) {
					DoSpawn();
				}
			} else if (!_doneOnFieldInitialized && _activation == Activation.ON_FIELD_INITIALIZED) {
				// プレイヤーがスポーン許容外だったので ON_FIELD_INITIALIZED は処理しなくてよい
				_doneOnFieldInitialized = true;
			}

			// The despawn check is separate from the spawn branch, so it also applies after a
			// force spawn.
			if (IsPlayerOutDespawnThreshold() && _spawned) {
				DoDespawn();
			}
		}

		public Activation GetActivation() {
			return _activation;
		}

		public bool CheckFlag() {
			if (ConditionFlag.CheckFlag(_flags, _flagType)) {
				if (_exclusiveDependencies != null && _exclusiveDependencies.Length > 0) {
					// Blocked while any listed spawner still holds a live child.
					return _exclusiveDependencies.All(x => x._spawnedObjects.Count == 0);
				} else {
					return true;
				}
			} else {
				return false;
			}
		}

		// スポナーno設定処理用
		protected int PlannedCount {
			get { return _plannedCount; }
		}

		protected int ProgressCount {
			get { return _progressCount; }
		}

		private void DoSpawn() {
			_spawned = true;
			// Unity's integer Random.Range excludes the maximum, so min 2 and max 5 gives 2 to 4.
			// Equal values give the minimum. A count of zero runs no procedure but still marks the
			// spawner as spawned.
			_doSpawnCoroutine = DoSpawnCoroutine(UnityEngine.Random.Range(_minNumberOfSpawn, _maxNumberOfSpawn));
			StartCoroutine(_doSpawnCoroutine);
		}

		private IEnumerator DoSpawnCoroutine(int spawnCount) {
			// スポナーno設定処理用
			_plannedCount = spawnCount;

			// スポナーno設定処理用
			_progressCount = 0;

			for (int i = 0; i < _plannedCount; ++i) {
				// Waits each frame until no spawner holds the shared slot, then claims it for one
				// procedure.
				while (s_spawning != null) {
					yield return null;
				}

				s_spawning = this;

				// スポナーno設定処理用
				_progressCount += 1;

				// ここでモンスターのSpawn処理（キャラクタ―の作成処理）
				yield return SpawnProcedure();
				// The extra frame keeps the slot held one more frame after the procedure finishes.
				yield return null;

				s_spawning = null;
			}

			// Clearing the handle tells DoDespawn that nothing is left to stop.
			_doneOnFieldInitialized = true;
			_doSpawnCoroutine = null;
		}

		private void DoDespawn() {
			// Stops any spawn loop still in progress and releases the shared slot only if this
			// spawner owns it, so another spawner's claim is kept.
			if (_doSpawnCoroutine != null) {
				StopCoroutine(_doSpawnCoroutine);
				_doSpawnCoroutine = null;
				if (s_spawning == this) {
					s_spawning = null;
				}
			}

			_spawned = false;
			DestroyAll();
			OnDespawnFinished();
		}

		protected virtual void OnDespawnFinished() {
		}

		// ---- ---- ---- ---- ---- ---- ---- ---- ---- ----

		public void ForceSpawnNow(UnityAction callback = null) {
			// Setting _spawned first keeps Update from starting DoSpawn at the same time. This
			// path runs SpawnProcedure once instead of a counted loop.
			_spawned = true;
			_forceCallback = callback;
			UpdateDistanceFromPlayer();

			StartCoroutine(ForceSpawnNowCoroutine());
		}

		/// <summary>
		/// The callback runs after the procedure and before the slot is released, and is cleared so
		/// it fires once.
		/// </summary>
		private IEnumerator ForceSpawnNowCoroutine() {
			while (s_spawning != null) {
				yield return null;
			}

			s_spawning = this;

			yield return SpawnProcedure();

			_doneOnFieldInitialized = true;
			if (_forceCallback != null) {
				_forceCallback.Invoke();
				_forceCallback = null;
			}

			s_spawning = null;
		}

		public void ForceDespawnNow() {
			DoDespawn();
		}

		// ---- ---- ---- ---- ---- ---- ---- ---- ---- ----

		protected void OnFieldInitialized() {
			if (_activation == Activation.ON_FIELD_INITIALIZED) {
				InitialActivate();
			}
		}

		protected void OnMapInEventFinished() {
			if (_activation == Activation.ON_MAP_IN_EVENT_FINISHED) {
				InitialActivate();
			}
		}

		protected void InitialActivate() {
			if (_initialized) {
				// Activation may happen only once per spawner; a second call throws.
				throw new InvalidProgramException();
			}

			UpdateDistanceFromPlayer();
			// Applies the serialized flag: true starts distance polling, false despawns.
			SetActive(_active);
			OnInitialActivate();

			_initialized = true;
		}

		protected virtual void OnInitialActivate() {
		}

		public void SetActive(bool active) {
			if (active) {
				UpdateDistanceFromPlayer();

				// The null check stops a second polling coroutine from starting when
				// SetActive(true) is called twice.
				if (_updateCoroutine == null) {
					_updateCoroutine = UpdateDistanceFromPlayerCoroutine();
					StartCoroutine(_updateCoroutine);
				}
			} else {
				if (_updateCoroutine != null) {
					StopCoroutine(_updateCoroutine);
					_updateCoroutine = null;
				}

				ForceDespawnNow();
			}

			_active = active;
		}

		private IEnumerator UpdateDistanceFromPlayerCoroutine() {
			while (true) {
				UpdateDistanceFromPlayer();

				// The wait grows by one second per 120 units beyond spawnRadius plus 60. With
				// spawnRadius 100 and the player at 400, that is 0.5 + 240/120 = 2.5 s. Within 160
				// it stays at 0.5 s.
				float t = 0.5f + (Mathf.Clamp(Mathf.Sqrt(_sqrDistanceFromPlayer) - _spawnRadius - 60.0f, 0.0f, float.MaxValue) / 120.0f);

				yield return new WaitForSeconds(t);
			}
		}

		private void UpdateDistanceFromPlayer() {
			_player = CalcSqrMagnitudeFromPlayer(out _sqrDistanceFromPlayer);
			// The NaN checks make every flag false without a player, so Update neither spawns nor
			// despawns.
			_isPlayerInTerritory = !float.IsNaN(_sqrDistanceFromPlayer) && _sqrDistanceFromPlayer < TerritoryRadius * TerritoryRadius;
			_isPlayerInSpawnThreshold = !float.IsNaN(_sqrDistanceFromPlayer) && _sqrDistanceFromPlayer < _spawnRadius * _spawnRadius;
			_isPlayerOutDespawnThreshold = !float.IsNaN(_sqrDistanceFromPlayer) && _sqrDistanceFromPlayer > _despawnRadius * _despawnRadius;
		}

		private CharacterBrainBase CalcSqrMagnitudeFromPlayer(out float sqrMagnitude) {
			var player = Singleton<GameManager>.Instance.GetPlayerBrain(true);
			sqrMagnitude = player == null ? float.NaN : (player.transform.position - transform.position).sqrMagnitude;
			return player;
		}

		public bool IsPlayerInTerritory() {
			return _isPlayerInTerritory;
		}

		public bool IsPlayerInSpawnThreshold() {
			return _isPlayerInSpawnThreshold;
		}

		public bool IsPlayerOutDespawnThreshold() {
			return _isPlayerOutDespawnThreshold;
		}

		/// <summary>
		/// Duplicates are ignored, and the listener removes the character from the list once its
		/// battle brain is invalidated.
		/// </summary>
		protected void Register(CharacterBrainBase brain) {
			if (!_spawnedObjects.Contains(brain)) {
				_spawnedObjects.Add(brain);
				brain.GetComponent<BattleBrainBase>().AddInvalidateToDestroyListener(ObserveInvalidateToDestroy);
			}
		}

		private void Unregister(CharacterBrainBase brain) {
			if (_spawnedObjects.Contains(brain)) {
				_spawnedObjects.Remove(brain);
			}
		}

		/// <summary>
		/// Exceptions from the component lookup are swallowed, so a failing lookup leaves the
		/// character registered.
		/// </summary>
		private void ObserveInvalidateToDestroy(BattleBrainBase battleBrain) {
			try {
				var brain = battleBrain.GetComponent<CharacterBrainBase>();
				if (brain != null) {
					Unregister(brain);
				}
			} catch {
			}
		}

		public void EmergencyCall(EnemyAiController informer) {
			// The per-frame guard also ends recursion when supporters refer to each other, for
			// example A to B to A.
			if (_lastEmergencyCall < Time.frameCount) {
				_lastEmergencyCall = Time.frameCount;

				foreach (var brain in _spawnedObjects) {
					if (brain != null && brain is EnemyBrain) {
						var ai = brain.GetComponent<EnemyAiController>();
						if (ai != null) {
							ai.OnEmergencyCall();
						}
					}
				}

				if (_supporters != null) {
					foreach (var spawner in _supporters) {
						if (spawner != null) {
							spawner.EmergencyCall(informer);
						}
					}
				}
			}
		}

		public void ForceClearCaution() {
			foreach (var brain in _spawnedObjects) {
				if (brain != null && brain is EnemyBrain) {
					brain.GetComponent<EnemyAiController>().OnForceClearCaution();
				}
			}
		}

		private void DestroyAll() {
			// Iterates over a copy, so the list can change while children are being destroyed.
			var childs = _spawnedObjects.ToArray();
			for (int i = childs.Length - 1; i >= 0; --i) {
				var child = childs[i];
				if (child != null) {
					var identified = child.GetComponent<IdentifiedObject>();
					if (identified != null && identified.IsRegistered()) {
						identified.Unregister();
					}
					if (child is EnemyBrain) {
						child.GetComponent<EnemyAiController>().ForceDestroy();
					}
					if (child is HumanBrain) {
						child.GetComponent<HumanBehavior>()?.ReserveDestroyGameObject();
					}
				}
			}

			// Clears both the flag and the list here as well, so a direct call leaves the spawner
			// ready to spawn again.
			_spawned = false;
			_spawnedObjects.Clear();
		}

		protected static string MakeEntityId(string enemyId) {
			// Joins the id, an underscore and the first 8 hex digits of a new GUID. For example,
			// "E01" becomes something like "E01_3f2a9c1b".
			return enemyId + "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
		}
	}
}
