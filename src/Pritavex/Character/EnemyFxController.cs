/*
 * Loads and tracks the visual effects an enemy may use, and routes indexed animation events to the
 * base class's charge, muzzle and bullet handlers. PreloadEffects walks the enemy's master record,
 * its acts, their varied acts and, for type-change and recover acts, the acts of the enemy they
 * point to, loading each effect and recording it. A coroutine then waits for every recorded effect
 * to be ready before calling back, and OnDestroy releases everything recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.Master;
using UnityEngine.Events;

namespace Pritavex.Character
{
    public class EnemyFxController
      : FxListenerBase<EnemyFxController, EnemyBrain>,
        IAnimationFxEventListener
    {
        /// <summary>
        /// Set by SetVariousAccessKeys; while it is null the indexed FX handlers do nothing.
        /// </summary>
        [NonSerialized]
        private string[] _variousAccessKeys;
        /// <summary>
        /// One entry per Load call, duplicates included, so OnDestroy issues a matching Release for
        /// each.
        /// </summary>
        private List<string> _loadedActEffects = new List<string>();

        /// <summary>
        /// Rejects null, an empty array or a blank first key, and makes the first key the default
        /// access key for animation events.
        /// </summary>
        public void SetVariousAccessKeys(string[] variousAccessKeys)
        {
            if (variousAccessKeys == null)
                throw new ArgumentNullException();
            if (variousAccessKeys.Length == 0)
                throw new ArgumentException("must contain one or more elements. {0}", gameObject.name);
            if (string.IsNullOrEmpty(variousAccessKeys[0]))
                throw new ArgumentException("1st element must not empty. {0}", gameObject.name);
            _variousAccessKeys = variousAccessKeys;
            _infoForAnimationEvent = variousAccessKeys[0];
        }

        /// <summary>
        /// The event parameter indexes the access keys, so an index past the array end throws; the
        /// chosen key is stored before the base handler runs so that handler acts on it. FX_Muzzle
        /// and FX_Bullet follow the same steps.
        /// </summary>
        public void FX_Charge(int param)
        {
            if (_variousAccessKeys == null)
                return;
            string accessKey = _variousAccessKeys[param];
            _infoForAnimationEvent = accessKey;
            FX_Charge();
        }

        public void FX_Muzzle(int param)
        {
            if (_variousAccessKeys == null)
                return;
            string accessKey = _variousAccessKeys[param];
            _infoForAnimationEvent = accessKey;
            FX_Muzzle();
        }

        public void FX_Bullet(int param)
        {
            if (_variousAccessKeys == null)
                return;
            string accessKey = _variousAccessKeys[param];
            _infoForAnimationEvent = accessKey;
            FX_Bullet();
        }

        /// <summary>
        /// Releasing is skipped when the effect manager instance is already gone.
        /// </summary>
        protected override void OnDestroy()
        {
            if (Singleton<EffectAssetManager>.Instance != null)
            {
                foreach (string actEffect in _loadedActEffects)
                    Singleton<EffectAssetManager>.Instance.Release(actEffect);
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Loads the act's own effect plus the effect of each non-empty varied act, recording every
        /// one for release.
        /// </summary>
        private void LoadMmEnemyActParam(MmEnemyAct.Param mmAct)
        {
            Singleton<EffectAssetManager>.Instance.Load(mmAct.EffectId);
            _loadedActEffects.Add(mmAct.EffectId);
            foreach (string variousAct in mmAct.VariousActs)
            {
                if (!string.IsNullOrEmpty(variousAct))
                {
                    MmEnemyAct.Param masterEnemyAct = Singleton<MasterManager>.Instance.EnemyActs.Find(variousAct);
                    Singleton<EffectAssetManager>.Instance.Load(masterEnemyAct.EffectId);
                    _loadedActEffects.Add(masterEnemyAct.EffectId);
                }
            }
        }

        public void PreloadEffects(UnityAction completed = null)
        {
            MmEnemy.Param enemy = _myBrain.GetEntity().MasterData;
            if (!string.IsNullOrEmpty(enemy.EffectId))
            {
                Singleton<EffectAssetManager>.Instance.Load(enemy.EffectId);
                _loadedActEffects.Add(enemy.EffectId);
            }
            foreach (string enemyActId in enemy.EnemyActIds)
            {
                if (!string.IsNullOrEmpty(enemyActId))
                {
                    MmEnemyAct.Param enemyAct = Singleton<MasterManager>.Instance.EnemyActs.Find(enemyActId);
                    LoadMmEnemyActParam(enemyAct);
                    int jobIndex = -1;
                    // These act types carry a job index in one of their parameters, naming another
                    // enemy whose acts must also be preloaded.
                    if (enemyAct.AttackTypeID == "AT_CHANGE_TYPE" || enemyAct.AttackTypeID == "AT_CHANGE_TYPE2")
                        jobIndex = (int)enemyAct.AttackTypeParam1;
                    else if (enemyAct.AttackTypeID == "AT_POLI_RECOVER")
                        jobIndex = (int)enemyAct.AttackTypeParam2;
                    if (jobIndex != -1)
                    {
                        // The index becomes a five-digit zero-padded id, so 12 yields EC00012;
                        // only that enemy's acts are loaded, not its own effect and not the jobs
                        // of its acts in turn.
                        string enemyId = string.Format("EC{0:00000}", jobIndex);
                        foreach (string jobEnemyActId in Singleton<MasterManager>.Instance.Enemies.Find(enemyId).EnemyActIds)
                        {
                            if (!string.IsNullOrEmpty(jobEnemyActId))
                            {
                                MmEnemyAct.Param jobEnemyAct = Singleton<MasterManager>.Instance.EnemyActs.Find(jobEnemyActId);
                                LoadMmEnemyActParam(jobEnemyAct);
                            }
                        }
                    }
                }
            }
            StartCoroutine(PreloadingObserver(completed));
        }

        /// <summary>
        /// Waits one frame at a time until each recorded effect is ready, in list order; the count
        /// is reread on each pass, so entries added meanwhile are awaited too. The completion
        /// callback is optional.
        /// </summary>
        private IEnumerator PreloadingObserver(UnityAction completed)
        {
            for (int i = 0; i < _loadedActEffects.Count; i = i + 1)
            {
                while (!Singleton<EffectAssetManager>.Instance.IsReady(_loadedActEffects[i]))
                    yield return null;
            }
            completed?.Invoke();
        }
    }
}
