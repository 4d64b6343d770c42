/*
 * Describes effect definitions. Each Param row is one effect id with an ordered list of FxRecord
 * entries, and each FxRecord describes one piece of the effect. It gives the frame type that
 * triggers it, its origin, locator and child flag, and the asset, sound, transform, delay and
 * color tag it uses. Param implements IFxMaster and FxRecord implements IFxRecord. Each exposes
 * its data both through interface-typed members and through concrete members ending in Ex.
 */
namespace Dogs.Master {
using System;
using System.Collections.Generic;
using Garvaren.Core;
using Garvaren.Fx;
using Garvaren.Master;
using UnityEngine;

public class MmFx : MasterData<MmFx.Param>
{
    public MmFx()
    : base()
    {
    }

    [Serializable]
    public class FxRecord : IFxRecord
    {
        [SerializeField]
        protected FrameType m_frameType;
        /// <summary>
        /// Returns the enum's explicit number, not its declaration position: HIT gives 104 and
        /// BULLET_CHILD gives 108.
        /// </summary>
        public int FrameType { get { return (int)m_frameType; } }
        public FrameType FrameTypeEx { get { return m_frameType; } }

        [SerializeField]
        protected Origin m_origin;
        public Origin Origin { get { return m_origin; } }

        [SerializeField]
        protected string m_locator;
        public string Locator { get { return m_locator; } }

        [SerializeField]
        protected bool m_isChild;
        public bool IsChild { get { return m_isChild; } }

        [SerializeField]
        protected string m_assetName;
        public string AssetName { get { return m_assetName; } }

        [SerializeField]
        protected string m_sound;
        public string Sound { get { return m_sound; } }

        [SerializeField]
        protected Vector3 m_position;
        public Vector3 Position { get { return m_position; } }

        [SerializeField]
        protected Vector3 m_rotation;
        public Vector3 Rotation { get { return m_rotation; } }

        [SerializeField]
        protected Vector3 m_scale;
        public Vector3 Scale { get { return m_scale; } }

        [SerializeField]
        protected float m_delayTime;
        public float DelayTime { get { return m_delayTime; } }

        [SerializeField]
        protected int m_colorTag;
        public int ColorTag { get { return m_colorTag; } }

        [SerializeField]
        protected float m_destroyDelayTime;
        public float DestroyDelayTime { get { return m_destroyDelayTime; } }

        public FxRecord(FrameType frameType,
                        Origin origin,
                        string locator,
                        string isChild,
                        string assetName,
                        string sound,
                        float pX,
                        float pY,
                        float pZ,
                        float rX,
                        float rY,
                        float rZ,
                        float sX,
                        float sY,
                        float sZ,
                        float derayTime,
                        int collorTag,
                        float destroyDelayTime)
        {
            m_frameType = frameType;
            m_origin = origin;
            m_locator = locator;
            // Any non-empty string counts as true, so "0" or "false" also set IsChild, while an
            // empty string gives false. A null isChild throws when Length is read.
            m_isChild = (isChild.Length > 0) ? true : false;
            m_assetName = assetName;
            m_sound = sound;
            m_position = new Vector3(pX, pY, pZ);
            // The rotation is kept as a raw three-float vector, without the quaternion conversion
            // MmEnemy applies to its library rotation.
            m_rotation = new Vector3(rX, rY, rZ);
            m_scale = new Vector3(sX, sY, sZ);
            m_delayTime = derayTime;
            m_colorTag = collorTag;
            m_destroyDelayTime = destroyDelayTime;
        }
    }

    [Serializable]
    public class Param : IMasterDataParam, IFxMaster
    {
        [SerializeField]
        private string m_fxId;
        public string Id { get { return m_fxId; } }
        /// <summary>
        /// This works because IReadOnlyList is covariant and FxRecord implements IFxRecord; it and
        /// FxRecordsEx return the same list.
        /// </summary>
        public IReadOnlyList<IFxRecord> FxRecords { get { return m_fxRecords; } }
        public string FxId { get { return m_fxId; } }

        [SerializeField]
        private List<FxRecord> m_fxRecords;
        public IReadOnlyList<FxRecord> FxRecordsEx { get { return m_fxRecords; } }

        public Param(string fxId, List<FxRecord> fxRecords)
        {
            m_fxId = fxId;
            // The record list is stored by reference, not copied.
            m_fxRecords = fxRecords;
        }
    }

    /// <summary>
    /// The values are explicit, have gaps and are not in declared order (BULLET_CHILD 108 sits
    /// before HIT 104), so only the number matters when matching stored data.
    /// </summary>
    [Serializable]
    public enum FrameType {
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

    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no member.
    /// </summary>
    [Serializable]
    public enum Origin {
        WEAPON = 1,
        OWNER = 2,
        TARGET = 3
    }
}
}
