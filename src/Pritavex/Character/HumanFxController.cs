/*
 * Decides whether the base class's charge, muzzle and bullet effect hooks play once or as a timed
 * burst over a list of access keys, and keeps the effect assets for the human's two weapon slots
 * loaded while the human is in the party. SetBundledAccessKeys stores the keys and interval, and
 * the next FX_ call starts a coroutine. That coroutine writes each key into
 * _infoForAnimationEvent, calls the base hook and waits the interval. PrepareFxInfo clears the
 * stored keys, and for animation events it also bumps a generation counter that ends running
 * bursts. Update loads and releases per-slot effect ids through EffectAssetManager, and OnDestroy
 * releases whatever is still held.
 */
namespace Pritavex.Character
{
  using System;
  using System.Collections;
  using System.Collections.Generic;

  using UnityEngine;

  using Pritavex.Battle;
  using Pritavex.Core;
  using Pritavex.Item;
  using Pritavex.Master;
  using Pritavex.UI;


  /// <summary>
  /// 人間のエフェクト表示制御クラス。
  /// </summary>
  public class HumanFxController : FxListenerBase<HumanFxController, HumanBrain>, IAnimationFxEventListener
  {
    private readonly string[] HUMAN_WEAPON_SYSTEM_IDS = new string[]
    {
      "HUMAN_WEAPON_SUDE",
      "HAND_OF_REVENGE",
      "HAND_OF_REVENGE_FIRE",
      "HAND_OF_REVENGE_ICE",
      "HAND_OF_REVENGE_THUNDER",
      "HAND_OF_REVENGE_SONIC",
      "HAND_OF_REVENGE_LASER",
      "HUMAN_WEAPON_PUNCH",
      "HUMAN_WEAPON_KICK",
      "BANNED_SYRINGE"
    };

    /// <summary>
    /// Effect id currently loaded for weapon slots 0 and 1; an empty string means nothing is held
    /// for that slot, so nothing is released for it.
    /// </summary>
    private string[] _lastWeaponEffectIds = new string[] { "", "" };

    [NonSerialized]
    private string[] _bundledAccessKeys;

    [NonSerialized]
    private float _bundledInterval;

    /// <summary>
    /// Each burst coroutine captures this value when it starts and stops at its next step once the
    /// value differs.
    /// </summary>
    [NonSerialized]
    private int _bundleGeneration;

    /// <summary>
    /// エフェクト表示アクセスキーをまとめて指定し、好きなインターバルで発生させる。
    /// </summary>
    /// <param name="bundledAccessKeys">エフェクト表示アクセスキー。シーケンス番号順にソートされていなければならない。</param>
    /// <param name="bundledInterval">エフェクト再生パケットにおける、個々のインターバル。</param>
    public void SetBundledAccessKeys(string[] bundledAccessKeys, float bundledInterval)
    {
      if(bundledAccessKeys == null) { throw new ArgumentNullException(); }
      if(bundledAccessKeys.Length == 0) { throw new ArgumentException("must contain one or more elements. {0}", gameObject.name); }
      // Only the first key is checked for emptiness; later keys are passed to the base hooks as
      // given.
      if(string.IsNullOrEmpty(bundledAccessKeys[0])) { throw new ArgumentException("1st element must not empty. {0}", gameObject.name); }

      // The array is kept by reference here; each burst coroutine copies it into its own list when
      // it starts.
      _bundledAccessKeys = bundledAccessKeys;
      _bundledInterval = bundledInterval;
    }

    /// <summary>
    /// エフェクトを表示させる前の、情報収集。
    /// </summary>
    /// <param name="effectDefine">発動エフェクトのデータ。</param>
    /// <param name="attackRangeParam">技データ。（通常は<see cref="SkillEntity"/>）</param>
    /// <param name="source">発動元の<see cref="GameObject"/>。</param>
    /// <param name="actionInfo">発動者が設定しようとしている<see cref="SelectionInfo"/>。</param>
    /// <param name="decidedTargets">攻撃判定結果（いわゆるナンバリングの結果）。</param>
    /// <param name="interceptableBullet">インターセプトを許可する場合は、<c>true</c>。</param>
    public override string PrepareFxInfo(MmBattleEffect.Param effectDefine, IAttackRangeParam attackRangeParam, GameObject source, SelectionInfo actionInfo, IReadOnlyList<ReferenceHelper> decidedTargets, bool forAnimationEvent, bool interceptableBullet, bool ignoreNeutralizeAttackThreshold)
    {
      // A bundle is valid for one prepared effect only; preparing the next one clears it, so the
      // FX_ calls go back to the single-shot base path. One prepared for the animation events also
      // ends a burst still running, so that burst cannot point them back at its old keys.
      _bundledAccessKeys = null;
      if(forAnimationEvent) { _bundleGeneration++; }
      return base.PrepareFxInfo(effectDefine, attackRangeParam, source, actionInfo, decidedTargets, forAnimationEvent, interceptableBullet, ignoreNeutralizeAttackThreshold);
    }

