/*
 * Spawns and recycles particle effects described by FX master records, choosing for each record an
 * origin object, a locator on it and an offset, then playing the effect at once or after a delay.
 * Emit and EmitBullet take the character-side path through ShowEffect and InstantiateFx.
 * EachHitFx, CentralHitFx and DestroyEffect take the ShowSimpleEffect path, which is driven by
 * explicit positions. Both paths get their objects from GetInstance, which keeps static per-prefab
 * lists and a recency list shared across scenes until CleanUp clears them. Delayed activation and
 * default parenting rely on the singleton Instance existing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Dogs.Character;
using Dogs.Master;
using Garvaren.Character;
using Garvaren.Core;
using Garvaren.Fx;
using Garvaren.Library;
using Garvaren.UI;
using Dogs.Core;
using static Dogs.Master.MmFx;

namespace Dogs.Fx
{
	/// <summary>
	/// エフェクト発生データ
	/// </summary>
	public class FxEmitter : Singleton<FxEmitter>
	{
		#region Join to Demo Scene
		/// <summary>
		/// オブジェクトプール用
		/// </summary>
		private const int POOL_SIZE = 100;
		/// <summary>
		/// One prefab key per created instance, ordered by last use with the oldest first; its
		/// count is what POOL_SIZE is compared against.
		/// </summary>
		private static List<int> s_pool = new List<int>();

		// 再生中のオブジェクトリストを保持
		private static Dictionary<int, List<RecycleParticles>> s_dict = new Dictionary<int, List<RecycleParticles>>();

		/// <summary>
		/// オブジェクトプール等の初期化処理
		/// </summary>
		public static void CleanUp()
		{
			// Any exception while destroying is swallowed, so both collections below are still
			// cleared, and the next GetInstance starts from empty.
			try
			{
				foreach (KeyValuePair<int, List<RecycleParticles>> kvp in s_dict)
				{
					foreach (RecycleParticles p in kvp.Value)
					{
						if (p != null)
						{
							Destroy(p.gameObject);
						}
					}
				}
			}
			catch (System.Exception)
			{

			}
			s_dict.Clear();
			s_pool.Clear();
		}

		/// <summary>
		/// 必要になったら、オブジェクトプールの中から取り出したオブジェクトを返す
		/// なければ、新規に生成して返す。
		/// さらに、オブジェクトプールが限界に達していたら、一番古いものを削除する
		/// </summary>
		/// <param name="prefab"></param>
		/// <returns></returns>
		private static RecycleParticles GetInstance(GameObject prefab)
		{
			RecycleParticles instance = null;
			// Instances are grouped by the prefab's hash code, so each prefab object has its own
			// list in s_dict.
			int key = prefab.GetHashCode();

			// Dictionaryの中に使い途のないオブジェクトが存在していればそれを優先的に再利用
			// 使えそうなものが見つからない場合は、特に何もしない
			if (s_dict.ContainsKey(key) && s_dict[key].Count > 0)
			{
				for (int i = 0; i < s_dict[key].Count; ++i)
				{
					RecycleParticles p = s_dict[key][i];
					// An instance is reused only if it is alive, marked not Enabled, inactive and
					// parented directly under the emitter; effects still attached to a character
					// are skipped.
					if (p != null && p.Enabled == false && p.gameObject.activeSelf == false && p.transform.parent == Instance.transform)
					{
						instance = p;
						break;
					}
				}
			}

			if (instance == null)
			{
				// 使い回せるものが見つからなかったが、オブジェクトプールの限界に達していたら、古いものを削除
				if (s_pool.Count >= POOL_SIZE)
				{
					// Once s_pool holds POOL_SIZE entries, it is scanned from the oldest. For an
					// entry whose key's first listed instance is destroyed or idle, that pool
					// entry and that instance are removed, and the instance is destroyed if it
					// still exists.
					for (int i = 0; i < s_pool.Count; ++i)
					{
						int deletekey = s_pool[i];
						var p = s_dict[deletekey][0];

						// 削除対象が見つかった！
						if (p == null || p.Enabled == false && p.gameObject.activeSelf == false)
						{
							s_pool.RemoveAt(i);
							s_dict[deletekey].RemoveAt(0);
							if (p != null)
							{
								Destroy(p.gameObject);
							}
						}
					}
				}

				// とりあえず新規に追加で生成
				GameObject instanceObject = Instantiate(prefab);
				// Each new clone gets a fresh RecycleParticles component, initialized before it is
				// handed out.
				instance = instanceObject.AddComponent<RecycleParticles>();
				instance.Init();

				// 後処理
				s_pool.Add(key);
				// A new instance is recorded at the end of both s_pool and its key's list, which
				// marks it as the most recently used.
				if (s_dict.ContainsKey(key) == false)
				{
					s_dict.Add(key, new List<RecycleParticles>());
				}
				s_dict[key].Add(instance);
			}
			else
			{
				// すでに存在していた場合
				// 一番最近使った情報が末尾に格納されているので
				// 単純に削除して末尾追加するだけ

				// オブジェクトプールから使ったオブジェクトを削除
				for (int i = 0; i < s_pool.Count; ++i)
				{
					// Entries for this key are moved to the end of s_pool, so the reused prefab
					// counts as recently used.
					if (s_pool[i] == key)
					{
						s_pool.RemoveAt(i);
						s_pool.Add(key);
					}
				}

				// Dictionaryから使ったオブジェクトを削除して追加
				s_dict[key].Remove(instance);
				// Moving the reused instance to the end keeps index 0 as the least recently used
				// instance, which is the one eviction looks at.
				s_dict[key].Add(instance);
			}
			// 定常状態の使いまわしている rp は、
			// オブジェクトプールと dict の参照の中にのみ存在する
			// 状態になっているはず

			return instance;
		}
		#endregion // Join to Demo Scene

		/// <summary>
		/// エフェクトの親Transform
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		private static Transform GetFxParent(Transform p)
		{
			// Falls back to the emitter's own transform, so unparented effects sit under the
			// singleton, which is also where GetInstance looks for reusable ones.
			if (p != null)
			{
				return p;
			}

			return Instance != null ? Instance.transform : null;
		}

		/// <summary>
		/// エフェクト再生
		/// </summary>
		/// <param name="type">再生するタイミング</param>
		/// <param name="define">メタデータ</param>
		/// <param name="owner">発動型ならキャラ、着弾型なら攻撃対象</param>
		/// <param name="target">エフェクト内でtargetまたはweaponという名前で子供にされるオブジェクト</param>
		/// <param name="weapon"></param>
		/// <param name="delayOffset">エフェクト生成をdelayOffset秒遅らせる</param>
		/// <param name="onActivated">生成したエフェクトがアクティブになったら呼び出す</param>
		public static List<GameObject> Emit(FrameType type, Param define, ReferenceHelper owner, ReferenceHelper target, ReferenceHelper weapon, float delayOffset = 0f, int groupLocatorOrder = 0, UnityAction<GameObject> onActivated = null)
		{
			// A missing target or weapon falls back to the owner, so ShowEffect always has an
			// object for every origin.
			target = target != null ? target : owner;
			weapon = weapon != null ? weapon : owner;

			List<GameObject> result = new List<GameObject>();
			foreach (FxRecord record in define.FxRecords)
			{
				// 各再生タイミング
				if (record.FrameTypeEx == type)
				{
					GameObject instance = ShowEffect(define, record, owner, target, weapon, delayOffset, groupLocatorOrder, onActivated);
					if (instance != null)
					{
						result.Add(instance);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// 弾発射エフェクト
		/// </summary>
		/// <param name="define"></param>
		/// <param name="owner"></param>
		/// <param name="target"></param>
		/// <param name="weapon"></param>
		/// <param name="delayOffset"></param>
		/// <param name="groupLocatorOrder"></param>
		/// <param name="onActivated"></param>
		/// <returns></returns>
		public static Bullet EmitBullet(Param define, Transform owner, Transform target, Transform weapon, float delayOffset, int groupLocatorOrder, UnityAction<GameObject> onActivated)
		{
			// 所有者が見つからない
			if (owner == null)
			{
				return null;
			}

			ReferenceHelper ownerReference = ReferenceHelper.Get(owner);
			ReferenceHelper targetReference = target != null ? ReferenceHelper.Get(target) : ownerReference;
			ReferenceHelper weaponReference = weapon != null ? ReferenceHelper.Get(weapon) : ownerReference;
			// No bullet is returned when define has no BULLET record or none could be created, such as
			// when the prefab is missing.
			List<GameObject> mainEffects = Emit(FrameType.BULLET, define, ownerReference, targetReference, weaponReference, delayOffset, groupLocatorOrder, onActivated);
			if (mainEffects.Count == 0)
			{
				return null;
			}
			// The first BULLET instance becomes the main bullet; its prefab must carry a Bullet
			// component for SetChild and for the return value.
			GameObject mainEffect = mainEffects[0];

			// 子要素を生成
			foreach (GameObject child in Emit(FrameType.BULLET_CHILD, define, ownerReference, targetReference, weaponReference, delayOffset, groupLocatorOrder, null))
			{
				// Children keep their world pose while being parented to the main bullet, and are
				// registered with it.
				child.transform.SetParent(GetFxParent(mainEffect.transform), true);
				mainEffect.GetComponent<Bullet>().SetChild(child);
			}

			// 「障害物に当たれば消える」エフェクトを生成
			Emit(FrameType.BULLET_NO_HIT, define, ownerReference, targetReference, weaponReference, delayOffset, groupLocatorOrder, onActivated);

			// BULLET_NO_HIT effects are spawned on their own and are not linked to the returned
			// Bullet.
			return mainEffect.GetComponent<Bullet>();
		}

		#region Join to Demo Scene
		/// <summary>
		/// 弾発射エフェクトに BulletBehavior を初期化
		/// </summary>
		/// <param name="effects"></param>
		/// <param name="mainTarget"></param>
		/// <param name="damageTargets"></param>
		/// <param name="noHit"></param>
		/// <param name="aimEach"></param>
		/// <param name="interceptable"></param>
		private List<Bullet> InitBulletBehavior(List<GameObject> effects, ReferenceHelper mainTarget, ReferenceHelper[] damageTargets,
			bool noHit, bool aimEach, bool interceptable)
		{
			return null;
		}
		#endregion // Join to Demo Scene

		/// <summary>
		/// 弾ヒットエフェクト(各ヒット)
		/// </summary>
		/// <param name="source"></param>
		/// <param name="owner"></param>
		/// <param name="target"></param>
		/// <param name="position"></param>
		public static void EachHitFx(BulletSource source, GameObject owner, GameObject target, Vector3 position)
		{
			// An empty effect id means this bullet has no hit effect.
			if (string.IsNullOrEmpty(source.FxId) == true)
			{
				return;
			}

			// 着弾エフェクト表示
			Param fxParam = MasterManager.Fx.Find(source.FxId);
			EmitHitFx(fxParam, FrameType.HIT, owner, target, position, null, null);
		}

		/// <summary>
		/// 弾ヒットエフェクト(全弾終了後)
		/// </summary>
		/// <param name="source"></param>
		/// <param name="owner"></param>
		/// <param name="target"></param>
		/// <param name="position"></param>
		public static void CentralHitFx(BulletSource source, GameObject owner, GameObject target, Vector3 position)
		{
			// Same as EachHitFx, but plays the CENTRAL_HIT records.
			if (string.IsNullOrEmpty(source.FxId) == true)
			{
				return;
			}

			// 着弾エフェクト表示
			Param fxParam = MasterManager.Fx.Find(source.FxId);
			EmitHitFx(fxParam, FrameType.CENTRAL_HIT, owner, target, position, null, null);
		}

		/// <summary>
		/// 弾ヒットエフェクト
		/// </summary>
		/// <param name="define"></param>
		/// <param name="type"></param>
		/// <param name="owner"></param>
		/// <param name="target"></param>
		/// <param name="hitPosition"></param>
		/// <param name="hitDirection"></param>
		/// <param name="eachDone"></param>
		private static void EmitHitFx(Param define, FrameType type, GameObject owner, GameObject target, Vector3? hitPosition, Vector3? hitDirection, UnityAction<GameObject> eachDone)
		{
			foreach (FxRecord record in define.FxRecords)
			{
				// 再生タイミングが合致しているか
				if (record.FrameTypeEx == type)
				{
					Vector3 position = Vector3.zero;
					Quaternion rotation = Quaternion.identity;
					Transform parent = null;
					// Only OWNER and TARGET set a pose; any other origin keeps the zero position
					// and identity rotation, so the record offset alone becomes the world
					// position.
					switch (record.Origin)
					{
						// 自分
						case Origin.OWNER:
							{
								// The pose comes from the owner's locator, and the effect is
								// parented to that locator only when the record is a child.
								LocatorFinder.Find(owner, record.Locator, out position, out rotation);
								if (record.IsChild == true)
								{
									parent = LocatorFinder.Find(owner, record.Locator);
								}
							}
							break;

						// 相手
						case Origin.TARGET:
							{
								// ヒット位置に合わせてエフェクトを再生
								if (record.Locator.Equals("__HIT") == true && record.IsChild == false && hitPosition != null)
								{
									// Non-child records using the "__HIT" locator appear at the
									// hit point, turned to face the main camera.
									position = hitPosition.Value;
									rotation = Quaternion.LookRotation((Camera.main.transform.position - position).normalized, Vector3.up);
									// 子でないものはSetParentしない、子でないものにlocatorを指定した場合も対象先の親にはならない
								}
								// ロケータ（骨の名前とか）が指定されている場合
								else if (string.IsNullOrEmpty(record.Locator) == false)
								{
									// The final pose is taken from the target's named locator, and
									// the effect is parented to it when the record is a child.
									Transform targetLocator = LocatorFinder.Find(target, record.Locator);
									position = targetLocator.TransformPoint(record.Position);
									rotation = targetLocator.rotation * Quaternion.Euler(record.Rotation);
									LocatorFinder.Find(target, record.Locator, out position, out rotation);
									if (record.IsChild == true)
									{
										parent = LocatorFinder.Find(target, record.Locator);
									}
								}
								// targetが指定されている場合
								else if (string.IsNullOrEmpty(record.Locator) == true && target != null)
								{
									// The offset is rotated by the target's rotation; the effect
									// then faces against the hit direction flattened onto the
									// horizontal plane, e.g. a hitDirection of (1,0,0) gives a
									// facing of (-1,0,0).
									position = target.transform.position + target.transform.rotation * record.Position;
									if (hitDirection != null)
									{
										rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(hitDirection.Value * -1, Vector3.up).normalized, Vector3.up);
									}
									else
									{
										rotation = Quaternion.identity;
									}
									if (record.IsChild == true)
									{
										parent = target.transform;
									}
								}
								else
								{
									// With no locator and no target, the hit point (or the world
									// origin) is used.
									position = hitPosition ?? Vector3.zero;
									if (hitDirection != null)
									{
										rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(hitDirection.Value * -1, Vector3.up).normalized, Vector3.up);
									}
									else
									{
										rotation = Quaternion.identity;
									}
								}
							}
							break;
					}

					// 位置・回転補整
					position = parent == null ? position + record.Position : parent.TransformPoint(record.Position);
					// The record rotation is applied on top of the chosen facing, in local space.
					rotation = rotation * Quaternion.Euler(record.Rotation);

					// コルーチン
					Utils.Async(ShowSimpleEffect(record, parent, position, rotation, record.Scale, eachDone));
				}
			}
		}

		/// <summary>
		/// 破壊エフェクト
		/// </summary>
		/// <param name="fxId"></param>
		/// <param name="transform"></param>
		/// <returns></returns>
		public static float DestroyEffect(string fxId, Transform transform)
		{
			float result = 0f;
			// Only BROKEN_3_TRIGGER records are played, each at the object's position with no
			// record offset.
			if (string.IsNullOrEmpty(fxId) == false)
			{
				try
				{
					Param fxParam = MasterManager.Fx.Find(fxId);
					foreach (FxRecord record in fxParam.FxRecords)
					{
						// 破壊時のエフェクト
						if (record.FrameTypeEx == FrameType.BROKEN_3_TRIGGER)
						{
							// 表示時間(最大値だけを取る)
							result = result < record.DestroyDelayTime ? record.DestroyDelayTime : result;

							// 位置・回転補整
							Vector3 position = transform.position;
							// Turns the effect horizontally toward the main camera.
							Quaternion rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(Camera.main.transform.position - transform.position, Vector3.up).normalized);

							// シーン終了時に表示が維持されたままになるためInstance使用で
							// コルーチン
							Instance.StartCoroutine(ShowSimpleEffect(record, null, position, rotation, record.Scale, null));
						}
					}
				}
				catch (System.Exception)
				{
					// Dest_fxのデータ誤りが存在するので、
					// 再生しないだけで、処理を中断することはしない
					result = 0;
				}
			}
			// Returns the longest DestroyDelayTime among the played records, e.g. 1.5 and 2.0 give
			// 2.0. It returns 0 for an empty id, when no record matches, or after any exception,
			// even if some effects have already started.
			return result;
		}

		/// <summary>
		/// エフェクトの生成
		/// </summary>
		/// <param name="define"></param>
		/// <param name="record"></param>
		/// <param name="origin"></param>
		/// <param name="delayOffset"></param>
		/// <param name="groupLocatorOrder"></param>
		/// <param name="onActivated"></param>
		private static GameObject InstantiateFx(Param define, FxRecord record, GameObject origin, float delayOffset, int groupLocatorOrder, UnityAction<GameObject> onActivated)
		{
			// A null origin returns null, which Emit drops from its result.
			if (origin == null)
			{
				return null;
			}

			// エフェクト資源取得
			GameObject asset = FxManager.Instance.GetPrefab(record.AssetName);
			if (asset == null)
			{
				// 資源情報が見つからなかった
				return null;
			}

			Transform parent = null;
			Vector3 position;
			Quaternion rotation;
			Vector3 scale;

			// ロケータから位置と回転を取得
			Transform locator = LocatorFinder.Find(origin, record.Locator, false, groupLocatorOrder);
			// The locator gives the starting pose, and it becomes the parent only for child
			// records.
			parent = record.IsChild == true ? locator : null;
			position = locator.position;
			rotation = locator.rotation;
			// Child effects divide the record scale by the locator's world scale so that their
			// world size matches the record, e.g. Scale (1,1,1) under a lossyScale of (2,2,2)
			// gives a localScale of 0.5; a zero axis is treated as 1.
			scale = record.IsChild == true ? new Vector3(record.Scale.x / (locator.lossyScale.x != 0.0f ? locator.lossyScale.x : 1.0f),
															record.Scale.y / (locator.lossyScale.y != 0.0f ? locator.lossyScale.y : 1.0f),
															record.Scale.z / (locator.lossyScale.z != 0.0f ? locator.lossyScale.z : 1.0f))
											: record.Scale;

			// Kept so that Activate can re-read the locator's pose at play time.
			ReferenceHelper reference = ReferenceHelper.Get(locator);

			// オブジェクトの生成
			asset.SetActive(false);
			// The prefab is deactivated just above so that a clone made here starts inactive; the
			// prefab is reactivated right after.
			RecycleParticles effect = GetInstance(asset);
			// Marking the instance Enabled keeps GetInstance from handing it out again while it is
			// in use.
			effect.Enabled = true;
			GameObject instance = effect.gameObject;
			asset.SetActive(true);
			instance.transform.SetParent(GetFxParent(parent), true);
			instance.transform.position = position;
			instance.transform.rotation = rotation;

			// エフェクトの MotionVector はカメラの動きのみで生成する
			ParticleSystemRenderer[] renderers = instance.GetComponentsInChildren<ParticleSystemRenderer>();
			foreach (ParticleSystemRenderer p in renderers)
			{
				// Particle motion vectors come from camera movement only.
				p.motionVectorGenerationMode = MotionVectorGenerationMode.Camera;
			}

			// 位置・回転補整
			instance.transform.position = instance.transform.TransformPoint(record.Position);
			instance.transform.rotation = instance.transform.rotation * Quaternion.Euler(record.Rotation);
			instance.transform.localScale = scale;

			// A zero delay plays the effect at once; otherwise a coroutine on the singleton waits
			// DelayTime before playing it.
			if (record.DelayTime == 0f)
			{
				Activate(effect, reference, record, onActivated);
			}
			else
			{
				// コルーチン
				Instance.StartCoroutine(ActiveDelay(record.DelayTime, effect, reference, record, onActivated));
			}

			// With a delay, the instance is returned before it plays.
			return instance;
		}

		/// <summary>
		/// FXを表示する
		/// </summary>
		/// <param name="define">FXマスタから呼び出されたメタデータ</param>
		/// <param name="record">表示対象のFXに対するパラメーター</param>
		/// <param name="owner">魔法などの発動者</param>
		/// <param name="target">弾や着弾系FXの命中対象。発動系に対して指定しても直接的には未使用</param>
		/// <param name="weapon">武器</param>
		/// <param name="delayOffset"></param>
		/// <param name="groupLocatorOrder"></param>
		/// <param name="onActivated"></param>
		/// <returns>生成されたFX</returns>
		private static GameObject ShowEffect(Param define, FxRecord record, ReferenceHelper owner, ReferenceHelper target, ReferenceHelper weapon,
			float delayOffset, int groupLocatorOrder, UnityAction<GameObject> onActivated)
		{
			// WEAPON and TARGET use their own objects; OWNER and any unknown origin use the owner.
			switch (record.Origin)
			{
				// 武器（武器のエフェクトを生成したわけじゃない）
				case Origin.WEAPON:
				{
					return InstantiateFx(define, record, weapon.Object, delayOffset, groupLocatorOrder, onActivated);
				}

				// 配置要素に対する対象
				case Origin.TARGET:
				{
					return InstantiateFx(define, record, target.Object, delayOffset, groupLocatorOrder, onActivated);
				}

				// 発動者
				case Origin.OWNER:
				default:
				{
					return InstantiateFx(define, record, owner.Object, delayOffset, groupLocatorOrder, onActivated);
				}
			}
		}

		/// <summary>
		/// 遅延アクティブ
		/// </summary>
		/// <param name="delay"></param>
		/// <param name="effect"></param>
		/// <param name="locator"></param>
		/// <param name="record"></param>
		/// <param name="onActivated"></param>
		/// <returns></returns>
		private static IEnumerator ActiveDelay(float delay, RecycleParticles effect, ReferenceHelper locator, FxRecord record, UnityAction<GameObject> onActivated)
		{
			// WaitForSeconds counts scaled game time.
			yield return new WaitForSeconds(delay);

			Activate(effect, locator, record, onActivated);
		}

		private static void Activate(RecycleParticles effect, ReferenceHelper locator, FxRecord record, UnityAction<GameObject> onActivated)
		{
			// アクティブ
			if (effect != null)
			{
				// 位置与え直し
				if (locator != null)
				{
					// Re-posing from the locator at play time means a delayed effect appears where
					// the locator is now, not where it was at spawn.
					effect.transform.position = locator.Position;
					effect.transform.rotation = locator.Rotation;

					// 位置・回転補整
					effect.transform.position = effect.transform.TransformPoint(record.Position);
					effect.transform.rotation = effect.transform.rotation * Quaternion.Euler(record.Rotation);
				}

				// 再生
				effect.Play();
			}
			else
			{
				// A null effect skips the sound and the callback as well.
				return;
			}

			// サウンド
			AddSoundComponent(effect.gameObject, record.Sound);

			// イベント
			if (onActivated != null)
			{
				// The callback runs after the effect has started playing and its sound has been
				// attached.
				onActivated(effect.gameObject);
			}
		}

		/// <summary>
		/// サウンド付加
		/// </summary>
		/// <param name="effect"></param>
		/// <returns></returns>
		private static void AddSoundComponent(GameObject effect, string sound)
		{
			if (string.IsNullOrEmpty(sound) == false)
			{
				// Sound is played on the effect object only when a sound name is given.
				SoundManager.Instance.PlayFxEffectSe3D(effect, sound);
			}
		}

		/// <summary>
		/// エフェクトの表示（簡易版）
		/// </summary>
		/// <param name="record"></param>
		/// <param name="parent"></param>
		/// <param name="position"></param>
		/// <param name="rotation"></param>
		/// <returns></returns>
		private static IEnumerator ShowSimpleEffect(FxRecord record, Transform parent, Vector3 position, Quaternion rotation, Vector3 scale, UnityAction<GameObject> eachDone)
		{
			// エフェクト資源取得
			GameObject asset = FxManager.Instance.GetPrefab(record.AssetName);
			// A missing prefab ends the coroutine before any delay or spawn.
			if (asset == null)
			{
				// 資源情報が見つからなかった
				yield break;
			}

			// 遅延
			for (float t = 0.0f; t < record.DelayTime; t += TimeManager.SystemTime.DeltaTime)
			{
				// Waits one frame per pass while accumulating TimeManager.SystemTime.DeltaTime;
				// e.g. a DelayTime of 0.5 at 1/60 s per frame takes about 30 frames, and a
				// DelayTime of 0 does not wait.
				yield return null;
			}

			// オブジェクトの生成
			RecycleParticles effect = GetInstance(asset);
			// Unlike InstantiateFx, the instance is fetched only after the delay has passed.
			effect.Enabled = true;
			GameObject instance = effect.gameObject;
			instance.transform.SetParent(GetFxParent(parent), true);
			instance.transform.position = position;
			instance.transform.rotation = rotation;
			// The scale is applied as given, with no compensation for the parent's world scale.
			instance.transform.localScale = scale;

			// 再生
			effect.Play();

			// サウンド
			AddSoundComponent(instance, record.Sound);

			// eachDone receives each spawned instance once its effect has started playing.
			eachDone?.Invoke(instance);
		}
	}
}
