/*
 * Spawns monsters, picking a monster id by weighted lottery among master-data candidates whose
 * time-of-day window covers the current hour, then instantiating it asynchronously and placing it
 * according to the move type. Route types (ONEWAY, AROUND) are lined up along the selected route's
 * waypoints by MonsterLineUp. WAIT and RANDOM types are scattered inside the home radius, where
 * FindRandomPositionInHome and CheckDuplicated keep ground monsters on reachable NavMesh and apart
 * from existing Children. _aliveChild counts spawned monsters. When DestroyedChild brings it to
 * zero, GameManager records a respawn threshold keyed by SpawnerId, and CheckCustom consults that
 * threshold before later spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Assertions;
using HutongGames.PlayMaker;
using Pritavex.Core;
using Pritavex.Character;
using Pritavex.Character.Movement;
using Pritavex.Library;

namespace Pritavex.Map
{
	/// <summary>
	/// モンスター用のスポナー
	/// 通常移動のモンスターに適用される。プレーヤーが居なくても定期的にSpawnする。
	/// </summary>
	public class MonsterSpawner : SpawnerBase
	{
		/// <summary>
		/// Thrown by LotMonster when no candidate's time window covers the current hour;
		/// SpawnMonsters treats it as a silent skip rather than an error.
		/// </summary>
		protected class NoCandiateException : System.Exception { }

		public enum Type
		{
			Enemy,
			Gimmick,
		}

		[SerializeField]
		private string _spawnerId;
		/// <summary>
		/// When the serialized id is empty, it is built once from the object name and the position
		/// at first access, rounded to two decimals, and cached, so moving the spawner later does
		/// not change the key.
		/// </summary>
		private string SpawnerId
		{
			get
			{
				if (string.IsNullOrEmpty(_spawnerId))
				{
					string fixename = string.Format("name:{0} x:{1:0.00} y:{2:0.00} z:{3:0.00}",
						gameObject.name, transform.position.x, transform.position.y, transform.position.z);
					_spawnerId = fixename;
				}
				return _spawnerId;
			}
		}

		[SerializeField]
		private bool _important = false;
		protected bool Important { get { return _important; } }

		[SerializeField]
		private Type _type = Type.Enemy;

		[SerializeField]
		private string _monsterId;
		[SerializeField, Range(0, 360)]
		private float _worldYAxis = 0;
		[SerializeField, Range(0, 180)]
		private float _localYAxis = 0;
		[SerializeField]
		private float _minSpace;
		[SerializeField]
		private float _maxSpace;
		[SerializeField]
		private float _intervalSpawn = 1.0f;
		[SerializeField]
		private List<GameObject> _routeObjects = new List<GameObject>();
		/// <summary>
		/// Multiplied by GameManager.SecondsInHour in DestroyedChild to give the delay recorded
		/// once the spawned monsters are gone.
		/// </summary>
		[SerializeField]
		private float _deterringHoursAfterDestroyed = 12.0f;
		[SerializeField]
		private string _animationId = null;
		/// <summary>
		/// 1-based index into _routeObjects; 0 or any out-of-range value selects no route.
		/// </summary>
		[SerializeField]
		private int _routeNo = 0;

		public override MoveType MonsterMoveType { get { return _moveType; } set { _moveType = value; } }
		public override int RouteNo { get { return _routeNo; } set { _routeNo = value; } }
		public override bool IsRouteRandom { get { return _routeRandom; } set { _routeRandom = value; } }

		[SerializeField]
		private bool _routeRandom = false;
		[SerializeField]
		private MoveType _moveType;
		[SerializeField]
		private string _eventId;

		[SerializeField]
		private LayerMask _fieldMask = default;

		/// <summary>経路表示用のオブジェクト</summary>
		private GameObject _showRouteObj;

		public override GameObject GetRouteObject()
		{
			// RouteNo 1 maps to element 0. Route move types reach MonsterLineUp, which reads the
			// RoutePath from this object, so they rely on RouteNo selecting an existing entry.
			return (RouteNo - 1 < _routeObjects.Count && RouteNo - 1 >= 0) ? _routeObjects[RouteNo - 1] : null;
		}
		/// <summary>MonsterSpawnerが敵を召喚（新規生成ではない）したときの敵の数</summary>
		private int _aliveChild = 0;

		private IReadOnlyCollection<Pritavex.Master.MmFlag.Param> data;

		protected override void OnInitialActivate()
		{
			data = Singleton<MasterManager>.Instance.Flags.List;
		}

		/// <summary>
		/// Spawning is allowed when the stored threshold is negative or earlier than
		/// GameManager.CurrentTime; otherwise the spawner stays suppressed until the game clock
		/// passes the value set by DestroyedChild.
		/// </summary>
		public override bool CheckCustom()
		{
			// 破壊されたフィールドオブジェクトの状態チェック
			var threshold = Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.GetDestroyedSpawnerRespawnTimeThreshold(SpawnerId);
			return threshold < 0.0 || threshold < Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.CurrentTime;
		}

		protected override void OnDespawnFinished()
		{
			// Pairs with the increments in Spawn and SpawnDirect and the decrement in
			// DestroyedChild, so counting restarts from zero after a despawn.
			_aliveChild = 0;
		}

		protected override IEnumerator SpawnProcedure()
		{
			yield return SpawnMonsters();
		}

		protected virtual IEnumerator SpawnMonsters()
		{
			// Ends this attempt without spawning when IsPlayerOutDespawnThreshold is true.
			if (IsPlayerOutDespawnThreshold())
			{
				// Spawnを保留
				yield break;
			}
			string id = null;
			try
			{
				id = LotMonster(_monsterId);
			}
			catch (NoCandiateException)
			{
				// 夜だけ出現するスポナーとか
			}
			catch (System.Exception)
			{
				// Any other failure, such as an empty monster id or one missing from master data,
				// deactivates the whole spawner object.
				gameObject.SetActive(false);
			}
			if (id != null)
			{
				yield return Spawn(id);
			}
		}

		/// <summary>
		/// 生成時のサイズが固定のオブジェクトでの距離チェック。簡易版。
		/// </summary>
		private bool CheckDuplicated(CharacterBrainBase brain, Vector3 pos1, float radius)
		{
			// Compares squared horizontal distances with (2 * radius)^2, so equal-sized monsters
			// overlap when their centres are closer than one diameter. Example: radius 0.5 gives
			// 1.0, and a child 0.8 m away gives 0.64, so the position is rejected. The brain being
			// placed is skipped.
			var quit = radius * 2 * (radius * 2);
			foreach (var x in Children)
			{
				if (x != brain)
				{
					var v = x.transform.position - pos1;
					// Height is ignored, so a monster directly above another still counts as
					// overlapping.
					v.y = 0;
					var len = v.sqrMagnitude;
					if (len < quit)
					{
						return false;
					}
				}
			}
			return true;
		}

		private IEnumerator Spawn(string enemyId)
		{
			var entity = EnemyEntity.Create(MakeEntityId(enemyId), enemyId);
			EnemyBrain brain = null;
			// The object is delivered through this callback, possibly on a later frame; the
			// WaitWhile below polls until brain has been assigned.
			AssetUtils.InstantiateEnemyAsset(entity, this, _important, delegate (EnemyBrain newBrain)
			{
				brain = newBrain;
				// The brain is awake from here on: its first Update already reads its spawner.
				brain.SetSpawner(this);
			});

			yield return new WaitWhile(() => brain == null);

			brain.gameObject.GetComponent<EnemyAiInput>().SetMoveType(MonsterMoveType);
			brain.gameObject.name = entity.EntityId;
			// Records the scale as instantiated; Spawn does not change it afterwards.
			brain.originalScale = brain.transform.localScale;

			Vector3 spawnPosition = this.transform.position;
			Quaternion rotation = this.transform.rotation;

			// 隊列組んで生成する移動パターンの場合
			// 前回召喚した敵の情報から、次に召喚する敵の座標を決める
			switch (this.MonsterMoveType)
			{
				// Route types take their position and facing from the route and the difference
				// PlannedCount − ProgressCount. If MonsterLineUp finds no NavMesh or free spot,
				// the new object is destroyed without being counted or registered.
				case MoveType.ONEWAY:
				case MoveType.AROUND:
					try
					{
						EnemyBrain prev = brain;
						MonsterLineUp(prev, _intervalSpawn, prev.Movement is FloatedMovement, out spawnPosition, out rotation);
						brain.Movement.ResetTransform(spawnPosition, rotation);
					}
					catch (System.InvalidOperationException)
					{
						// navmesh が近くにない場合の救済処理
						Destroy(brain.gameObject);
						yield break;
					}
					break;
				case MoveType.WAIT:
				case MoveType.RANDOM:
					//ダンジョン１階層の走査範囲が狭く、敵が重なることを防ぐ
					//上空にいるなら重複なんか関係ない
					if (brain.Movement is FloatedMovement)
					{
						// Floating monsters skip the NavMesh: they take a random point in the home
						// circle at a height of up to one movement radius, retrying while
						// CheckDuplicated reports overlap. After the eleventh overlapping try the
						// loop stops, and that last point is used anyway.
						Vector3 nextPos;
						bool dup; 	// 重なっているときはtrue
						int z = 0; 	// 最大10回までやる
						do
						{
							var v = Random.insideUnitCircle * _homeRadius;
							nextPos = transform.position + new Vector3(v.x,
									Random.value * brain.Movement.Radius, v.y);
							dup = !CheckDuplicated(brain, nextPos, brain.Movement.Radius);
							if (dup && ++z > 10)
							{
								break;
							}
						} while (dup);
						brain.transform.position = nextPos;
					}
					else
					{
						// Ground monsters need a reachable NavMesh point; if
						// FindRandomPositionInHome fails, the object is destroyed and nothing is
						// counted.
						if (!FindRandomPositionInHome(brain, out Vector3 tmp))
						{
							Destroy(brain.gameObject);
							yield break;
						}
						// Facing is first set to the configured world yaw, then turned further by
						// _localYAxis degrees in local space; ResetTransform applies the found
						// position with this rotation.
						brain.transform.eulerAngles = new Vector3(brain.transform.eulerAngles.x, _worldYAxis, brain.transform.eulerAngles.z);
						brain.transform.Rotate(brain.transform.localEulerAngles.x, _localYAxis, brain.transform.localEulerAngles.z);
						brain.Movement.ResetTransform(tmp, brain.transform.rotation);
					}
					break;
				default:
					// Any other move type ends the coroutine with an exception after the object
					// has already been created.
					throw new System.NotImplementedException();
			}

			// Reached only when placement succeeded, so _aliveChild counts just the monsters that
			// were registered here.
			_aliveChild++;
			Register(brain);


			// モンスターが出すエフェクトみたいなのって最初にも用意しておかないと、
			// プレイヤーがモンスターに近づいたタイミングで作成しようとするから重い。
			var controller = brain.GetComponentInChildren<EnemyFxController>();
			controller.PreloadEffects();

			if (!string.IsNullOrEmpty(_animationId))
			{
				PlayAnimation(brain, _animationId);
			}

		}
		/// <summary>
		/// モンスターの種類を抽選
		/// </summary>
		/// <exception cref="NoCandiateException">召喚候補なし</exception>
		protected string LotMonster(string monsterId)
		{
			// An empty argument falls back to _monsterId. SpawnMonsters passes _monsterId itself,
			// so when it is empty this throws InvalidOperationException, and the spawner is
			// deactivated there.
			if (string.IsNullOrEmpty(monsterId))
			{
				// スポナーにモンスターが未指定の場合はデフォルト値で初期化する
				monsterId = _monsterId;
				if (string.IsNullOrEmpty(monsterId))
				{
					throw new System.InvalidOperationException(
						string.Format("Both SpawnSetId and DefaultSpawnSetId is empty. x={0:0.00}, y={1:0.00}, z={2:0.00}", transform.position.x, transform.position.y, transform.position.z));
				}
			}

			// モンスターのランダム抽選
			if (!Singleton<MasterManager>.Instance.MonsterSpawners.Dict.ContainsKey(monsterId))
			{
				throw new System.InvalidOperationException(
					string.Format("Invalid groupId. id='{0}' x={1:0.00}, y={2:0.00}, z={3:0.00}", monsterId, transform.position.x, transform.position.y, transform.position.z));
			}
			var group = Singleton<MasterManager>.Instance.MonsterSpawners.Find(monsterId);

			// この時間帯に出現しうる敵のリストを作成
			var candidates = new List<Master.MmMonsterSpawner.Candidate>();
			// CurrentTimeOfDay is scaled to hours; for example, 0.75 gives 18.0.
			float currentTimeOfDay = 24f * Singleton<GameManager>.Instance.CurrentTimeOfDay;
			foreach (var c in group.Candidates)
			{
				// A window whose end passes 24 wraps past midnight. Example: Start 20, Length 8
				// gives finish 28, so the candidate qualifies from hour 20 or below hour 4. Start
				// 6, Length 6 qualifies from 6 up to but not including 12.
				var finish = c.Start + c.Length;
				if ((finish <= 24f && currentTimeOfDay >= c.Start && currentTimeOfDay < finish) ||
					(finish >  24f && (currentTimeOfDay >= c.Start || currentTimeOfDay < finish - 24f)))
				{
					candidates.Add(c);
				}
			}
			// いないことにする。（夜間だけ出現するスポナーなど）
			if (candidates.Count == 0)
			{
				throw new NoCandiateException();
			}

			// 抽選
			int totalWeight = 0;
			for (int i = 0; i < candidates.Count; ++i)
			{
				totalWeight += candidates[i].Weight;
			}
			// Random.Range with int bounds excludes the maximum, so lot lies in 0..totalWeight-1.
			int lot = Random.Range(0, totalWeight);

			// 抽選
			int start = 0;
			int end = 0;
			// Walks the cumulative weights until lot falls below the running end. Example: weights
			// 3 and 1 give a total of 4; lots 0–2 pick the first candidate and lot 3 picks the
			// second.
			for (start = 0; start < candidates.Count; ++start)
			{
				end += candidates[start].Weight;
				if (lot < end) { break; }
			}
			return candidates[start].MonsterId;
		}
		/// <summary>
		/// Spawns a named enemy at a given position and scale, with no lottery and without Spawn's
		/// placement rules. The count rises immediately, possibly before the callback has placed
		/// the monster, and the entity is returned either way.
		/// </summary>
		public EnemyEntity SpawnDirect(string enemyId, Vector3 position, Vector3 scale)
		{
			var entity = EnemyEntity.Create(MakeEntityId(enemyId), enemyId);
			AssetUtils.InstantiateEnemyAsset(entity, this, true, delegate (EnemyBrain brain)
			{
				brain.gameObject.SetActive(true);
				InstantiatedEX(brain, position, scale);
			});
			_aliveChild += 1;
			return entity;
		}

		public void DestroyedChild()
		{
			--_aliveChild;
			// The exact-type check means subclasses never record a destroyed state here. At zero,
			// GameManager stores a delay of _deterringHoursAfterDestroyed game hours under
			// SpawnerId, which CheckCustom later compares with the current time.
			if (_aliveChild <= 0 && this.GetType() == typeof(MonsterSpawner))
			{
				Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.SetSpawnerDestroyed(SpawnerId, _deterringHoursAfterDestroyed * Singleton<GameManager>.Instance.SecondsInHour);
			}
		}

		/// <summary>
		/// 初期配置のEnemyを管理下に置く
		/// </summary>
		protected bool Instantiated(EnemyBrain brain, Vector3 position)
		{
			// Unlike Spawn, this does not change _aliveChild and does no overlap check for WAIT or
			// RANDOM; those take the given position with the configured world and local yaw. If
			// MonsterLineUp throws InvalidOperationException, the object is destroyed and false is
			// returned before any later step runs.
			var entity = brain.GetEntity();
			brain.gameObject.name = entity.EntityId;
			try
			{
				if (this.MonsterMoveType == MoveType.AROUND || this.MonsterMoveType == MoveType.ONEWAY)
				{
					// 配置済みの敵の情報から、新たに配置する敵を割り出す
					MonsterLineUp(brain, _intervalSpawn, brain.Movement is FloatedMovement,
							out Vector3 spawnPosition, out Quaternion rotation);
					brain.Movement.ResetTransform(spawnPosition, rotation);
				}
				else
				{
					brain.Movement.ResetTransform(position, Quaternion.identity);
					brain.transform.eulerAngles = new Vector3(brain.transform.eulerAngles.x, _worldYAxis, brain.transform.eulerAngles.z);
					brain.transform.Rotate(brain.transform.localEulerAngles.x, _localYAxis, brain.transform.localEulerAngles.z);
				}
			}
			catch (System.InvalidOperationException)
			{
				// navmesh が近くにない場合の救済処理
				Destroy(brain.gameObject);
				return false;
			}

			var controller = brain.GetComponentInChildren<EnemyFxController>();
			controller.PreloadEffects();
			brain.originalScale = brain.transform.localScale;

			// The spawner is assigned and the move type set only after placement, whereas Spawn
			// calls SetSpawner inside the instantiation callback.
			brain.SetSpawner(this);
			brain.gameObject.GetComponent<EnemyAiInput>().SetMoveType(MonsterMoveType);

			if (!string.IsNullOrEmpty(_animationId))
			{
				PlayAnimation(brain, _animationId);
			}

			Register(brain);
			return true;
		}

		/// <summary>
		/// Same steps as Instantiated, except that after originalScale records the instantiated
		/// scale, the object is resized to the given scale.
		/// </summary>
		protected bool InstantiatedEX(EnemyBrain brain, Vector3 position, Vector3 scale)
		{
			var entity = brain.GetEntity();
			brain.gameObject.name = entity.EntityId;

			try
			{
				if (this.MonsterMoveType == MoveType.AROUND || this.MonsterMoveType == MoveType.ONEWAY)
				{
					// 配置済みの敵の情報から、新たに配置する敵を割り出す
					MonsterLineUp(brain, _intervalSpawn, brain.Movement is FloatedMovement,
							out Vector3 spawnPosition, out Quaternion rotation);
					brain.Movement.ResetTransform(spawnPosition, rotation);
				}
				else
				{
					brain.Movement.ResetTransform(position, Quaternion.identity);
					brain.transform.eulerAngles = new Vector3(brain.transform.eulerAngles.x, _worldYAxis, brain.transform.eulerAngles.z);
					brain.transform.Rotate(brain.transform.localEulerAngles.x, _localYAxis, brain.transform.localEulerAngles.z);
				}
			}
			catch (System.InvalidOperationException)
			{
				// navmesh が近くにない場合の救済処理
				Destroy(brain.gameObject);
				return false;
			}

			var controller = brain.GetComponentInChildren<EnemyFxController>();
			controller.PreloadEffects();
			brain.originalScale = brain.transform.localScale;
			brain.transform.localScale = scale;

			brain.SetSpawner(this);
			brain.gameObject.GetComponent<EnemyAiInput>().SetMoveType(MonsterMoveType);

			if (!string.IsNullOrEmpty(_animationId))
			{
				PlayAnimation(brain, _animationId);
			}

			Register(brain);
			return true;
		}
		private void PlayAnimation(EnemyBrain brain, string id)
		{
			// Uses the first Animator found in the children and enables it before playing the
			// named state.
			var anim = brain.GetComponentInChildren<Animator>();
			anim.enabled = true;
			anim.Play(id);
		}

		/// <summary>
		/// Places a copy of the selected route prefab as a child at the spawner; only the most
		/// recent copy is kept in _showRouteObj for DestroyRouteObject.
		/// </summary>
		private void ShowRouteObject()
		{
			if (_routeNo - 1 < _routeObjects.Count && _routeNo - 1 >= 0)
			{
				_showRouteObj = Instantiate(_routeObjects[_routeNo - 1], transform.position, Quaternion.identity, transform);
			}
		}

		private void DestroyRouteObject()
		{
			if (_showRouteObj != null)
			{
				Destroy(_showRouteObj);
			}
		}

		private Vector3 WayPoint(int i)
		{
			return GetRouteObject().GetComponent<RoutePath>().GetWayPoint(i);
		}

		/// <summary>
		/// 配置済みの敵の情報から、新たに配置する敵を割り出す
		/// </summary>
		private void MonsterLineUp(EnemyBrain brain, float interval, bool floated, out Vector3 position, out Quaternion rotation)
		{
			// With at most one waypoint, the spawner's own position and rotation are returned
			// without any NavMesh check.
			RoutePath path = GetRouteObject().GetComponent<RoutePath>();
			// WayPoint の設定がなかったらスポナーの位置をもとにする
			if (path.GetWayPointCount() <= 1)
			{
				position = this.transform.position;
				rotation = this.transform.rotation;
				return;
			}

			// 経路の距離を求める
			float totalDistance = 0;
			for (int i = 0; i < path.GetWayPointCount(); ++i)
			{
				Vector3 current = path.GetWayPoint(i - 1);
				Vector3 next = path.GetWayPoint(i);
				totalDistance += (next - current).magnitude;
			}
			if (totalDistance == 0)
			{
				// WayPointが全部同じ位置のときにここに来る
				throw new System.InvalidOperationException("totalDistance is 0m. maybe all WayPoint is same position.");
			}

			// Wayの経過時間(=next-current)を足していって、plannedCountの地点を求める
			float speed = brain.Movement.Speed * interval;
			float threshold = brain.Movement.Radius * 2;
			// Spacing is the largest of the distance moved in one spawn interval, one body
			// diameter and _minSpace, multiplied by PlannedCount − ProgressCount and wrapped by
			// the route length. Example: speed 2, interval 1, radius 0.5 and _minSpace 1.5 give a
			// spacing of 2; a difference of 3 makes 6, and a 10 m route keeps 6.
			float remain = Mathf.Max(speed, threshold, _minSpace) * (PlannedCount - ProgressCount) % totalDistance;
			position = this.transform.position;
			rotation = transform.rotation;
			bool isSetted = false;
			int i2 = 1;
			do
			{
				Vector3 current = path.GetWayPoint(i2 - 1);
				Vector3 next = path.GetWayPoint(i2);
				float distance = (next - current).magnitude;
				// Subtracts whole segments until the remainder fits. Continuing the example with
				// segments of 4 and 5: 6 exceeds 4, leaving 2, which lands at 2/5 of the second
				// segment, facing along its horizontal direction.
				if (remain <= distance)
				{
					isSetted = true;
					position = Vector3.Lerp(current, next, remain / distance);
					rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(next - current, Vector3.up), Vector3.up);
					// The AI starts at the waypoint that ends the chosen segment, so it continues
					// forward along the route.
					brain.GetComponent<EnemyAiInput>().InitCurrentWayPoint(i2);
					break;
				}
				remain -= distance;
				i2++;
			} while (isSetted == false);

			Vector3 pos = position;
			// Ground monsters are snapped to the NavMesh within 4 m. If that spot overlaps another
			// child, a random reachable home position replaces it. When none is found, or no
			// NavMesh is near, InvalidOperationException reaches the caller, which destroys the
			// object.
			if (!floated)
			{
				// nav平面に配置する
				var findFrom = 4f;
				int layerMask = -1;
				NavMeshHit hit;
				if (NavMesh.SamplePosition(position, out hit, findFrom, layerMask))
				{   // navmesh上に座標が見つかった
					pos = hit.position;
					if (CheckDuplicated(brain, pos, brain.Movement.Radius) == false)
					{
						// 重複したので指定位置を外して生成し直す
						if (FindRandomPositionInHome(brain, out Vector3 found))
						{
							pos = found;
						}
						else
						{
							throw new System.InvalidOperationException(
								string.Format("<SPAWN:WARNING> failed to find raindom position in home-area. {0}", this.gameObject.name));
						}
					}
				}
				else
				{
					throw new System.InvalidOperationException(
						string.Format("NavMesh not found. pos={0} {1}", position, this.gameObject.name));
				}
			}
			position = pos;
		}

		/// <summary>
		/// ランダムな配置が可能な座標を探す
		/// </summary>
		/// <param name="position">見つかったら値が入る</param>
		public bool FindRandomPositionInHome(CharacterBrainBase brain, out Vector3 position)
		{
			bool success = false;
			position = transform.position;
			// Makes up to 11 attempts (retry 0 through 10). Each picks a random point in the home
			// circle at spawner height and rejects it if it overlaps another child. It then snaps
			// the point to any NavMesh area within 5 m and accepts it only if a complete path
			// leads from it back to the spawner.
			int retry = 0;
			do
			{
				Vector2 v = Random.insideUnitCircle * _homeRadius;
				var vec = transform.position + new Vector3(v.x, 0, v.y);
				if (CheckDuplicated(brain, vec, brain.Movement.Radius) &&
						NavMesh.SamplePosition(vec, out NavMeshHit hit, 5/*5m*/, NavMesh.AllAreas))
				{
					vec = hit.position;
					// navmesh上の座標として見つかった。
					var path = new NavMeshPath();
					if (NavMesh.CalculatePath(vec, transform.position, -1, path) &&
							path.status == NavMeshPathStatus.PathComplete)
					{
						// 到達可能な場所にある。
						success = true;
						position = vec;
						break;
					}
				}
			} while (++retry <= 10);

			// On failure the out value is reset to the spawner position.
			if (!success)
			{
				position = transform.position;
			}
			return success;
		}

		public virtual string GetSpawnSetID()
		{
			return _monsterId;
		}
	}
}