    /// <inheritdoc />
    public override void FX_Charge()
    {
      // The bundle stays set until the next PrepareFxInfo, so charge, muzzle and bullet for the
      // same prepared effect all play as bursts over the same keys.
      if(_bundledAccessKeys != null)
      {
        StartCoroutine(MultiCharge());
        return;
      }

      base.FX_Charge();
    }

    /// <inheritdoc />
    public override void FX_Muzzle()
    {
      if(_bundledAccessKeys != null)
      {
        StartCoroutine(MultiMuzzle());
        return;
      }

      base.FX_Muzzle();
    }

    /// <inheritdoc />
    public override void FX_Bullet()
    {
      if(_bundledAccessKeys != null)
      {
        StartCoroutine(MultiBullet());
        return;
      }

      base.FX_Bullet();
    }

    /// <summary>
    /// For example, 3 keys with an interval of 0.1 play at 0, 0.1 and 0.2 seconds of scaled time,
    /// and the coroutine finishes after one more wait, at 0.3.
    /// </summary>
    private IEnumerator MultiCharge()
    {
      // The copy is taken so that a later SetBundledAccessKeys does not change a burst that is
      // already running; a later PrepareFxInfo for the animation events ends it.
      var accessKies = new List<string>(_bundledAccessKeys);
      var generation = _bundleGeneration;
      for(var i = 0; i < accessKies.Count; i++)
      {
        // The check runs before each key, so a cancel during a wait skips every key not yet
        // played, but a key already played is not undone.
        if(generation != _bundleGeneration) { yield break; }
        // After the burst ends, this field keeps the last key that was played.
        _infoForAnimationEvent = accessKies[i];
        base.FX_Charge();
        yield return new WaitForSeconds(_bundledInterval);
      }
    }

    /// <summary>
    /// Same burst as MultiCharge, driving the base muzzle hook.
    /// </summary>
    private IEnumerator MultiMuzzle()
    {
      var accessKies = new List<string>(_bundledAccessKeys);
      var generation = _bundleGeneration;
      for(var i = 0; i < accessKies.Count; i++)
      {
        if(generation != _bundleGeneration) { yield break; }
        _infoForAnimationEvent = accessKies[i];
        base.FX_Muzzle();
        yield return new WaitForSeconds(_bundledInterval);
      }
    }

    /// <summary>
    /// Same burst as MultiCharge, driving the base bullet hook.
    /// </summary>
    private IEnumerator MultiBullet()
    {
      var accessKies = new List<string>(_bundledAccessKeys);
      var generation = _bundleGeneration;
      for(var i = 0; i < accessKies.Count; i++)
      {
        if(generation != _bundleGeneration) { yield break; }
        _infoForAnimationEvent = accessKies[i];
        base.FX_Bullet();
        yield return new WaitForSeconds(_bundledInterval);
      }
    }

    private void Update()
    {
      // Only party members (party index 0 or higher) track weapon effects; outside the party, the
      // ids already loaded stay held until a later update or OnDestroy.
      if(_myBrain != null && _myBrain.GetEntity() != null && GameManager.Instance.GetPartyIndex(_myBrain.GetEntity().EntityId) >= 0)
      {
        UpdateWeaponEffect(0);
        UpdateWeaponEffect(1);
      }
    }

    /// <inheritdoc />
    protected override void OnDestroy()
    {
      // If the asset manager is already gone, nothing is released.
      if(EffectAssetManager.Instance != null)
      {
        if(!string.IsNullOrEmpty(_lastWeaponEffectIds[0]))
        {
          EffectAssetManager.Instance.Release(_lastWeaponEffectIds[0]);
        }
        if(!string.IsNullOrEmpty(_lastWeaponEffectIds[1]))
        {
          EffectAssetManager.Instance.Release(_lastWeaponEffectIds[1]);
        }
      }

      base.OnDestroy();
    }

    // 再生エフェクト更新
    private void UpdateWeaponEffect(int index)
    {
      var wpn = _myBrain.GetEntity().GetWeapon(index);
      if(wpn != null)
      {
        // A change from id A to id B loads B first and then releases A; a change to an empty id
        // only releases A.
        if(wpn.MasterData.EffectId != _lastWeaponEffectIds[index])
        {
          if(!string.IsNullOrEmpty(wpn.MasterData.EffectId))
          {
            EffectAssetManager.Instance.Load(wpn.MasterData.EffectId);
          }
          if(!string.IsNullOrEmpty(_lastWeaponEffectIds[index]))
          {
            EffectAssetManager.Instance.Release(_lastWeaponEffectIds[index]);
          }
        }
        // Stored even when unchanged, so the next frame compares against the current weapon's id.
        _lastWeaponEffectIds[index] = wpn.MasterData.EffectId;
      }
      else
      {
        // An empty slot releases what it held and clears the id, so a later weapon loads its
        // effect again.
        if(!string.IsNullOrEmpty(_lastWeaponEffectIds[index]))
        {
          EffectAssetManager.Instance.Release(_lastWeaponEffectIds[index]);
        }
        _lastWeaponEffectIds[index] = "";
      }
    }
  }
}
