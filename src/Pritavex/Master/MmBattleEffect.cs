/*
 * Defines a master table of effect definitions keyed by fx id. Each definition holds a list of
 * effect records. Each record names a frame type, an origin, a locator, an asset and a sound, plus
 * position, rotation and scale offsets, a delay, a colour tag and a destroy delay. The
 * constructors only convert and store their arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{
    public class MmBattleEffect : MasterData<MmBattleEffect.Param>
    {
        /// <summary>
        /// Both enums use explicit values, and Unity serializes enum fields as their underlying
        /// integer. Renumbering a member would therefore remap data already saved in assets.
        /// Declaration order differs from numeric order; for example, BULLET_CHILD is 108 but is
        /// listed before HIT at 104.
        /// </summary>
        [Serializable]
        public enum FrameType
        {
            CHARGE = 101,
            MUZZLE = 102,
            BULLET = 103,
            BULLET_CHILD = 108,
            BULLET_NO_HIT = 109,
            HIT = 104,
            WALL_HIT = 105,
            AIR_HIT = 106,
            CENTRAL_HIT = 107,
            BROKEN_1_TRIGGER = 201,
            BROKEN_1_LOOP = 202,
            BROKEN_2_TRIGGER = 203,
            BROKEN_2_LOOP = 204,
            BROKEN_3_TRIGGER = 205,
            BROKEN_3_LOOP = 206,
            NOT_RUNNABLE = 207,
            VISUAL_EFFECT_0 = 301,
            VISUAL_EFFECT_1 = 302,
            VISUAL_EFFECT_2 = 303,
        }

        [Serializable]
        public enum Origin
        {
            WEAPON = 1,
            OWNER = 2,
            TARGET = 3,
        }

        [Serializable]
        public class EffectRecord
        {
            [SerializeField]
            protected FrameType _frameType;
            [SerializeField]
            protected Origin _origin;
            [SerializeField]
            protected string _locator;
            [SerializeField]
            protected bool _isChild;
            [SerializeField]
            protected string _assetName;
            [SerializeField]
            protected string _sound;
            [SerializeField]
            protected Vector3 _position;
            [SerializeField]
            protected Vector3 _rotation;
            [SerializeField]
            protected Vector3 _scale;
            [SerializeField]
            protected float _delayTime;
            [SerializeField]
            protected int _colorTag;
            [SerializeField]
            protected float _destroyDelayTime;

            public FrameType FrameType => _frameType;
            public Origin Origin => _origin;
            public string Locator => _locator;
            public bool IsChild => _isChild;
            public string AssetName => _assetName;
            public string Sound => _sound;
            public Vector3 Position => _position;
            public Vector3 Rotation => _rotation;
            public Vector3 Scale => _scale;
            public float DelayTime => _delayTime;
            public int ColorTag => _colorTag;
            public float DestroyDelayTime => _destroyDelayTime;

            /// <summary>
            /// Constructor.
            /// </summary>
            public EffectRecord(
                    FrameType frameType, Origin origin, string locator, string isChild, string assetName, string sound,
                    float pX, float pY, float pZ, float rX, float rY, float rZ, float sX, float sY, float sZ,
                    float derayTime, int collorTag, float destroyDelayTime)
            {
                _frameType = frameType;
                _origin = origin;
                _locator = locator;
                // isChild arrives as text. Any non-empty string, including "0" or "false", becomes
                // true, and only an empty string gives false. A null string throws on Length.
                _isChild = isChild.Length > 0 ? true : false;
                _assetName = assetName;
                _sound = sound;
                // The nine floats are packed into three Vector3 values in X, Y, Z order: p for
                // position, r for rotation and s for scale.
                _position = new Vector3(pX, pY, pZ);
                _rotation = new Vector3(rX, rY, rZ);
                _scale = new Vector3(sX, sY, sZ);
                // derayTime and collorTag are stored as DelayTime and ColorTag.
                _delayTime = derayTime;
                _colorTag = collorTag;
                _destroyDelayTime = destroyDelayTime;
            }
        }

        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            string _fxId;
            [SerializeField]
            List<EffectRecord> _effectRecords;

            public string Id => _fxId;
            public string FxId => _fxId;
            public IReadOnlyList<EffectRecord> EffectRecords => _effectRecords;

            /// <summary>
            /// Constructor
            /// </summary>
            public Param(string fxId, List<EffectRecord> effectRecords)
            {
                _fxId = fxId;
                // The list reference is stored as given, so later changes the caller makes to that
                // list show through EffectRecords.
                _effectRecords = effectRecords;
            }
        }
    }
}
