/*
 * Provides two implementations of IAttackRangeParam. AttackRangeParam is a settable copy that
 * takes every value from another instance when it is built. ElementaryRangeParam is a fixed one
 * whose getters always return the same constants.
 */
namespace Pritavex.Master
{
    public class AttackRangeParam : IAttackRangeParam
    {
        public RangeShapeType RangeShapeType { get; set; }
        public float RangeSize { get; set; }
        public RangePickType RangePickType { get; set; }

        public int AimCount { get; set; }
        public bool AimEach { get; set; }
        public float AimInterval { get; set; }

        public int FireCount { get; set; }
        public float FireInterval { get; set; }

        public float RangeDistance { get; set; }

        /// <summary>
        /// Copies all nine members from src into this instance, so later edits through the setters
        /// change only this copy. A null src throws at the first read.
        /// </summary>
        public AttackRangeParam(IAttackRangeParam src)
        {
            RangeShapeType = src.RangeShapeType;
            RangeSize = src.RangeSize;
            RangePickType = src.RangePickType;
            AimCount = src.AimCount;
            AimEach = src.AimEach;
            AimInterval = src.AimInterval;
            FireCount = src.FireCount;
            FireInterval = src.FireInterval;
            RangeDistance = src.RangeDistance;
        }
    }
    
    internal class ElementaryRangeParam : IAttackRangeParam
    {
        public bool _aimEach;
        public float _aimInterval;
        /// <summary>
        /// Every getter returns a constant: the whole area, pick ALL, no aim count, one fire with
        /// no interval, and zero size and distance.
        /// </summary>
        public RangeShapeType RangeShapeType => RangeShapeType.WHOLE_AREA;
        public float RangeSize => 0f;
        public RangePickType RangePickType => RangePickType.ALL;
        public int AimCount => 0;
        public bool AimEach => true;
        public float AimInterval => 0f;
        public int FireCount => 1;
        public float FireInterval => 0f;
        public float RangeDistance => 0f;
        public ElementaryRangeParam(bool aimEach = true, float aimInterval = 0f)
        {
            _aimEach = aimEach;
            _aimInterval = aimInterval;
        }
    }
}
