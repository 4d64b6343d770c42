using Dogs.Character;
using Dogs.Master;
using System.Collections.Generic;

/// <summary>
/// One shot's description: damage range, firing pattern, reach and which sides it hits.
/// HitOpponents and HitFriends are separate flags, so a source can hit both sides or neither.
/// </summary>
public interface IBulletSource
{
    /// <summary>
    /// ヒットエフェクトのジェネレータID.
    /// </summary>
    string FxId { get; }
    /// <summary>
    /// ダメージの最小値・最大値
    /// </summary>
    int DamageMin { get; }
    /// <summary>
    /// ダメージの最小値・最大値
    /// </summary>
    int DamageMax { get; }
    /// <summary>
    /// 射出タイプ
    /// </summary>
    FireType FireType { get; }
    /// <summary>
    /// 射程距離
    /// </summary>
    float RangeDistance { get; }
    /// <summary>
    /// 射程振幅 Jp: 射程振れ幅
    /// </summary>
    float FireAmplitude { get; }
    /// <summary>
    /// ワンショットの弾数 Jp: 発射回数
    /// </summary>
    int FireOnece { get; }
    /// <summary>
    /// レンジタイプ
    /// </summary>
    RangeType RangeType { get; }
    /// <summary>
    /// 範囲サイズ
    /// </summary>
    float RangeSize { get; }
    /// <summary>
    /// 弾種類
    /// </summary>
    string BulletType { get; }
    /// <summary>
    /// 貫通攻撃フラグ
    /// </summary>
    bool Penetrate { get; }
    /// <summary>
    /// 会心率% 50=50%, 9=9%
    /// </summary>
    float CriticalRate { get; }
    /// <summary>
    /// 敵に当たる
    /// </summary>
    bool HitOpponents { get; }
    /// <summary>
    /// 味方に当たる
    /// </summary>
    bool HitFriends { get; }
    /// <summary>
    /// 射出元の定義ID.
    /// </summary>
    string SourceDefinishionId { get; }
    /// <summary>
    /// 改造の対象
    /// </summary>
    List<Dogs.Item.ModEntity> Mods { get; }
}
