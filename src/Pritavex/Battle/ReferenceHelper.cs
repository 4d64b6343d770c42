/*
 * Keeps one shared helper per GameObject in a static table, so battle code can keep reading a
 * unit's name, position, rotation and hit-locator position after the object is destroyed. Get
 * creates or reuses the entry, fills the brain and locator references lazily and refreshes the
 * cached values. The static Update refreshes every entry whose object still exists, and Clear
 * drops the whole table. After destruction the properties fall back to the last values cached by
 * UpdateInfo.
 */
using System.Collections.Generic;
using Pritavex.Character;
using UnityEngine;

namespace Pritavex.Battle
{
    /// <summary>
    /// 参照先ヘルパー（主にBattleBrainの参照切れ対策に使用）
    /// </summary>
    public class ReferenceHelper
    {
        /// <summary>
        /// Keyed by GameObject and emptied only by Clear, so entries for destroyed objects remain
        /// and keep serving their cached values.
        /// </summary>
        private static Dictionary<GameObject, ReferenceHelper> _references = new Dictionary<GameObject, ReferenceHelper>();

        private GameObject _target;
        private BattleBrainBase _battleBrain;
        private CharacterBrainBase _characterBrain;
        private Vector3 _lastPosition;
        private Quaternion _lastRotation;
        private Transform _hitLocator;
        private Vector3 _lastHitPosition;

        /// <summary>
        /// 対象が存在するか
        /// </summary>
        public bool IsAlive { get { return _target != null; } }
        /// <summary>
        /// 対象の存在を返す
        /// </summary>
        public GameObject Object { get { return _target; } }
        /// <summary>
        /// 対象の名前
        /// </summary>
        public string Name
        {
            get { return _target != null ? _target.name : "<DESTROYED>"; }
        }
        /// <summary>
        /// 対象のBattleBrain
        /// </summary>
        public BattleBrainBase BattleBrain { get { return _battleBrain; } }
        /// <summary>
        /// CharacterBrain
        /// </summary>
        public CharacterBrainBase CharacterBrain { get { return _characterBrain; } }
        /// <summary>
        /// 座標
        /// </summary>
        public Vector3 Position
        {
            get { return _target != null ? _target.transform.position : _lastPosition; }
        }
        /// <summary>
        /// 角度
        /// </summary>
        public Quaternion Rotation
        {
            get { return _target != null ? _target.transform.rotation : _lastRotation; }
        }
        /// <summary>
        /// "__HIT"ロケータの座標
        /// </summary>
        public Vector3 HitLocatorPosition
        {
            get { return _hitLocator != null ? _hitLocator.position : _lastHitPosition; }
        }

        /// <summary>
        /// 対象のReferenceHelperを生成する
        /// </summary>
        public static ReferenceHelper Get(GameObject target, bool findBrain = true, bool findCharacterLocators = true)
        {
            ReferenceHelper reference;
            // Repeated calls for the same object return the same instance. A new entry takes its
            // initial cache from the transform at creation.
            if (_references.ContainsKey(target))
            {
                reference = _references[target];
            }
            else
            {
                reference = new ReferenceHelper();
                reference._target = target;
                reference._lastPosition = target.transform.position;
                reference._lastRotation = target.transform.rotation;
                _references.Add(target, reference);
            }

            // The brain lookups repeat on every Get while either component is missing, so an
            // object that has only one of the two is queried again each time. Passing false skips
            // the lookups.
            if (findBrain && 
                (reference._battleBrain == null || reference._characterBrain == null))
            {
                reference._battleBrain = target.GetComponent<BattleBrainBase>();
                reference._characterBrain = target.GetComponent<CharacterBrainBase>();
            }

            if (findCharacterLocators && reference._hitLocator == null)
            {
                // A lookup that throws ArgumentException leaves _hitLocator null, and UpdateInfo
                // then falls back to the object position for the hit position.
                try
                {
                    reference._hitLocator = Pritavex.Character.LocatorFinder.Find(target, "__HIT", true, 0);
                }
                catch (System.ArgumentException){}
            }

            reference.UpdateInfo();
            return reference;
        }

        public static ReferenceHelper[] Get(BattleBrainBase[] targets, bool findBattleBrain = true, bool findCharacterLocators = true)
        {
            // Results keep the order of targets, and every element must be non-null because its
            // gameObject is read.
            var references = new ReferenceHelper[targets.Length];
            for (int i = 0; i < targets.Length; ++i)
            {
                references[i] = Get(targets[i].gameObject, findBattleBrain, findCharacterLocators);
            }

            return references;
        }

        /// <summary>
        /// ゲーム上の参照先ヘルパーを全て消去する
        /// </summary>
        public static void Clear()
        {
            _references.Clear();
        }

        /// <summary>
        /// 参照先ヘルパーの情報を全て更新
        /// </summary>
        public static void Update()
        {
            // Only entries with a live object are refreshed, so destroyed ones keep the values
            // cached before destruction.
            foreach (var reference in _references.Values)
            {
                if (reference.IsAlive)
                {
                    reference.UpdateInfo();
                }
            }
        }

        /// <summary>
        /// Does nothing once the object is destroyed, which freezes the cached values. Without a
        /// hit locator, the hit position copies the object position.
        /// </summary>
        public void UpdateInfo()
        {
            if (IsAlive)
            {
                _lastPosition = _target.transform.position;
                _lastRotation = _target.transform.rotation;
                if (_hitLocator != null)
                {
                    _lastHitPosition = _hitLocator.position;
                }
                else
                {
                    _lastHitPosition = _lastPosition;
                }
            }
        }

    }

}
